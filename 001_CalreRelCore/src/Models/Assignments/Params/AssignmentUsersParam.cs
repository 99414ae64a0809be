/*
 * Narrows an assignment test's students to one class room, by id.
 */
namespace CalreRel.Core.Models.Assignments.Params
{
    public class AssignmentUsersParam
    {
        public int AssignmentId { get; set; }
        public int ClassRoomId { get; set; }
        public int TestId { get; set; }
    }
}
