/*
 * Modal outcome; Canceled is 0, so an unset value reads as canceled.
 */
namespace CalreRel.Core.Enums
{
    public enum ModalResult
    {
        Canceled = 0,
        Done = 1,
        Deleted = 2
    }
}
