/*
 * Resolves translation keys to text, using a local LiteDB-backed store as a cache in front of the
 * translate API. T serves a stored value when present and non-empty; otherwise it fetches one
 * online and stores it. GetAll bulk-loads every pair into the same store, so later T calls can be
 * answered without a request.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class TranslateService : BaseService, ITranslateService
    {
        static readonly string BaseUri = $"{Constants.BaseUrl}/translate";
        /// <summary>
        /// Local store of key/value pairs shared by T and GetAll; both write to it through Upsert.
        /// </summary>
        private readonly LiteDbService<Translate> _db;
        public TranslateService()
        {
            _db = new LiteDbService<Translate>();
        }
        public async Task<string> T(string key)
        {
            try
            {
                // Reads all stored rows and scans them for the key, so lookup cost grows with the
                // size of the store.
                var res = _db.All().FirstOrDefault(c => c.Key == key);
                // A stored row with a null or empty Value counts as missing, so that key is
                // fetched again online.
                if (res != null && !string.IsNullOrEmpty(res.Value))
                    return res.Value;
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");
                var trans = await $"{BaseUri}/t".SetQueryParams(new { key},Flurl.NullValueHandling.Ignore).SetToken().GetJsonAsync<string>();
                var db = new Translate(key, trans);
                _db.Upsert(db);
                return trans;
            }
            catch (Exception)
            {
                // Any failure, including being offline with no cached value, falls back to the key
                // itself, so callers get the key text instead of an error.
                return key;
            }
        }
        public async Task GetAll()
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");
                var list = (await $"{BaseUri}/getall".SetToken().GetJsonAsync<Dictionary<string, string>>()).Select(c => new Translate(c.Key, c.Value)).ToList();
                // Errors from the download or the store are swallowed, and the caller gets no
                // signal that loading failed.
                _db.Upsert(list);
            }
            catch (Exception)
            {
            }
        }
    }
}
