/*
 * Declares smart book access: paged queries, a single book, its questions in two model shapes, and
 * saved strokes per page. Updating, clearing and checking offline books, like stroke lookup, are
 * synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SmartBook;
using CalreRel.Core.Models.Exam;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ISmartBookService
    {
        Task<PagedResult<SmartBookModel>> GetBooksAsync(AppBookFilter filter);
        Task<MvxObservableCollection<SmartBookQuestion>> GetBookQuestions(int bookId);
        Task<MvxObservableCollection<SbQuestion>> GetAllBookQuestions(int bookId);
        Task<SmartBookModel> GetSmartBook(int bookId);
        void UpdateOfflineBook(SmartBookModel book);
        /// <summary>
        /// Strokes are selected by page, by the test and note mode flags, and by the nullable q.
        /// </summary>
        List<SavedStrokes> GetPageStrokes(int page, bool isTestMode, bool isNoteMode, int? q = null);
        void ClearAllOfflineBooks();
        bool IsBookDownloaded(int bookId);
    }
}
