namespace CalreRel.Core.Models.Books
{
    /// <summary>
    /// Filter of the book, smart-book, solution and exam-category lists; a null id filters nothing.
    /// </summary>
    public class AppBookFilter
    {
        public string Name { get; set; }
        public int? LessonId { get; set; }
        public int? ClassId { get; set; }
        public int? CategoryId { get; set; }
        public int? EducationYearId { get; set; }
        public int? PublisherId { get; set; }
        public bool HasSolution { get; set; }
        public bool IsSolutionsPage { get; set; }
    }
}
