/*
 * Ties the page chrome to screen shape: a layout wider than tall hides the status bar and
 * navigation bar, and any other shape shows both. The video player's events drive the same two
 * helpers, so finished or failed playback restores the chrome, while the player's own full-screen
 * requests switch it.
 */
using System;
using CalreRel.Core.VideoLibrary;
using CalreRel.Core.ViewModels.VideoLessons;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.VideoLessons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ViewVideoPage : MvxContentPage<ViewVideoViewModel>
    {
        public ViewVideoPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Equal width and height counts as portrait and leaves full screen. A later size
            // allocation overrides whatever a player event set.
            if (width > height)
                ToFullScreen();
            else
                ExitFullScreen();
        }

        private void ToFullScreen()
        {
            // The status bar is hidden through the IStatusBar implementation that
            // DependencyService resolves.
            DependencyService.Get<IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void ExitFullScreen()
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
        }
        
        private void VideoPlayer_PlayCompletion(object sender, EventArgs e)
        {
            ExitFullScreen();
        }

        private void VideoPlayer_PlayError(object sender, VideoPlayer.PlayErrorEventArgs e)
        {
            ExitFullScreen();
        }

        private void VideoPlayer_ToFullScreen(object sender, EventArgs e)
        {
            ToFullScreen();
        }

        private void VideoPlayer_ExitFullScreen(object sender, EventArgs e)
        {
            ExitFullScreen();
        }
    }
}
