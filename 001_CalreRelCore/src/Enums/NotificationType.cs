/*
 * Notification categories numbered 0 to 5; Warning is the default value.
 */
namespace CalreRel.Core.Enums
{
    public enum NotificationType
    {
        Warning = 0,
        Error = 1,
        Information = 2,
        Advice = 3,
        Announcement = 4,
        New = 5
    }
}
