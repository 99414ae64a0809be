/*
 * Gives the view model the page's timer control on the page's first appearance only, and routes
 * the timer's status changes to the view model's handler; later appearances reuse that wiring.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.Forms;
using CalreRel.Core.Common;
using CalreRel.Core.Controls;
using Acr.UserDialogs;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamOpticalFormPage : MvxContentPage<ExamOpticalFormViewModel>
    {

        /// <summary>
        /// Stays true until the first OnAppearing, so the timer is not handed over again when the
        /// page reappears.
        /// </summary>
        private bool _firstTime;
        public ExamOpticalFormPage()
        {
            _firstTime = true;
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                ViewModel.Timer = timerCotrol;
                // This must follow the assignment above, since the callback is set through
                // ViewModel.Timer.
                ViewModel.Timer.TimerStatusChange = ViewModel.TimerStatusChange;
                _firstTime = false;
            }
            base.OnAppearing();
        }

    }
}
