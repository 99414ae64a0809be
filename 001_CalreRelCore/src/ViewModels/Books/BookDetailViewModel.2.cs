/*
 * Backs a book detail screen: MvvmCross hands in a BookModel through Prepare, then Initialize
 * starts a background reload of that book from the book service by its BookId, and that reload
 * also recomputes whether a shop link exists. The same reload runs again whenever a
 * "testcompleted" message arrives through the Xamarin.Forms MessagingCenter. Commands route the
 * user onward to the review, test, test list, exam and in-app browser screens, or to the platform
 * share sheet. Each command reads the current Book, so once the reload finishes they use the
 * refreshed copy.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Browser;
using CalreRel.Core.ViewModels.Exam;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Books
{
    public class BookDetailViewModel : BaseViewModel<BookModel>
    {
        readonly IMvxNavigationService _navigationService;
        readonly IBookService _bookService;
        readonly ITryingExamService _tryingExamService;

        BookModel _book;

        /// <summary>
        /// Holds the running reload so the view can bind to its progress; each reload assigns a new
        /// task rather than reusing the old one.
        /// </summary>
        MvxNotifyTask loadInitialDataTask;

        public MvxNotifyTask LoadInitialDataTask
        {
            get => loadInitialDataTask;
            private set
            {
                if (Equals(loadInitialDataTask, value))
                    return;

                loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        public BookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value))
                    return;

                SetProperty(ref _book, value);
            }
        }

        /// <summary>
        /// Set only by LoadInitialData from the loaded book's ShopUrl, and read by the buy and
        /// share commands to pick their behaviour.
        /// </summary>
        bool hasShopUrl;

        public bool HasShopUrl
        {
            get => hasShopUrl;
            set
            {
                if (hasShopUrl == value)
                    return;

                hasShopUrl = value;
                RaisePropertyChanged(() => HasShopUrl);
            }
        }


        bool hasReview;

        public bool HasReview
        {
            get => hasReview;
            set
            {
                if (hasReview == value)
                    return;

                hasReview = value;
                RaisePropertyChanged(() => HasReview);
            }
        }

        public BookDetailViewModel(
            IMvxNavigationService navigationService,
            IBookService bookService,
            ITryingExamService tryingExamService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
            _tryingExamService = tryingExamService;

            // Every "testcompleted" message sent after construction triggers a full reload of the
            // book, not just of its test data.
            MessagingCenter.Subscribe<TestCompletedMessage>(this, "testcompleted", OnTestCompletedMessage);
        }

        void OnTestCompletedMessage(TestCompletedMessage testCompleted)
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
        }

        public override Task Initialize()
        {
            // Returns an already completed task so navigation is not held up by the service call;
            // the load goes on inside the MvxNotifyTask.
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            return Task.FromResult(0);
        }

        async Task LoadInitialData()
        {
            // Relies on Prepare having set Book first, since it reads the BookId of that copy; the
            // fetched book then replaces it through the Book setter, which raises change
            // notification.
            Book = await _bookService.GetBookAsync(Book.BookId);

            // For example, a null or empty ShopUrl gives false, while any other string gives true
            // even if it is not a well-formed URI.
            HasShopUrl = !String.IsNullOrEmpty(Book.ShopUrl);
        }

        public override void Prepare(BookModel book)
        {
            // MvvmCross calls Prepare before Initialize, so this is the book whose id the first
            // reload uses.
            Book = book;
        }

        public ICommand ReviewBookCommand
        {
            get
            {
                // Each read of this property builds a new Command instance.
                return new Command(async () =>
                {
                    await _navigationService.Navigate<BookReviewViewModel, BookModel>(Book);
                });
            }
        }

        public ICommand TestSelectedCommand
        {
            get
            {
                return new Command<TestModel>(async (test) =>
                {
                    await _navigationService.Navigate<TestDetailViewModel, TestModel>(test);
                });
            }
        }

        public ICommand BookContentSelected
        {
            get
            {
                return new Command<BookContent>(async (bookContent) =>
                {
                    // Content without a test is ignored, so tapping it does nothing.
                    if (!bookContent.HasTest)
                        return;

                    // Book and content are packed into one tuple because Navigate takes a single
                    // parameter.
                    var bookandcontent = new Tuple<BookModel, BookContent>(Book, bookContent);

                    await _navigationService.Navigate<TestListViewModel, Tuple<BookModel, BookContent>>(bookandcontent);
                });
            }
        }

        public ICommand ExamSelectedCommand
        {
            get
            {
                return new Command<TryingExamModel>(async (selectedExam) =>
                {
                    // The exam is fetched again by its id instead of passing the tapped item on; a
                    // null result means no navigation happens.
                    var exam = await _tryingExamService.GetTryingExam(selectedExam.TryingExamId);

                    if (exam != null)
                        await _navigationService.Navigate<ExamDetailViewModel, TryingExamModel>(exam);
                });
            }
        }

        public ICommand BuyBookCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Both checks are needed: HasShopUrl only proves the string is non-empty, and
                    // IsValidUri filters out malformed links before they reach the browser screen.
                    if (HasShopUrl && Book.ShopUrl.IsValidUri())
                    {
                        var model = new BrowserModel()
                        {
                            Title = Book.BookName,
                            Uri = Book.ShopUrl
                        };

                        await _navigationService.Navigate<BrowserViewModel, BrowserModel>(model);
                    }
                });
            }
        }

        public ICommand ShareCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Unlike buying, sharing does not validate the link; without one it falls back
                    // to sharing the book name as plain text.
                    if (HasShopUrl)
                    {
                        await Share.RequestAsync(new ShareTextRequest
                        {
                            Uri = Book.ShopUrl,
                            Title = Book.BookName
                        });
                    }
                    else
                    {
                        await Share.RequestAsync(new ShareTextRequest
                        {
                            Text = Book.BookName,
                            Title = Book.BookName
                        });
                    }
                });
            }
        }
    }
}
