/*
 * Converts the Android default locale to a .NET culture, e.g. en_US becomes en-US; when .NET does
 * not recognise the name, English is returned instead.
 */
using CalreRel.Core.Services.Interfaces;
using Java.Util;
using System.Globalization;

namespace CalreRel.Droid.Services
{
    public class LocalizeService : ILocalizeService
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var locale = Locale.Default;
            var netLanguage = locale.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {

            }
            return new CultureInfo("en");
        }
    }
}
