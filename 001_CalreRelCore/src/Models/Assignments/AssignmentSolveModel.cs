using System.Collections.Generic;
using CalreRel.Core.Models.OnlineExam;

namespace CalreRel.Core.Models.Assignments
{
    /// <summary>A student's answers to one assignment test; Duration is in seconds.</summary>
    public class AssignmentSolveModel
    {
        public int AssignmentId { get; set; }
        public int TestId { get; set; }
        public int StudentId { get; set; }
        public int Duration { get; set; }
        public List<UserAnswers> UserAnswers { get; set; } = new List<UserAnswers>();
    }
}
