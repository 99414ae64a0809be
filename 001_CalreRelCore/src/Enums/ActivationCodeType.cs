/*
 * Kinds of content an activation code targets, spaced in steps of ten.
 */
namespace CalreRel.Core.Enums
{
    public enum ActivationCodeType
    {
        Book = 10,
        Lesson = 20,
        Package = 30,
        VideoLesson = 40,
    }
}
