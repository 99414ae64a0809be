/*
 * Identifies one test within one assignment by their two ids.
 */
namespace CalreRel.Core.Models.Assignments.Params
{
    public class AssignmentClassRoomsParam
    {
        public int AssignmentId { get; set; }
        public int TestId { get; set; }
    }
}
