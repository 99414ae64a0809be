namespace CalreRel.Core
{
    /// <summary>
    /// What a QR code or an optical form's code stands for. SINAV, KITAPCIK and OD are the OMR
    /// reader's names of the answer sheet layouts it knows: one list of questions (a TestModel) and
    /// two of exam sections (a TryingExamModel). A sheet the scanning pages read is one of them: the
    /// book test and the assignment test sheet (ExamResult) are SINAV; the practice, book, assignment
    /// and batch-scan exam sheets KITAPCIK or OD, two of a kind apart where one page takes both.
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
        ExamResult = SINAV,
        TryingExam = 11,
        TryingExamResult = KITAPCIK,
        GeneralTryingExam = KITAPCIK,
        ClassroomTryingExam = OD,
        PracticeExamResult = 15,
        LibraryMaterialExamResult = OD,
        HomeworkResult = 17,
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
