/*
 * A page shown inside a navigation page that, on its first appearance, gives its timer control to
 * the view model and routes the timer's status-change callback to the view model's handler.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamOpticalFormPage : MvxContentPage<ExamOpticalFormViewModel> {
        private bool _firstTime;

        public ExamOpticalFormPage() {
            _firstTime = true;
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing() {
            // OnAppearing runs each time the page reappears, so this flag keeps the wiring to a
            // single run.
            if (_firstTime) {
                ViewModel.Timer = timerCotrol;
                ViewModel.Timer.TimerStatusChange = ViewModel.TimerStatusChange;
                _firstTime = false;
            }
            base.OnAppearing();
        }
    }
}
