/*
 * Turns a test and a user's result for it into bindable state, and draws a bar chart of the
 * correct, wrong and unanswered counts. Prepare fills Test, Result and Book from the navigation
 * parameter and builds the chart. ShowSolutionCommand reads Test, which Prepare sets: it either
 * opens the solution view for the tapped answer's question or shows an alert. CloseCommand closes
 * this view model through the navigation service.
 */
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Input;


using Xamarin.Forms;

using CalreRel.Core.Models.Books;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using Microcharts;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Acr.UserDialogs;
using Entry = Microcharts.Entry;

namespace CalreRel.Core.ViewModels.Test
{
    public class TestResultViewModel : BaseViewModel<Tuple<TestModel, UserTestResultModel>>
    {
        public TestResultViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private UserTestResultModel _result;
        public UserTestResultModel Result
        {
            get { return _result; }
            set
            {
                // The static Equals check means assigning the current value again raises no
                // PropertyChanged notification.
                if (Equals(_result, value))
                    return;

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
                    return;

                _resultChart = value;
                RaisePropertyChanged(() => ResultChart);
            }
        }

        private TestModel _test;
        public TestModel Test
        {
            get { return _test; }
            set
            {
                if (Equals(_test, value))
                    return;

                _test = value;
                RaisePropertyChanged(() => Test);
            }
        }

        private BookModel _book;
        public BookModel Book
        {
            get { return _book; }
            set
            {
                if (Equals(_book,value))
                    return;

                _book = value;
                RaisePropertyChanged(() => Book);
            }
        }

        /// <summary>
        /// Item1 is the test and Item2 is the user's result; Book is taken from the test rather
        /// than passed in.
        /// </summary>
        public override void Prepare(Tuple<TestModel, UserTestResultModel> model)
        {
            Test = model.Item1;
            Result = model.Item2;
            Book = Test.Book;

            // Three entries in a fixed order (correct, wrong, unanswered); each bar height is the
            // count cast to float, and its value label is the same count as text.
            List<Entry> entries = new List<Entry>();
            entries.AddRange(new List<Entry>()
            {
                new Entry((float) Result.CorrectAnswerCount)
                {
                    Label = T("examresultpage_label_correctanswercount"),
                    ValueLabel = $"{Result.CorrectAnswerCount}",
                    Color = AppColors.TrueQuestionColor.ToSKColor()
                },
                new Entry((float) Result.WrongAnswerCount)
                {
                    Label = T("examresultpage_label_wronganswercount"),
                    ValueLabel = $"{Result.WrongAnswerCount}",
                    Color = AppColors.WrongQuestionColor.ToSKColor()
                },
                new Entry((float) Result.NullAnswerCount)
                {
                    Label = T("examresultpage_label_nullanswercount"),
                    ValueLabel = $"{Result.NullAnswerCount}",
                    Color = AppColors.NullQuestionColor.ToSKColor()
                }
            });

            // MaxValue is the question count, so bars scale against the whole test, not the
            // largest count: with 20 questions and 15 correct, the correct bar reaches three
            // quarters of full height. SKColors.Empty leaves the background transparent.
            ResultChart = new BarChart
            {
                Entries = entries,
                LabelTextSize = 30,
                BackgroundColor = SKColors.Empty,
                MaxValue = Result.QuestionCount
            };
        }

        public ICommand ShowSolutionCommand
        {
            get
            {
                // The getter builds a new Command on each read, so every binding gets its own
                // instance.
                return new Command<UserAnswer>(async userAnswer =>
                {
                    // Takes the first question whose QuestionId matches the tapped answer; no
                    // match yields null and falls to the alert.
                    var firstQuestion = Test.Questions.FirstOrDefault(c => c.QuestionId == userAnswer.QuestionId);
                    if (firstQuestion != null && firstQuestion.HasSolution)
                    {
                        // The solution view gets the whole question list plus the selected
                        // question, so it has every question and knows which one to show.
                        var param = new Tuple<List<QuestionModel>, QuestionModel>(Test.Questions, firstQuestion);
                        await _navigationService.Navigate<SolutionViewModel, Tuple<List<QuestionModel>, QuestionModel>>(param);
                    }
                    else
                    {
                        // Covers both an unmatched question and one without a solution: a
                        // localized message, no title and fixed button text.
                        await UserDialogs.Instance.AlertAsync(T("testresultviewmodel_alert_nosolutionforthisquestion"), null, "Tamam");
                    }
                });
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Closes this view model.
                    await _navigationService.Close(this);
                });
            }
        }
    }
}
