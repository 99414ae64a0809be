/*
 * Question kinds valued 10 to 30; the default 0 matches no member.
 */
namespace CalreRel.Core.Enums
{
    public enum QuestionType
    {
        MultipleChoice = 10,
        OpenEnded = 20,
        Subject = 30
    }
}
