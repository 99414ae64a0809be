/*
 * Loads books from the book service and groups them by each book's group string. It reloads when
 * the search text changes, when the filter screen returns a filter, or when the refresh command
 * runs. Every load goes through FetchBooks, which takes a number from a shared counter so that
 * only the newest load may publish its results. Publishing through GroupedBooks also sets the
 * not-found flag and ends the refreshing state. Selecting a book opens its detail screen and
 * clears the selection.
 */
namespace CalreRel.Core.ViewModels.Books
{
    #region Using Directives

    using CalreRel.Core.Models.Books;
    using CalreRel.Core.Models.Common;
    using CalreRel.Core.Models.Events;
    using CalreRel.Core.Services.Interfaces;
    using CalreRel.Core.ViewModels.Solution;

    using MvvmCross.Navigation;

    using MvvmHelpers;

    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Xamarin.Forms;

    #endregion
    /// <summary>
    /// Book list view model.
    /// </summary>
    public class BookListViewModel : CalreRel.Core.ViewModels.BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService _booksService;

        #region Properties

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                _ = SetProperty(ref _isRefreshing, value);
            }
        }


        private BookModel _book;
        public BookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value))
                {
                    return;
                }

                _book = value;
                RaisePropertyChanged(nameof(Book));

                if (_book == null)
                {
                    return;
                }

                // Opens the detail screen for the chosen book through a new Command instance,
                // since the property builds one on every read.
                BookSelectedCommand.Execute(_book);
                // Clearing the selection re-enters this setter with null, which raises a change
                // and stops at the null check, so tapping the same book again counts as a new
                // selection.
                Book = null;
            }
        }

        private bool _isNotFound;
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                {
                    return;
                }

                _ = SetProperty(ref _isNotFound, value);
            }
        }

        #endregion

        #region Commands

        private async Task BookSelected(BookModel selectedBook)
        {
            _ = await _navigationService.Navigate<BookDetailViewModel, BookModel>(selectedBook);
        }

        public ICommand BookSelectedCommand => new Command<BookModel>(async (BookModel book) => await BookSelected(book));

        #endregion

        public BookListViewModel(IMvxNavigationService navigationService, IBookService booksService)
        {
            _navigationService = navigationService;
            _booksService = booksService;
        }

        /// <summary>
        /// Initializes the view model and loads the books.
        /// </summary>
        /// <returns>The initialization task.</returns>
        public override async Task Initialize()
        {
            // After a 10 ms wait the first load runs without a filter, so FetchBooks builds one
            // from FilterString.
            await Task.Delay(10);

            await FetchBooks();
        }

        /// <summary>
        /// Reloads with the current Filter; while Filter is still null, FetchBooks creates a new
        /// one.
        /// </summary>
        public ICommand FetchBooksCommand => new Command(async () => await FetchBooks(Filter));

        private AppBookFilter _filter;

        public AppBookFilter Filter
        {
            get => _filter;
            set
            {
                if (Equals(_filter, value))
                {
                    return;
                }

                _ = SetProperty(ref _filter, value);
            }
        }

        private ObservableCollection<Grouping<string, BookModel>> _groupedBooks;

        public ObservableCollection<Grouping<string, BookModel>> GroupedBooks
        {
            get => _groupedBooks;
            set
            {
                if (Equals(_groupedBooks, value))
                {
                    return;
                }

                _ = SetProperty(ref _groupedBooks, value);

                // A null or empty collection sets IsNotFound, and any newly published collection
                // clears IsRefreshing, which is how a load that publishes ends the refreshing
                // state.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        private string _filterString;


        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ = SetProperty(ref _filterString, value);

                // Each keystroke starts a search that is not awaited; only the most recently
                // started search sets GroupedBooks.
                _ = FetchBooks(Filter);
            }
        }

        /// <summary>
        /// Counts the loads started; only the load holding the latest number may set GroupedBooks.
        /// </summary>
        private int _fetchVersion;

        private async Task FetchBooks(AppBookFilter filter = null)
        {
            // Typing "a" then "ab" gives the first call 1 and the second 2, so when the first
            // call's results arrive the counter reads 2 and they are dropped.
            var version = System.Threading.Interlocked.Increment(ref _fetchVersion);
            IsRefreshing = true;

            // A call overtaken during this 100 ms wait still queries the service, but the version
            // check discards its result.
            await Task.Delay(100);

            try
            {
                if (filter == null)
                {
                    filter = new AppBookFilter()
                    {
                        Name = FilterString,
                    };
                }
                else
                {
                    // A passed filter has its Name overwritten with the search text, so the text
                    // box decides the name; if it is the current Filter object, it changes in
                    // place and the Filter setter returns early without a change notice.
                    filter.Name = FilterString;
                }

                Filter = filter;

                await _booksService.GetBooksAsync(filter).ContinueWith(res =>
                {
                    // A newer load has started, so this result is discarded and the newer load is
                    // left to publish.
                    if (version != System.Threading.Volatile.Read(ref _fetchVersion))
                    {
                        return;
                    }

                    // Reading res.Result rethrows when the service call failed, faulting this
                    // continuation; awaiting it sends that error to the catch below.
                    if (!res.IsCompleted || res.Result == null || !res.Result.Items.Any())
                    {
                        GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();

                        return;
                    }

                    // Books with group strings "A", "B", "A" give two groups, "A" with two books
                    // and "B" with one, in order of first appearance.
                    var collBookGroup = res.Result.Items.GroupBy(i => i.GroupStr).Select(
                        classGroup =>
                            new Grouping<string, BookModel>(classGroup.Key, classGroup));

                    GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>(collBookGroup);
                });
            }
            catch (Exception)
            {
                // A failed load clears the list only if no newer load has started; the empty
                // collection then shows the not-found state.
                if (version != System.Threading.Volatile.Read(ref _fetchVersion))
                {
                    return;
                }

                GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
            }
        }


        public ICommand FilterButtonCommand => new Command(async () =>
        {
            // Opens the filter screen with the current Filter and waits for the filter it returns;
            // a null result leaves the list unchanged.
            var filter = await _navigationService.Navigate<SolutionListFilterViewModel, AppBookFilter, AppBookFilter>(Filter);

            if (filter != null)
            {
                await FetchBooks(filter);
            }
        });
    }
}
