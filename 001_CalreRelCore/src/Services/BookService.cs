/*
 * Fetches books, solution contents, activities and filter lookup lists through the injected
 * IRestClient, each method forwarding a filter or a single id to a fixed endpoint built from
 * Constants.BaseUrl. Two methods build sample data locally without any server call:
 * GetMockedBookAsync fills pages on a given book, and GetMockedBooks produces a name-filtered list
 * of sample books. All MakeApiCall calls here pass the same message string.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Rest.Interfaces;
using MvvmCross.Binding.Extensions;

namespace CalreRel.Core.Services
{
    public class BookService : IBookService
    {
        private readonly IRestClient _restClient;
        readonly string _bookListUri = Constants.BaseUrl + "/book/getbooks";
        readonly string _bookSolutionListUri = Constants.BaseUrl + "/book/getbookswithsolution";
        readonly string _bookSolutionContentUri = Constants.BaseUrl + "/book/GetBookSolutionContents";
        readonly string _bookUri = Constants.BaseUrl + "/book/getbook";
        /// <summary>
        /// Holds the same address as _bookUri.
        /// </summary>
        readonly string _bookUniquesIdUri = Constants.BaseUrl + "/book/getbook";
        readonly string _bookActivityUri = Constants.BaseUrl + "/book/getbookactivity";

        readonly string _lessonsUri = Constants.BaseUrl + "/book/getlessons";
        readonly string _classesUri = Constants.BaseUrl + "/book/getclasses";
        readonly string _educationYearsUri = Constants.BaseUrl + "/book/geteducationyears";
        readonly string _categoriesUri = Constants.BaseUrl + "/book/getcategories";
        readonly string _solutionsUri = Constants.BaseUrl + "/book/gettestsolutions";


        public BookService(IRestClient restClient)
        {
            _restClient = restClient;
        }



        /// <summary>
        /// The book list and the solution-book list both post the whole AppBookFilter, pass false
        /// for both flags and return a PagedResult.
        /// </summary>
        public Task<PagedResult<BookModel>> GetBooksAsync(AppBookFilter filter)
        {
            return _restClient.MakeApiCall<PagedResult<BookModel>>(_bookListUri, HttpMethod.Post, filter, false, false, "Yükleniyor");
        }

        public Task<PagedResult<BookModel>> GetSolutionBooksAsync(AppBookFilter filter)
        {
            return _restClient.MakeApiCall<PagedResult<BookModel>>(_bookSolutionListUri, HttpMethod.Post, filter, false, false, "Yükleniyor");
        }

        /// <summary>
        /// Solution contents and test solutions use POST yet send only a single named id field,
        /// with the first flag true and the second false.
        /// </summary>
        public Task<List<SolutionContentModel>> GetSolutionBookContentAsync(int bookId)
        {
            return _restClient.MakeApiCall<List<SolutionContentModel>>(_bookSolutionContentUri, HttpMethod.Post, new { bookId = bookId }, true, false, "Yükleniyor");
        }

        public Task<List<SolutionModel>> GetTestSolutionsAsync(int testId)
        {
            return _restClient.MakeApiCall<List<SolutionModel>>(_solutionsUri, HttpMethod.Post, new { testId = testId }, true, false, "Yükleniyor");
        }

        /// <summary>
        /// The two GetBookAsync overloads use the same endpoint and differ only in the query field
        /// sent, bookId or uniqueId.
        /// </summary>
        public Task<BookModel> GetBookAsync(int bookId)
        {
            return _restClient.MakeApiCall<BookModel>(_bookUri, HttpMethod.Get, new { bookId = bookId }, true, true, "Yükleniyor");
        }

        public Task<BookModel> GetBookAsync(string uniqueId)
        {
            return _restClient.MakeApiCall<BookModel>(_bookUri, HttpMethod.Get, new { uniqueId = uniqueId }, true, true, "Yükleniyor");
        }

        public Task<BookActivityModel> GetBookActivityAsync(int activityId)
        {
            return _restClient.MakeApiCall<BookActivityModel>(_bookActivityUri, HttpMethod.Get, new { activityId =activityId }, true, true, "Yükleniyor");
        }

        /// <summary>
        /// Replaces any existing BookPages with 19 pages, ids 1 to 19, whose images cycle through
        /// four sample addresses by i % 4. For example, page 1 takes the second image and page 4
        /// the first. The same book instance comes back as an already completed task.
        /// </summary>
        public async Task<BookModel> GetMockedBookAsync(BookModel book)
        {
            
            var images = new List<string>() { "http://books.example/content/images/thumbs/0033104_fen-ve-muhendislik-cin-fizik-1_600.jpeg",
                                                "http://books.example/content/images/thumbs/0385003_11sinif-temel-duzey-matematik-konu-anlatimli_600.png",
                                                "http://books.example/content/images/thumbs/0385000_yks-ayt-kimya-konu-anlatimli_600.png",
                                                "http://books.example/content/images/thumbs/0382521_thomas-calculus-access-code-online-sifre_600.png"};
            
            book.BookPages = new List<PageModel>();

            for (int i = 1; i < 20; i++)
            {
                book.BookPages.Add(new PageModel
                {
                    PageId = i,
                    FileUrl = images.ElementAt(i % 4).ToString()
                });
            }

            return await Task.FromResult(book);
        }

        /// <summary>
        /// Builds 19 sample books, deriving text from the loop index. For example, i = 5 gives
        /// "Kitap 5", "5. Sınıf" and "Ders 3", since 5 % 3 + 1 = 3. Covers cycle through the four
        /// images by i % 4.
        /// </summary>
        public PagedResult<BookModel> GetMockedBooks(AppBookFilter filter)
        {

            var images = new List<string>() { "http://books.example/content/images/thumbs/0033104_fen-ve-muhendislik-cin-fizik-1_600.jpeg",
                                                "http://books.example/content/images/thumbs/0385003_11sinif-temel-duzey-matematik-konu-anlatimli_600.png",
                                                "http://books.example/content/images/thumbs/0385000_yks-ayt-kimya-konu-anlatimli_600.png",
                                                "http://books.example/content/images/thumbs/0382521_thomas-calculus-access-code-online-sifre_600.png"};
            var books = new List<BookModel>();

            for (int i = 1; i < 20; i++)
            {
                books.Add(new BookModel
                {
                    BookId = i,
                    BookName = string.Format("Kitap {0}", i),
                    ClassName = string.Format("{0}. Sınıf", i),
                    LessonName = string.Format("Ders {0}", (i % 3) + 1),
                    ShopUrl = "http://books.example/Campbell-Biyoloji",
                    CoverImageUrl = images.ElementAt(i % 4).ToString()
                });
            }

            // string.Contains compares ordinally and case-sensitively; a null or empty Name keeps
            // all 19 books.
            if (!string.IsNullOrEmpty(filter.Name))
            {
                books = books.Where(c => c.BookName.Contains(filter.Name)).ToList();
            }

            var pagedResult = new PagedResult<BookModel>()
            {
                RecordCount = 3,
                NextPage = 0,
                PreviousPage = 0,
                Items = books
            };
            return pagedResult;
        }

        /// <summary>
        /// The four lookup lists use a bodyless GET with both flags false and return
        /// ObservableCollection&lt;SelectListItem&gt;.
        /// </summary>
        public async Task<ObservableCollection<SelectListItem>> GetLessons()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_lessonsUri, HttpMethod.Get, null, false, false, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetClasses()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_classesUri, HttpMethod.Get, null, false, false, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetCategories()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_categoriesUri, HttpMethod.Get, null, false, false, "Yükleniyor");
        }

        public async Task<ObservableCollection<SelectListItem>> GetEducationYears()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_educationYearsUri, HttpMethod.Get, null, false, false, "Yükleniyor");
        }

    }
}
