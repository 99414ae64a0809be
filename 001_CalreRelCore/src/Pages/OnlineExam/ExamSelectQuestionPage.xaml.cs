/*
 * Modal page for ExamSelectQuestionViewModel that, each time it appears, scrolls its flow list to
 * the view model's current question.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class ExamSelectQuestionPage : MvxContentPage<ExamSelectQuestionViewModel>
    {
        public ExamSelectQuestionPage()
        {
            // Builds the XAML-declared controls, including flowListView, which OnAppearing needs.
            InitializeComponent();
        }


        protected override async void OnAppearing()
        {
            // Centers the current question without animation, so the list opens at that question
            // rather than scrolling to it in view.
            flowListView.FlowScrollTo(ViewModel.Question, ScrollToPosition.Center, animated: false);
            await Task.CompletedTask;
        }
    }
}
