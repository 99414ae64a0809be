/*
 * Fetches two kinds of data from the server, the result for a scanned QR code and the app-wide
 * settings, and keeps a local copy of each so that a later failed request can still be answered on
 * the device. Both methods follow the same order: they ask the server first, store a good answer
 * with Upsert, and read the stored copy when the request fails. SyncAppSettings then copies the
 * chosen settings into AppContext.Settings and AppColors. It always finishes by broadcasting a
 * "settingsupdated" message, so listeners are told even when no settings could be loaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Main;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using Xamarin.Forms;

namespace CalreRel.Core.Services.Implementations
{
    /// <summary>
    /// Each instance creates its own two store wrappers in the constructor and keeps no other state
    /// between calls.
    /// </summary>
    public class MainService : BaseService, IMainService
    {
        /// <summary>
        /// Local store for settings; it is read back with All().FirstOrDefault(), so whichever
        /// record comes first is the one used offline.
        /// </summary>
        private readonly LiteDbService<MobileAppSettings> _appSettingsDb;
        /// <summary>
        /// Cache of QR results, matched later by the Code property that GetQrCodeResult sets before
        /// storing.
        /// </summary>
        private readonly LiteDbService<QrCodeModel> _qrCodeModelDb;
        public MainService()
        {
            _appSettingsDb = new LiteDbService<MobileAppSettings>();
            _qrCodeModelDb = new LiteDbService<QrCodeModel>();
        }

        /// <summary>
        /// Returns the server's result for a scanned code, or the cached result for the same code
        /// when the request fails or brings no result. Returns null, after an alert, when neither is
        /// available.
        /// </summary>
        public async Task<QrCodeModel> GetQrCodeResult(string qrCode)
        {
            try
            {
                // Only FlurlHttpException is caught below, so any other exception from this
                // request or from the store reaches the caller.
                var result = await Constants.BaseUrl.AppendPathSegment("QrCode/QrCode/GetQrCodeModel")
                    .SetToken()
                    .SetQueryParams(new { qrCode })
                    .GetJsonAsync<QrCodeModel>();
                if (result != null)
                {
                    // The scanned code is stamped on the result before storing because the
                    // fallback lookup further down finds cached entries by Code, not by any field
                    // the server fills.
                    result.Code = qrCode;
                    return _qrCodeModelDb.Upsert(result);
                }
            }
            catch (FlurlHttpException exception)
            {
                // When ConnectionProblem answers true, the whole method runs again with the same
                // code; no counter is kept here, so attempts continue as long as it keeps
                // answering true.
                if (await ConnectionProblem(exception))
                {
                    return await GetQrCodeResult(qrCode);
                }
            }

            // A failed request or an empty answer falls back to the cache. It is searched by exact
            // string match on Code, so a code that differs only in case or whitespace is not found.
            var cached = _qrCodeModelDb.All().FirstOrDefault(c => c.Code == qrCode);
            if (cached != null)
            {
                return cached;
            }

            // Reached after a failure or an empty answer with no cached match; the alert is not
            // awaited, and callers must handle the null return.
            UserDialogs.Instance.Alert("Bu QR kod için çevrimdışı veri bulunamadı. Sonuç için internet bağlantısı gerekmektedir.");

            return null;
        }

        /// <summary>
        /// Picks one settings record and applies it: the server's record when online and the
        /// request succeeds, otherwise the first stored record. If the server answers successfully
        /// with null, serverSettings stays null and the stored copy is not read, so nothing is
        /// applied.
        /// </summary>
        public async Task SyncAppSettings()
        {
            MobileAppSettings serverSettings;
            if (IsOnline)
            {
                try
                {
                    // This request is sent without SetToken and waits at most 30 seconds; any
                    // exception, not only an HTTP one, is logged and answered from the store.
                    serverSettings = await Constants.BaseUrl.AppendPathSegment("Settings/GetAppSettings")
                        .WithTimeout(30)
                        .GetJsonAsync<MobileAppSettings>();
                    if (serverSettings != null)
                    {
                        // A fixed Id is set before storing, so every synced copy carries the same
                        // key.
                        serverSettings.Id = "com.fenlavia.moya";
                        _appSettingsDb.Upsert(serverSettings);
                    }
                }
                catch (Exception exception)
                {
                    exception.Log();
                    serverSettings = _appSettingsDb.All().FirstOrDefault();
                }
            }
            else
            {
                serverSettings = _appSettingsDb.All().FirstOrDefault();
            }

            if (serverSettings != null)
            {
                // The flags are copied exactly as they arrive, so a false from the server turns a
                // feature off even if it was on before.
                AppContext.Settings.MobilePhoneIsRequired = serverSettings.MobilePhoneIsRequired;
                AppContext.Settings.ShowMobilOptikOnHome = serverSettings.ShowMobilOptikOnHome;
                AppContext.Settings.ShowQrCodeOnHome = serverSettings.ShowQrCodeOnHome;
                AppContext.Settings.SchoolIsRequired = serverSettings.SchoolIsRequired;

                AppContext.Settings.ShowSolutionsEveryone = serverSettings.ShowSolutionsEveryone;
                AppContext.Settings.ShowOnlineExams = serverSettings.ShowOnlineExams;
                AppContext.Settings.ShowStatistics = serverSettings.ShowStatistics;
                AppContext.Settings.ShowBooks = serverSettings.ShowBooks;
                AppContext.Settings.ShowSolutions = serverSettings.ShowSolutions;
                AppContext.Settings.ShowAppEvents = serverSettings.ShowAppEvents;
                AppContext.Settings.ShowCalculatePoint = serverSettings.ShowCalculatePoint;
                AppContext.Settings.ShowContact = serverSettings.ShowContact;
                AppContext.Settings.ShowAssignments = serverSettings.ShowAssignments;
                AppContext.Settings.ShowClassRooms = serverSettings.ShowClassRooms;
                AppContext.Settings.ShowSmartBooks = serverSettings.ShowSmartBooks;
                AppContext.Settings.ShowActivationCodes = serverSettings.ShowActivationCodes;
                AppContext.Settings.ShowVideoLessons = serverSettings.ShowVideoLessons;
                AppContext.Settings.ShowExamReports = serverSettings.ShowExamReports;
                AppContext.Settings.ShowSchoolReports = serverSettings.ShowSchoolReports;

                // Unlike the flags, colours and texts are replaced only when non-empty; a null or
                // empty value keeps whatever was already set. Color.FromHex receives the string as
                // stored, and its format is not checked first.
                if (!string.IsNullOrEmpty(serverSettings.PrimaryColor))
                {
                    AppColors.PrimaryColor = Color.FromHex(serverSettings.PrimaryColor);
                }
                if (!string.IsNullOrEmpty(serverSettings.PrimaryDarkColor))
                {
                    AppColors.PrimaryDarkColor = Color.FromHex(serverSettings.PrimaryDarkColor);
                }
                if (!string.IsNullOrEmpty(serverSettings.AccentColor))
                {
                    AppColors.AccentColor = Color.FromHex(serverSettings.AccentColor);
                }

                if (!string.IsNullOrEmpty(serverSettings.BooksText))
                {
                    AppContext.Settings.BooksText = serverSettings.BooksText;
                }
                if (!string.IsNullOrEmpty(serverSettings.SolutionsText))
                {
                    AppContext.Settings.SolutionsText = serverSettings.SolutionsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.OnlineExamsText))
                {
                    AppContext.Settings.OnlineExamsText = serverSettings.OnlineExamsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.AppEventText))
                {
                    AppContext.Settings.AppEventText = serverSettings.AppEventText;
                }
                if (!string.IsNullOrEmpty(serverSettings.StatisticsText))
                {
                    AppContext.Settings.StatisticsText = serverSettings.StatisticsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.CalculatePointText))
                {
                    AppContext.Settings.CalculatePointText = serverSettings.CalculatePointText;
                }
                if (!string.IsNullOrEmpty(serverSettings.ContactText))
                {
                    AppContext.Settings.ContactText = serverSettings.ContactText;
                }
                if (!string.IsNullOrEmpty(serverSettings.SignOutText))
                {
                    AppContext.Settings.SignOutText = serverSettings.SignOutText;
                }
                if (!string.IsNullOrEmpty(serverSettings.AssignmentsText))
                {
                    AppContext.Settings.AssignmentsText = serverSettings.AssignmentsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.ClassRoomsText))
                {
                    AppContext.Settings.ClassRoomsText = serverSettings.ClassRoomsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.SmartBooksText))
                {
                    AppContext.Settings.SmartBooksText = serverSettings.SmartBooksText;
                }
                if (!string.IsNullOrEmpty(serverSettings.ActivationCodesText))
                {
                    AppContext.Settings.ActivationCodesText = serverSettings.ActivationCodesText;
                }
                if (!string.IsNullOrEmpty(serverSettings.VideoLessonsText))
                {
                    AppContext.Settings.VideoLessonsText = serverSettings.VideoLessonsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.ExamReportsText))
                {
                    AppContext.Settings.ExamReportsText = serverSettings.ExamReportsText;
                }
                if (!string.IsNullOrEmpty(serverSettings.SchoolReportsText))
                {
                    AppContext.Settings.SchoolReportsText = serverSettings.SchoolReportsText;
                }
            }

            // Sent in every case, including when serverSettings is null and none of the
            // assignments above ran.
            MessagingCenter.Instance.Send(new BoolMessage(true), "settingsupdated");
        }
    }
}
