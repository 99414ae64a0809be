/*
 * Book kinds valued 10 to 30; the default 0 matches none of them.
 */
namespace CalreRel.Core.Enums
{
    public enum BookType
    {
        QuestionBank = 10,

        SubjectExpression = 20,

        TryingExams = 30,
    }
}
