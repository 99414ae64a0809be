/*
 * Shows a question's solution through its view model and manages a video player inside it. When
 * the view model reports a solution change to a question with no solution, playback stops. Video
 * events switch the layout: going full screen hides the status bar, navigation bar and pager,
 * while completion, an error or an explicit exit restores them.
 */
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core;
using CalreRel.Core.Helpers;
using CalreRel.Core.VideoLibrary;
using System;

namespace CalreRel.Core.Pages.Solution
{
    [MvxMasterDetailPagePresentation(
          MasterDetailPosition.Detail,
          Position = MasterDetailPosition.Detail,
          WrapInNavigationPage = true,
          NoHistory = false)]
    public partial class SolutionPage : MvxContentPage<SolutionViewModel>
    {
        /// <summary>
        /// Ensures the view model callback is attached only on the first appearance, not each time
        /// the page reappears.
        /// </summary>
        private bool _firstTime;

        public SolutionPage()
        {
            _firstTime = true;
            InitializeComponent();
            // An empty title means pages pushed above this one show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_firstTime)
                return;
            ViewModel.OnSolutionChange = (question) =>
            {
                if (!question.HasSolution)
                    videoPlayer.Stop();
            };
            _firstTime = false;
        }

        private void ToFullScreen()
        {
            DependencyService.Get<IStatusBar>().HideStatusBar();
            NavigationPage.SetHasNavigationBar(this, false);
            gridPager.IsVisible = false;
            // The negative bottom padding extends the content 10 units past the bottom edge while
            // in full screen.
            mainGrid.Padding = new Thickness(0, 0, 0, -10);
        }

        private void ExitFullScreen()
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            NavigationPage.SetHasNavigationBar(this, true);
            gridPager.IsVisible = true;
            // Restores an even padding of 5 on every side.
            mainGrid.Padding = 5;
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
