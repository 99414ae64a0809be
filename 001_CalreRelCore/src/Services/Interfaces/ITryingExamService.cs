/*
 * Declares asynchronous operations for a user's trial exam results and for online exams. The trial
 * exam operations fetch, save, list and chart results and return statistics. The online exam
 * operations list and load exams, fetch question images, finish an exam, read results, check
 * activation codes and delete scores.
 */
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ITryingExamService
    {
        Task<UserExamResult> GetTryingExamResult(int tryingExamResultId);
        /// <summary>
        /// The raw HTTP response is returned rather than a parsed result, so callers must check its
        /// status themselves.
        /// </summary>
        Task<HttpResponseMessage> SaveExamResult(UserExamResult examResult);
        Task<MvxObservableCollection<UserExamResult>> GetUserTryingExamResultList(int? recordCount = null);
        Task<MvxObservableCollection<UserScoreChartModel>> GetUserScoreChartModels();
        Task<MvxObservableCollection<UserNetChartModel>> GetUserNetChartModels();
        Task<UserStatisticsModel> GetUserStatistics();

        #region OnlineExam

        Task<List<OnlineExamModel>> GetOnlineExamsAsync();
        /// <summary>
        /// Online exams and their results are identified by Guid, unlike trial exam results, which
        /// use integer ids.
        /// </summary>
        Task<OnlineExamModel> GetOnlineExamAsync(Guid guid);
        Task<string> GetQuestionImage(int questionId);
        Task<ResultStatus> FinishExam(FinishExamModel finishExamModel);
        Task<ExamResultModel> GetExamResult(Guid guid);
        Task<ResultStatus> CheckActivationCode(string activationCode, int examId);
        Task<ResultStatus> DeleteScore(Guid guid);

        #endregion
    }
}
