namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>An exam offered in the report exam picker, grouped by CategoryName.</summary>
    public class SelectExamModel
    {
        public int? TryingExamId { get; set; }
        public string Title { get; set; }
        public string CategoryName { get; set; }
        public bool IsExternal { get; set; }
    }
}
