/*
 * Timer states; Start is 0, so the default is Start, not NotStart.
 */
namespace CalreRel.Core.Enums
{
    public enum TimerStatusEnum
    {
        Start = 0,
        Stop = 1,
        Pause = 2,
        Working = 3,
        NotStart = 4
    }
}
