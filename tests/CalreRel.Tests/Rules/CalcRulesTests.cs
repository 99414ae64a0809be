/*
 * Unit-tests the calculator and calendar view models directly, without the simulated phone. Fakes
 * stand in for navigation and the event service and record what is navigated with and which event
 * ids are deleted. Dialogs are read back through PhoneHooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Models.Events;
using LessonCoefficientModel = CalreRel.Core.Models.Exam.LessonCoefficientModel;
using ScoreTypeModel = CalreRel.Core.Models.Exam.ScoreTypeModel;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.CalculateScore;
using CalreRel.Core.ViewModels.Events;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xunit;

namespace CalreRel.Tests.Rules
{
    /// <summary>The score calculator's rules (net = correct - wrong / factor, score = base + net x
    /// coefficient per score type, counts bounded by the question count) and the calendar's refusal to
    /// delete the publisher's events.</summary>
    public class CalcRulesTests
    {
        /// <summary>Keeps what the view models navigate with.</summary>
        sealed class Navigation : IMvxNavigationService
        {
            /// <summary>
            /// Each navigation that carries a parameter appends it here, which is how the
            /// calculator's result reaches the test. Navigation without a parameter and closing
            /// record nothing.
            /// </summary>
            public readonly List<object> Parameters = new();
            public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel => Task.FromResult(true);
            public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel { Parameters.Add(param); return Task.FromResult(true); }
            public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel { Parameters.Add(param); return Task.FromResult(default(TResult)); }
            public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default) => Task.FromResult(true);
            public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default) => Task.FromResult(true);
        }

        sealed class Events : IUserEventService
        {
            /// <summary>
            /// Holds the ids passed to DeleteEvent, so a refused delete leaves it empty. The other
            /// members return empty lists or "1" and are not checked.
            /// </summary>
            public readonly List<int> Deleted = new();
            public Task<HttpResponseMessage> DeleteEvent(int eventId) { Deleted.Add(eventId); return Task.FromResult(new HttpResponseMessage()); }
            public Task<MvxObservableCollection<UserEvent>> GetEventsOfSpecialDate(DateTime startDate, DateTime endDate) => Task.FromResult(new MvxObservableCollection<UserEvent>());
            public Task<string> SaveEventToApi(UserEvent userEvent) => Task.FromResult("1");
            public Task<MvxObservableCollection<UserEvent>> GetUserLastEvents() => Task.FromResult(new MvxObservableCollection<UserEvent>());
            public Task<string> UpdateUserEvent(UserEvent userEvent) => Task.FromResult("1");
        }

        /// <summary>
        /// Builds a lesson from (score type id, coefficient) pairs. For example, (1, 2) weights the
        /// lesson's net by 2 for score type 1.
        /// </summary>
        static TryingExamLessonModel Lesson(string name, int questions, params (int type, double coefficient)[] coefficients) => new TryingExamLessonModel
        {
            Name = name, QuestionCount = questions,
            Coefficients = coefficients.Select(c => new LessonCoefficientModel { ScoreTypeModelId = c.type, Coefficient = c.coefficient }).ToList(),
        };

        [Fact]
        public void EachScoreTypeAddsTheLessonsNetsTimesTheirCoefficientsToItsBase()
        {
            var math = Lesson("Matematik", 40, (1, 2));   // no coefficient for type 2: weight 1
            var science = Lesson("Fen", 20, (1, 1), (2, 3));
            var navigation = new Navigation();
            var vm = new CalculateViewModel(navigation);
            vm.Prepare(new CalculateScoreModel
            {
                ExamId = 7,
                ScoreTypes = new List<ScoreTypeModel>
                {
                    new ScoreTypeModel { ScoreTypeId = 1, Name = "A", BaseScore = 100, FactorConstant = 4 },
                    new ScoreTypeModel { ScoreTypeId = 2, Name = "B", BaseScore = 0, FactorConstant = 0 },   // wrong answers cost nothing
                },
                Sections = new List<TryingExamSectionModel> { new TryingExamSectionModel { Lessons = new List<TryingExamLessonModel> { math, science } } },
            });
            // The text properties are what the entries bind to, and they are parsed into the
            // counts the calculation reads, as the limit test below shows.
            math.TrueAnswerCountText = "10"; math.WrongAnswerCountText = "4";
            science.TrueAnswerCountText = "2"; science.WrongAnswerCountText = "12";

            // Running the command navigates to the result with a UserExamResult, which the fake
            // navigation captures.
            vm.CalculateScoreCommand.Execute(null);

            var result = Assert.IsType<UserExamResult>(Assert.Single(navigation.Parameters));
            // The calculator's ExamId is carried over as the result's TryingExamCategoryId.
            Assert.Equal(7, result.TryingExamCategoryId);
            // A: 100 + (10 - 4/4) x 2 + (2 - 12/4) x 1 = 117 (a negative net lowers the score); B: 10 x 1 + 2 x 3 = 16.
            Assert.Equal(new[] { ("A", 117d), ("B", 16d) }, result.UserScores.Select(s => (s.ScoreTypeName, s.Score)));
            Assert.Equal(new[] { ("Matematik", 10, 4), ("Fen", 2, 12) },
                result.UserLessonStatistics.Select(l => (l.LessonName, l.CorrectAnswerCount, l.WrongAnswerCount)));
        }

        [Fact]
        public void ACountThatWouldPassTheQuestionCountIsDroppedWithTheAppsMessage()
        {
            PhoneHooks.Reset();
            var lesson = Lesson("Türkçe", 20);
            lesson.TrueAnswerCountText = "15";
            lesson.WrongAnswerCountText = "10";

            // The 15 correct answers are accepted. Adding 10 wrong would make 25 answers out of 20
            // questions, so the wrong count stays 0 and the limit message is shown.
            Assert.Equal(15, lesson.TrueAnswerCount);
            Assert.Equal(0, lesson.WrongAnswerCount);
            Assert.Contains(PhoneHooks.Open, d => d.Message == "Toplam soru sayısı en fazla 20 olabilir.");
        }

        [Fact]
        public void ThePublishersEventIsNotDeleted()
        {
            PhoneHooks.Reset();
            var events = new Events();
            var vm = new EventsViewModel(new Navigation(), events);

            // IsApiEvent marks the event as served by the publisher. The view model refuses it
            // before calling the service, so Deleted stays empty and the refusal dialog opens.
            vm.DeleteEventCommand.Execute(new UserEventAppModel { Id = 4, IsApiEvent = true });

            Assert.Empty(events.Deleted);
            Assert.Contains(PhoneHooks.Open, d => d.Message == "Bu etkinlik sizin tarafınızdan oluşturulmadığı için silemezsiniz.");
        }
    }
}
