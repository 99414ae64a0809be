/*
 * Two group kinds with explicit values 10 and 20, so stored numbers stay fixed.
 */
namespace CalreRel.Core.Models.Account
{
    public enum UserGroupType
    {
        BranchGroup = 10,
        ClassGroup = 20
    }
}
