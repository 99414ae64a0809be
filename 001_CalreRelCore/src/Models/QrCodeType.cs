namespace CalreRel.Core
{
    /// <summary>
    /// What a QR code or an optical form's code stands for. SINAV, KITAPCIK and OD are the answer
    /// sheet layouts the OMR reader knows (test, booklet exam, exam by section).
    /// </summary>
    public enum QrCodeType
    {
        Test,
        Book,
        Books,
        BookCategory,
        BookActivity,
        BookTestActivity,
        BookMembership,
        BookExam,
        BookExamResult,
        Exam,
        ExamResult,
        TryingExam,
        TryingExamResult,
        GeneralTryingExam,
        ClassroomTryingExam,
        PracticeExamResult,
        LibraryMaterialExamResult,
        HomeworkResult,
        ReadingExam,
        OnlineExam,
        OnlineOptic,
        OnlineQuestion,
        OpticalForm,
        Ohbs,
        Lesson,
        LessonTest,
        LessonTestAnswerKey,
        Branch,
        Subject,
        Sinav,
        SINAV,
        KITAPCIK,
        OD,
        Activity,
        News,
        Browser,
        VideoLesson,
        VideoLessonContent,
        VideoLessonVideo,
    }
}
