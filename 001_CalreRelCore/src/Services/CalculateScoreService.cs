/*
 * Loads the exams available for score calculation for a class and posts a user's exam result. Each
 * call forms its address by appending an action name to one of two base addresses and delegates to
 * the injected IRestClient.
 */
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services
{
    public class CalculateScoreService : ICalculateScoreService
    {
        private readonly IRestClient _restClient;
        readonly string _calculateScoreUri = Constants.BaseUrl + "/CalculateScore/";
        readonly string _userResultUri = Constants.BaseUrl + "/UserResult/";

        public CalculateScoreService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        /// <summary>
        /// The class id travels as a single named classId field on a GET, and the list comes back
        /// as an MvxObservableCollection.
        /// </summary>
        public Task<MvxObservableCollection<CalculateScoreModel>> GetCalculateScoreModels(int classId)
        {
            return _restClient.MakeApiCall<MvxObservableCollection<CalculateScoreModel>>(_calculateScoreUri + "/GetExamsForScoreCalculate", HttpMethod.Get, new { classId = classId }, true, true, "Yükleniyor");
        }

        /// <summary>
        /// The reply is returned as HttpResponseMessage rather than parsed into a model, leaving
        /// status handling to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> SaveScoreToApi(UserExamResult userScore)
        {
            return await _restClient.MakeApiCall<HttpResponseMessage>(_userResultUri + "SaveUserScore", HttpMethod.Post, userScore, false, true, "Yükleniyor");

        }
    }
}
