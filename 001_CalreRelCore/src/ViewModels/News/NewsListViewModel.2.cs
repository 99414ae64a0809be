/*
 * Loads news from the news service, groups the items by category into an observable collection for
 * a grouped list, and opens a detail view when an item is selected. Initialize and the refresh
 * command both run FetchNews, which sets IsRefreshing. Assigning GroupedNews clears IsRefreshing
 * again and recomputes IsNotFound, so every load path must end by setting that property.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.News;
using CalreRel.Core.Services;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.News
{
    public class NewsListViewModel : BaseViewModel
    { 
        private readonly IMvxNavigationService _navigationService;
        private readonly INewsService _newsService;
        private NewsModel _selectedNews;
        private bool _isRefreshing;
        private bool _isNotFound;
        /// <summary>
        /// Each load replaces this collection instead of changing it, so the setter's reference
        /// check lets every load through and its side effects run.
        /// </summary>
        private ObservableCollection<Grouping<string, NewsModel>> _groupedNews;
        private string _title;

        public NewsListViewModel(IMvxNavigationService navigationService, INewsService newsService)
        {
            _navigationService = navigationService;
            _newsService = newsService;
        }

        public override async Task Initialize()
        {
            await FetchNews();
        }

        public NewsModel SelectedNews
        {
            get => _selectedNews;
            set
            {
                if (Equals(_selectedNews, value))
                    return;

                _selectedNews = value;
                RaisePropertyChanged(() => SelectedNews);

                if (_selectedNews == null)
                    return;

                BookSelectedCommand.Execute(_selectedNews);

                // Clearing the selection right after navigating lets the same item be tapped
                // again; the nested set stops at the null check, so it does not navigate twice.
                SelectedNews = null;
            }
        }

        public ICommand BookSelectedCommand => new Command<NewsModel>(async (NewsModel model) => await BookSelected(model));

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                    return;

                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchNewssCommand => new Command(async () => await FetchNews());

        private async Task BookSelected(NewsModel selectedBook) => await _navigationService.Navigate<NewsViewModel, NewsModel>(selectedBook);

        public ObservableCollection<Grouping<string, NewsModel>> GroupedNews
        {
            get => _groupedNews;
            set
            {
                if (Equals(_groupedNews, value))
                    return;

                SetProperty(ref _groupedNews, value);

                // A null or empty collection both count as not found; for example, a load with
                // zero items assigns an empty collection, so IsNotFound becomes true and
                // refreshing stops.
                IsNotFound = value == null || !value.Any();

                IsRefreshing = false;
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        private async Task FetchNews()
        {
            IsRefreshing = true;

            try
            {
                // Any exception raised when the continuation is awaited goes to the catch below,
                // which still assigns GroupedNews so that IsRefreshing is reset.
                await _newsService.GetAllNews().ContinueWith(res =>
                {
                    if (!res.IsCompleted || res.Result == null || !res.Result.Any())
                    {
                        GroupedNews = new ObservableCollection<Grouping<string, NewsModel>>();
                        return;
                    }
                    // GroupBy keeps groups in the order each category first appears; for example,
                    // categories A, B, A give group A with 2 items, then B with 1.
                    var sorted = from news in res.Result
                                 group news by news.Category into newsGroup
                                 select new Grouping<string, NewsModel>(newsGroup.Key, newsGroup);

                    GroupedNews = new ObservableCollection<Grouping<string, NewsModel>>(sorted);
                    // Title takes the first group's key, A in that example; the empty path above
                    // leaves it unchanged.
                    Title = GroupedNews?.FirstOrDefault()?.Key;
                });
            }
            catch (Exception)
            {
                GroupedNews = new ObservableCollection<Grouping<string, NewsModel>>();
            }
        }
    }
}
