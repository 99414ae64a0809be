/*
 * Loads home page items through the injected IRestClient with a bodyless GET, and offers
 * GetShortString for cutting text to a maximum length.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.HomePage;
using CalreRel.Core.Rest.Interfaces;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services
{
    public class HomePageService : IHomePageService
    {
        private readonly IRestClient _restClient;
        private readonly IWorkContext _workContext;

        readonly string _homePageItemsUri = Constants.BaseUrl + "/HomePage/GetHomePageItems";
        public HomePageService(IRestClient restClient, IWorkContext workContext)
        {
            _restClient = restClient;
            _workContext = workContext;
        }

        public async Task<MvxObservableCollection<HomePageItem>> GetHomePageItems()
        {
            return await _restClient.MakeApiCall<MvxObservableCollection<HomePageItem>>(_homePageItemsUri, HttpMethod.Get, null, false, false, "Yükleniyor");

        }


        /// <summary>
        /// Null or empty input comes back unchanged; otherwise at most maxLength leading characters
        /// are kept, so "Merhaba" with 3 gives "Mer" and with 10 gives the whole word. A negative
        /// maxLength makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public string GetShortString(string str, int maxLength)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;

            }

            return str.Substring(0, Math.Min(str.Length, maxLength));
        }
    }
}
