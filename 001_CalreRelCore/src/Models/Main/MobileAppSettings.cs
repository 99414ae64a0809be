/*
 * A single record of server-sent app settings, kept in LiteDB under its Id: true/false switches
 * for what the app offers, colour strings and menu labels. Nothing here reads or checks the
 * values; they are plain properties filled when the settings are deserialised.
 */
using LiteDB;

namespace CalreRel.Core.Models.Main
{
    /// <summary>
    /// The app's feature switches, colours (hex strings) and menu texts from
    /// /Settings/GetAppSettings; MainService caches one copy under a fixed Id and copies it into
    /// AppContext.Settings. Empty texts and colours keep the app's own.
    /// </summary>
    public class MobileAppSettings
    {
        /// <summary>
        /// LiteDB's key for the record; two records with the same Id cannot sit side by side in one
        /// collection, so a fixed Id keeps at most one copy.
        /// </summary>
        [BsonId]
        public string Id { get; set; }

        /// <summary>
        /// These two say what the user must supply, not what is shown. A switch that the server's
        /// JSON leaves out stays false.
        /// </summary>
        public bool MobilePhoneIsRequired { get; set; }
        public bool SchoolIsRequired { get; set; }
        public bool ShowMobilOptikOnHome { get; set; }
        public bool ShowQrCodeOnHome { get; set; }
        public bool ShowSolutionsEveryone { get; set; }
        public bool ShowOnlineExams { get; set; }
        public bool ShowStatistics { get; set; }
        public bool ShowBooks { get; set; }
        public bool ShowSolutions { get; set; }
        public bool ShowAppEvents { get; set; }
        public bool ShowCalculatePoint { get; set; }
        public bool ShowContact { get; set; }
        public bool ShowAssignments { get; set; }
        public bool ShowClassRooms { get; set; }
        public bool ShowSmartBooks { get; set; }
        public bool ShowActivationCodes { get; set; }
        public bool ShowVideoLessons { get; set; }
        public bool ShowExamReports { get; set; }
        public bool ShowSchoolReports { get; set; }

        /// <summary>
        /// A colour or text that the server's JSON leaves out stays null rather than empty.
        /// </summary>
        public string PrimaryColor { get; set; }
        public string PrimaryDarkColor { get; set; }
        public string AccentColor { get; set; }

        public string BooksText { get; set; }
        public string SolutionsText { get; set; }
        public string OnlineExamsText { get; set; }
        public string AppEventText { get; set; }
        public string StatisticsText { get; set; }
        public string CalculatePointText { get; set; }
        public string ContactText { get; set; }
        public string SignOutText { get; set; }
        public string AssignmentsText { get; set; }
        public string ClassRoomsText { get; set; }
        public string SmartBooksText { get; set; }
        public string ActivationCodesText { get; set; }
        public string VideoLessonsText { get; set; }
        public string ExamReportsText { get; set; }
        public string SchoolReportsText { get; set; }
    }
}
