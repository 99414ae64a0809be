/*
 * Fetches the exams available for score calculation for a class and posts a user's computed score,
 * both through Flurl calls on the CalculateScore endpoint with SetToken applied. Fetched exam
 * lists are written to a local LiteDb store through Upsert, and that store is the fallback when a
 * fetch fails. Being offline is turned into an exception up front, so the offline case and network
 * errors both go through the same catch path.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class CalculateScoreService : BaseService, ICalculateScoreService
    {
        /// <summary>
        /// Local cache of exam models, filled on each successful fetch and read back when fetching
        /// fails.
        /// </summary>
        private LiteDbService<CalculateScoreModel> _db;


        private static readonly string _baseUri = $"{Constants.BaseUrl}/CalculateScore";

        public CalculateScoreService()
        {
            _db = new LiteDbService<CalculateScoreModel>();
        }

        public async Task<List<CalculateScoreModel>> GetCalculateScoreModels(int classId)
        {
            try
            {
                if (!IsOnline) throw new Exception("İnternet bağlantısı yok");

                // NullValueHandling.Remove drops null parameters, but classId is an int, so it is
                // always sent, e.g. ?classId=5.
                List<CalculateScoreModel> list = await _baseUri
                     .AppendPathSegment("GetExamsForScoreCalculate", false)
                     .SetQueryParams(new { classId }, NullValueHandling.Remove)
                     .SetToken()
                     .GetJsonAsync<List<CalculateScoreModel>>();

                return _db.Upsert(list);
            }
            catch (Exception ex)
            {
                // When ConnectionProblem answers true, the whole method runs again with the same
                // classId, repeating the online check.
                if (await ConnectionProblem(ex)) return await GetCalculateScoreModels(classId);

                // The fallback returns every cached row from All(), not only those for classId; an
                // empty cache leads to a toast and a null result, so callers must handle null.
                var list = _db.All().ToList();

                if (list.Any()) return list;

                UserDialogs.Instance.Toast("İçerik yüklenemedi, internet bağlantısı gerekmektedir.");
                return null;
            }
        }

        public async Task<ResultStatus> SaveCalculatedScore(UserExamResult userScore)
        {
            try
            {
                if (!IsOnline) throw new Exception("İnternet bağlantısı yok");

                return await _baseUri
                    .AppendPathSegment("SaveUserScore", false)
                    .SetToken()
                    .PostJsonAsync(userScore)
                    .ReceiveJson<ResultStatus>();
            }
            catch (Exception ex)
            {
                // Scores are not cached, so a failure that is not retried yields null rather than
                // a ResultStatus.
                if (await ConnectionProblem(ex)) return await SaveCalculatedScore(userScore);

                return null;
            }
        }
    }
}
