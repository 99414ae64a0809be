/*
 * Backs a page-by-page book view: MvvmCross hands a BookModel to Prepare, then Initialize starts a
 * background load that fetches the full book from IBookService by its id and selects its first
 * page. Selecting a page, directly or through the next and previous commands, updates the book's
 * selection and passes Book.CurrentPage to the OnPageChanged callback, so that callback must be
 * set before loading finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Books
{
    public class BookReviewViewModel : MvxViewModel<BookModel>
    {
        private readonly IBookService _bookService;
        private Action<PageModel> _onPageChanged;
        private BookModel _book;
        private PageModel _selectedPage;
        private MvxNotifyTask _loadInitialDataTask;

        public BookReviewViewModel(IBookService bookService)
        {
            _bookService = bookService;
        }

        public Action<PageModel> OnPageChanged
        {
            get => _onPageChanged;
            set
            {
                if (Equals(_onPageChanged, value)) return;
                _onPageChanged = value;
                RaisePropertyChanged(() => OnPageChanged);
            }
        }

        public BookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value)) return;

                SetProperty(ref _book, value);

                // The command properties build new instances on each read, so these notifications
                // make the view rebind to commands that use the current book.
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
            }
        }

        public override Task Initialize()
        {
            // The load runs in the background and Initialize returns a completed task at once;
            // MvxNotifyTask holds the load's outcome, including any exception.
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        public override void Prepare(BookModel bookModel)
        {
            Book = bookModel;
        }

        private async Task LoadInitialData()
        {
            // At this point Book still holds the model from Prepare, and only its BookId is used
            // before the fetched model replaces it.
            var data = await _bookService.GetBookAsync(Book.BookId);

            Book = data;

            // FirstOrDefault gives null for a book with no pages; if nothing was selected before,
            // the setter then returns early.
            SelectedPage = data.BookPages.FirstOrDefault();
        }

        public PageModel SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (Equals(_selectedPage, value)) return;

                SetProperty(ref _selectedPage, value);

                // The book is updated before the callback runs, and the callback receives
                // Book.CurrentPage rather than the value just set.
                Book.SelectImage(_selectedPage);

                OnPageChanged.Invoke(Book.CurrentPage);
            }
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value)) return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        public ICommand NextPageCommand => new Command(() => SelectedPage = Book.NextPage);

        public ICommand PreviousPageCommand => new Command(() => SelectedPage = Book.PreviousPage);
    }
}
