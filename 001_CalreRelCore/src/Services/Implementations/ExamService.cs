/*
 * Wraps the app's exam endpoints, with each method issuing one request through the injected
 * IRestClient and returning its deserialized result. The URLs fall into two groups: trying-exam
 * and user-result endpoints under the base URL, and online-exam endpoints under the static
 * OnlineExamMobile prefix. Trying-exam reads, statistics and chart calls use GET, while every
 * online-exam call except the exam list uses POST with an anonymous object or a model as data.
 * Nothing is cached here, and apart from SaveExamResult, no method catches errors itself.
 */
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class ExamService : BaseService, IExamService
    {
        private readonly IRestClient _restClient;
        private readonly string _tryingExamCategories = $"{Constants.BaseUrl}/TryingExam/GetTryingExams";
        private readonly string _tryingExam = $"{Constants.BaseUrl}/TryingExam/GetTryingExam";
        /// <summary>
        /// Same path as _tryingExam; the two GetTryingExam overloads differ only in sending
        /// tryingExamId or uniqueId.
        /// </summary>
        private readonly string _tryingExamUniqueId = $"{Constants.BaseUrl}/TryingExam/GetTryingExam";
        private readonly string _tryingExamResult = $"{Constants.BaseUrl}/UserResult/GetTryingExamResult";
        private readonly string _saveTryingExamResult = $"{Constants.BaseUrl}/UserResult/SaveUserScore";
        private readonly string _tryingExamResultList = $"{Constants.BaseUrl}/UserResult/GetUserTryingExamResults";
        private readonly string _userStatistics = $"{Constants.BaseUrl}/UserResult/GetUserStatistics";
        private readonly string _userScoresForChart = $"{Constants.BaseUrl}/UserResult/GetUserScoreChartModel";
        private readonly string _userNetsForChart = $"{Constants.BaseUrl}/UserResult/GetUserNetChartModel";

        /// <summary>
        /// Static so the instance fields below can use it in their initializers, since C# field
        /// initializers cannot read other instance fields.
        /// </summary>
        private static readonly string _onlineExamBaseUri = $"{Constants.BaseUrl}/OnlineExam/OnlineExamMobile";
        private readonly string _getOnlineExamList = $"{_onlineExamBaseUri}/GetAllOnlineExams";
        private readonly string _getOnlineExam = $"{_onlineExamBaseUri}/GetOnlineExam";
        private readonly string _getQuestion = $"{_onlineExamBaseUri}/GetQuestion";
        private readonly string _finishExam = $"{_onlineExamBaseUri}/FinishExam";
        private readonly string _getExamResult = $"{_onlineExamBaseUri}/GetExamResult";
        private readonly string _getExamResultById = $"{_onlineExamBaseUri}/GetExamResultById";
        private readonly string _checkActivationCode = $"{_onlineExamBaseUri}/CheckActivationCode";
        private readonly string _deleteExamResult = $"{_onlineExamBaseUri}/DeleteExamResult";

        public ExamService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        /// <summary>
        /// The AppBookFilter itself is passed as the request data, so its properties are what get
        /// sent with the GET.
        /// </summary>
        public async Task<Models.Common.PagedResult<TryingExamCategoryModel>> GetTryingExamCategoriesAsync(AppBookFilter filter)
        {
            return await _restClient.MakeApiCall<Models.Common.PagedResult<TryingExamCategoryModel>>(_tryingExamCategories, HttpMethod.Get, filter, true, false);
        }

        public Task<TryingExamModel> GetTryingExam(int tryingExamId) => _restClient.MakeApiCall<TryingExamModel>(_tryingExam, HttpMethod.Get, new { tryingExamId }, true, true);

        public Task<TryingExamModel> GetTryingExam(string uniqueId) => _restClient.MakeApiCall<TryingExamModel>(_tryingExamUniqueId, HttpMethod.Get, new { uniqueId }, true, true);

        public Task<UserExamResult> GetTryingExamResult(int tryingExamResultId) => _restClient.MakeApiCall<UserExamResult>(_tryingExamResult, HttpMethod.Get, new { tryingExamResultId }, true, true);

        /// <summary>
        /// recordCount defaults to null, so callers may omit it; the anonymous object still carries
        /// the property.
        /// </summary>
        public Task<MvxObservableCollection<UserExamResult>> GetUserTryingExamResultList(int? recordCount = null) => _restClient.MakeApiCall<MvxObservableCollection<UserExamResult>>(_tryingExamResultList, HttpMethod.Get, new { recordCount }, true, true);

        public Task<UserStatisticsModel> GetUserStatistics() => _restClient.MakeApiCall<UserStatisticsModel>(_userStatistics, HttpMethod.Get, null, false, true);

        public Task<HttpResponseMessage> SaveExamResult(UserExamResult examResult)
        {
            try
            {
                // Targets SaveUserScore under the UserResult controller, not the CalculateScore
                // one that CalculateScoreService posts to.
                return _restClient.MakeApiCall<HttpResponseMessage>(_saveTryingExamResult, HttpMethod.Post, examResult, false, true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Task<MvxObservableCollection<UserScoreChartModel>> GetUserScoreChartModels() => _restClient.MakeApiCall<MvxObservableCollection<UserScoreChartModel>>(_userScoresForChart, HttpMethod.Get, null, false, true);

        public Task<MvxObservableCollection<UserNetChartModel>> GetUserNetChartModels() => _restClient.MakeApiCall<MvxObservableCollection<UserNetChartModel>>(_userNetsForChart, HttpMethod.Get, null, false, true);

        /// <summary>
        /// Makes no request: the given model is wrapped in a completed task, so a locally built
        /// exam can flow through the same Task-returning path as GetTryingExam.
        /// </summary>
        public Task<TryingExamModel> GetMockedTryingExam(TryingExamModel tryingExamModel)
        {
            return Task.FromResult(tryingExamModel);
        }

        public async Task<List<OnlineExamModel>> GetOnlineExamsAsync()
        {
            return await _restClient.MakeApiCall<List<OnlineExamModel>>(_getOnlineExamList, HttpMethod.Get, null, false, false);
        }

        /// <summary>
        /// The exam guid and the optional booklet type travel together in one anonymous payload;
        /// bookLetType may be null.
        /// </summary>
        public async Task<OnlineExamModel> GetOnlineExamAsync(Guid guid, int? bookLetType)
        {
            return await _restClient.MakeApiCall<OnlineExamModel>(_getOnlineExam, HttpMethod.Post, new { guid, bookLetType }, true, false);
        }

        public async Task<string> GetQuestionImage(int questionId)
        {
            return await _restClient.MakeApiCall<string>(_getQuestion, HttpMethod.Post, new { questionId }, true, true);
        }

        public async Task<ResultStatus> FinishExam(FinishExamModel finishExamModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_finishExam, HttpMethod.Post, finishExamModel, false, true);
        }

        public async Task<ExamResultModel> GetExamResult(Guid guid)
        {
            return await _restClient.MakeApiCall<ExamResultModel>(_getExamResult, HttpMethod.Post, new { guid }, true, true);
        }

        public async Task<ExamResultModel> GetExamResultById(int resultId)
        {
            return await _restClient.MakeApiCall<ExamResultModel>(_getExamResultById, HttpMethod.Post, new { resultId }, true, true);
        }

        /// <summary>
        /// The entered code and examId are posted together, and the outcome is read from the
        /// returned ResultStatus.
        /// </summary>
        public async Task<ResultStatus> CheckActivationCode(string activationCode, int examId)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_checkActivationCode, HttpMethod.Post, new { activationCode, examId }, true, true);
        }

        /// <summary>
        /// Despite its name, this hits the online-exam DeleteExamResult endpoint, keyed by the
        /// result guid.
        /// </summary>
        public async Task<ResultStatus> DeleteScore(Guid guid)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_deleteExamResult, HttpMethod.Post, new { guid }, true, true);
        }
    }
}
