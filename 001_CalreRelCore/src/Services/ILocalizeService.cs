/*
 * Returns the CultureInfo the app treats as current for localisation.
 */
using System.Globalization;

namespace CalreRel.Core.Services
{
    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
