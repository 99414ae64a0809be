/*
 * Lists the playback states a video player can report to core code.
 */
namespace CalreRel.Core.Enums
{
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
