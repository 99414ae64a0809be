/*
 * Shows one book for review. Prepare stores the passed BookModel, and Initialize then starts a
 * background load that replaces it with the service's copy, hands the page-selection command to
 * each page and selects the first page. Each of the four page commands asks Book.SelectImage for a
 * target page and then reports Book.CurrentPage through OnPageChanged. The load reads Book.BookId,
 * so it depends on Prepare having set Book.
 */
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Books
{
    public class BookReviewViewModel : MvxViewModel<BookModel>
    {
        #region Actions

        public Action<PageModel> _onPageChanged;
        public Action<PageModel> OnPageChanged
        {
            get => _onPageChanged;
            set
            {
                // Assigning the same delegate again raises no change notification.
                if (object.Equals(OnPageChanged, value))
                    return;

                _onPageChanged = value;
                RaisePropertyChanged(() => OnPageChanged);
            }
        }

        #endregion
        private readonly IBookService _bookService;
        private BookModel _book;
        #region Constructor

        public BookReviewViewModel(IBookService bookService)
        {
            _bookService = bookService;
        }

        #endregion
        #region Properties

        public BookModel Book
        {
			get => _book;
			set
			{
				if (object.Equals(_book, value))
					return;

				SetProperty(ref _book, value);
			}
		}

        #endregion
        #region Initialization

        public override Task Initialize()
        {
            // MvxNotifyTask exposes the load's completion and errors through LoadInitialDataTask,
            // so Initialize returns a completed task without waiting for the load.
            this.LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        public override void Prepare(BookModel bookModel)
        {
            Book = bookModel;
        }



        #endregion
        #region Private Methods
        private async Task LoadInitialData()
        {
            var book = await _bookService.GetBookAsync(Book.BookId);
            // From here on, BookPages and page selection use the fetched model, not the one given
            // to Prepare.
            Book = book;

            foreach(var page in Book.BookPages)
            {
                // Every read of PageSelectedCommand builds a new Command, so each page gets its
                // own instance bound to this view model.
                page.PageSelectedCommand = this.PageSelectedCommand;
            }

            // If the book has no pages, FirstOrDefault yields null and that null is passed to
            // SelectImage.
            await Book.SelectImage(book.BookPages.FirstOrDefault());
        }
        #endregion

        #region Initial-Load-Task

        private MvxNotifyTask _loadInitialDataTask;
        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if(object.Equals(_loadInitialDataTask, value))
                    return;

                _loadInitialDataTask = value;

                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        #endregion
        #region Commands

        public ICommand PageSelectedCommand
        {
            // Each command calls OnPageChanged without a null check, so a handler must be assigned
            // before any command runs.
            get => new Command<PageModel>(async x =>
            {
                await Book.SelectImage(x);

                OnPageChanged.Invoke(Book.CurrentPage);
            });
        }
        public ICommand NextPageCommand
        {
            get => new Command(async () =>
            {
                await Book.SelectImage(Book.NextPage);

                OnPageChanged.Invoke(Book.CurrentPage);
            });
        }

        public ICommand PreviousPageCommand
        {
            get => new Command(async () =>
            {
                await Book.SelectImage(Book.PreviousPage);

                OnPageChanged.Invoke(Book.CurrentPage);
            });
        }

        public ICommand PageChangedCommand
        {
            // Selects the page that is already current again, then reports it as if it had
            // changed.
            get => new Command(async () =>
            {
                await Book.SelectImage(Book.CurrentPage);

                OnPageChanged.Invoke(Book.CurrentPage);
            });
        }

        #endregion
    }
}
