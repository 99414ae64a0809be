/*
 * Kinds of entity a package can hold, valued 10 to 30.
 */
namespace CalreRel.Core.Enums
{
    public enum ProductPackagesEntityType
    {
        Book = 10,
        TryingExam = 20,
        VideoLesson = 30,
    }
}
