/*
 * Switches this modal solution page in and out of a full-screen video view. The video-player
 * handlers route into two helpers: one hides the status bar and navigation bar, the other shows
 * both again. Completion and error are treated like an explicit exit, so the page's bars return
 * whenever playback ends.
 */
using CalreRel.Core.VideoLibrary;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Solution
{
    [MvxModalPresentation()]
    public partial class QSolutionPage : MvxContentPage<QSolutionViewModel>
    {
        public QSolutionPage()
        {
            InitializeComponent();
            // An empty title here makes any page pushed on top of this one show a back button with
            // no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        void ToFullScreen()
        {
            // The status bar is hidden through whichever platform implementation of IStatusBar the
            // DependencyService resolves.
            DependencyService.Get<IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void ExitFullScreen()
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
        }

        void VideoPlayer_PlayCompletion(object sender, EventArgs e)
        {
            ExitFullScreen();
        }

        /// <summary>
        /// The error details are ignored; only the page's bars are restored.
        /// </summary>
        void VideoPlayer_PlayError(object sender, VideoPlayer.PlayErrorEventArgs e)
        {
            ExitFullScreen();
        }

        void VideoPlayer_ToFullScreen(object sender, System.EventArgs e)
        {
            ToFullScreen();
        }

        void VideoPlayer_ExitFullScreen(object sender, System.EventArgs e)
        {
            ExitFullScreen();
        }
    }
}
