/*
 * Loads books that have solutions, sorts them by display order, groups them by their group string
 * for a list view, and navigates to a book's solution content when one is selected. A fetch runs
 * on initialization, on the refresh command, on every change to the filter text, and after the
 * filter page returns a filter. Each fetch stores the filter it used in Filter, so later refreshes
 * reuse it. Every outcome of a fetch assigns GroupedBooks, whose setter clears IsRefreshing and
 * sets IsNotFound.
 */
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Xamarin.Forms;
using CalreRel.Core.Models.Common;
using MvvmHelpers;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService _booksService;
        private BookModel _book;

        #region Constructors
        public SolutionListViewModel(IMvxNavigationService navigationService, IBookService booksService)
        {
            _navigationService = navigationService;
            _booksService = booksService;
        }
        #endregion

        #region override
        public async override Task Initialize()
        {
            // A short delay runs before the first fetch. No filter is passed, so FetchBooks builds
            // the default one with HasSolution set.
            await Task.Delay(10);
            await FetchBooks();
        }
        #endregion

        #region RelayCommand
        public BookModel Book
        {
            get => _book;
            set
            {
                // A non-null value acts as a one-shot selection: it runs BookSelectedCommand and
                // then resets Book to null. The same book can then be picked again. The reset
                // re-enters this setter, raises the change and stops at the null check.
                if (Equals(_book, value)) return;

                _book = value;
                RaisePropertyChanged(nameof(Book));

                if (_book is null) return;

                BookSelectedCommand.Execute(_book);
                Book = null;
            }
        }

        public ICommand BookSelectedCommand
        {
            get
            {
                // A new command is built on each get. The async lambda is not awaited by Execute,
                // so the Book setter goes on before navigation finishes.
                return new Command<BookModel>(async (BookModel model) => {
                    await BookSelected(model);
                });
            }
        }
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        private bool _isNotFound;
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value) return;

                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchBooksCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Passes the last used filter so a refresh keeps its options. When no fetch
                    // has run yet, Filter is null and the default filter is built.
                    await FetchBooks(Filter);
                });
            }
        }
        public ICommand FilterButtonCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the filter page with the current filter and waits for its result. A
                    // null result leaves the list as it is.
                    var result = await _navigationService
                        .Navigate<SolutionListFilterViewModel,
                            AppBookFilter, AppBookFilter>
                        (Filter);
                    if (result is not null)
                        await FetchBooks(result);
                });
            }
        }
        #endregion

        #region Methods
        private async Task BookSelected(BookModel selectedBook)
        {
            await _navigationService
                .Navigate<SolutionContentViewModel, BookModel>
                (selectedBook);
        }
        #endregion

        #region Properties
        private ObservableCollection<Grouping<string, BookModel>> _groupedBooks;
        public ObservableCollection<Grouping<string, BookModel>> GroupedBooks
        {
            get => _groupedBooks;
            set
            {
                if (Equals(_groupedBooks, value)) return;

                SetProperty(ref _groupedBooks, value);
                // Empty or null groups mean nothing matched; null short-circuits before Any is
                // called.
                IsNotFound = (value is null || !_groupedBooks.Any());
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
                    return;
                SetProperty(ref _filterString, value);
                // The fetch is not awaited, so the setter returns at once and the list updates
                // when the fetch completes; the new text reaches the service through Filter.Name.
                FetchBooks(Filter);
            }
        }

        private AppBookFilter _filter;
        public AppBookFilter Filter
        {
            get => _filter;
            set
            {
                if (Equals(_filter, value)) return;

                SetProperty(ref _filter, value);
            }
        }

        #endregion

        /// <summary>
        /// A given filter object is changed in place, with Name and IsSolutionsPage overwritten, so
        /// on refresh the object held in Filter itself is updated.
        /// </summary>
        private async Task FetchBooks(AppBookFilter filter = null)
        {
            IsRefreshing = true;
            try
            {
                if (filter == null)
                {
                    filter = new AppBookFilter()
                    {
                        HasSolution = true,
                        IsSolutionsPage = true,
                        Name = FilterString
                    };
                }
                else
                {
                    filter.Name = FilterString;
                    filter.IsSolutionsPage = true;
                }
                Filter = filter;
                
                await _booksService.GetBooksAsync(filter)
                    .ContinueWith(res =>
                    {
                        // IsCompleted is also true for a faulted task. Reading Result then throws,
                        // the awaited continuation rethrows, and the catch below assigns an empty
                        // list.
                        if (!res.IsCompleted || res.Result == null || !res.Result.Items.Any())
                        {
                            GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
                            return;
                        }

                        // Sorting before grouping keeps display order inside groups and orders
                        // groups by their first book. For example, orders 1 in group B, 2 in group
                        // A and 3 in group B give B with books 1 and 3, then A with book 2.
                        var sorted = 
                            from book in res.Result.Items
                            orderby book.DisplayOrder
                            group book by book.GroupStr
                            into classGroup
                            select new Grouping<string, BookModel>(classGroup.Key, classGroup);

                        GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>(sorted);
                    });
            }
            catch (Exception)
            {
                GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
            }
        }
    }
}
