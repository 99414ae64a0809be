/*
 * Reads and saves trial exam results, and loads the user's result list, score and net chart
 * series, and statistics.
 */
using CalreRel.Core.Models.UserResult;
using MvvmCross.ViewModels;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface ITryingExamService
    {
        Task<UserExamResult> GetTryingExamResult(int tryingExamResultId);
        /// <summary>
        /// Unlike the reads, saving returns the raw HTTP response rather than a model.
        /// </summary>
        Task<HttpResponseMessage> SaveExamResult(UserExamResult examResult);
        Task<MvxObservableCollection<UserExamResult>> GetUserTryingExamResultList();
        Task<MvxObservableCollection<UserScoreChartModel>> GetUserScoreChartModels();
        Task<MvxObservableCollection<UserNetChartModel>> GetUserNetChartModels();
        Task<UserStatisticsModel> GetUserStatistics();
    }
}
