/*
 * A detail screen for one book that takes a BookModel from navigation, then re-fetches it by its
 * BookId and records whether it has a shop link. The same reload runs whenever a "testcompleted"
 * message arrives through MessagingCenter. Commands send the user to a browser, the review page, a
 * test list, a test detail or an exam preview, and buy or share the book. Prepare must supply Book
 * before Initialize runs, because the load reads Book.BookId.
 */
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Browser;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static CalreRel.Core.Helpers.CommonExtensions;

namespace CalreRel.Core.ViewModels.Books
{
    public class BookDetailViewModel : BaseViewModel<BookModel>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService _bookService;
        private readonly Services.Interfaces.IExamService _tryingExamService;

        private MvxNotifyTask _loadInitialDataTask;
        private BookModel _book;
        private bool _hasShopUrl;
        private bool _hasReview;

        public BookDetailViewModel(IMvxNavigationService navigationService,
                                   IBookService bookService,
                                   Services.Interfaces.IExamService tryingExamService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
            _tryingExamService = tryingExamService;

            // Any completed test, for whichever book, triggers a fresh fetch of this book from the
            // service.
            MessagingCenter.Subscribe<TestCompletedMessage>(this, "testcompleted", OnTestCompletedMessage);
        }

        private void OnTestCompletedMessage(TestCompletedMessage testCompleted)
        {
            // Replacing the task property lets bound views follow the new load's state instead of
            // the finished one.
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
        }

        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
            // Returns at once; the fetch runs inside MvxNotifyTask, whose progress and failure are
            // exposed through LoadInitialDataTask rather than delaying navigation.
            return Task.FromResult(0);
        }


        async Task LoadInitialData()
        {
            // Throws if Prepare passed null, since Book.BookId is read first. The fetched model
            // replaces the one passed in, and HasShopUrl is only derived afterwards, so it stays
            // false until a load finishes.
            Book = await _bookService.GetBookAsync(Book.BookId);
            HasShopUrl = !string.IsNullOrEmpty(Book.ShopUrl);
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                // Skipping an equal value avoids raising a change notification when the same task
                // is assigned again.
                if (object.Equals(_loadInitialDataTask, value))
                    return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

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

        public bool HasShopUrl
        {
            get => _hasShopUrl;
            set
            {
                if (_hasShopUrl == value)
                    return;
                _hasShopUrl = value;
                RaisePropertyChanged(() => HasShopUrl);
            }
        }

        public bool HasReview
        {
            get => _hasReview;
            set
            {
                if (_hasReview == value)
                    return;
                _hasReview = value;
                RaisePropertyChanged(() => HasReview);
            }
        }

        public override void Prepare(BookModel book)
        {
            Book = book;
        }

        /// <summary>
        /// Each read of an expression-bodied command property builds a new Command instance.
        /// </summary>
        public ICommand ReviewBookCommand => new Command(async () =>
        {
            // A flip-book link opens in a browser page with a fixed, hidden address bar; without
            // one, the book goes to the review page.
            if (!string.IsNullOrEmpty(Book.BookFlipBookUrl))
            {
                BrowserModel model = new BrowserModel() { AdressBarIsEditable = false, HideAddressBar = true, Title = Book.Title, Uri = Book.BookFlipBookUrl };

                await _navigationService.Navigate<BrowserViewModel, BrowserModel>(model);
            }
            else
            {
                await _navigationService.Navigate<BookReviewViewModel, BookModel>(Book);
            }
        });

        public ICommand TestSelectedCommand => new Command<TestModel>(async (TestModel test) =>
        {
            await _navigationService.Navigate<TestDetailViewModel, TestModel>(test);
        });
        public ICommand BookContentSelected => new Command<BookContent>(async (BookContent bookContent) =>
        {
            // Contents without a test are ignored; otherwise the book and the chosen content
            // travel together as one tuple.
            if (!bookContent.HasTest)
                return;
            var model = new Tuple<BookModel, BookContent>(Book, bookContent);
            await _navigationService.Navigate<TestListViewModel, Tuple<BookModel, BookContent>>(model);
        });
        public ICommand ExamSelectedCommand => new Command<Models.Exam.TryingExamModel>(async (Models.Exam.TryingExamModel selectedExam) =>
        {
            // The exam preview receives the exam's Guid and a null second value.
            await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(new Tuple<Guid, int?>(selectedExam.Guid, null));
        });

        public ICommand BuyBookCommand => new Command(async () =>
        {
            // Both checks must pass: a non-empty shop link that is also a valid URI; otherwise the
            // command does nothing.
            if (HasShopUrl && Book.ShopUrl.IsValidUri())
            {
                BrowserModel model = new BrowserModel() { Title = Book.BookName, Uri = Book.ShopUrl };
                await _navigationService.Navigate<BrowserViewModel, BrowserModel>(model, null, default(System.Threading.CancellationToken));
            }
        });

        public ICommand ShareCommand => new Command(async () =>
        {
            // With a shop link the share carries the URI; otherwise only the book name is shared
            // as plain text.
            if (HasShopUrl)
            {
                await Share.RequestAsync(new ShareTextRequest() { Uri = Book.ShopUrl, Title = Book.BookName });
            }
            else
            {
                await Share.RequestAsync(new ShareTextRequest() { Text = Book.BookName, Title = Book.BookName });
            }
        });
    }
}
