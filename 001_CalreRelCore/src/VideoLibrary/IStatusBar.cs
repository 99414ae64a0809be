/*
 * A pair of calls that hide and show the status bar.
 */
namespace CalreRel.Core.VideoLibrary
{
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
