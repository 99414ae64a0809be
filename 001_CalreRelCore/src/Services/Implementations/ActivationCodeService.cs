/*
 * Fetches, registers and deletes activation codes through the web API, and keeps a LiteDB-backed
 * copy of the fetched list for offline use. Each method first checks IsOnline and throws when
 * offline. That way the offline case and real request failures end up in the same catch block.
 * There, ConnectionProblem decides whether the whole call is repeated; otherwise GetAll falls back
 * to the cached rows, while RegisterCode and Delete show a toast and return null. Only GetAll
 * writes to the cache, and only a Delete the server reports as successful removes from it.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.ActivationCode;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class ActivationCodeService : BaseService, IActivationCodeService
    {
        /// <summary>
        /// Static and shared by all instances; AppendPathSegment builds a new Flurl URL from it, so
        /// GetAll requests "{BaseUrl}/activationcodes/activationcode/GetAll" without changing this
        /// string.
        /// </summary>
        private static readonly string _baseUri = $"{Constants.BaseUrl}/activationcodes/activationcode";
        private readonly LiteDbService<ActivationCodeModel> _db;

        public ActivationCodeService()
        {
            _db = new LiteDbService<ActivationCodeModel>();
        }

        public async Task<List<ActivationCodeModel>> GetAll()
        {
            try
            {
                if (!IsOnline)
                {
                    // Thrown so that the offline case takes the catch path below, where GetAll can
                    // still answer from the cache.
                    throw new Exception("İnternet bağlantısı yok");
                }
                var response = await _baseUri
                                          .AppendPathSegment("GetAll")
                                          .SetToken()
                                          .GetJsonAsync<List<ActivationCodeModel>>();

                // The server list is written into the local store, and the method returns what
                // Upsert returns rather than the raw response.
                return _db.Upsert(response);
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    // Repeats the whole call, including the IsOnline check; this method sets no
                    // cap on repeats, so any limit rests on ConnectionProblem.
                    return await GetAll();
                }
                var result = _db.All().ToList();

                if (result.Any())
                {
                    return result;
                }
                UserDialogs.Instance.Toast("Bildirimler yüklenemedi. Sonuç için internet bağlantısı gerekmektedir.");
                // Null only when both the request and the cache came up empty, so callers must
                // check for it.
                return null;
            }
        }

        public async Task<ResultStatus> RegisterCode(RegisterActivationCodeModel model)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }
                // The model is posted as JSON and nothing is cached here, so a newly registered
                // code appears locally only after the next GetAll.
                var response = await _baseUri
                                        .AppendPathSegment("RegisterCode")
                                          .SetToken()
                                          .PostJsonAsync(model)
                                          .ReceiveJson<ResultStatus>();
                return response;
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await RegisterCode(model);
                }
                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
                return null;
            }
        }

        public async Task<ResultStatus> Delete(int id)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }
                var response = await _baseUri
                                         .AppendPathSegment("Delete")
                                         .SetToken()
                                         .SetQueryParams(new { id }, NullValueHandling.Ignore)
                                         .PostAsync(null)
                                         .ReceiveJson<ResultStatus>();
                
                if (response.IsSuccess)
                {
                    // Runs only after the server reports success; when no cached row has this id,
                    // FirstOrDefault passes null to DeleteItemAsync.
                    _db.DeleteItemAsync(_db.All().FirstOrDefault(c => c.Id == id));
                }

                return response;
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await Delete(id);
                }
                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
                return null;
            }
        }


    }
}
