using System.Collections.Generic;

namespace CalreRel.Core.Models.CalculateScore
{
    /// <summary>
    /// A section of an exam type in the score calculator, with the lessons whose correct and wrong
    /// counts the user enters.
    /// </summary>
    public class TryingExamSectionModel
    {
        public string Name { get; set; }

        public int SectionId { get; set; }

        public List<TryingExamLessonModel> Lessons { get; set; }
    }
}
