/*
 * Supplies the app with books, solutions, selection lists and favorite state from the server,
 * using two request paths: calls delegated to the injected IRestClient, and direct Flurl requests
 * that carry the token added by SetToken. The Flurl-based methods catch failures and call
 * ConnectionProblem. When it returns true they call themselves again to retry; otherwise they
 * answer from the local book store. Books fetched one at a time are upserted into that store, and
 * offline favorite toggling and the download and clear methods read and change the same records.
 * Saved questions sit in a second store and are removed along with their book.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Binding.Extensions;
using Acr.UserDialogs;
using CalreRel.Core.Models.SmartBook;
using System.Collections.ObjectModel;

namespace CalreRel.Core.Services.Implementations
{
    /// <summary>
    /// Endpoint addresses are built once in the constructor from Constants.BaseUrl. Both local
    /// stores are created here, so every method of one instance works on the same book and question
    /// records.
    /// </summary>
    public class BookService : BaseService, IBookService
    {
        /// <summary>
        /// Local copy of books. GetBookAsync fills it, favorite toggling edits it while offline,
        /// and the clear methods empty it. Lookups by id scan every stored book.
        /// </summary>
        private LiteDbService<BookModel> _bookDb;


        private readonly IRestClient _restClient;

        private readonly string _bookSolutionListUri;
        private readonly string _bookSolutionContentUri;

        private readonly string _bookUri;
        private readonly string _bookUniquesIdUri;

        private readonly string _bookActivityUri;
        /// <summary>
        /// Questions saved per book. Matched to a book only by their BookId, so clearing a book
        /// also removes the questions that carry its id.
        /// </summary>
        private readonly LiteDbService<SbQuestion> _questionsDb;

        private readonly string _lessonsUri;
        private readonly string _classesUri;
        private readonly string _educationYearsUri;
        private readonly string _publishersUri;
        private readonly string _categoriesUri;
        private readonly string _solutionsUri;
        private readonly string _qsolutionsUri;

        private readonly string _getBooksSelectList;
        private readonly string _getBookContentsSelectList;
        private readonly string _getTestsSelectList;
        /// <summary>
        /// The rest client is only stored, not called, so building the service makes no request.
        /// The two stores are created here rather than injected.
        /// </summary>
        public BookService(IRestClient restClient)
        {
            _bookSolutionListUri = $"{Constants.BaseUrl}/book/getbookswithsolution";
            _bookSolutionContentUri = $"{Constants.BaseUrl}/book/GetBookSolutionContents";

            _bookUri = $"{Constants.BaseUrl}/book/getbook";
            _bookUniquesIdUri = $"{Constants.BaseUrl}/book/getbook";

            _bookActivityUri = $"{Constants.BaseUrl}/book/getbookactivity";
            _lessonsUri = $"{Constants.BaseUrl}/book/getlessons";
            _classesUri = $"{Constants.BaseUrl}/book/getclasses";
            _educationYearsUri = $"{Constants.BaseUrl}/book/geteducationyears";
            _publishersUri = $"{Constants.BaseUrl}/book/getpublishers";
            _categoriesUri = $"{Constants.BaseUrl}/book/getcategories";

            _solutionsUri = $"{Constants.BaseUrl}/book/gettestsolutions";
            _qsolutionsUri = $"{Constants.BaseUrl}/book/getquestionsolution";

            _getBooksSelectList = $"{Constants.BaseUrl}/book/GetBooksSelectList";
            _getBookContentsSelectList = $"{Constants.BaseUrl}/book/GetBookContentsSelectList";
            _getTestsSelectList = $"{Constants.BaseUrl}/book/GetTestsSelectList";

            _restClient = restClient;
            _bookDb = new LiteDbService<BookModel>();
            _questionsDb = new LiteDbService<SbQuestion>();
        }


        /// <summary>
        /// Posts the filter as JSON and reads back a paged result. Only FlurlHttpException is
        /// caught, so any other exception reaches the caller.
        /// </summary>
        public async Task<PagedResult<BookModel>> GetBooksAsync(AppBookFilter filter)
        {
            try
            {
                var s = await Constants.BaseUrl.AppendPathSegment("book/getbooks")
                    .SetToken()
                    .PostJsonAsync(filter)
                    .ReceiveJson<PagedResult<BookModel>>();
                return s;

            }
            catch (FlurlHttpException ex)
            {
                // A true result makes the whole method run again with the same filter. Because
                // this call sits inside the catch, each retry can fail and come back here in turn.
                var i = await ConnectionProblem(ex, true);
                if (i)
                {
                    return await GetBooksAsync(filter);
                }
                else
                {
                    // The offline fallback ignores the filter and returns every stored book as one
                    // page. For example, three stored books give a PagedResult built from (books,
                    // 1, 1, 3).
                    var books = _bookDb.All().ToList();
                    if (books.Any())
                    {
                        return new PagedResult<BookModel>(books, 1, 1, books.Count());
                    }
                    else
                    {
                        // With no stored books the user sees a toast and the caller gets null, not
                        // an empty page, so callers must check for null.
                        UserDialogs.Instance.Toast("Kitaplar yüklenemedi. Sonuç için internet bağlantısı gerekmektedir.");
                        return null;
                    }
                }


            }

        }

        /// <summary>
        /// Delegates to the rest client. The anonymous objects passed in the calls below supply the
        /// request values under the names the endpoints read, such as bookId or testId.
        /// </summary>
        public Task<PagedResult<BookModel>> GetSolutionBooksAsync(AppBookFilter filter)
        {
            return _restClient
                           .MakeApiCall<PagedResult<BookModel>>(_bookSolutionListUri, HttpMethod.Post, filter, false, false, "Yükleniyor", true);
        }

        public Task<List<SolutionContentModel>> GetSolutionBookContentAsync(int bookId)
        {
            return _restClient
                            .MakeApiCall<List<SolutionContentModel>>(_bookSolutionContentUri, HttpMethod.Post, new { bookId }, true, false, "Yükleniyor", true);
        }

        /// <summary>
        /// bookLetType is nullable and is passed through even when null. How the rest client
        /// handles a null value is decided there.
        /// </summary>
        public Task<List<SolutionModel>> GetTestSolutionsAsync(int testId, int? bookLetType)
        {
            return _restClient
                            .MakeApiCall<List<SolutionModel>>(_solutionsUri, HttpMethod.Post, new { testId = testId, bookLetType = bookLetType }, true, false, "Yükleniyor", true);
        }

        public Task<SolutionModel> GetQSolution(int questionId)
        {
            return _restClient
                           .MakeApiCall<SolutionModel>(_qsolutionsUri, HttpMethod.Post, new { questionId }, true, false, "Yükleniyor", true);
        }


        /// <summary>
        /// Throwing when IsOnline is false sends an offline device straight to the same catch path
        /// as a failed request, so both cases share the retry-or-local logic.
        /// </summary>
        public async Task<BookModel> GetBookAsync(int bookId)
        {

            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                BookModel s = await Constants.BaseUrl.AppendPathSegment("book/getbook")
                    .SetToken()
                    .SetQueryParams(new { bookId = bookId }, NullValueHandling.Remove)
                    .GetJsonAsync<BookModel>();

                // Keeping every fetched book lets a later offline call for the same id return this
                // copy from the catch branch.
                _bookDb.Upsert(s);
                return s;
            }
            catch (Exception ex)
            {
                var i = await ConnectionProblem(ex, true);
                if (i)
                {
                    return await GetBookAsync(bookId);
                }
                else
                {
                    // Falls back to the stored copy with a matching BookId. If there is none, the
                    // user gets an alert and the method returns null.
                    var book = _bookDb.All().FirstOrDefault(c => c.BookId == bookId);
                    if (book is null)
                    {

                        UserDialogs.Instance.Alert("Kitap yüklenemedi. Sonuç için internet bağlantısı gerekmektedir.");
                        return null;
                    }
                    else
                    {
                        return book;
                    }

                }
            }


        }

        /// <summary>
        /// This overload looks a book up by uniqueId through the rest client. It does not touch the
        /// local store, so it has no offline fallback.
        /// </summary>
        public Task<BookModel> GetBookAsync(string uniqueId)
        {
            return _restClient
                .MakeApiCall<BookModel>(_bookUri, HttpMethod.Get, new { uniqueId }, true, true, "Yükleniyor", true);
        }

        public Task<BookActivityModel> GetBookActivityAsync(int activityId)
        {
            return _restClient
                    .MakeApiCall<BookActivityModel>(_bookActivityUri, HttpMethod.Get, new { activityId }, true, true, "Yükleniyor", true);
        }

        /// <summary>
        /// Fills the given book with 19 pages, PageId 1 to 19, whose images cycle through the four
        /// fixed URLs by i % 4. For example, page 1 takes index 1, page 4 takes index 0 and page 5
        /// takes index 1 again. Any existing BookPages list is replaced, and the same book instance
        /// is returned.
        /// </summary>
        public async Task<BookModel> GetMockedBookAsync(BookModel book)
        {
            var im = new List<string>() {"http://bookstore.example/content/images/thumbs/0033104_fen-ve-muhendislik-cin-fizik-1_600.jpeg" ,
            "http://bookstore.example/content/images/thumbs/0385003_11sinif-temel-duzey-matematik-konu-anlatimli_600.png",
            "http://bookstore.example/content/images/thumbs/0385000_yks-ayt-kimya-konu-anlatimli_600.png"
            , "http://bookstore.example/content/images/thumbs/0382521_thomas-calculus-access-code-online-sifre_600.png"};
            book.BookPages = new List<PageModel>();
            for (int i = 1; i < 20; i++)
            {
                book.BookPages.Add(new PageModel()
                {
                    PageId = i,
                    FileUrl = im.ElementAt(i % 4).ToString()
                });
            }

            return await Task.FromResult(book);
        }

        /// <summary>
        /// The selection-list methods below each fetch a SelectListItem collection with a GET
        /// through the rest client. The three that take an id pass it as the only request value.
        /// </summary>
        public async Task<ObservableCollection<SelectListItem>> GetLessons()
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_lessonsUri, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetClasses()
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_classesUri, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetCategories()
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_categoriesUri, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }


        public async Task<ObservableCollection<SelectListItem>> GetEducationYears()
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_educationYearsUri, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetPublishers()
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_publishersUri, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetBooksSelectList()
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_getBooksSelectList, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetBookContentsSelectList(int bookId)
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_getBookContentsSelectList, HttpMethod.Get, new { bookId }, true, false, "Yükleniyor", true);
        }


        public async Task<ObservableCollection<SelectListItem>> GetTestsSelectList(int bookContentId)
        {
            return await _restClient
                    .MakeApiCall<ObservableCollection<SelectListItem>>(_getTestsSelectList, HttpMethod.Get, new { bookContentId }, true, false, "Yükleniyor", true);


        }

        /// <summary>
        /// Toggles a favorite on the server. While offline it toggles the stored flag instead.
        /// ConnectionProblem is told not to show its offline message here, so the fallback runs
        /// silently.
        /// </summary>
        public async Task<ResultStatus> AddOrRemoveFavoriteBook(int bookId)
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                return await Constants.BaseUrl.AppendPathSegment("book/AddOrRemoveFavoriteBook")
                    .SetToken()
                    .SetQueryParams(new { bookId = bookId }, NullValueHandling.Remove)
                    .GetJsonAsync<ResultStatus>();
            }
            catch (Exception ex)
            {
                var i = await ConnectionProblem(ex, showConnectionOfflineMessage: false);
                if (i)
                {
                    return await AddOrRemoveFavoriteBook(bookId);
                }
                else
                {
                    var book = _bookDb.All().FirstOrDefault(c => c.BookId == bookId);
                    if (book != null)
                    {
                        // The offline toggle is saved locally only. The returned status reports
                        // success and carries the new flag as its third argument.
                        book.IsFavorite = !book.IsFavorite;
                        _bookDb.Upsert(book);
                        return new ResultStatus().AddSuccess("Favori durumu çevrimdışı olarak değiştirildi", null, book.IsFavorite);
                    }
                    else
                    {
                        // A book that is not stored still yields a success status, but the value
                        // passed is false. Callers must read that value rather than trust the
                        // success alone.
                        return new ResultStatus().AddSuccess("Favori durumu değiştirilemedi", null, false);
                    }

                }



            }

        }

        /// <summary>
        /// While offline this returns the stored books whose IsFavorite is set. The result is null
        /// rather than an empty list when none are found.
        /// </summary>
        public async Task<List<BookModel>> GetUserFavoriteBooks()
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                return await Constants.BaseUrl.AppendPathSegment("book/GetUserFavoriteBooks")
                    .SetToken()
                    .GetJsonAsync<List<BookModel>>();
            }
            catch (Exception ex)
            {

                var i = await ConnectionProblem(ex, showConnectionOfflineMessage: false);
                if (i)
                {
                    return await GetUserFavoriteBooks();
                }
                else
                {
                    var books = _bookDb.All().Where(c => c.IsFavorite).ToList();
                    return books.Any() ? books : null;
                }


            }

        }

        /// <summary>
        /// Asks the server whether the book is a favorite. While offline the stored flag is used,
        /// and a book that is not stored counts as not a favorite.
        /// </summary>
        public async Task<bool> IsBookFovorite(int bookId)
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                return await Constants.BaseUrl.AppendPathSegment("book/IsBookFovorite")
                    .SetQueryParams(new { bookId = bookId }, NullValueHandling.Remove)
                    .SetToken()
                    .GetJsonAsync<bool>();

            }
            catch (Exception ex)
            {
                var i = await ConnectionProblem(ex, showConnectionOfflineMessage: false);
                if (i)
                {
                    return await IsBookFovorite(bookId);
                }
                else
                {
                    var book = _bookDb.All().FirstOrDefault(c => c.BookId == bookId);
                    return book?.IsFavorite ?? false;
                }

            }


        }

        /// <summary>
        /// Upsert inserts the book or replaces the stored record with the same key, so callers can
        /// save changes to a book without first checking whether it is stored.
        /// </summary>
        public void UpdateOfflineBook(BookModel book)
        {

            _bookDb.Upsert(book);
        }

        /// <summary>
        /// Removes the stored book and then each saved question with the same BookId. The questions
        /// are copied into a list first, so the deletions do not run against the sequence being
        /// enumerated.
        /// </summary>
        public void ClearOfflineBook(int bookId)
        {
            var book = _bookDb.All().FirstOrDefault(c => c.BookId == bookId);
            _bookDb.DeleteItemAsync(book);

            // Delete saved questions
            foreach (var item in _questionsDb.All().Where(c => c.BookId == bookId).ToList())
            {
                _questionsDb.DeleteItemAsync(item);
            }
        }

        /// <summary>
        /// Empties both stores completely, removing every stored book and every saved question
        /// whatever book they belong to.
        /// </summary>
        public void ClearAllOfflineBooks()
        {
            _bookDb.DeleteAll();

            // Delete saved questions
            _questionsDb.DeleteAll();

        }

        /// <summary>
        /// Returns false both when the book is not stored and when its IsDownloaded flag is unset.
        /// Callers cannot tell those two cases apart.
        /// </summary>
        public bool IsBookDownloaded(int bookId)
        {
            return _bookDb.All().FirstOrDefault(c => c.BookId == bookId)?.IsDownloaded ?? false;
        }
    }

}
