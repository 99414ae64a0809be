/*
 * Loads all news items from the news service and groups them by category into an observable
 * collection for a grouped list. When the user picks an item, it opens a detail page for that
 * item. Initialize and the refresh command both run FetchNews, which raises IsRefreshing, groups
 * the results and assigns GroupedNews. That setter then derives IsNotFound and clears
 * IsRefreshing, so each fetch path ends the refresh through it. Selecting an item runs
 * BookSelectedCommand, which navigates to NewsViewModel with the chosen model, and then the
 * selection is reset to null.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.News;
using CalreRel.Core.Services.Interfaces;
using Acr.UserDialogs;
using Xamarin.Forms;
using MvvmCross.Navigation;
using MvvmHelpers;

namespace CalreRel.Core.ViewModels.News
{
    public class NewsListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly INewsService _newsService;
        private NewsModel _selectedNews;
        private bool _isRefreshing;
        private bool _isNotFound;
        private ObservableCollection<Grouping<string, NewsModel>> _groupedNews;
        private string _title;

        public NewsListViewModel(IMvxNavigationService navigationService, INewsService newsService)
        {
            _navigationService = navigationService;
            _newsService = newsService;
        }
        
        public async override Task Initialize()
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

                if (_selectedNews == null) return;
                
                BookSelectedCommand.Execute(_selectedNews);
                // Resetting to null re-enters this setter, which raises a change with null and
                // stops at the null check. Without the reset, picking the same item again would
                // match the equality check and do nothing.
                SelectedNews = null;
            }
        }

        public ICommand BookSelectedCommand =>
            new Command<NewsModel>(async model => await BookSelected(model));
        
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }
        
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value) return;
                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchNewssCommand =>
            new Command(async () => await FetchNews());

        /// <summary>
        /// Passes the chosen model as the navigation parameter, which NewsViewModel receives in
        /// Prepare.
        /// </summary>
        private async Task BookSelected(NewsModel selectedBook) =>
            await _navigationService.Navigate<NewsViewModel, NewsModel>(
                selectedBook);

        public ObservableCollection<Grouping<string, NewsModel>> GroupedNews
        {
            get => _groupedNews;
            set
            {
                if (Equals(_groupedNews, value)) return;
                SetProperty(ref _groupedNews, value);
                // A null or empty collection marks the list as not found. Assigning any new
                // collection also turns the refresh indicator off.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        public string Title
        {
            get => _title;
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
            await Task.Delay(50);
            IsRefreshing = true;
            try
            {
                await _newsService.GetAllNews().ContinueWith(res =>
                {
                    // A null or empty result still assigns an empty collection, so IsNotFound
                    // becomes true and IsRefreshing is cleared, while Title keeps its previous
                    // value.
                    if (!res.IsCompleted || res.Result == null || !res.Result.Any())
                    {
                        GroupedNews = new ObservableCollection<Grouping<string, NewsModel>>();
                        return;
                    }

                    // Groups follow the order in which each category first appears. For items in
                    // categories A, B, A this yields group A with two items and group B with one.
                    var groupedNews = res.Result.GroupBy(news => news.Category)
                        .Select(newsGroup => new Grouping<string, NewsModel>(newsGroup.Key, newsGroup));

                    GroupedNews = new ObservableCollection<Grouping<string, NewsModel>>(groupedNews);
                    // The title becomes the first group's category, which is A in that example.
                    Title = GroupedNews?.FirstOrDefault()?.Key;
                });
            }
            catch (Exception)
            {
                // Assigning here also clears IsRefreshing through the GroupedNews setter.
                GroupedNews = new ObservableCollection<Grouping<string, NewsModel>>();
            }
        }
    }
}
