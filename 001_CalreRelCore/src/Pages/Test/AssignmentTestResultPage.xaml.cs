/*
 * On its first appearance, the page gives its timer control to the view model's test object and
 * routes the timer's status-change callback to the test's handler.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentTestResultPage : MvxContentPage<AssignmentTestResultViewModel>
    {
        /// <summary>
        /// Set in the constructor and cleared after the first wiring, so a later OnAppearing does
        /// not assign the timer again.
        /// </summary>
        private bool _firstTime;

        public AssignmentTestResultPage()
        {
            _firstTime = true;
            InitializeComponent();

            // An empty title hides the back button text on pages pushed from this one.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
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
