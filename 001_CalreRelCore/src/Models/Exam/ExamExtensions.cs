/*
 * Rebuilds every question of an exam attempt as a new QuestionModel built with the exam's
 * ChoiceCount, copying the stored question data over it. Questions are numbered per section and
 * collected into each section's own Questions list, in lesson order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreRel.Core.Models.Exam
{
    public static class ExamExtensions
    {
        public static async Task CreateQuestionOptions(this TryingExamModel exam)
        {
            foreach (var section in exam.Sections)
            {
                // Numbering restarts at 1 for each section and runs on across its lessons; for
                // example, lessons with 3 and 2 questions get numbers 1 to 5.
                var index = 1;
                foreach (var lesson in section.Lessons)
                {
                    for (int i = 0; i < lesson.Questions.Count; i++)
                    {
                        // The initializer reads the old entry at index i before the new object
                        // replaces it, so each copied field comes from the original question.
                        lesson.Questions[i] = new QuestionModel(exam.ChoiceCount, false, null)
                        {
                            LessonId = lesson.LessonId,
                            SectionId = section.SectionId,
                            SectionName = section.Name,
                            LessonName = lesson.Name,
                            CorrectAnswer = lesson.Questions[i].CorrectAnswer,
                            QuestionId = lesson.Questions[i].QuestionId,
                            QuestionNumber = index,
                            SolutionImageUrl = lesson.Questions[i].SolutionImageUrl,
                            SolutionType = lesson.Questions[i].SolutionType,
                            QuestionImageUrl = lesson.Questions[i].QuestionImageUrl,
                            OptionsCount =lesson.Questions[i].OptionsCount,
                            SolutionVideoLink =lesson.Questions[i].SolutionVideoLink,
                            VideoMp4Link =lesson.Questions[i].VideoMp4Link
                        };
                        index++;
                    }
                    // section.Questions is not cleared here, so questions already in it stay ahead
                    // of these.
                    section.Questions.AddRange(lesson.Questions);
                }

            }
            // Awaits an already completed task, so the method runs to completion synchronously.
            await Task.CompletedTask;
        }
    }
}
