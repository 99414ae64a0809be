/*
 * Turns a QR code string into a QrCodeModel by sending it on a GET to one fixed endpoint through
 * the injected IRestClient.
 */
using System.Threading.Tasks;
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Models.Main;
using CalreRel.Core.Rest.Interfaces;

namespace CalreRel.Core.Services
{
    public class MainService : IMainService
    {
        private readonly IRestClient _restClient;
        readonly string _getQrCodemodel = Constants.BaseUrl + "/QrCode/GetQrCodeModel";

        public MainService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        /// <summary>
        /// The anonymous object's property name, qrCode, becomes the name of the single field sent.
        /// </summary>
        public Task<QrCodeModel> GetQrCodeResult(string qrCode)
        {
            return _restClient.MakeApiCall<QrCodeModel>(_getQrCodemodel, System.Net.Http.HttpMethod.Get, new { qrCode }, true, true, "Yükleniyor");
        }
    }
}
