/*
 * Fetches smart books, book questions and single book records from a remote API, and keeps local
 * LiteDB copies so they can be read again without a connection. Each fetch throws when IsOnline is
 * false, so being offline and a failed request end in the same catch block. There,
 * ConnectionProblem decides whether to retry the same call. Otherwise the method falls back to
 * cached records for the book id, and shows a dialog and returns null if none exist. The service
 * also turns saved stroke records into Skia drawing objects.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.SmartBook;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using MvvmCross.ViewModels;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class SmartBookService : BaseService, ISmartBookService
    {
        /// <summary>
        /// Book records cached on the device; GetBooksAsync, GetSmartBook and IsBookDownloaded read
        /// them, while UpdateOfflineBook and ClearAllOfflineBooks write them.
        /// </summary>
        private LiteDbService<SmartBookModel> _smartBookModelDb;


        /// <summary>
        /// Every endpoint in this service is built by appending a path segment to this base
        /// address.
        /// </summary>
        static readonly string _baseSmartbookUri = Constants.BaseUrl + $"/smartbook/smartbook/";

        readonly LiteDbService<SmartBookQuestion> _smartBookQuestionDb;
        readonly LiteDbService<DbQuestion> _questionModelDb;

        /// <summary>
        /// All three local stores are created here, so every method can use them without further
        /// setup.
        /// </summary>
        public SmartBookService()
        {
            _smartBookQuestionDb = new LiteDbService<SmartBookQuestion>();
            _questionModelDb = new LiteDbService<DbQuestion>();
            _smartBookModelDb = new LiteDbService<SmartBookModel>();
        }

        public async Task<PagedResult<SmartBookModel>> GetBooksAsync(AppBookFilter filter)
        {
            try
            {
                // Throwing here sends the offline case into the same catch as a failed request, so
                // both get the retry check and the local fallback.
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }
                return await _baseSmartbookUri.AppendPathSegment("getbooks")
                                 .SetToken()
                                 .PostJsonAsync(filter).ReceiveJson<PagedResult<SmartBookModel>>();
            }
            catch (Exception e)
            {
                if (await ConnectionProblem(e))
                {
                    // The retry is a fresh recursive call, repeated for as long as
                    // ConnectionProblem returns true.
                    return await GetBooksAsync(filter);
                }
                else
                {
                    // Only records flagged IsDownloaded count here. They are returned together in
                    // a single PagedResult, with their count passed as the last argument.
                    var localBooks = _smartBookModelDb.All().Where(c => c.IsDownloaded).ToList();
                    if (localBooks.Any())
                    {
                        return new PagedResult<SmartBookModel>(localBooks, 1, 1, localBooks.Count());
                    }
                    UserDialogs.Instance.Toast("Kitaplar yüklenemedi. Sonuç için internet bağlantısı gerekmektedir.");
                    // Callers receive null, not an empty result, when nothing is cached.
                    return null;
                }
            }
        }

        public async Task<MvxObservableCollection<SmartBookQuestion>> GetBookQuestions(int bookId)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }
                var result = await
                    _baseSmartbookUri.AppendPathSegment("GetBookQuestions")
                    .SetQueryParams(new { bookId }, NullValueHandling.Remove)
                    .SetToken()
                    .GetJsonAsync<List<SmartBookQuestion>>();

                // The book id is set on every question before it is stored, so the offline filter
                // on BookId in the catch block can find these questions later.
                result.ForEach(c => c.BookId = bookId);
                // The collection is built from whatever Upsert returns for the stored questions.
                return new MvxObservableCollection<SmartBookQuestion>(_smartBookQuestionDb.Upsert(result));
            }
            catch (Exception e)
            {
                Logs.Log(e);
                if (await ConnectionProblem(e))
                {
                    return await GetBookQuestions(bookId);
                }
                else
                {
                    var localQuestions = _smartBookQuestionDb.All().Where(c => c.BookId == bookId).ToList();
                    if (localQuestions.Any())
                    {
                        return new MvxObservableCollection<SmartBookQuestion>(localQuestions);
                    }
                    UserDialogs.Instance.Alert("Sorular yüklenemedi.");
                    return null;
                }
            }
        }
        public async Task<MvxObservableCollection<SbQuestion>> GetAllBookQuestions(int bookId)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var r = await _baseSmartbookUri.AppendPathSegment("GetAllBookQuestions")
                    .SetQueryParams(new { bookId }, NullValueHandling.Remove)
                    .SetToken()
                    .GetJsonAsync<List<QuestionModel>>();

                // CreateQuestionOptions runs twice. The first result is what the DbQuestion store
                // keeps. The second turns those stored items into SbQuestion objects, using the
                // same conversion as the offline fallback below.
                var quests = r.CreateQuestionOptions();
                _questionModelDb.Upsert(quests);
                return new MvxObservableCollection<SbQuestion>(quests.CreateQuestionOptions());
            }
            catch (Exception e)
            {
                Logs.Log(e);
                if (await ConnectionProblem(e))
                {
                    return await GetAllBookQuestions(bookId);
                }
                else
                {
                    var localQuestions = _questionModelDb.All().Where(c => c.BookId == bookId).ToList();
                    if (localQuestions.Any())
                    {
                        return new MvxObservableCollection<SbQuestion>(localQuestions.CreateQuestionOptions());
                    }
                    UserDialogs.Instance.Alert("Sorular yüklenemedi.");
                    return null;
                }
            }
        }
        public async Task<SmartBookModel> GetSmartBook(int bookId)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }
                return await _baseSmartbookUri.AppendPathSegment("GetSmartBook")
                                  .SetQueryParams(new { bookId }, NullValueHandling.Remove)
                                  .SetToken()
                                  .GetJsonAsync<SmartBookModel>();
            }
            catch (Exception e)
            {
                Logs.Log(e);
                if (await ConnectionProblem(e))
                {
                    return await GetSmartBook(bookId);
                }
                else
                {
                    // Unlike GetBooksAsync, this fallback returns the first cached record for the
                    // id whether or not it is flagged IsDownloaded.
                    var b = _smartBookModelDb.All().FirstOrDefault(c => c.BookId == bookId);
                    if (b != null)
                    {
                        return b;
                    }
                    UserDialogs.Instance.Alert("Kitap yüklenemedi.");
                    return null;
                }
            }
        }

        public void UpdateOfflineBook(SmartBookModel book)
        {
            // Upsert adds or replaces the record, which makes it visible to the offline fallbacks
            // and to IsBookDownloaded.
            _smartBookModelDb.Upsert(book);
        }

        public List<SavedStrokes> GetPageStrokes(int page, bool isTestMode, bool isNoteMode, int? q = null)
        {
            // Strokes are selected by page, by the test and note mode flags, and by the optional q
            // value.
            var result = CommonExtensions.GetStrokes(page, isTestMode, isNoteMode, q);

            if (result.Any())
            {
                try
                {
                    var strokes = new List<SavedStrokes>();

                    foreach (var item in result)
                    {
                        // Each stored path is parsed as SVG path data and each color from its
                        // string form. One malformed entry throws, and after logging the exception
                        // is rethrown, so no partial list is ever returned.
                        var ss = new SavedStrokes()
                        {
                            Path = SKPath.ParseSvgPathData(item.Path),
                            Color = SKColor.Parse(item.Color),
                            StrokeWidth = item.StrokeWidth,
                            BlendMode = item.BlendMode
                        };
                        strokes.Add(ss);
                    }
                    return strokes;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
            else
            {
                // With no matching strokes the method returns null rather than an empty list.
                return null;
            }
        }

        public void ClearAllOfflineBooks()
        {
            // This removes every cached book record, which also empties the book fallbacks. The
            // two question stores are left untouched.
            _smartBookModelDb.DeleteAll();
        }

        /// <summary>
        /// Returns false both when no record exists for the id and when the record is not flagged
        /// IsDownloaded.
        /// </summary>
        public bool IsBookDownloaded(int bookId) =>
            _smartBookModelDb.All().FirstOrDefault(c => c.BookId == bookId)?.IsDownloaded ?? false;
    }
}
