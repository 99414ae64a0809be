/*
 * Holds the state behind a grouped list of solution books. Loading, refreshing, searching by name
 * and returning from the filter screen all run through FetchBooks. FetchBooks stores the filter it
 * used, asks the book service, and assigns GroupedBooks. That assignment also sets IsNotFound and
 * switches the refresh indicator off. Picking a book opens its content screen and then clears the
 * selection.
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
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService _booksService;

        public SolutionListViewModel(IMvxNavigationService navigationService, IBookService booksService)
        {
            _navigationService = navigationService;
            _booksService = booksService;
        }

        /// <summary>
        /// Passes no filter, so the first load uses the default solutions filter built in
        /// FetchBooks.
        /// </summary>
        public override async Task Initialize()
        {
            await FetchBooks();
        }

        private BookModel _book;
        public BookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value))
                    return;
                _book = value;
                RaisePropertyChanged(()=> Book);

                // Assigning null below re-enters this setter, which then stops here. Clearing the
                // selection lets the same book be picked again, because Equals would otherwise
                // match and return early.
                if (_book == null) return;
                // Trigger the command
                BookSelectedCommand.Execute(_book);
                Book = null;

            }
        }
        public ICommand BookSelectedCommand => new Command<BookModel>(async (model) => await BookSelected(model));

        private bool _isRefreshing;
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

        private bool _isNotFound;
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

        public ICommand FetchBooksCommand => new Command(async () => await FetchBooks(Filter));

        /// <summary>
        /// Opens the filter screen seeded with the current Filter and waits for its result. A null
        /// result means nothing is reloaded.
        /// </summary>
        public ICommand FilterButtonCommand => new Command(async () =>
        {
            // Callback to get result from filter view model
            var result = await _navigationService.Navigate<SolutionListFilterViewModel, AppBookFilter, AppBookFilter>(Filter);

            // Check for result
            if (result != null)
                await FetchBooks(result);
        });

        private async Task BookSelected(BookModel selectedBook)
        {
            await _navigationService.Navigate<SolutionContentViewModel, BookModel>(selectedBook); 
        }

        private ObservableCollection<Grouping<string, BookModel>> _groupedBooks;
        public ObservableCollection<Grouping<string, BookModel>> GroupedBooks
        {
            get => _groupedBooks;
            set
            {
                if (Equals(_groupedBooks, value))
                    return;

                SetProperty(ref _groupedBooks, value);

                // This setter is the only place that clears IsRefreshing, so every path in
                // FetchBooks ends by assigning a collection, even an empty one.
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
                if (String.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetProperty(ref _filterString, value);
                // Reloads with the stored Filter but with this new name, since FetchBooks copies
                // FilterString into the filter's Name. The call is not awaited.
                FetchBooks(Filter);
            }
        }
        private AppBookFilter _filter;

        public AppBookFilter Filter
        {
            get { return _filter; }
            set
            {
                if (Equals(_filter, value))
                    return;

                SetProperty(ref _filter, value);
            }
        }

        /// <summary>
        /// With no filter, it builds one limited to books with solutions. A given filter is changed
        /// in place: its Name is replaced by FilterString and IsSolutionsPage is set, while its
        /// other settings stay.
        /// </summary>
        private async Task FetchBooks(AppBookFilter filter = null)
        {
            IsRefreshing = true;
            try
            {
                if (filter == null)
                {
                    filter = new AppBookFilter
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

                await _booksService.GetBooksAsync(filter).ContinueWith(res =>
                {
                    // If the service call fails, reading Result throws inside this continuation.
                    // The awaited task then fails and the catch below shows an empty list.
                    if (res.IsCompleted && res.Result != null && res.Result.Items.Any())
                    {
                        // Sorting comes before grouping, and GroupBy keeps first-seen order. For
                        // example, DisplayOrder 1 (A), 2 (B), 3 (A) yields group A with orders 1
                        // and 3, then group B with order 2.
                        var groupedBooks = res.Result.Items.OrderBy(book => book.DisplayOrder)
                            .GroupBy((book) => book.GroupStr)
                            .Select(classGroup => new Grouping<string, BookModel>(classGroup.Key, classGroup));
                        GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>(groupedBooks);
                    }
                    else
                    {
                        GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
                    }
                });
            }
            catch (Exception)
            {
                GroupedBooks = new ObservableCollection<Grouping<string, BookModel>>();
            }
        }
    }
}
