/*
 * Loads books from the book service and publishes them grouped by GroupStr for a grouped list,
 * with commands to open a book's detail page, refetch, and open a filter page. FetchBooks is the
 * one path for data: it copies FilterString into the filter, stores that filter as Filter, queries
 * the service, and assigns GroupedBooks. The GroupedBooks setter then derives IsNotFound and
 * clears IsRefreshing. A shared version counter lets only the most recently started fetch publish
 * its result.
 */
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Books
{
    public partial class BookListViewModel : BaseViewModel
    {

        #region Constructors
        public BookListViewModel(IMvxNavigationService navigationService, IBookService booksService)
        {
            _navigationService = navigationService;
            _booksService = booksService;
        }
        #endregion

        #region Public Getters and Setters

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                SetProperty(ref _isRefreshing, value);
            }
        }


        public async override Task Initialize()
        {
            // Passes no filter, so FetchBooks builds a new AppBookFilter whose Name is the current
            // FilterString.
            await FetchBooks();
        }

        public bool IsNotFound
        {
            get
            {
                return _isNotFound;
            }

            set
            {
                if (_isNotFound == value)
                {
                    return;
                }

                SetProperty(ref _isNotFound, value);
            }
        }


        async Task BookSelected(BookModel selectedBook)
        {
            await _navigationService.Navigate<BookDetailViewModel, BookModel>(selectedBook);
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand BookSelectedCommand => new Command<BookModel>(async (book) => await BookSelected(book));

        public System.Windows.Input.ICommand FetchBooksCommand => new Command(async () => await FetchBooks(Filter));


        public AppBookFilter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // FetchBooks often assigns back the same instance it got from Filter; static
                // Equals returns true for the same reference, so no change is raised in that case.
                if (Equals(_filter, value))
                {
                    return;
                }

                SetProperty(ref _filter, value);
            }
        }

        public ObservableCollection<Grouping<string, BookModel>> GroupedBooks
        {
            get
            {
                return _groupedBooks;
            }

            set
            {
                if (Equals(_groupedBooks, value))
                {
                    return;
                }

                SetProperty(ref _groupedBooks, value);
                // Null or empty input sets IsNotFound, so an empty collection from a failed or
                // empty fetch shows the not-found state and also ends refreshing.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        public System.Windows.Input.ICommand FilterButtonCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // A null response means the filter page returned nothing, and no fetch is
                    // started.
                    var resp = await _navigationService.Navigate<SolutionListFilterViewModel, AppBookFilter, AppBookFilter>(Filter);
                    if (resp != null)
                    {
                        // FetchBooks overwrites the returned filter's Name with FilterString, so
                        // text search and page filters are combined.
                        await FetchBooks(resp);
                    }
                });
            }
        }

        public string FilterString
        {
            get
            {
                return _filterString;
            }
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _filterString, value);
                // Not awaited, so every keystroke starts its own fetch, and only the most
                // recently started fetch sets GroupedBooks.
                FetchBooks(Filter);
            }
        }
        #endregion


        #region Private Functions
        /// <summary>
        /// Incremented atomically once per fetch; each fetch keeps its own number and publishes
        /// only if that number is still the latest.
        /// </summary>
        private int _fetchVersion;

        private async Task FetchBooks(AppBookFilter filter = null)
        {
            // For example, fetch A takes 1 and fetch B takes 2; when A finishes it reads 2, sees
            // it is stale and returns, and only B sets GroupedBooks.
            var version = System.Threading.Interlocked.Increment(ref _fetchVersion);
            // A stale fetch never clears this flag; the latest fetch clears it through the
            // GroupedBooks setter.
            IsRefreshing = true;
            try
            {
                if (filter == null)
                {
                    filter = new AppBookFilter { Name = FilterString };
                }
                else
                {
                    filter.Name = FilterString;
                }



                Filter = filter;

                // IsCompleted is also true for faulted and canceled tasks, so a failed call
                // reaches res.Result, which throws; the awaited continuation then faults and
                // control moves to the catch below.
                await _booksService.GetBooksAsync(filter).ContinueWith(res =>
                {
                    if (version != System.Threading.Volatile.Read(ref _fetchVersion))
                    {
                        return;
                    }

                    if (res.IsCompleted && res.Result != null && res.Result.Items.Any())
                    {

                        // Items with GroupStr values "A", "B", "A" give two groups: "A" with two
                        // books and "B" with one.
                        var groups = from book in res.Result.Items
                                     group book by book.GroupStr into classGroup
                                     select new Grouping<string, BookModel>(classGroup.Key, classGroup);

                        GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>(groups);
                    }
                    else
                    {
                        GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
                    }
                });
            }
            catch (Exception)
            {
                // The same version check keeps a stale failure from wiping results that a newer
                // fetch has already published.
                if (version != System.Threading.Volatile.Read(ref _fetchVersion))
                {
                    return;
                }

                GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
            }
        }

        #endregion
    }
}
