namespace CalreRel.Core
{
    /// <summary>
    /// What a QR code or an optical form's code stands for. SINAV, KITAPCIK and OD are the OMR
    /// reader's names of the answer sheet layouts it knows: a test, a practice exam and a book exam.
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
        SINAV = Test,
        KITAPCIK = TryingExam,
        OD = BookExam,
        Activity = 33,
        News,
        Browser,
        VideoLesson,
        VideoLessonContent,
        VideoLessonVideo,
    }
}
