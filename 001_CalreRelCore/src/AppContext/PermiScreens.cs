/*
 * String constants naming screens or modules. Each value equals its own identifier through nameof,
 * so renaming a constant also changes its value.
 */
namespace CalreRel.Core.AppContext
{
    public static class PermiScreens
    {
        public const string General = nameof(General);
        public const string Settings = nameof(Settings);
        public const string Tenantsettings = nameof(Tenantsettings);
        public const string SmartBoard = nameof(SmartBoard);
        public const string MobileApp = nameof(MobileApp);
        public const string SolutionApp = nameof(SolutionApp);
        public const string SmartBoardAdmin = nameof(SmartBoardAdmin);
        public const string ExamApply = nameof(ExamApply);
        public const string MySchool = nameof(MySchool);
        public const string TimeTable = nameof(TimeTable);
        public const string OnlineExam = nameof(OnlineExam);
        public const string Assignments = nameof(Assignments);
        public const string WebApi = nameof(WebApi);
        /// <summary>
        /// This is the one exception: the name is singular but the value is plural, so any text
        /// match must use "Notifications".
        /// </summary>
        public const string Notification = "Notifications";
        public const string Messaging = nameof(Messaging);
    }
}
