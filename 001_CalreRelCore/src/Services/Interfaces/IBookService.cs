/*
 * Declares book access: select lists for lessons, classes, categories, education years,
 * publishers, books, contents and tests, plus favorites, solutions, activities, and paged or
 * single book queries. The three offline-book members are synchronous and return no task, while
 * every other member is asynchronous.
 */
using System.Collections.Generic;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Solution;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IBookService
    {
        Task<List<SolutionContentModel>> GetSolutionBookContentAsync(int bookId);
        Task<ObservableCollection<SelectListItem>> GetLessons();
        Task<ObservableCollection<SelectListItem>> GetClasses();
        Task<ObservableCollection<SelectListItem>> GetCategories();
        Task<ObservableCollection<SelectListItem>> GetEducationYears();
        Task<ObservableCollection<SelectListItem>> GetPublishers();
        Task<ObservableCollection<SelectListItem>> GetBooksSelectList();
        /// <summary>
        /// The select lists cascade: a book id yields its contents, and a content id from that list
        /// yields its tests.
        /// </summary>
        Task<ObservableCollection<SelectListItem>> GetBookContentsSelectList(int bookId);
        Task<ObservableCollection<SelectListItem>> GetTestsSelectList(int bookContentId);
        /// <summary>
        /// A single call adds or removes a favorite, and IsBookFovorite reads the current state.
        /// </summary>
        Task<ResultStatus> AddOrRemoveFavoriteBook(int bookId);
        Task<bool> IsBookFovorite(int bookId);
        void ClearAllOfflineBooks();
        void ClearOfflineBook(int bookId);
        bool IsBookDownloaded(int bookId);
        Task<SolutionModel> GetQSolution(int questionId);
        Task<BookActivityModel> GetBookActivityAsync(int activityId);
        Task<BookModel> GetBookAsync(int bookId);
        /// <summary>
        /// This overload fetches a book by a string unique id instead of the integer id.
        /// </summary>
        Task<BookModel> GetBookAsync(string uniqueId);
        Task<PagedResult<BookModel>> GetBooksAsync(AppBookFilter filter);
        Task<List<BookModel>> GetUserFavoriteBooks();
        /// <summary>
        /// bookLetType is nullable and defaults to null when omitted.
        /// </summary>
        Task<List<SolutionModel>> GetTestSolutionsAsync(int testId, int? bookLetType = null);
    }
}
