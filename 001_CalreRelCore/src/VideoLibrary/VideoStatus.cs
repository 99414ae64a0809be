/*
 * Three playback states with implicit values 0, 1 and 2, so a default value is NotReady.
 */
namespace CalreRel.Core.VideoLibrary
{
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
