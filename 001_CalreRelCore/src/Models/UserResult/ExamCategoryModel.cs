/*
 * Holds an exam category's numeric id and display name.
 */
namespace CalreRel.Core.Models.UserResult
{
    public class ExamCategoryModel
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
    }
}
