/*
 * Loads home page items, preferring a fresh Flurl GET and falling back to the LiteDb copy saved by
 * the last successful load. Results are wrapped in an MvxObservableCollection. Being offline
 * throws straight into the catch, where the exception is logged before the retry and cache
 * decisions.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.HomePage;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class HomePageService : BaseService, IHomePageService
    {
        private readonly LiteDbService<HomePageItem> _homePageItemDb;

        public HomePageService()
        {
            _homePageItemDb = new LiteDbService<HomePageItem>();
        }

        public async Task<MvxObservableCollection<HomePageItem>> GetHomePageItems()
        {
            try
            {
                if (!IsOnline) throw new Exception("İnternet bağlantısı yok");

                List<HomePageItem> list = await Constants.BaseUrl
                 .AppendPathSegment("HomePage/GetHomePageItems", false)
                 .SetToken()
                 .GetJsonAsync<List<HomePageItem>>();

                // Each successful fetch is upserted, so the cache holds the latest list for later
                // offline use.
                return new MvxObservableCollection<HomePageItem>(_homePageItemDb.Upsert(list));
            }
            catch (Exception ex)
            {
                Logs.Log(ex);

                // The method reruns itself each time ConnectionProblem returns true.
                if (await ConnectionProblem(ex)) return await GetHomePageItems();

                var list = _homePageItemDb.All();

                // Only a null result from All() reaches the alert; an empty cache still returns an
                // empty collection.
                if (list != null) return new MvxObservableCollection<HomePageItem>(list);

                UserDialogs.Instance.Alert("Anasayfa yüklenemedi.");
                return null;
            }
        }
    }
}
