/*
 * Declares exam operations in two groups. The first group covers trying-exam results, score and
 * net chart data, and user statistics. The second covers online exams: fetched by Guid with an
 * optional bookLetType, finished, looked up as results, checked against activation codes, and
 * deleted. Collections meant for views come back as MvxObservableCollection.
 */
using System.Collections.Generic;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using MvvmCross.ViewModels;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IExamService
    {
        Task<UserExamResult> GetTryingExamResult(int tryingExamResultId);
        /// <summary>
        /// Unlike FinishExam, this returns the raw HttpResponseMessage, so callers inspect the
        /// status themselves.
        /// </summary>
        Task<HttpResponseMessage> SaveExamResult(UserExamResult examResult);
        Task<MvxObservableCollection<UserExamResult>> GetUserTryingExamResultList(int? recordCount = null);
        Task<MvxObservableCollection<UserScoreChartModel>> GetUserScoreChartModels();
        Task<MvxObservableCollection<UserNetChartModel>> GetUserNetChartModels();
        Task<UserStatisticsModel> GetUserStatistics();
        Task<List<OnlineExamModel>> GetOnlineExamsAsync();
        Task<OnlineExamModel> GetOnlineExamAsync(System.Guid guid, int? bookLetType);
        Task<string> GetQuestionImage(int questionId);
        Task<ResultStatus> FinishExam(FinishExamModel finishExamModel);
        /// <summary>
        /// A result can be fetched either by exam Guid or, in the next member, by numeric result
        /// id.
        /// </summary>
        Task<ExamResultModel> GetExamResult(System.Guid guid);
        Task<ExamResultModel> GetExamResultById(int resultId);
        Task<ResultStatus> CheckActivationCode(string activationCode, int examId);
        Task<ResultStatus> DeleteScore(System.Guid guid);
    }
}
