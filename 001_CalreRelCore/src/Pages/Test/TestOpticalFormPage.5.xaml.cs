/*
 * Hands the page's timer control to the view model's test on first appearance and sends the
 * timer's status changes to that test's handler.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.Helpers;
using CalreRel.Core.ViewModels.Test;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Test
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestOpticalFormPage : MvxContentPage<TestOpticalFormViewModel>
    {
        /// <summary>
        /// OnAppearing runs each time the page reappears, so this flag limits the timer hookup to
        /// one run.
        /// </summary>
        private bool _firstTime;

        public TestOpticalFormPage()
        {
            _firstTime = true;
            InitializeComponent();

            // Pages pushed from here show a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                this.ViewModel.Test.Timer = this.timerCotrol;
                this.ViewModel.Test.Timer.TimerStatusChange = this.ViewModel.Test.TimerStatusChange;
                _firstTime = false;
            }

            base.OnAppearing();
        }
    }
}
