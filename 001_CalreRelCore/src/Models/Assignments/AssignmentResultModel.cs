using System;
using System.Collections.Generic;
using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Models.Assignments
{
    /// <summary>A student's result for one assignment test, with each question's answer.</summary>
    public class AssignmentResultModel
    {
        public string UserTitle { get; set; }
        public string ClassRoomName { get; set; }
        public string AssignmentName { get; set; }
        public string TestName { get; set; }
        public DateTime? CompleteDate { get; set; }
        public int CorrectAnswerCount { get; set; }
        public int WrongAnswerCount { get; set; }
        public int NullAnswerCount { get; set; }
        public List<StudentHomeWorkResultTestAnswerModel> TestQuestions { get; set; } = new List<StudentHomeWorkResultTestAnswerModel>();
    }

    /// <summary>
    /// One answered question of a homework result; the answer text, colour and icon come from
    /// UserAnswer.
    /// </summary>
    public class StudentHomeWorkResultTestAnswerModel : UserAnswer
    {
    }
}
