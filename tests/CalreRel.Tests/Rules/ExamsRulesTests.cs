/*
 * Checks exam scoring on a one-section exam with two four-question lessons: one answer string is
 * read lesson by lesson in section order, each lesson's net takes away a third of its wrong
 * answers, and the score is the base plus each net times its lesson's weight.
 */
using System.Linq;
using CalreRel.Server;
using Xunit;

namespace CalreRel.Tests.Rules
{
    public class ExamsRulesTests
    {
        /// <summary>
        /// Weights are keyed by lesson id as text, so Türkçe weighs 2 and Matematik weighs 3.
        /// </summary>
        static OnlineExam Exam() => new OnlineExam
        {
            Id = 9,
            Sections = { new ExamSectionSeed { Id = 1, Lessons = { new ExamLessonSeed { LessonId = 1, Name = "Türkçe", Key = "ABCD" }, new ExamLessonSeed { LessonId = 2, Name = "Matematik", Key = "DCBA" } } } },
            ScoreTypes = { new ScoreTypeSeed { Id = 1, Name = "LGS", Base = 100, Weights = { ["1"] = 2, ["2"] = 3 } } },
        };

        [Fact]
        public void ThreeWrongAnswersCancelOneRightOneAndTheScoreWeighsEachLessonsNet()
        {
            // Türkçe: 1 right, 3 wrong -> net 0; Matematik: 3 right, 1 empty -> net 3.
            var (lessons, scores) = Api.Score(new State(), Exam(), "ADDAD BA");

            Assert.Equal(new[] { 0.0, 3.0 }, lessons.Select(l => l.Net));
            Assert.Equal((1, 3, 0), (lessons[0].Correct, lessons[0].Wrong, lessons[0].Empty));
            // 100 + 0 × 2 + 3 × 3 gives 109.
            Assert.Equal(100 + 0 * 2 + 3 * 3, scores.Single().Score);
        }
    }
}
