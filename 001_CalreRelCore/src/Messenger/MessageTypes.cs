/*
 * Five string constants whose values match their own identifiers, so code that compares message
 * type strings can use the constants instead of literals.
 */
namespace CalreRel.Core.Messenger
{
    public static class MessageTypes
    {
        public const string AddStudentToClassRoom = "AddStudentToClassRoom";
        public const string AddAssignment = "AddAssignment";
        public const string AssignmentSolved = "AssignmentSolved";
        public const string ExamResultSaved = "ExamResultSaved";
        public const string ExamResultDeleted = "ExamResultDeleted";
    }
}
