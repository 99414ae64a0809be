/*
 * Result status codes: success, warning and info are positive, error is negative.
 */
namespace CalreRel.Core.Rest
{
    public enum EnumResultStatus
    {
        Success = 1,
        Warning = 2,
        Info = 3,
        Error = -1
    }
}
