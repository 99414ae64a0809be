/*
 * Extension and static helpers shared across the app: time-span and date formatting, parsing,
 * Flurl request setup, HTML stripping, enum descriptions, string encryption keyed to a per-device
 * id, and reading or clearing saved pen strokes held in LiteDB. The encryption pair and the token
 * helpers both read Settings, so their results depend on the stored DeviceId and UserToken at call
 * time. Encrypt and Decrypt must derive the key and IV in the same order to stay reversible.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.SmartBook;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Home;
using CalreRel.Core.ViewModels.SmartBook;

using Flurl;
using Flurl.Http;

using LiteDB;

using MvvmCross.Navigation;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace CalreRel.Core.Helpers
{
    public static class CommonExtensions
    {

        /// <summary>
        /// Builds a space-separated text from the non-zero day, hour and minute parts, while
        /// seconds are added whenever showSeconds is set, even at zero. For example, 1 day, 2
        /// hours, 0 minutes and 5 seconds gives "1 Gün 2 Saat 5 Saniye " with a trailing space.
        /// Hours and minutes are components, not totals, so they stay below 24 and 60.
        /// </summary>
        public static string ToShortForm(this TimeSpan t, string dayStr = "Gün", string hoursStr = "Saat", string minutesStr = "Dakika", string secondsStr = "Saniye", string milisecondStr = "Salise", bool showDays = true, bool showHours = true, bool showMinutes = true, bool showSeconds = true, bool showmilisecond = false)
        {
            var sb = "";
            if (t.Days > 0 & showDays)
            {
                sb += string.Format("{0} {1} ", t.Days, dayStr);
            }
            if (t.Hours > 0 & showHours)
            {
                sb += string.Format("{0} {1} ", t.Hours, hoursStr);
            }
            if (t.Minutes > 0 & showMinutes)
            {
                sb += string.Format("{0} {1} ", t.Minutes, minutesStr);
            }
            if (showSeconds)
            {
                sb += string.Format("{0} {1} ", t.Seconds, secondsStr);
            }
            if (t.Milliseconds > 0 & showmilisecond)
            {
                sb += string.Format("{0} {1} ", t.Milliseconds, milisecondStr);
            }
            return sb;
        }
        public static string GetMaterialFontFamily()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "Material Design Icons";
                case Device.Android:
                    return "materialdesignicons-webfont.ttf#Material Design Icons";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Both bounds are exclusive, so a date equal to startDate or endDate returns false.
        /// </summary>
        public static bool IsBetween(this DateTime dateToCheck, DateTime startDate, DateTime endDate)
        {
            return dateToCheck > startDate && dateToCheck < endDate;
        }
        public static bool IsValidUri(this string source)
        {
            return Uri.TryCreate(source, UriKind.Absolute, out _);
        }
        public static string ToSettingsKey(this string prop)
        {
            return "com.fenlavia.moya." + prop.ToLowerInvariant();
        }
        /// <summary>
        /// Uses Turkish culture names and returns "day month weekday" with a trailing space, for
        /// example "5 Mart Salı ".
        /// </summary>
        public static string DayOffWeek(this DateTime datetime)
        {
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("tr-TR");
            var day = ci.DateTimeFormat.GetDayName(datetime.DayOfWeek);
            var month = ci.DateTimeFormat.GetMonthName(datetime.Month);
            return $"{datetime.Day} {month} {day} ";
        }
        /// <summary>
        /// Returns null instead of throwing when the text is null or not a valid Int32, including
        /// out-of-range values.
        /// </summary>
        public static int? SafeParseToInt(this string str)
        {
            int val;
            bool parsed = Int32.TryParse(str, out val);
            return parsed ? (int?)val : null;
        }
        public static async Task NavigateToFirstPage(this IMvxNavigationService navigationService)
        {
                await navigationService.Navigate<PublicHomeViewModel>();
        }
        /// <summary>
        /// Creates a GUID the first time and stores it in Settings.DeviceId so later calls reuse
        /// it. Changing or clearing that value makes text encrypted earlier impossible to decrypt.
        /// </summary>
        public static string GetEncryptKey()
        {
            if (string.IsNullOrEmpty(Settings.DeviceId))
            {
                Settings.DeviceId = Guid.NewGuid().ToString();
            }
            return Settings.DeviceId;
        }
        /// <summary>
        /// Encrypts the UTF-16 bytes with AES and returns Base64 text. If Aes.Create yields null,
        /// the input is returned unchanged.
        /// </summary>
        public static string Encrypt(this string clearText)
        {
            string EncryptionKey = GetEncryptKey();
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            using (var encryptor = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c });
                if (encryptor != null)
                {
                    // The key is taken before the IV from the same derive-bytes stream; Decrypt
                    // reads them in this same order to get matching values.
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(clearBytes, 0, clearBytes.Length);
                            // Closing the CryptoStream writes the final padded block, so it must
                            // happen before ms.ToArray reads the result.
                            cs.Close();
                        }
                        clearText = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            return clearText;
        }
        public static string Decrypt(this string cipherText)
        {
            string EncryptionKey = GetEncryptKey();
            // Turns spaces back into '+', since Base64 text passed through URL decoding can have
            // its '+' characters turned into spaces.
            cipherText = cipherText.Replace(" ", "+");
            // Throws FormatException if the text is not valid Base64 after that replacement.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            using (var encryptor = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c });
                if (encryptor != null)
                {

                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            cs.Close();
                        }
                        // Decodes as UTF-16 to match the encoding used in Encrypt.
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
            return cipherText;
        }
        /// <summary>
        /// Each SetToken overload attaches Settings.UserToken as a bearer token and sets a
        /// 60-second timeout; the other overloads first wrap a Url, Uri or string in a new
        /// FlurlRequest.
        /// </summary>
        public static IFlurlRequest SetToken(this IFlurlRequest req)
        {
            return req.WithOAuthBearerToken(Settings.UserToken).WithTimeout(60);
        }
        public static IFlurlRequest SetToken(this Url url)
        {
            IFlurlRequest req = new FlurlRequest(url);
            return req.WithOAuthBearerToken(Settings.UserToken).WithTimeout(60);
        }
        public static IFlurlRequest SetToken(this Uri uri)
        {
            IFlurlRequest req = new FlurlRequest(uri);
            return req.WithOAuthBearerToken(Settings.UserToken).WithTimeout(60);
        }
        public static IFlurlRequest SetToken(this string url)
        {
            IFlurlRequest req = new FlurlRequest(url);
            return req.WithOAuthBearerToken(Settings.UserToken).WithTimeout(60);
        }
        public static string StripHTML(this string input)
        {
            // The lazy pattern removes each tag on its own, so "<b>Hi</b>" becomes "Hi". Because
            // '.' does not match newlines, a tag that spans lines is left in place.
            return Regex.Replace(input, "<.*?>", String.Empty);
        }
        /// <summary>
        /// Returns the first DescriptionAttribute text on the enum member, or the member name when
        /// it has none, and an empty string for null.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            if (value == null)
            {
                return "";
            }

            var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            if (attributes != null && attributes.Any())
            {
                return attributes.First().Description;
            }

            return value.ToString();
        }
        /// <summary>
        /// Matching ignores case; returns null when the text is not a name or number of T.
        /// </summary>
        public static T? ParseToEnum<T>(this string value) where T : struct
        {
            if (Enum.TryParse(value, true, out T type))
            {
                return type;
            }

            return null;
        }
        /// <summary>
        /// A question id is only used in test mode; in other modes it stays null, which then
        /// matches only strokes saved without a question.
        /// </summary>
        public static List<DbStrokes> GetStrokes(this SmartBookViewModel vm)
        {
            var page = vm.SelectedPage.PageId;
            var isTestMode = vm.IsTestMode;
            var isNoteMode = vm.IsNoteMode;
            int? q = vm.IsTestMode ? (int?)vm.CurrentQuestion.QuestionId : null;
            return GetStrokes(page, isTestMode, isNoteMode, q);
        }
        public static List<DbStrokes> GetStrokes(int page, bool isTestMode, bool isNoteMode, int? q = null)
        {
            var srv = new LiteDbService<DbStrokes>();
            // Loads every stored stroke and filters in memory; all four fields must match exactly,
            // including a null QuestionId.
            var ret = srv.All().Where(c => c.PageId == page && c.IsTestMode == isTestMode && c.IsNoteMode == isNoteMode && c.QuestionId == q).ToList();
            return ret;
        }
        /// <summary>
        /// Deletes stored strokes one at a time by Id; any failure is written to the console and
        /// rethrown, so strokes deleted before the error stay deleted.
        /// </summary>
        public static void ClearStrokes()
        {
            try
            {
                var srv = new LiteDbService<DbStrokes>();
                var all = srv.All().ToList();
                foreach (var item in all)
                {
                    srv.Delete(item.Id);
                }


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

        }
    }

}
