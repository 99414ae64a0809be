/*
 * Returns the culture currently in effect as a CultureInfo, synchronously.
 */
using System.Globalization;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
