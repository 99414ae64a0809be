namespace CalreRel.Core.Models.Assignments
{
    /// <summary>A class room an assignment was given to.</summary>
    public class AssignmentClassRoomApiModel
    {
        public int ClassRoomId { get; set; }
        public string Name { get; set; }
    }
}
