/*
 * Wraps three server endpoints, for optical answer forms and user test results, behind
 * IOpticalFormService. Each method sends one request through the injected IRestClient and returns
 * its typed task without awaiting it, so completion and errors surface at the caller's await. The
 * URLs are fixed from Constants.BaseUrl when the instance is built, and there is no other shared
 * state, so the methods can be called in any order.
 */
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public class OpticalFormService : IOpticalFormService
    {
        private readonly IRestClient _restClient;
        private readonly string _getOpticalForm = $"{Constants.BaseUrl}/opticalForm/GetOpticalForm";
        private readonly string _saveTestResult = $"{Constants.BaseUrl}/test/SaveUserTestResult";
        private readonly string _getTestResult = $"{Constants.BaseUrl}/test/GetUserTestResult";

        public OpticalFormService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public Task<OpticalFormModel> GetOpticalFormAsync(string qrString)
        {
            // The QR text is sent as the answerGuid property of an anonymous object, and the
            // response is read as an OpticalFormModel.
            return _restClient.MakeApiCall<OpticalFormModel>(_getOpticalForm, HttpMethod.Get, new
            {
                answerGuid = qrString
            }, true, true, "Yükleniyor");
        }

        public Task<UserTestResultModel> GetTestResultAsync(int testResultId)
        {
            return _restClient.MakeApiCall<UserTestResultModel>(_getTestResult, HttpMethod.Get, new
            {
                testResultId = testResultId
            }, true, true, "Yükleniyor");
        }


        public Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult)
        {
            // If MakeApiCall throws before it returns its task, this method returns null instead
            // of a task, and a caller that awaits it directly then gets a NullReferenceException.
            // Failures inside the returned task are not caught here and appear at the await.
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
