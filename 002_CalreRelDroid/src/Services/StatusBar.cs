/*
 * Hides or shows the status bar by adding or clearing the Fullscreen flag on the current
 * activity's window; both calls do nothing when there is no current activity.
 */
using Android.Views;
using CalreRel.Core.VideoLibrary;

namespace CalreRel.Droid.Services
{
    public class StatusBar : IStatusBar
    {
        public void HideStatusBar()
        {
            var activity = FormsApplicationActivity.Current;
            activity?.Window?.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public void ShowStatusBar()
        {
            if (FormsApplicationActivity.Current == null)
            {
                return;
            }
            var activity = FormsApplicationActivity.Current;
            activity?.Window?.ClearFlags(WindowManagerFlags.Fullscreen);
        }
    }
}
