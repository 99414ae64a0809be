/*
 * String constants used as property names when raising change notifications. Each value comes from
 * nameof, so it equals the constant's own name.
 */
namespace CalreRel.Core.Messenger
{
    /// <summary>Property names raised by name in view models; each value is its member name.</summary>
    public static class PropertyNames
    {
        /// <summary>
        /// Renaming a constant changes its value, and any binding that listens for the old name
        /// stops being notified.
        /// </summary>
        public const string EventId = nameof(EventId);
        public const string Name = nameof(Name);
        public const string Description = nameof(Description);
        public const string StartDate = nameof(StartDate);
        public const string StartTime = nameof(StartTime);
        public const string EndTime = nameof(EndTime);
        public const string ReminderActive = nameof(ReminderActive);
        public const string UserNetChartModels = nameof(UserNetChartModels);
        public const string UserNetExamCategories = nameof(UserNetExamCategories);
        public const string SelectedNetExamCategory = nameof(SelectedNetExamCategory);
        public const string UserScoreChartModels = nameof(UserScoreChartModels);
        public const string ScoreExamCategories = nameof(ScoreExamCategories);
        public const string SelectedScoreExamCategory = nameof(SelectedScoreExamCategory);
        public const string UserExamResults = nameof(UserExamResults);
    }
}
