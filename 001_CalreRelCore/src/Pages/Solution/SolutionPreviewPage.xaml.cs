/*
 * Code-behind for a page that previews a solution with an embedded video player. On the first
 * appearance it gives the view model a callback that stops playback when the new solution has its
 * NoSolution flag set. Video player events switch between a full-screen layout and the normal one.
 * Full screen hides the status bar, navigation bar and pager grid, and exit, completion or error
 * restores them.
 */
using CalreRel.Core.VideoLibrary;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Solution
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class SolutionPreviewPage : MvxContentPage<ViewModels.Solution.SolutionPreviewViewModel>
    {
        /// <summary>
        /// Set in the constructor and cleared after the first OnAppearing, so the callback is
        /// assigned once even if the page reappears.
        /// </summary>
        private bool _firstTime;

        public SolutionPreviewPage()
        {
            _firstTime = true;
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_firstTime)
            {
                return;
            }
            // Plain assignment, so this replaces any callback the view model already held.
            ViewModel.OnSolutionChange = (solution) =>
            {
                if (solution.NoSolution)
                {
                    videoPlayer.Stop();
                }
            };

            _firstTime = false;
        }

        void ToFullScreen()
        {
            DependencyService.Get<IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
            gridPager.IsVisible = false;
            // A bottom padding of -10 pushes the grid past the page's lower edge, and
            // ExitFullScreen puts back a uniform padding of 5.
            mainGrid.Padding = new Thickness(0, 0, 0, -10);
        }

        void ExitFullScreen()
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
            gridPager.IsVisible = true;
            mainGrid.Padding = 5;
        }

        void VideoPlayer_PlayCompletion(object sender, EventArgs e)
        {
            // Completion and errors leave full screen too, so the bars and pager come back without
            // user action.
            ExitFullScreen();
        }

        void VideoPlayer_PlayError(object sender, VideoPlayer.PlayErrorEventArgs e)
        {
            ExitFullScreen();
        }

        void VideoPlayer_ToFullScreen(object sender, EventArgs e)
        {
            ToFullScreen();
        }

        void VideoPlayer_ExitFullScreen(object sender, EventArgs e)
        {
            ExitFullScreen();
        }
    }
}
