/*
 * Result status codes: three positive values, and Error at -1 as the only negative value.
 */
namespace CalreRel.Core.Services
{
    public enum EnumResultStatus
    {
        Success = 1,
        Warning = 2,
        Info = 3,
        Error = -1
    }
}
