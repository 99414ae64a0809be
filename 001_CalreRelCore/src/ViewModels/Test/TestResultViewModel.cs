/*
 * Shows a finished test's score and lets the user open each question's image or solution.
 * MvvmCross passes the test and the user's result as a pair to Prepare, which stores them and
 * builds a three-bar chart of correct, wrong and unanswered counts. Commands then use the
 * navigation service and the book service to open question images or solutions, close the screen,
 * or open the result report in the browser.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using Microcharts;
using MvvmCross.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    public class TestResultViewModel : BaseViewModel<Tuple<TestModel, UserTestResultModel>>
    {
        /// <summary>
        /// Used only to load a question's solution when the user picks the solution option.
        /// </summary>
        private IBookService _bookService;
        private ITestService _testService;


        /// <summary>
        /// Stores the navigation service in the field the commands use to navigate and close this
        /// view model.
        /// </summary>
        public TestResultViewModel(IMvxNavigationService navigationService, IBookService bookService,
            ITestService testService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
            _testService = testService;
        }

        private UserTestResultModel _result;

        public UserTestResultModel Result
        {
            get { return _result; }
            set
            {
                // Skips the change notification when the same instance is assigned again, so bound
                // views do not refresh for nothing.
                if (Equals(_result, value))
                {
                    return;
                }

                _result = value;
                RaisePropertyChanged(() => Result);
            }
        }

        private Chart _resultChart;

        public Chart ResultChart
        {
            get { return _resultChart; }
            set
            {
                if (Equals(_resultChart, value))
                {
                    return;
                }

                _resultChart = value;
                RaisePropertyChanged(() => ResultChart);
            }
        }

        private TestModel _testModel;

        public TestModel Test
        {
            get { return _testModel; }
            set
            {
                if (Equals(_testModel, value))
                {
                    return;
                }

                _testModel = value;
                RaisePropertyChanged(() => Test);
            }
        }

        /// <summary>
        /// Both the tuple and its second item must be non-null, because Result is read right away
        /// to build the chart entries.
        /// </summary>
        public override void Prepare(Tuple<TestModel, UserTestResultModel> model)
        {
            Test = model.Item1;
            Result = model.Item2;

            // The bars appear in this order, each with its localized label and its own color for
            // the bar and the value text.
            List<ChartEntry> entries = new List<ChartEntry>();
            entries.AddRange(new List<ChartEntry>()
            {
                new ChartEntry(Result.CorrectAnswerCount)
                {
                    Label = T("examresultpage_label_correctanswercount"),
                    ValueLabel = Result.CorrectAnswerCount.ToString(),
                    Color = AppColors.TrueQuestionColor.ToSKColor(),
                    ValueLabelColor = AppColors.TrueQuestionColor.ToSKColor()
                },
                new ChartEntry(Result.WrongAnswerCount)
                {
                    Label = T("examresultpage_label_wronganswercount"),
                    ValueLabel = Result.WrongAnswerCount.ToString(),
                    Color = AppColors.WrongQuestionColor.ToSKColor(),
                    ValueLabelColor = AppColors.WrongQuestionColor.ToSKColor()
                },
                new ChartEntry(Result.NullAnswerCount)
                {
                    Label = T("examresultpage_label_nullanswercount"),
                    ValueLabel = Result.NullAnswerCount.ToString(),
                    Color = AppColors.NullQuestionColor.ToSKColor(),
                    ValueLabelColor = AppColors.NullQuestionColor.ToSKColor()
                }
            });

            // MaxValue fixes the top of the scale at the total question count, not the largest
            // bar, so with 20 questions and 15 correct the correct bar fills three quarters of the
            // height.
            ResultChart = new BarChart()
            {
                Entries = entries,
                LabelTextSize = 30,
                BackgroundColor = SKColor.Empty,
                MaxValue = (float) Result.QuestionCount
            };
        }

        /// <summary>
        /// Each read of the property builds a new Command, which takes the tapped UserAnswer as its
        /// parameter.
        /// </summary>
        public ICommand ShowSolutionCommand
        {
            get
            {
                return new Command<UserAnswer>(async (userAnswer) =>
                {
                    // Only questions that have a solution get the action sheet with image,
                    // solution and cancel options; others go straight to the question image.
                    if (userAnswer.HasSolution)
                    {
                        ActionSheetConfig actionSheetConfig = new ActionSheetConfig();
                        actionSheetConfig.SetTitle("");
                        actionSheetConfig.Add("Soru Resmini Görüntüle", async () =>
                        {
                            await _navigationService.Navigate<QuestionImageViewModel, int>(userAnswer.QuestionId);
                        });
                        actionSheetConfig.SetCancel("İptal");
                        actionSheetConfig.Add("Çözümü Görüntüle", async () =>
                        {
                            // The solution is fetched only when that option is chosen, so nothing
                            // is loaded for answers the user never opens.
                            Models.Solution.SolutionModel solution =
                                await _bookService.GetQSolution(userAnswer.QuestionId);
                            // A video solution wins over an image solution when both exist; both
                            // screens get the solution paired with 0 as the tuple's first item.
                            if (solution.IsVideoApproved)
                            {
                                await _navigationService.Navigate<VideoSolutionViewModel,
                                    Tuple<int, Models.Solution.SolutionModel>>(
                                    new Tuple<int, Models.Solution.SolutionModel>(0, solution));
                            }
                            else if (solution.HasImageSolution)
                            {
                                await _navigationService.Navigate<ImageSolutionViewModel,
                                    Tuple<int, Models.Solution.SolutionModel>>(
                                    new Tuple<int, Models.Solution.SolutionModel>(0, solution));
                            }
                            else
                            {
                                // When neither kind of solution is published, a toast is shown and
                                // the user stays on this page.
                                Acr.UserDialogs.UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
                            }
                        });
                        // The sheet is shown without awaiting, so the command ends at once and the
                        // chosen option's handler runs later.
                        Acr.UserDialogs.UserDialogs.Instance.ActionSheet(actionSheetConfig);
                    }
                    else
                    {
                        await _navigationService.Navigate<QuestionImageViewModel, int>(userAnswer.QuestionId);
                    }

                    await Task.CompletedTask;
                });
            }
        }

        public ICommand CloseCommand
        {
            // Closes this view model through the navigation service, returning to the screen that
            // opened it.
            get { return new Command(async () => await _navigationService.Close(this)); }
        }

        public ICommand TestResultReportCommand
        {
            // Opens the result's report URL with Xamarin.Essentials, so Result must be set first,
            // which Prepare does.
            get { return new Command(async () => { await Xamarin.Essentials.Browser.OpenAsync(Result.ResultReportUrl); }); }
        }
    }
}
