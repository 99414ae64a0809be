/*
 * Seven home page item kinds with explicit values running from 1 through 7.
 */
namespace CalreRel.Core.Models.HomePage
{
    public enum HomePageItemType
    {
        Slider = 1,
        News = 2,
        Counter = 3,
        EventsOfDay = 4,
        LastScores = 5,
        MobilOptik = 6,
        QrCodeReader = 7
    }
}
