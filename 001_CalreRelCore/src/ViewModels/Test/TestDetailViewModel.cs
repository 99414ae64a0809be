/*
 * View model for the detail screen of one test. It gets the test from Prepare or from an
 * "itemadded" messaging-center message, keeps it in Test, and exposes commands that navigate from
 * it. The commands open the optical answer form and then close this screen, show one question's
 * solution, open the solution picker, or load and show the saved result. Every command reads Test,
 * so a test must be set before any command runs.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    public class TestDetailViewModel : BaseViewModel<TestModel>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ITestService _testService;

        public TestDetailViewModel(IMvxNavigationService navigationService,
            ITestService testService)
        {
            _navigationService = navigationService;
            _testService = testService;
            // A null source filter means a TestCompletedMessage from any sender replaces the shown
            // test. The subscription is keyed to this instance.
            MessagingCenter.Subscribe<TestCompletedMessage>(this, "itemadded", OnTestCompletedMessage, null);
        }

        void OnTestCompletedMessage(TestCompletedMessage testCompleted)
        {
            var test = testCompleted.Test;
            Test = test;
            RaisePropertyChanged(() => Test);
        }

        private TestModel _test;
        public TestModel Test
        {
            get { return _test; }
            set
            {
                // Setting the same model again raises no change notification.
                if (object.Equals(_test, value))
                    return;

                _test = value;
                RaisePropertyChanged(() => Test);
            }
        }


        public override void Prepare(TestModel model)
        {
            Test = model;
        }

        public System.Windows.Input.ICommand OpenTestOpticalFormCommand
        {
            get
            {
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading(T("examdetailviewmodel_loading_examloading"), null, null, true))
                    {
                        // Options are built on the model before it is handed to the form.
                        Test.CreateQuestionOptions();
                        // Close is chained after Navigate completes, so this screen closes only
                        // once the form has been opened. The loading dialog is disposed when that
                        // chain finishes.
                        await _navigationService.Navigate<TestOpticalFormViewModel, TestModel>(Test).ContinueWith(res =>
                        {
                            return _navigationService.Close(this);
                        });
                    }
                });
            }
        }

        public System.Windows.Input.ICommand ShowSolutionCommand
        {
            get
            {
                return new Command<QuestionModel>(async question =>
                {
                    // A question without a solution is ignored, with no navigation and no message.
                    if (!question.HasSolution)
                        return;

                    // The whole question list goes with the tapped question, not that question
                    // alone.
                    var data = new Tuple<List<QuestionModel>, QuestionModel>(Test.Questions, question);
                    await _navigationService.Navigate<SolutionViewModel, Tuple<List<QuestionModel>, QuestionModel>>(data);


                });
            }
        }

        public System.Windows.Input.ICommand OpenTestSolutionsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Only the title, start page and id are passed to the picker, not the full
                    // test.
                    var model = new SolutionTestModel
                    {
                        TestName = Test.Title,
                        StartPage = Test.StartPageNumber,
                        TestId = Test.Id
                    };
                    using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true, MaskType.Gradient))
                    {
                        await _navigationService.Navigate<QuestionPickerViewModel, SolutionTestModel>(model);
                    }
                });
            }
        }

        public System.Windows.Input.ICommand ShowTestResultCommand
        {
            get
            {
                return new Command(async test =>
                {
                    // With no TestResultId the command does nothing. Otherwise the result is
                    // fetched and passed, paired with the test, to the result screen.
                    if (Test.TestResultId.HasValue)
                        await _testService.GetTestResultAsync(Test.TestResultId.Value).ContinueWith(next =>
                        {
                            var data = new Tuple<TestModel, UserTestResultModel>(Test, next.Result);
                            return _navigationService.Navigate<TestResultViewModel, Tuple<TestModel, UserTestResultModel>>(data);
                        });
                });
            }
        }

    }
}
