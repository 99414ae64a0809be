/*
 * Exposes player state as settable Status and Duration properties.
 */
using System;

namespace CalreRel.Core.VideoLibrary
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }
        TimeSpan Duration { get; set; }
    }
}
