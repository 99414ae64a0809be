using CalreRel.Core.Enums;
using System;

namespace CalreRel.Core.FormsVideoLibrary
{
    public interface IVideoPlayerController
    {
        /// <summary>
        /// Uses CalreRel.Core.Enums.VideoStatus, not the enum of the same name in
        /// FormsVideoLibrary.
        /// </summary>
        VideoStatus Status { get; set; }
        TimeSpan Duration { get; set; }
    }
}
