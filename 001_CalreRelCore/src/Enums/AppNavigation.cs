/*
 * Navigation destinations, numbered consecutively from 0 to 8 in declaration order.
 */
namespace CalreRel.Core.Enums
{
    public enum AppNavigation
    {
        Notifications = 0,
        News = 1,
        Assignments = 2,
        OnlineExam = 3,
        Book = 4,
        BookSolution = 5,
        Calendar = 6,
        Url = 7,
        Messages = 8
    }
}
