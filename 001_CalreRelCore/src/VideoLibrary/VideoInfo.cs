/*
 * Pairs a video source with a display name, which ToString returns.
 */
namespace CalreRel.Core.VideoLibrary
{
    public class VideoInfo
    {
        public string DisplayName { get; set; }
        public VideoSource VideoSource { get; set; }

        public override string ToString() => DisplayName;
    }
}
