/*
 * Keeps the app's settings across runs. The user and the remembered login go through IAppSettings,
 * resolved from the MvvmCross container. The flags, tokens, theme and menu texts go straight to
 * Xamarin.Essentials Preferences. Each key is the property's own name. A getter gives its default
 * only when the key was never written.
 */
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using MvvmCross;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.AppContext
{
    /// <summary>
    /// The app's stored settings: objects go through IAppSettings (JSON in Preferences), plain
    /// values straight into Preferences. The feature flags and menu texts are written by
    /// MainService.SyncAppSettings from the server's settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Resolved again on every get and set, so IAppSettings must be registered with
        /// Mvx.IoCProvider before any object setting is touched.
        /// </summary>
        private static IAppSettings Store => Mvx.IoCProvider.Resolve<IAppSettings>();

        /// <summary>
        /// The key is nameof(CurrentUser). Renaming the property changes the key, and a value
        /// stored under the old name stops being read.
        /// </summary>
        public static CurrentUser CurrentUser
        {
            get => Store.GetValue<CurrentUser>(nameof(CurrentUser));
            // Null is never stored: it removes the key instead. Clearing the user therefore leaves
            // no entry behind.
            set { if (value == null) Store.RemoveValue(nameof(CurrentUser)); else Store.SetValue(nameof(CurrentUser), value); }
        }

        public static LoginModel RememberedLoginModel
        {
            get => Store.GetValue<LoginModel>(nameof(RememberedLoginModel));
            // Same pattern as CurrentUser: null removes the key, and any other value is stored
            // under "RememberedLoginModel".
            set { if (value == null) Store.RemoveValue(nameof(RememberedLoginModel)); else Store.SetValue(nameof(RememberedLoginModel), value); }
        }

        /// <summary>
        /// Both default to null when never written, so callers must allow a null token or device
        /// id.
        /// </summary>
        public static string UserToken { get => Preferences.Get(nameof(UserToken), null); set => Preferences.Set(nameof(UserToken), value); }
        public static string DeviceId { get => Preferences.Get(nameof(DeviceId), null); set => Preferences.Set(nameof(DeviceId), value); }
        /// <summary>
        /// Preferences cannot hold an enum, so the theme is stored as its int value and cast back
        /// on read. An absent key reads as OSAppTheme.Unspecified. Any stored int is cast back as
        /// is, even one that names no member.
        /// </summary>
        public static OSAppTheme AppTheme { get => (OSAppTheme)Preferences.Get(nameof(AppTheme), (int)OSAppTheme.Unspecified); set => Preferences.Set(nameof(AppTheme), (int)value); }

        /// <summary>
        /// Defaults differ: notifications, vibration on option select and the optic help start
        /// true; offline use, the toolbox setting and optic images start false.
        /// </summary>
        public static bool UseOffline { get => Preferences.Get(nameof(UseOffline), false); set => Preferences.Set(nameof(UseOffline), value); }
        public static bool IsNotificationActive { get => Preferences.Get(nameof(IsNotificationActive), true); set => Preferences.Set(nameof(IsNotificationActive), value); }
        public static bool IsVibrationActiveOnSelectOption { get => Preferences.Get(nameof(IsVibrationActiveOnSelectOption), true); set => Preferences.Set(nameof(IsVibrationActiveOnSelectOption), value); }
        public static bool AutoTransparentToolBox { get => Preferences.Get(nameof(AutoTransparentToolBox), false); set => Preferences.Set(nameof(AutoTransparentToolBox), value); }
        public static bool ShowOpticImages { get => Preferences.Get(nameof(ShowOpticImages), false); set => Preferences.Set(nameof(ShowOpticImages), value); }
        public static bool ShowOpticHelpFirstTime { get => Preferences.Get(nameof(ShowOpticHelpFirstTime), true); set => Preferences.Set(nameof(ShowOpticHelpFirstTime), value); }

        /// <summary>
        /// Every flag from here down reads false until something writes it, so a fresh install sees
        /// all of them off.
        /// </summary>
        public static bool MobilePhoneIsRequired { get => Preferences.Get(nameof(MobilePhoneIsRequired), false); set => Preferences.Set(nameof(MobilePhoneIsRequired), value); }
        public static bool SchoolIsRequired { get => Preferences.Get(nameof(SchoolIsRequired), false); set => Preferences.Set(nameof(SchoolIsRequired), value); }
        public static bool ShowMobilOptikOnHome { get => Preferences.Get(nameof(ShowMobilOptikOnHome), false); set => Preferences.Set(nameof(ShowMobilOptikOnHome), value); }
        public static bool ShowMobilOptikOnToolBar { get => Preferences.Get(nameof(ShowMobilOptikOnToolBar), false); set => Preferences.Set(nameof(ShowMobilOptikOnToolBar), value); }
        public static bool ShowQrCodeOnHome { get => Preferences.Get(nameof(ShowQrCodeOnHome), false); set => Preferences.Set(nameof(ShowQrCodeOnHome), value); }
        public static bool ShowQrCodeOnToolBar { get => Preferences.Get(nameof(ShowQrCodeOnToolBar), false); set => Preferences.Set(nameof(ShowQrCodeOnToolBar), value); }
        public static bool ShowSolutionsEveryone { get => Preferences.Get(nameof(ShowSolutionsEveryone), false); set => Preferences.Set(nameof(ShowSolutionsEveryone), value); }
        public static bool ShowOnlineExams { get => Preferences.Get(nameof(ShowOnlineExams), false); set => Preferences.Set(nameof(ShowOnlineExams), value); }
        public static bool ShowStatistics { get => Preferences.Get(nameof(ShowStatistics), false); set => Preferences.Set(nameof(ShowStatistics), value); }
        public static bool ShowBooks { get => Preferences.Get(nameof(ShowBooks), false); set => Preferences.Set(nameof(ShowBooks), value); }
        public static bool ShowSolutions { get => Preferences.Get(nameof(ShowSolutions), false); set => Preferences.Set(nameof(ShowSolutions), value); }
        public static bool ShowAppEvents { get => Preferences.Get(nameof(ShowAppEvents), false); set => Preferences.Set(nameof(ShowAppEvents), value); }
        public static bool ShowCalculatePoint { get => Preferences.Get(nameof(ShowCalculatePoint), false); set => Preferences.Set(nameof(ShowCalculatePoint), value); }
        public static bool ShowContact { get => Preferences.Get(nameof(ShowContact), false); set => Preferences.Set(nameof(ShowContact), value); }
        public static bool ShowAssignments { get => Preferences.Get(nameof(ShowAssignments), false); set => Preferences.Set(nameof(ShowAssignments), value); }
        public static bool ShowClassRooms { get => Preferences.Get(nameof(ShowClassRooms), false); set => Preferences.Set(nameof(ShowClassRooms), value); }
        public static bool ShowSmartBooks { get => Preferences.Get(nameof(ShowSmartBooks), false); set => Preferences.Set(nameof(ShowSmartBooks), value); }
        public static bool ShowActivationCodes { get => Preferences.Get(nameof(ShowActivationCodes), false); set => Preferences.Set(nameof(ShowActivationCodes), value); }
        public static bool ShowVideoLessons { get => Preferences.Get(nameof(ShowVideoLessons), false); set => Preferences.Set(nameof(ShowVideoLessons), value); }
        public static bool ShowExamReports { get => Preferences.Get(nameof(ShowExamReports), false); set => Preferences.Set(nameof(ShowExamReports), value); }
        public static bool ShowSchoolReports { get => Preferences.Get(nameof(ShowSchoolReports), false); set => Preferences.Set(nameof(ShowSchoolReports), value); }

        /// <summary>
        /// Each text falls back to the Turkish label written here only when the key is absent. A
        /// stored empty string is returned as it is, not replaced by the default.
        /// </summary>
        public static string BooksText { get => Preferences.Get(nameof(BooksText), "Kitaplar"); set => Preferences.Set(nameof(BooksText), value); }
        public static string SolutionsText { get => Preferences.Get(nameof(SolutionsText), "Çözümler"); set => Preferences.Set(nameof(SolutionsText), value); }
        public static string OnlineExamsText { get => Preferences.Get(nameof(OnlineExamsText), "Online Sınavlar"); set => Preferences.Set(nameof(OnlineExamsText), value); }
        public static string AppEventText { get => Preferences.Get(nameof(AppEventText), "Çalışma Takvimi"); set => Preferences.Set(nameof(AppEventText), value); }
        public static string StatisticsText { get => Preferences.Get(nameof(StatisticsText), "İstatistiklerim"); set => Preferences.Set(nameof(StatisticsText), value); }
        public static string CalculatePointText { get => Preferences.Get(nameof(CalculatePointText), "Puan Hesapla"); set => Preferences.Set(nameof(CalculatePointText), value); }
        public static string ContactText { get => Preferences.Get(nameof(ContactText), "İletişim"); set => Preferences.Set(nameof(ContactText), value); }
        public static string SignOutText { get => Preferences.Get(nameof(SignOutText), "Çıkış Yap"); set => Preferences.Set(nameof(SignOutText), value); }
        public static string AssignmentsText { get => Preferences.Get(nameof(AssignmentsText), "Ödevler"); set => Preferences.Set(nameof(AssignmentsText), value); }
        public static string ClassRoomsText { get => Preferences.Get(nameof(ClassRoomsText), "Sınıflarım"); set => Preferences.Set(nameof(ClassRoomsText), value); }
        public static string SmartBooksText { get => Preferences.Get(nameof(SmartBooksText), "Akıllı Kitaplar"); set => Preferences.Set(nameof(SmartBooksText), value); }
        public static string ActivationCodesText { get => Preferences.Get(nameof(ActivationCodesText), "Aktivasyon Kodları"); set => Preferences.Set(nameof(ActivationCodesText), value); }
        public static string VideoLessonsText { get => Preferences.Get(nameof(VideoLessonsText), "Video Dersler"); set => Preferences.Set(nameof(VideoLessonsText), value); }
        public static string ExamReportsText { get => Preferences.Get(nameof(ExamReportsText), "Sınav Raporları"); set => Preferences.Set(nameof(ExamReportsText), value); }
        public static string SchoolReportsText { get => Preferences.Get(nameof(SchoolReportsText), "Okul Raporları"); set => Preferences.Set(nameof(SchoolReportsText), value); }
    }

    /// <summary>
    /// MvxApp and FormsApp reach the push switch as AppContext.AppContext.Settings; it is the one
    /// the settings page stores as IsNotificationActive.
    /// </summary>
    public static class AppContext
    {
        /// <summary>
        /// Nested inside class AppContext, so within it the plain name Settings means this nested
        /// class, not the outer one.
        /// </summary>
        public static class Settings
        {
            /// <summary>
            /// The global:: path is needed here. Without it, AppContext.Settings would resolve to
            /// this nested class and refer to itself. The property is read-only and always mirrors
            /// the stored IsNotificationActive value.
            /// </summary>
            public static bool NotificationIsActive => global::CalreRel.Core.AppContext.Settings.IsNotificationActive;
        }
    }
}
