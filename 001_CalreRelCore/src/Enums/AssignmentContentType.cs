/*
 * Single assignment content kind; Test is 1, so default 0 matches no member.
 */
namespace CalreRel.Core.Enums
{
    public enum AssignmentContentType
    {
        Test = 1
    }
}
