/*
 * Shows the optical form test page and, on its first appearance, hands the view model's test the
 * page's timer control with its status-change callback.
 */
namespace CalreRel.Core.Pages.Test
{
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using CalreRel.Core.ViewModels.Test;
    using Xamarin.Forms;

    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestOpticalFormPage : MvxContentPage<TestOpticalFormViewModel>
    {
        public TestOpticalFormPage()
        {
            _firstTime = true;

            InitializeComponent();

            // Clears the back-button text shown on pages pushed from this one.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            // OnAppearing runs each time the page becomes visible, so the flag stops the timer
            // wiring from repeating.
            if (_firstTime)
            {
                ViewModel.Test.Timer = timerCotrol;
                ViewModel.Test.Timer.TimerStatusChange = ViewModel.Test.TimerStatusChange;
                _firstTime = false;
            }

            base.OnAppearing();
        }
    }
}
