/*
 * Points at one student's work on one test of an assignment.
 */
namespace CalreRel.Core.Models.Assignments.Params
{
    public class AssignmentOptikParam
    {
        public int AssignmentId { get; set; }
        public int StudentId { get; set; }
        public int TestId { get; set; }
    }
}
