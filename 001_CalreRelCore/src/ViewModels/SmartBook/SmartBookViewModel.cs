/*
 * Drives a page-by-page book reader with a test mode that steps through questions attached to
 * pages and a note mode, each with its own saved pen strokes. Prepare receives the book id, and
 * Initialize sets the toggle icons, shows the tool bar with an optional fade timer, and loads the
 * book asynchronously, restoring the last viewed page from preferences. Setting SelectedPage,
 * CurrentQuestion or a mode flag re-raises notifications for the navigation commands and reloads
 * strokes through UpdateStrokes, which hands them to the view through a delegate. The download and
 * delete commands preload or invalidate page and question images in the disk image cache and
 * record the book's downloaded state through the smart book service.
 */
using System;
using System.Linq;
using MvvmCross.ViewModels;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.Models.SmartBook;
using System.Threading.Tasks;
using CalreRel.Core.Models.Books;
using MvvmCross.Navigation;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using System.Collections.Generic;
using System.IO;
using FFImageLoading;
using FFImageLoading.Cache;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Helpers;
using CalreRel.Core.Services;

namespace CalreRel.Core.ViewModels.SmartBook
{
    /// <summary>
    /// The navigation parameter is the book id; MvvmCross passes it to Prepare before Initialize
    /// runs, so LoadInitialData can read BookId.
    /// </summary>
    public class SmartBookViewModel : MvxViewModel<int>
    {
        /// <summary>
        /// Each tick adds this interval to Duration, so Duration counts whole seconds since
        /// SetTransparency last reset it.
        /// </summary>
        private readonly TimeSpan _timerTickSec = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Preferences key format holding one saved page number per book; for BookId 12 it gives
        /// "lastpage-12".
        /// </summary>
        private readonly string LastPage = "lastpage-{0}";

        private readonly IBookService _bookService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ISmartBookService _smartBookService;
        /// <summary>
        /// The timer is started and stopped only through the TimerIsActive setter.
        /// </summary>
        private readonly DevAppTimer _timer;

        /// <summary>
        /// The view assigns these delegates to receive the current page, a page image stream and
        /// saved strokes. OnPageChanged and SavedStrokesAdded are invoked with ?., so they may stay
        /// null.
        /// </summary>
        private Action<PageModel> onPageChanged;
        private Action<Stream> streamAdded;
        private Action<List<SavedStrokes>> savedStrokesAdded;
        private int bookId;
        private SmartBookModel _book;
        private MvxObservableCollection<SbQuestion> _allQuestions;
        /// <summary>
        /// Seconds counted by the fade timer since the tool bar was last shown.
        /// </summary>
        private TimeSpan duration;
        private bool _timerIsActive;
        private PageModel _selectedPage;
        private string bgImageUrl;
        private TestSolveModel _test;
        private SbQuestion _currentQuestion;
        private double _toolsOpacity;
        private bool _toolsIsEnabled;
        private bool _isTestMode;
        private bool pageHasTest;
        private bool _showSolution;
        private string _showSolutionIcon;
        private string _testIcon;
        private string _noteIcon;
        private bool _isNoteMode;
        private bool _isLoadingVisible;
        private bool _hasSavedStrokes;

        public Action<PageModel> OnPageChanged
        {
            get => onPageChanged;
            set
            {
                if (Equals(onPageChanged, value))
                    return;
                onPageChanged = value;
                RaisePropertyChanged(() => OnPageChanged);
            }
        }

        public Action<Stream> StreamAdded
        {
            get => streamAdded;
            set
            {
                if (Equals(streamAdded, value))
                    return;
                streamAdded = value;
                RaisePropertyChanged(() => StreamAdded);
            }
        }

        public Action<List<SavedStrokes>> SavedStrokesAdded
        {
            get => savedStrokesAdded;
            set
            {
                if (Equals(savedStrokesAdded, value))
                    return;
                savedStrokesAdded = value;
                // The guard is needed because UpdateStrokes reads SelectedPage.PageId, which would
                // throw if the book has not loaded yet.
                if (_selectedPage != null)
                    UpdateStrokes();
                // Each command getter builds a new Command, so raising these names makes bindings
                // fetch fresh command instances.
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => GoToTestCommand);
                RaisePropertyChanged(() => ToNoteMode);
                RaisePropertyChanged(() => SavedStrokesAdded);
            }
        }

        public SmartBookViewModel(IBookService bookService,
            IMvxNavigationService navigationService,
            ISmartBookService smartBookService)
        {
            _bookService = bookService;
            _navigationService = navigationService;
            _smartBookService = smartBookService;
            _timer = new DevAppTimer(_timerTickSec, OnTimerTick);
            // A placeholder question, so PrevCommand, NextCommand and the null branch of
            // LoadQuestion can read CurrentQuestion before any real question is loaded.
            CurrentQuestion = new SbQuestion(5, true) { HasRoot = false };
        }

        public int BookId
        {
            get => bookId;
            set
            {
                if (bookId == value)
                {
                    return;
                }
                bookId = value;
                RaisePropertyChanged(() => BookId);
            }
        }

        public SmartBookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value))
                    return;
                // SetProperty assigns and notifies for Book; the extra notifications refresh the
                // commands that navigate through Book.
                SetProperty(ref _book, value);

                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => GoToTestCommand);
            }
        }

        public MvxObservableCollection<SbQuestion> AllQuestions
        {
            get => _allQuestions;
            set
            {
                if (Equals(_allQuestions, value))
                    return;
                _allQuestions = value;

                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => GoToTestCommand);
                RaisePropertyChanged(() => AllQuestions);
            }
        }

        /// <summary>
        /// Icons are set before loading so the bindings have glyphs at once. The load runs inside
        /// an MvxNotifyTask, so Initialize returns a completed task without waiting for the book.
        /// </summary>
        public override Task Initialize()
        {
            // These three values are also the "off" glyphs that the ShowSolution, IsTestMode and
            // IsNoteMode setters switch back to, so they must stay in step with those setters.
            ShowSolutionIcon = "\uDB81\uDED0";
            TestIcon = "\uDB81\uDF56";
            NoteIcon = "\uDB80\uDF9B";
            SetTransparency();
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        public override void Prepare(int bookId)
        {
            BookId = bookId;
        }

        /// <summary>
        /// If the service returns no book, no page is selected and only the loading indicator is
        /// hidden.
        /// </summary>
        private async Task LoadInitialData()
        {
            Book = await _smartBookService.GetSmartBook(BookId);
            if (Book != null)
            {
                Book.IsDownloaded = _smartBookService.IsBookDownloaded(Book.BookId);
                // Preferences.Get returns 0 when nothing is saved, which selects the first page.
                // With a saved value of 7, the page whose PageNumber is 7 is chosen.
                var lastPage = Preferences.Get(string.Format(LastPage, Book.BookId), 0);
                // AllQuestions must be filled before SelectedPage is set, because the SelectedPage
                // setter reads AllQuestions to compute PageHasTest.
                AllQuestions = new MvxObservableCollection<SbQuestion>(Book.Questions.CreateQuestionOptions(true));

                SelectedPage = lastPage == 0 ? Book.BookPages.FirstOrDefault() : Book.BookPages.FirstOrDefault(c => c.PageNumber == lastPage);
            }
            // Runs whether or not a book was found.
            IsLoadingVisible = false;
        }

        /// <summary>
        /// Strokes are looked up by page, mode and, only in test mode, the current question id. A
        /// null result means nothing is saved for that combination. Strokes found before the view
        /// assigns SavedStrokesAdded are handed on by its setter.
        /// </summary>
        private void UpdateStrokes()
        {
            var savedStrokes = _smartBookService.GetPageStrokes(SelectedPage.PageId, IsTestMode, IsNoteMode,
                IsTestMode ? (int?)CurrentQuestion.QuestionId : null);

            if (savedStrokes != null)
            {
                HasSavedStrokes = true;
                SavedStrokesAdded?.Invoke(savedStrokes);
            }
            else
            {
                // The delegate is not called on this branch; only the flag changes.
                HasSavedStrokes = false;
            }
        }

        public TimeSpan Duration
        {
            get => duration;
            set
            {
                if (TimeSpan.Equals(duration, value))
                    return;
                duration = value;
                RaisePropertyChanged(() => Duration);
            }
        }

        /// <summary>
        /// The Running checks mean that repeated true or false values never start or stop the timer
        /// twice.
        /// </summary>
        public bool TimerIsActive
        {
            get => _timerIsActive;
            set
            {
                if (_timerIsActive == value)
                    return;
                _timerIsActive = value;
                RaisePropertyChanged(() => TimerIsActive);
                if (value && !_timer.Running)
                    _timer.Start();

                if (!value && _timer.Running)
                    _timer.Stop();
            }
        }

        /// <summary>
        /// SetTransparency zeroes Duration and activates the timer. Ticks at 1 s through 4 s only
        /// count, and the fifth tick reaches 5 s, which stops the timer, resets Duration and dims
        /// and disables the tools. The first check drops ticks that arrive after the timer has been
        /// switched off.
        /// </summary>
        void OnTimerTick()
        {
            if (!TimerIsActive)
                return;
            Duration += _timerTickSec;
            if (Duration >= TimeSpan.FromSeconds(5))
            {
                TimerIsActive = false;
                Duration = TimeSpan.Zero;

                ToolsIsEnabled = false;
                ToolsOpacity = 0.2;
            }
        }

        /// <summary>
        /// The order matters. SelectImage runs before OnPageChanged, which receives
        /// Book.CurrentPage rather than the value itself. The page number is saved on every change,
        /// so reopening the book resumes here. The first page may be set before the view assigns
        /// its handlers; the page's strokes are then handed on when SavedStrokesAdded is assigned.
        /// </summary>
        public PageModel SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (Equals(_selectedPage, value))
                    return;
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
                Book.SelectImage(_selectedPage);
                BgImageUrl = value.FileUrl;
                // True when any question sits on this page or an earlier one. With questions on
                // pages 3 and 8, page 5 gives true and page 2 gives false.
                PageHasTest = AllQuestions.FirstOrDefault(c => c.Page <= SelectedPage.PageNumber) != null;
                Preferences.Set(string.Format(LastPage, Book.BookId), value.PageNumber);
                OnPageChanged?.Invoke(Book.CurrentPage);
                UpdateStrokes();
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => GoToTestCommand);
                RaisePropertyChanged(() => ToNoteMode);
            }
        }

        public string BgImageUrl
        {
            get => bgImageUrl;
            set
            {
                if (string.Equals(bgImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                bgImageUrl = value;
                RaisePropertyChanged(() => BgImageUrl);
            }
        }

        private MvxNotifyTask loadInitialDataTask;

        /// <summary>
        /// Loads the selected page image through FFImageLoading as a PNG stream and passes it to
        /// the StreamAdded delegate. Does nothing when no page is selected.
        /// </summary>
        private async Task StreamAdded1()
        {
            if (SelectedPage != null)
            {
                var s = await ImageService.Instance.LoadUrl(SelectedPage.FileUrl).AsPNGStreamAsync();
                StreamAdded(s);
            }
        }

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

        /// <summary>
        /// In test mode the page buttons step by question, which may cross pages through
        /// LoadQuestion. Otherwise they move through the book's own page order.
        /// </summary>
        public ICommand NextPageCommand => new Command(() =>
        {
            if (IsTestMode)
            {
                NextCommand.Execute(null);
            }
            else
            {
                SelectedPage = Book.NextPage;
            }
        });

        public ICommand PreviousPageCommand => new Command(() =>
        {
            if (IsTestMode)
            {
                PrevCommand.Execute(null);
            }
            else
            {
                SelectedPage = Book.PreviousPage;
            }
        });

        /// <summary>
        /// Steps back one question on the current question's page. With page questions [A, B, C]
        /// and C current, index 2 selects B. Index 0 (first on the page) or -1 (the placeholder,
        /// which is not in the list) jumps to the nearest earlier page that has questions and picks
        /// its highest QuestionNumber.
        /// </summary>
        public ICommand PrevCommand => new Command(() =>
        {
            var questionsInPage = AllQuestions.Where(c => c.Page == CurrentQuestion.Page).ToList();
            var index = questionsInPage.IndexOf(CurrentQuestion);
            var pageStartIndex = index > 0 ? index - 1 : 0;

            if (index <= 0)
            {
                var previousPageQuestions = GetPreviousPageQuestions(CurrentQuestion.Page);
                var question = previousPageQuestions.OrderByDescending(c => c.QuestionNumber).FirstOrDefault();

                // When no earlier page has questions the list is empty, both lookups give null,
                // and LoadQuestion(null) leaves test mode.
                LoadQuestion(question ?? previousPageQuestions.LastOrDefault());

                return;
            }

            var q = questionsInPage[pageStartIndex];

            LoadQuestion(q);
        });

        /// <summary>
        /// Steps forward one question. With page questions [A, B] and B current, index 2 passes the
        /// last index 1, so the nearest later page with questions is used, starting at its lowest
        /// QuestionNumber. The placeholder gives IndexOf -1, so index 0 selects the first question
        /// on its page.
        /// </summary>
        public ICommand NextCommand => new Command(() =>
        {
            var questionsInPage = AllQuestions.Where(c => c.Page == CurrentQuestion.Page).ToList();
            var index = questionsInPage.IndexOf(CurrentQuestion) + 1;

            if (index > questionsInPage.Count - 1)
            {
                var nextPageQuestions = GetNextPageQuestions(CurrentQuestion.Page);
                var question = nextPageQuestions.OrderBy(c => c.QuestionNumber).FirstOrDefault();
                LoadQuestion(question ?? nextPageQuestions.LastOrDefault());

                return;
            }

            var q = questionsInPage[index];

            LoadQuestion(q);
        });

        /// <summary>
        /// Scans forward one page per call until a page has questions, treating BookPages.Count as
        /// the last page number. From page 3, with page 4 empty and page 5 holding questions, it
        /// returns page 5's questions. Past the end it returns an empty list.
        /// </summary>
        List<SbQuestion> GetNextPageQuestions(int currentPage)
        {
            var nextPage = currentPage + 1;
            if (nextPage > Book.BookPages.Count)
                return new List<SbQuestion>();

            var nextPageQuestions = AllQuestions.Where(c => c.Page == nextPage).ToList();

            return nextPageQuestions.Any() ? nextPageQuestions : GetNextPageQuestions(nextPage);
        }

        /// <summary>
        /// Mirror of GetNextPageQuestions, scanning backward and stopping below page 1.
        /// </summary>
        List<SbQuestion> GetPreviousPageQuestions(int currentPage)
        {
            var prevPage = currentPage - 1;
            if (prevPage < 1)
                return new List<SbQuestion>();

            var nextPageQuestions = AllQuestions.Where(c => c.Page == prevPage).ToList();

            return nextPageQuestions.Any() ? nextPageQuestions : GetPreviousPageQuestions(prevPage);
        }

        public TestSolveModel Test
        {
            get => _test;
            set
            {
                if (Equals(_test, value))
                    return;
                _test = value;
                RaisePropertyChanged(() => Test);
            }
        }

        public SbQuestion CurrentQuestion
        {
            get => _currentQuestion;
            set
            {
                if (Equals(_currentQuestion, value))
                    return;
                _currentQuestion = value;
                RaisePropertyChanged(() => CurrentQuestion);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => GoToTestCommand);
                RaisePropertyChanged(() => ShowAnswerCommand);
                RaisePropertyChanged(() => ToNoteMode);
            }
        }

        /// <summary>
        /// The page is switched first, so the question image overwrites the page image that the
        /// SelectedPage setter shows. The setter's stroke lookup still uses the old question, so
        /// the final UpdateStrokes reloads strokes for the new one. A null question leaves test
        /// mode and shows the page image again. The solution is hidden on every call.
        /// </summary>
        void LoadQuestion(SbQuestion question)
        {
            if (question != null)
                SelectedPage = Book.BookPages.FirstOrDefault(c => c.PageNumber == question.Page);

            ShowSolution = false;
            if (question != null)
            {
                CurrentQuestion = question;
                BgImageUrl = question.QuestionImageUrlApp;
            }
            else
            {
                IsTestMode = false;
                CurrentQuestion.HasRoot = false;
                BgImageUrl = SelectedPage.FileUrl;
            }
            UpdateStrokes();
        }

        /// <summary>
        /// Computed on each read; no change notification is raised for it.
        /// </summary>
        public bool IsOnline => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Requires internet. The progress dialog's cancel button only sets the flag, which the
        /// while condition reads between full passes over pages and questions, so a pass already
        /// started runs to its end.
        /// </summary>
        public ICommand DownloadBookCommand => new Command(async () =>
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                //no internet                
                UserDialogs.Instance.Toast(
                    "Kitabı indirmek için internet bağlantısı gereklidir.");
                return;
            }

            bool cancelled = false;
            using (var progress = UserDialogs.Instance.Progress("Kitap indiriliyor", () =>
            {
                cancelled = true;
            }, "İptal", true))
            {
                // Every page and every question counts as one step. With 10 pages and 30 questions
                // the total is 40, so each step adds 2.5 percent. The decimal division keeps the
                // fraction and the int cast truncates it.
                var totalImage = decimal.Add(AllQuestions.Count, Book.BookPages.Count);

                decimal processPathCount = 0;
                while (!cancelled && progress.PercentComplete < 100)
                {
                    foreach (var a in Book.BookPages)
                    {
                        if (!string.IsNullOrEmpty(a.FileUrl))
                        {
                            // Preloads into the disk cache with a 360-day cache duration. A page
                            // with no URL is still counted as a step.
                            await ImageService.Instance
                                             .LoadUrl(a.FileUrl, TimeSpan.FromDays(360))
                                             .WithPriority(FFImageLoading.Work.LoadingPriority.High)
                                             .WithCache(CacheType.Disk).PreloadAsync();
                        }
                        processPathCount = decimal.Add(processPathCount, 1);
                        var checkPerc = (processPathCount / totalImage) * 100;

                        progress.PercentComplete = (int)checkPerc;
                    }

                    foreach (var q in AllQuestions)
                    {
                        // A failure on a question is logged with its book, test and question ids,
                        // and that question is not counted. The pass then ends short of 100, and
                        // the while loop starts another pass over all pages and questions.
                        try
                        {
                            // Only URLs ending in .jpg, compared in lower case, are preloaded.
                            if (!string.IsNullOrEmpty(q.QuestionImageUrlApp) && q.QuestionImageUrlApp.ToLower().EndsWith(".jpg"))
                                await ImageService.Instance
                                                 .LoadUrl(q.QuestionImageUrlApp, TimeSpan.FromDays(360))
                                                 .WithPriority(FFImageLoading.Work.LoadingPriority.High)
                                                 .WithCache(CacheType.Disk).PreloadAsync();

                            if (!string.IsNullOrEmpty(q.RootQuestionImageUrl) && q.RootQuestionImageUrlApp.ToLower().EndsWith(".jpg"))
                                await ImageService.Instance
                                                 .LoadUrl(q.RootQuestionImageUrlApp, TimeSpan.FromDays(360))
                                                 .WithPriority(FFImageLoading.Work.LoadingPriority.High)
                                                 .WithCache(CacheType.Disk).PreloadAsync();

                            if (!string.IsNullOrEmpty(q.SolutionImageUrl) && q.SolutionImageUrl.ToLower().EndsWith(".jpg"))
                                await ImageService.Instance
                                                 .LoadUrl(q.SolutionImageUrlApp, TimeSpan.FromDays(360))
                                                 .WithPriority(FFImageLoading.Work.LoadingPriority.High)
                                                 .WithCache(CacheType.Disk).PreloadAsync();

                            processPathCount = decimal.Add(processPathCount, 1);
                            var checkPerc = (processPathCount / totalImage) * 100;

                            progress.PercentComplete = (int)checkPerc;
                        }
                        catch (Exception e)
                        {
                            var d = $"bId:{q.BookId}-testId:{q.TestId}-questionId:{q.QuestionId}-imagenotfound";
                            Logs.Log(e, d);
                        }
                    }
                }

                // The book is marked downloaded only when a pass completes uncommitted by cancel.
                // After a cancel the images already cached stay in the disk cache.
                if (!cancelled && progress.PercentComplete >= 100)
                {
                    UserDialogs.Instance.Alert("Kitap indirildi", null, "Tamam");
                    Book.IsDownloaded = true;
                    _smartBookService.UpdateOfflineBook(Book);
                }
            };
        });

        /// <summary>
        /// Removes from the disk cache the same page URLs and .jpg question URLs that the download
        /// preloads, then records the book as not downloaded. A loading dialog covers the whole
        /// run.
        /// </summary>
        public ICommand DeleteBookCommand => new Command(async () =>
        {
            UserDialogs.Instance.ShowLoading("Kitap siliniyor.");
            foreach (var page in Book.BookPages)
            {
                await ImageService.Instance
                    .InvalidateCacheEntryAsync(page.FileUrl,
                    CacheType.Disk, false);

            }

            foreach (var question in AllQuestions)
            {
                if (!string.IsNullOrEmpty(question.QuestionImageUrlApp) && question.QuestionImageUrlApp.ToLower().EndsWith(".jpg"))
                    await ImageService.Instance
                        .InvalidateCacheEntryAsync(question.QuestionImageUrlApp,
                        CacheType.Disk, false);

                if (!string.IsNullOrEmpty(question.RootQuestionImageUrl) && question.RootQuestionImageUrlApp.ToLower().EndsWith(".jpg"))
                    await ImageService.Instance
                        .InvalidateCacheEntryAsync(question.RootQuestionImageUrlApp,
                        CacheType.Disk, false);

                if (!string.IsNullOrEmpty(question.SolutionImageUrl) && question.SolutionImageUrl.ToLower().EndsWith(".jpg"))
                    await ImageService.Instance
                        .InvalidateCacheEntryAsync(question.SolutionImageUrlApp,
                        CacheType.Disk, false);
            }

            Book.IsDownloaded = false;
            _smartBookService.UpdateOfflineBook(Book);
            UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.Alert("Kitap silindi", null, "Tamam");
        });

        /// <summary>
        /// The service toggles the favorite flag and returns the new state in ExtraData; the
        /// unboxing cast requires that value to be a bool. The result is stored in the offline
        /// copy, and the service's description is shown.
        /// </summary>
        public ICommand FavoriteBookCommand => new Command(async () =>
        {
            var statusResult = await _bookService.AddOrRemoveFavoriteBook(Book.BookId);
            Book.IsFavorite = (bool)statusResult.ExtraData;
            _smartBookService.UpdateOfflineBook(Book);
            UserDialogs.Instance.Toast(statusResult.Description);
        });

        public ICommand CloseCommand => new Command(async () =>
         {
             await _navigationService.Close(this);
         });

        /// <summary>
        /// Toggles test mode and always turns note mode off. Leaving test mode hides the solution,
        /// restores the page image and reloads the strokes for the page without a question id.
        /// </summary>
        public ICommand GoToTestCommand => new Command(() =>
        {
            IsNoteMode = false;
            if (IsTestMode)
            {
                ShowSolution = false;
                IsTestMode = false;
                CurrentQuestion.HasRoot = false;
                BgImageUrl = SelectedPage.FileUrl;
                UpdateStrokes();
                return;
            }

            // Picks the question whose page is nearest to the current page. Because OrderBy is
            // stable, a tie keeps AllQuestions order: on page 5 with questions on pages 3 and 7,
            // the one listed first wins.
            var q = AllQuestions.OrderBy(item => Math.Abs(SelectedPage.PageNumber - item.Page)).FirstOrDefault();
            if (q != null)
            {
                // Test mode is set before LoadQuestion so that its final stroke lookup uses the
                // test-mode key with the question id.
                IsTestMode = true;
                LoadQuestion(q);
            }
            else
            {
                UserDialogs.Instance.Toast($"Bu sayfada test bulunamadı.");
            }
        });

        /// <summary>
        /// LoadingError, Loading and LoadingSuccess let the view show and hide a blocking loading
        /// dialog around page loads.
        /// </summary>
        public ICommand LoadingError => new Command(() =>
        {
            UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.Toast("Sayfa yüklenemedi.");
        });

        public ICommand Loading => new Command(() =>
        {
            UserDialogs.Instance.ShowLoading("Yükleniyor", MaskType.Black);
        });

        public ICommand LoadingSuccess => new Command(() =>
        {
            UserDialogs.Instance.HideLoading();
        });

        public ICommand ShowAnswerCommand => new Command(() =>
        {
            // ToastConfig.DefaultPosition is a static default, so later toasts anywhere in the app
            // also appear at the bottom.
            ToastConfig.DefaultPosition = ToastPosition.Bottom;
            UserDialogs.Instance.Toast($"Doğru Cevap : {CurrentQuestion.CorrectAnswer}");
        });

        /// <summary>
        /// LoadQuestion and leaving test mode reset ShowSolution to false.
        /// </summary>
        public ICommand ShowSolutionCommand => new Command(() =>
        {
            ShowSolution = !ShowSolution;
        });

        public double ToolsOpacity
        {
            get => _toolsOpacity;
            set
            {
                if (_toolsOpacity == value)
                    return;
                _toolsOpacity = value;
                RaisePropertyChanged(() => ToolsOpacity);
            }
        }

        public bool ToolsIsEnabled
        {
            get => _toolsIsEnabled;
            set
            {
                if (_toolsIsEnabled == value)
                    return;
                _toolsIsEnabled = value;
                RaisePropertyChanged(() => ToolsIsEnabled);
            }
        }

        public bool IsTestMode
        {
            get => _isTestMode;
            set
            {
                if (_isTestMode == value)
                    return;

                TestIcon = value ? "\uDB80\uDD5A" : "\uDB81\uDF56";
                _isTestMode = value;
                RaisePropertyChanged(() => IsTestMode);
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => GoToTestCommand);
                RaisePropertyChanged(() => ToNoteMode);
            }
        }

        public bool PageHasTest
        {
            get => pageHasTest;
            set
            {
                if (pageHasTest == value)
                    return;
                pageHasTest = value;
                RaisePropertyChanged(() => PageHasTest);
            }
        }

        public bool ShowSolution
        {
            get => _showSolution;
            set
            {
                if (_showSolution == value)
                    return;

                ShowSolutionIcon = value ? "\uDB81\uDED1" : "\uDB81\uDED0";
                _showSolution = value;
                RaisePropertyChanged(() => ShowSolution);
                RaisePropertyChanged(() => ShowSolutionCommand);
            }
        }

        /// <summary>
        /// Running SetTransparency again restores full tool opacity and, when auto fade is on,
        /// restarts the 5-second countdown by zeroing Duration.
        /// </summary>
        public ICommand SetTransCommand => new Command(SetTransparency);

        /// <summary>
        /// Shows the tools at 0.8 opacity and enables them. Without the AutoTransparentToolBox
        /// setting the timer is not started, so the tools never dim. If the timer is already
        /// active, setting TimerIsActive changes nothing, and only the Duration reset restarts the
        /// count.
        /// </summary>
        void SetTransparency()
        {
            ToolsOpacity = 0.8;
            ToolsIsEnabled = true;
            if (!AppContext.Settings.AutoTransparentToolBox)
                return;
            TimerIsActive = true;
            Duration = TimeSpan.Zero;
        }

        public string ShowSolutionIcon
        {
            get => _showSolutionIcon;
            set
            {
                if (string.Equals(_showSolutionIcon, value, StringComparison.Ordinal))
                    return;
                _showSolutionIcon = value;
                RaisePropertyChanged(() => ShowSolutionIcon);
            }
        }

        public string TestIcon
        {
            get => _testIcon;
            set
            {
                if (string.Equals(_testIcon, value, StringComparison.Ordinal))
                    return;
                _testIcon = value;
                RaisePropertyChanged(() => TestIcon);
            }
        }

        public string NoteIcon
        {
            get => _noteIcon;
            set
            {
                if (string.Equals(_noteIcon, value, StringComparison.Ordinal))
                    return;
                _noteIcon = value;
                RaisePropertyChanged(() => NoteIcon);
            }
        }

        public bool IsNoteMode
        {
            get => _isNoteMode;
            set
            {
                if (_isNoteMode == value)
                    return;
                NoteIcon = value ? "\uDB80\uDD5A" : "\uDB80\uDF9B";

                _isNoteMode = value;
                RaisePropertyChanged(() => IsNoteMode);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PreviousPageCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => NextPageCommand);
                RaisePropertyChanged(() => GoToTestCommand);
                RaisePropertyChanged(() => ToNoteMode);
            }
        }

        /// <summary>
        /// The note flag is part of the stroke lookup key, so strokes are reloaded after the
        /// toggle. This command does not leave test mode, so both flags can be true at once until
        /// GoToTestCommand clears note mode.
        /// </summary>
        public ICommand ToNoteMode => new Command(() =>
        {
            IsNoteMode = !IsNoteMode;
            UpdateStrokes();
        });

        public bool IsLoadingVisible
        {
            get => _isLoadingVisible;
            set
            {
                if (_isLoadingVisible == value)
                    return;
                _isLoadingVisible = value;
                RaisePropertyChanged(() => IsLoadingVisible);
            }
        }

        /// <summary>
        /// Set only by UpdateStrokes, reflecting whether the last lookup found strokes.
        /// </summary>
        public bool HasSavedStrokes
        {
            get => _hasSavedStrokes;
            set
            {
                if (_hasSavedStrokes == value)
                    return;
                _hasSavedStrokes = value;
                RaisePropertyChanged(() => HasSavedStrokes);
            }
        }
    }
}
