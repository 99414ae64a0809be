/*
 * Holds string constants used as the Action half of a Permission. Permission compares strings
 * ordinally, so each value must match the action name exactly, case included. Each value comes
 * from nameof, so renaming a member also changes its string and breaks matches against existing
 * rights.
 */
namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// Action names of the rights the server grants per feature; each value is its own member name.
    /// </summary>
    public static class PermiActions
    {
        /// <summary>
        /// Every value is a compile-time constant, so it can be used in switch cases and attribute
        /// arguments.
        /// </summary>
        public const string ShowActivationCodes = nameof(ShowActivationCodes);
        public const string ShowAppEvents = nameof(ShowAppEvents);
        public const string ShowAssignments = nameof(ShowAssignments);
        public const string ShowBooksMenu = nameof(ShowBooksMenu);
        public const string ShowCalculatePoint = nameof(ShowCalculatePoint);
        public const string ShowClassRooms = nameof(ShowClassRooms);
        public const string ShowContact = nameof(ShowContact);
        public const string ShowExamReports = nameof(ShowExamReports);
        /// <summary>
        /// The Home and ToolBar variants are separate actions, so one place can be granted without
        /// the other.
        /// </summary>
        public const string ShowMobilOptikOnHome = nameof(ShowMobilOptikOnHome);
        public const string ShowMobilOptikOnToolBar = nameof(ShowMobilOptikOnToolBar);
        public const string ShowOnlineExams = nameof(ShowOnlineExams);
        public const string ShowQrCodeOnHome = nameof(ShowQrCodeOnHome);
        public const string ShowQrCodeOnToolBar = nameof(ShowQrCodeOnToolBar);
        public const string ShowSchoolReports = nameof(ShowSchoolReports);
        public const string ShowSmartBooks = nameof(ShowSmartBooks);
        public const string ShowSolutions = nameof(ShowSolutions);
        public const string ShowStatistics = nameof(ShowStatistics);
        public const string ShowVideoLessons = nameof(ShowVideoLessons);
        public const string SolveAssignment = nameof(SolveAssignment);
        public const string SolveTestOnApp = nameof(SolveTestOnApp);
    }
}
