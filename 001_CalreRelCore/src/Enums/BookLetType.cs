/*
 * Four variants, A to D, valued 0 to 30; A is the default value.
 */
namespace CalreRel.Core.Enums
{
    public enum BookLetType
    {
        A = 00,
        B = 10,
        C = 20,
        D = 30
    }
}
