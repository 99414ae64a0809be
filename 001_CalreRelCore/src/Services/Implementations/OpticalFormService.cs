/*
 * Handles the server calls for optical forms. Fetching a form by its QR text and getting or saving
 * a user's test result go through IRestClient. ReadOptic instead uploads a sheet image with Flurl
 * and returns the server's reply as raw text. Offline or failed uploads go to ConnectionProblem,
 * which chooses between retrying and giving up with a toast, the same way PackagesService does.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.Packages;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using MvvmHelpers;


namespace CalreRel.Core.Services.Implementations
{
    public class OpticalFormService : BaseService, IOpticalFormService
    {
        private readonly string _getOpticalForm = Constants.BaseUrl + "/opticalForm/GetOpticalForm";
        readonly IRestClient _restClient;
        private static readonly string _baseUri = Constants.BaseUrl + "/opticalform";
        readonly string _saveTestResult = Constants.BaseUrl + "/test/SaveUserTestResult";
        readonly string _getTestResult = Constants.BaseUrl + "/test/GetUserTestResult";

        public OpticalFormService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public Task<OpticalFormModel> GetOpticalFormAsync(string qrString)
        {
            return _restClient.MakeApiCall<OpticalFormModel>(_getOpticalForm, HttpMethod.Get, new { qrString, isMobile = true }, true, true, "Yükleniyor", true);
        }

        public Task<UserTestResultModel> GetTestResultAsync(int testResultId)
        {
            return _restClient.MakeApiCall<UserTestResultModel>(_getTestResult, HttpMethod.Get, new { testResultId }, true, true, "Yükleniyor", true);
        }

        public Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult)
        {
            // Only exceptions thrown while MakeApiCall is producing its task reach this catch. A
            // failure carried inside the returned task goes to whoever awaits it.
            try
            {
                return _restClient.MakeApiCall<UserTestResultModel>(_saveTestResult, HttpMethod.Post, examResult, false, true, "Yükleniyor", true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<string> ReadOptic(string qr, System.IO.MemoryStream sheet)
        {
            try
            {
                // Being offline throws into the catch below, so it takes the same
                // ConnectionProblem path as a failed request.
                if (!this.IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                // Posts the sheet as a multipart file named sheet.png, with the QR text as a query
                // parameter.
                return await _baseUri
                    .AppendPathSegment("ReadOptic")
                    .SetToken()
                    .SetQueryParam("qr", qr)
                    .PostMultipartAsync(mp =>
                    {
                        mp.AddFile("sheet", sheet, "sheet.png");
                    })
                    .ReceiveString();
            }
            catch (Exception ex)
            {
                // Retries by calling itself for as long as ConnectionProblem returns true.
                if (await this.ConnectionProblem(ex))
                {
                    // The retry sends a fresh copy of the sheet, since the first upload may have
                    // left the original stream at its end.
                    return await this.ReadOptic(qr, new System.IO.MemoryStream(sheet.ToArray()));
                }
                else
                {
                    UserDialogs.Instance.Toast(DefaultInternetRequiredMessage);
                    return null;
                }
            }
        }
    }
}
