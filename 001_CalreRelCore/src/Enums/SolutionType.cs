/*
 * Solution media; NoSolution is 0 and the default, and Both is its own member.
 */
namespace CalreRel.Core.Enums
{
    public enum SolutionType
    {
        NoSolution = 00,
        Image = 10,
        Video = 20,
        Both = 30,
    }
}
