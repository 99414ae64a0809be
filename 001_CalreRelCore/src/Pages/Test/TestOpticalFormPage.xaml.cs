/*
 * Page for a test view model that, on its first appearance, hands the page's timer control to the
 * view model's Test object and routes the timer's status changes to that object's handler.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestOpticalFormPage : MvxContentPage<TestOpticalFormViewModel>
    {
        /// <summary>
        /// Keeps the timer wiring to one run, since OnAppearing fires again each time the page
        /// reappears.
        /// </summary>
        private bool _firstTime;

        public TestOpticalFormPage()
        {
            _firstTime = true;
            InitializeComponent();
            // Pages pushed on top of this one show an empty back-button title.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                // timerCotrol is the element named in the XAML, which exists once
                // InitializeComponent has run.
                ViewModel.Test.Timer = timerCotrol;
                ViewModel.Test.Timer.TimerStatusChange = ViewModel.Test.TimerStatusChange;
                _firstTime = false;
            }
            base.OnAppearing();
        }
    }
}
