/*
 * Forwards test requests to the server through the injected IRestClient: fetching a test by id,
 * fetching a saved user test result, and posting a new result. Each method issues one call and
 * returns its task unawaited, so errors and completion appear where the caller awaits.
 */
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public class TestService : ITestService
    {
        private readonly IRestClient _restClient;
        private readonly string _getTest = $"{Constants.BaseUrl}/test/gettest";
        private readonly string _saveOptikTestResult = $"{Constants.BaseUrl}/test/SaveOptikTestResult";
        private readonly string _saveTestResult = $"{Constants.BaseUrl}/test/SaveUserTestResult";
        private readonly string _getTestResult = $"{Constants.BaseUrl}/test/GetUserTestResult";

        public TestService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public Task<TestModel> GetTestAsync(int testId)
        {
            // The id goes out under the name testId, and the response is read as a TestModel.
            return _restClient.MakeApiCall<TestModel>(_getTest, HttpMethod.Get, new
            {
                testId = testId
            }, true, true, "Yükleniyor");
        }

        public Task<UserTestResultModel> GetTestResultAsync(int testResultId)
        {
            // This builds the same request as OpticalFormService.GetTestResultAsync: the same
            // GetUserTestResult address and the same testResultId property.
            return _restClient.MakeApiCall<UserTestResultModel>(_getTestResult, HttpMethod.Get, new
            {
                testResultId = testResultId
            }, true, true, "Yükleniyor");
        }


        public Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult)
        {
            // A synchronous throw from MakeApiCall makes this return null rather than a Task, so
            // callers must handle a null task. Faults inside the returned task reach the awaiting
            // caller instead.
            try
            {
                return _restClient.MakeApiCall<UserTestResultModel>(_saveTestResult, HttpMethod.Post, examResult, false, true, "Yükleniyor");
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
