/*
 * Shows the exam optical form in a navigation page and, on first appearance only, hands the page's
 * timer control to the view model's exam with the exam's status-change handler attached.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Exam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamOpoticalFormPage : MvxContentPage<ViewModels.Exam.ExamOpticalFormViewModel>
    {
        /// <summary>
        /// Keeps the timer wiring to one run, since OnAppearing fires again whenever the page comes
        /// back into view.
        /// </summary>
        private bool _firstTime;


        public ExamOpoticalFormPage()
        {
            _firstTime = true;
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                this.ViewModel.Exam.Timer = this.timerCotrol;
                this.ViewModel.Exam.Timer.TimerStatusChange = this.ViewModel.Exam.TimerStatusChange;

                _firstTime = false;
            }
            base.OnAppearing();
        }
    }
}
