/*
 * Modal page showing the exam's question list; each time it appears, the list is centered on the
 * view model's current question.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class ExamSelectQuestionPage : MvxContentPage<ExamSelectQuestionViewModel>
    {
        public ExamSelectQuestionPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            // This runs on every appearance, not only the first, and jumps without animation so
            // the list opens already positioned on ViewModel.Question.
            flowListView.FlowScrollTo(ViewModel.Question, ScrollToPosition.Center, false);
            await Task.CompletedTask;
        }
    }
}
