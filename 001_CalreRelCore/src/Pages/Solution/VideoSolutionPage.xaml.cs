/*
 * Switches this video page between full-screen and normal chrome by hiding or showing the status
 * bar and navigation bar. Each size allocation picks the mode from orientation, and the player's
 * completion, error and full-screen events call the same two helpers. Whichever signal came last
 * decides the chrome.
 */
using CalreRel.Core.VideoLibrary;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Solution
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class VideoSolutionPage : MvxContentPage<VideoSolutionViewModel>
    {
        public VideoSolutionPage()
        {
            InitializeComponent();
            // Clears the back-button text that pages pushed on top of this one would show.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only a strictly wider size goes full screen: 800x480 hides the chrome, while 480x480
            // restores it.
            if (width > height)
            {
                ToFullScreen();
            }
            else
            {
                ExitFullScreen();
            }
        }

        private void ToFullScreen()
        {
            // The status bar is reached through a platform implementation of IStatusBar that
            // DependencyService resolves on every call.
            DependencyService.Get<IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void ExitFullScreen()
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
        }

        private void VideoPlayer_PlayCompletion(object sender, System.EventArgs e)
        {
            // Finishing or failing restores the chrome even in landscape, until the next size
            // allocation re-checks orientation.
            ExitFullScreen();
        }

        private void VideoPlayer_PlayError(object sender, VideoLibrary.VideoPlayer.PlayErrorEventArgs e)
        {
            ExitFullScreen();
        }

        private void VideoPlayer_ToFullScreen(object sender, System.EventArgs e)
        {
            ToFullScreen();
        }

        private void VideoPlayer_ExitFullScreen(object sender, System.EventArgs e)
        {
            ExitFullScreen();
        }
    }
}
