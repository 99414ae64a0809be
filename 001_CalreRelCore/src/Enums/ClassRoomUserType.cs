/*
 * Classroom member kinds whose values equal Teacher, Student and Parent in ProjectRoles.
 */
namespace CalreRel.Core.Enums
{
    public enum ClassRoomUserType
    {
        Teacher = 10,
        Student = 20,
        Parent = 25,
    }
}
