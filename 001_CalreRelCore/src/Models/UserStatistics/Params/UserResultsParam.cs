namespace CalreRel.Core.Models.UserStatistics.Params
{
    /// <summary>
    /// Null ClassId or LessonId leaves that filter unset.
    /// </summary>
    public class UserResultsParam
    {
        public int UserId { get; set; }
        public int? ClassId { get; set; }
        public int? LessonId { get; set; }
    }
}
