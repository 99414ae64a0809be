using System;
using System.Collections.Generic;
using CalreRel.Core.Enums;

namespace CalreRel.Core.Models.Assignments
{
    /// <summary>
    /// An assignment as listed for the user; GetAssignmentWithContents also fills Contents. For a
    /// student StudentId is that student, and the flags tell whether it can be solved now.
    /// </summary>
    public class AssignmentApiModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int StudentId { get; set; }
        public bool CanSolvable { get; set; }
        public bool InProgress { get; set; }
        public string ReportLink { get; set; }
        public List<AssignmentApiContentModel> Contents { get; set; } = new List<AssignmentApiContentModel>();
    }

    /// <summary>One test of an assignment, with the user's state for it.</summary>
    public class AssignmentApiContentModel
    {
        public AssignmentContentType Type { get; set; }
        public int TestId { get; set; }
        public string TestName { get; set; }
        public string BookName { get; set; }
        public string BookContentName { get; set; }
        public bool CanSolvable { get; set; }
        public bool HasResult { get; set; }
        public int? ResultId { get; set; }
        public bool IsActivationRequired { get; set; }
    }
}
