/*
 * Shows a question list handed in by navigation and returns the question the user taps to
 * whichever caller opened it. Navigation delivers a tuple to Prepare, which fills the bound
 * properties; either command then closes the view model, with or without a result.
 */
using CalreRel.Core.Models.Exam;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    /// <summary>
    /// The parameter tuple holds the question list, the current question and the title. The result
    /// type is QuestionModel.
    /// </summary>
    public class TestSelectQuestionViewModel : BaseViewModel<System.Tuple<ObservableCollection<QuestionModel>, QuestionModel, string>, QuestionModel>
    {


        public TestSelectQuestionViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        #region ICOMMANDS

        #region QuestionSelectedCommand
        /// <summary>
        /// The getter builds a new Command on every read. A tap closes this view model and passes
        /// the tapped question back as the navigation result.
        /// </summary>
        public ICommand QuestionSelectedCommand => new Command<QuestionModel>(async(selectedQuestion) =>
        {
            await _navigationService.Close(this, selectedQuestion);
        });
        #endregion

        #region CloseCommand
        public ICommand CloseCommand => new Command(async () =>
        {
            // Closing without a value returns no selected question to the caller.
            await _navigationService.Close(this);
        });
        #endregion

        #endregion

        #region PROPIEDADES

        #region TestTitle
        private string _exam;
        public string TestTitle
        {
            get => _exam;
            set => SetProperty(ref _exam, value);
        }
        #endregion

        #region Question
        private QuestionModel _question;
        /// <summary>
        /// The new modifier hides an inherited member of the same name.
        /// </summary>
        public new QuestionModel Question
        {
            get => _question;
            set => SetProperty(ref _question, value);
        }
        #endregion

        #region Questions
        private ObservableCollection<QuestionModel> _questions;
        public ObservableCollection<QuestionModel> Questions
        {
            get => _questions;
            set => SetProperty(ref _questions, value);
        }
        #endregion

        #endregion

        public override void Prepare(Tuple<ObservableCollection<QuestionModel>, QuestionModel, string> param)
        {
            // A null tuple would throw here.
            Questions = param.Item1;
            Question = param.Item2;
            TestTitle = param.Item3;
        }
    }
}
