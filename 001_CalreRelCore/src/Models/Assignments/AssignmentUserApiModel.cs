using System;

namespace CalreRel.Core.Models.Assignments
{
    /// <summary>A student of a class room with the state of one assignment test.</summary>
    public class AssignmentUserApiModel
    {
        public int UserId { get; set; }
        public string Name { get; set; }
        public bool IsCompleted { get; set; }
        public DateTime? CompleteDate { get; set; }
    }
}
