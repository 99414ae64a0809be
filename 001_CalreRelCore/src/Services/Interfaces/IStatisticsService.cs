/*
 * Declares reporting: a user's test results by optional class and lesson, class and lesson select
 * lists, and general and per-lesson reports. It also fetches one result by result and exam ids
 * with an isExternal flag, and lists selectable exams.
 */
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.UserResult;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IStatisticsService
    {
        Task<List<UserTestResultModel>> GetUserTestResultList(int userId, int? classId, int? lessonId);
        Task<ObservableCollection<SelectListItem>> GetClassSelectList();
        Task<ObservableCollection<SelectListItem>> GetLessonSelectList();
        Task<StudentGeneralReportModel> GetUserReports();
        Task<UserResultModel> GetUserResult(int resultId, int examId, bool isExternal);
        Task<LessonStats> GetLessonReport(int examCategoryId, int lessonId);
        Task<List<SelectExamModel>> GetExamSelectList();
    }
}
