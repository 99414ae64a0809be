/*
 * Loads tests, solve models and saved results, saves a user's result, and fetches a question's
 * image. Most calls go through the injected IRestClient with prebuilt endpoint URLs.
 * GetQuestionImage instead calls the API directly with Flurl and handles its own offline check,
 * retry and toast message. The REST-client methods return the client's task unchanged.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using Acr.UserDialogs;
using Flurl;
using Flurl.Http;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class TestService : BaseService, ITestService
    {
        /// <summary>
        /// Root used only by GetQuestionImage; the other endpoints are spelled out in full in the
        /// fields below.
        /// </summary>
        private static readonly string _baseUri = $"{Constants.BaseUrl}/test";
        private readonly IRestClient _restClient;
        private readonly string _getTest = $"{Constants.BaseUrl}/test/gettest";
        private readonly string _saveOptikTestResult = $"{Constants.BaseUrl}/test/SaveOptikTestResult";
        private readonly string _saveTestResult = $"{Constants.BaseUrl}/test/SaveUserTestResult";
        private readonly string _getTestResult = $"{Constants.BaseUrl}/test/GetUserTestResult";
        private readonly string _getTestSolveModel = $"{Constants.BaseUrl}/test/GetTestSolveModel";
        public TestService(IRestClient restClient)
        {
            _restClient = restClient;
        }
        public Task<TestModel> GetTestAsync(int testId)
        {
            return _restClient.MakeApiCall<TestModel>(_getTest, HttpMethod.Get, new { testId }, true, true);
        }

        public Task<UserTestResultModel> GetTestResultAsync(int testResultId)
        {
            return _restClient.MakeApiCall<UserTestResultModel>(_getTestResult, HttpMethod.Get, new { testResultId }, true, true);
        }

        public Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult)
        {
            try
            {
                // The result model is sent as the POST body rather than as query parameters. The
                // first flag is false here, while the GET calls pass true.
                return _restClient.MakeApiCall<UserTestResultModel>(_saveTestResult, HttpMethod.Post, examResult, false, true);
            }
            catch (Exception) { return null; }
        }
        public Task<TestSolveModel> GetTestSolveModel(int testId)
        {
            return _restClient.MakeApiCall<TestSolveModel>(_getTestSolveModel, HttpMethod.Get, new { testId }, true, true);
        }
        public async Task<string> GetQuestionImage(int questionId)
        {
            try
            {
                // Being offline is turned into an exception so it follows the same catch path as a
                // failed request. ConnectionProblem gets a chance to retry; if it declines, the
                // toast is shown and null returned.
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");
                return await $"{_baseUri}/GetQuestionImage".SetQueryParams(new { questionId },Flurl.NullValueHandling.Ignore).SetToken().GetJsonAsync<string>();
            }
            catch (Exception ex)
            {
                // Unlike the statistics calls, this catch takes any Exception, so even the offline
                // exception thrown above is offered to ConnectionProblem.
                if (await ConnectionProblem(ex))
                {
                    return await GetQuestionImage(questionId);
                }
                // The toast appears for every failure that is not retried, whatever its cause, not
                // only for missing connectivity.
                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
                return null;
            }
        }
    }
}
