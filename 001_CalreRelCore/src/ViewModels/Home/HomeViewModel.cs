/*
 * Drives the home screen by loading a list of typed sections from the home page service and
 * turning each one into bound collections, headers, visibility flags and list heights.
 * Initialization first checks the current user and then runs that load, and the refresh command
 * runs the same load again. A messaging-center subscription reloads only the score list or only
 * the event list when another screen reports an added item. Most other members are navigation
 * commands, some gated by the current user's permissions, plus a countdown path that starts a
 * selected countdown and writes its remaining time into display strings on each tick.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Components;
using CalreRel.Core.Controls.HomePage;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.CountDown;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Models.HomePage;
using CalreRel.Core.Models.News;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Implementations;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.BatchScan;
using CalreRel.Core.ViewModels.Events;
using CalreRel.Core.ViewModels.Message;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.ViewModels.News;
using CalreRel.Core.ViewModels.Notification;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Scanner;
using CalreRel.Core.ViewModels.SmartBook;
using CalreRel.Core.ViewModels.UserStatistics;
using CalreRel.Core.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using static System.String;

namespace CalreRel.Core.ViewModels.Home
{
    public class HomeViewModel : BaseViewModel
    {
        // Row heights of the score and event lists on the home page (HomePage.xaml).
        private const int ScoreRowHeight = 70;
        /// <summary>
        /// The event list is capped at five rows, so its largest computed height is 55 * 5 = 275.
        /// </summary>
        private const int EventRowHeight = 55;

        /// <summary>
        /// Supplies CheckUser and CurrentUser; CurrentUser is read by the permission checks, the
        /// batch-scan flag and ShowCommand.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IHomePageService _homePageService;
        private readonly IExamService _tryingExamService;
        private readonly IUserEventService _userEventService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMainService _mainService;
        private readonly IBookService _bookService;
        /// <summary>
        /// Holds the countdown last passed to SelectCountDown. It starts as a new Countdown so it
        /// is not null before the first selection.
        /// </summary>
        private Countdown _selectedCountdown;

        public HomeViewModel(IWorkContext workContext,
            IHomePageService homePageService,
            IExamService tryingExamService,
            IUserEventService userEventService,
            IMvxNavigationService navigationService,
            IMainService mainService,
            IBookService bookService)
        {
            _workContext = workContext;
            _homePageService = homePageService;
            _navigationService = navigationService;
            _mainService = mainService;
            _bookService = bookService;
            // These collections are created here so bindings see empty, non-null lists before
            // loading finishes. UserEvents and UserExamResults are later replaced as whole
            // collections rather than filled in place.
            HomePageItems = new MvxObservableCollection<HomePageItem>();
            UserEvents = new MvxObservableCollection<UserEvent>();
            UserExamResults = new ObservableCollection<UserExamResult>();
            _tryingExamService = tryingExamService;
            _userEventService = userEventService;
            _selectedCountdown = new Countdown();

            // Subscribes this instance to the "itemadded" message; the handler reads the message
            // flags to decide which list to reload.
            MessagingCenter.Subscribe<NewItemAddedMessage>(this, "itemadded", OnLocationMessage);

            // Default slider height; GetHomePageItems assigns the same 200 when a slider section
            // is present.
            SliderHeight = 200;
        }

        #region Properties

        private bool _isRefreshing;

        /// <summary>
        /// Set to true when Initialize starts. GetHomePageItems clears it when it ends, on both
        /// success and failure. The refresh command does not set it to true.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// Returns a finished task at once. The actual loading is wrapped in an MvxNotifyTask, so
        /// the MvvmCross lifecycle does not wait for the network calls.
        /// </summary>
        public override Task Initialize()
        {
            IsRefreshing = true;
            Task.Delay(10);
            LoadInitialDataTask = MvxNotifyTask.Create(RunInitialData());

            return Task.FromResult(0);
        }

        private MvxNotifyTask _loadInitialDataTask;

        /// <summary>
        /// Exposes the running initial load so the view can bind to its state. The setter only
        /// raises a change when a different task instance is assigned.
        /// </summary>
        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;

                _loadInitialDataTask = value;
                RaisePropertyChanged(nameof(LoadInitialDataTask));
            }
        }

        /// <summary>
        /// CheckUser is awaited before the section load, which reads _workContext.CurrentUser for
        /// permission checks and the batch-scan flag.
        /// </summary>
        async Task RunInitialData()
        {
            try
            {
                await _workContext.CheckUser();
                await GetHomePageItems();
            }
            catch (Exception e)
            {
                // A failure here is logged and refreshing is cleared. The screen keeps whatever values it had before.
                IsRefreshing = false;
                Logs.Log(e);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command. The command reruns the full section load but not
        /// CheckUser.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () => await GetHomePageItems());
            }
        }

        /// <summary>
        /// The method is async void because MessagingCenter callbacks return void. Exceptions are
        /// therefore caught and logged here, since they could not reach a caller. The result flag
        /// is checked first, so a message with both flags set reloads only the scores.
        /// </summary>
        private async void OnLocationMessage(NewItemAddedMessage message)
        {
            try
            {
                if (message.IsResultAdded)
                {
                    await FetchLastExams();
                }
                else if (message.IsEventAdded)
                {
                    // The event list is replaced with the service's latest events. For example, 3
                    // events give 55 * 3 = 165, 8 events give the cap of 275, and an empty list
                    // gives a fixed 100 with IsEventHasValue false.
                    UserEvents = await _userEventService.GetUserLastEvents();
                    if (UserEvents.Count > 0)
                    {
                        EventListHeight = EventRowHeight * (UserEvents.Count < 5 ? UserEvents.Count : 5);
                        IsEventHasValue = true;
                    }
                    else
                    {
                        EventListHeight = 100;
                        IsEventHasValue = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logs.Log(e);
            }
        }


        /// <summary>
        /// Reloads the score list from the exam service. A null result leaves the previous list,
        /// height and flag untouched. The height has no cap: 70 per row, so 4 results give 280, and
        /// an empty list gives a fixed 100.
        /// </summary>
        public async Task FetchLastExams()
        {
            var tryingResults = await _tryingExamService.GetUserTryingExamResultList(5);
            if (tryingResults != null)
            {
                UserExamResults = tryingResults;

                if (UserExamResults.Count > 0)
                {
                    ScoreListHeight = ScoreRowHeight * tryingResults.Count;
                    IsScoreSectionHasValue = true;
                }
                else
                {
                    ScoreListHeight = 100;
                    IsScoreSectionHasValue = false;
                }
            }
        }

        /// <summary>
        /// Shows a loading dialog while navigation to the result page runs, passing the tapped
        /// result's Guid. Disposing the using block closes the dialog.
        /// </summary>
        public ICommand SelectUserScoreCommand => new Command<UserExamResult>(async param =>
        {
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {

                await _navigationService.Navigate<ExamResultViewModel, Guid>(param.Guid);
            }
        });

        /// <summary>
        /// Asks for confirmation and stops on "no". After a delete, the score list is reloaded only
        /// when the service reports success.
        /// </summary>
        public ICommand DeleteUserScoreCommand => new Command<UserExamResult>(async param =>
        {
            var res = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Message = "Bu kaydı silmek istediğine emin misin?",
                OkText = T("common_yes"),
                CancelText = T("common_no")
            });

            if (!res)
            {
                return;
            }

            var delres = await _tryingExamService.DeleteScore(param.Guid);
            if (delres.IsSuccess)
            {
                await FetchLastExams();
            }
            // The alert runs in both cases and shows the service's own description text.
            await UserDialogs.Instance.AlertAsync(delres.Description, null, "Tamam");
        });

        public ICommand SelectNewsCommand => new Command<NewsModel>(SelectNews);


        /// <summary>
        /// Command target that navigates to the news page with the whole NewsModel, with a loading
        /// dialog open while navigation is awaited.
        /// </summary>
        public async void SelectNews(NewsModel model)
        {
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {

                await _navigationService.Navigate<NewsViewModel, NewsModel>(model);
            }
        }

        public ICommand SelectCountDownCommand => new Command<Countdown>(SelectCountDown);

        /// <summary>
        /// Clears IsSelected on the first selected entry in Counters, then marks and starts the new
        /// countdown. The null check covers the case where Counters has not been assigned yet.
        /// </summary>
        public async void SelectCountDown(Countdown model)
        {

            if (Counters != null && Counters.Any(x => x.IsSelected))
            {
                Counters.First(x => x.IsSelected).IsSelected = false;
            }

            _selectedCountdown = model;
            _selectedCountdown.IsSelected = true;
            await LoadCountDownAsync(_selectedCountdown);
        }

        public ICommand EventPageCommand
        {
            get
            {
                // Passes the current time, so the events page opens at today.
                return new Command(async () => await _navigationService.Navigate<EventsViewModel, DateTime>(DateTime.Now));
            }
        }

        public ICommand UserStatisticsEventCommand
        {
            get
            {
                return new Command(async () => await _navigationService.Navigate<UserStatisticsViewModel>());
            }
        }

        public ICommand NewsListPageCommand
        {
            get
            {
                return new Command(async () => await _navigationService.Navigate<NewsListViewModel>());
            }
        }

        /// <summary>
        /// A null or empty URL is ignored. Any other URL is opened through Xamarin.Essentials
        /// Browser.
        /// </summary>
        public ICommand SliderTappedCommand => new Command<string>(async url =>
        {
            if (IsNullOrEmpty(url))
            {
                return;
            }

            await Xamarin.Essentials.Browser.OpenAsync(url);
        });

        #endregion Commands

        #region Fields/Properties

        private string _homePageItemName;

        public string HomePageItemName
        {
            get => _homePageItemName;
            set
            {
                if (Equals(_homePageItemName, value))
                    return;

                SetProperty(ref _homePageItemName, value);
            }
        }

        /// <summary>
        /// Builds a new grid on each read. Tapping it runs EventPageCommand.
        /// </summary>
        public NoResultGrid NoResultGridForUserEvent => new NoResultGrid
        {
            Text = T("homepage_userCalendar_noResult"),
            TabCommand = new TapGestureRecognizer()
            {
                Command = EventPageCommand
            }
        };

        /// <summary>
        /// Also wired to EventPageCommand, the same as the event grid. Only its text differs.
        /// </summary>
        public NoResultGrid NoResultGridForUserScore => new NoResultGrid
        {
            Text = T("homepage_userScore_noResult"),
            TabCommand = new TapGestureRecognizer()
            {
                Command = EventPageCommand
            }
        };

        /// <summary>
        /// Assigned the whole section list at the end of a successful load, after all the derived
        /// properties have been set.
        /// </summary>
        public MvxObservableCollection<HomePageItem> HomePageItems
        {
            get => _homePageItems;
            set
            {
                if (Equals(_homePageItems, value))
                    return;

                SetProperty(ref _homePageItems, value);
            }
        }

        private ObservableCollection<UserEvent> _userEvents;

        public ObservableCollection<UserEvent> UserEvents
        {
            get => _userEvents;
            set
            {
                if (Equals(_userEvents, value))
                    return;

                SetProperty(ref _userEvents, value);
            }
        }

        private ObservableCollection<Countdown> _counters;

        public ObservableCollection<Countdown> Counters
        {
            get => _counters;
            set
            {
                if (Equals(_counters, value))
                    return;

                SetProperty(ref _counters, value);
            }
        }

        private ObservableCollection<UserExamResult> _userExamResults;

        public ObservableCollection<UserExamResult> UserExamResults
        {
            get => _userExamResults;
            set
            {
                if (Equals(_userExamResults, value))
                    return;

                SetProperty(ref _userExamResults, value);
            }
        }

        private ObservableCollection<SliderModel> _sliderItems;

        public ObservableCollection<SliderModel> SliderItems
        {
            get => _sliderItems;
            set
            {
                if (Equals(_sliderItems, value))
                    return;

                SetProperty(ref _sliderItems, value);
            }
        }

        /// <summary>
        /// Holds view objects (HomePageNewsItem) built in GetHomePageItems rather than models, so
        /// the view shows them directly.
        /// </summary>
        private ObservableCollection<View> _newsSource;

        public ObservableCollection<View> NewsSource
        {
            get => _newsSource;
            set
            {
                if (Equals(_newsSource, value))
                    return;

                SetProperty(ref _newsSource, value);
            }
        }

        private ObservableCollection<BookModel> _favBookSource;

        public ObservableCollection<BookModel> FavBookSource
        {
            get => _favBookSource;
            set
            {
                if (Equals(_favBookSource, value))
                    return;

                SetProperty(ref _favBookSource, value);
            }
        }

        /// <summary>
        /// Holds one Counter view per countdown whose end date had not passed at load time.
        /// </summary>
        private ObservableCollection<View> _counterSource;

        public ObservableCollection<View> CounterSource {
            get => _counterSource; 
            set {
                if (Equals(_counterSource, value))
                    return;

                SetProperty(ref _counterSource, value);
            }
        }

        /// <summary>
        /// True when the event list has entries. It changes together with EventListHeight.
        /// </summary>
        private bool _isEventHasValue;

        public bool IsEventHasValue
        {
            get => _isEventHasValue;
            set
            {
                if (_isEventHasValue == value)
                    return;

                SetProperty(ref _isEventHasValue, value);
            }
        }

        private bool _isScoreSectionHasValue;

        /// <summary>
        /// True when the score list has entries. It changes together with ScoreListHeight.
        /// </summary>
        public bool IsScoreSectionHasValue
        {
            get => _isScoreSectionHasValue;
            set
            {
                if (_isScoreSectionHasValue == value)
                    return;

                SetProperty(ref _isScoreSectionHasValue, value);
            }
        }

        private int _sliderHeight;

        public int SliderHeight
        {
            get => _sliderHeight;
            set
            {
                if (_sliderHeight == value)
                    return;

                SetProperty(ref _sliderHeight, value);
            }
        }

        private MvxObservableCollection<HomePageItem> _homePageItems;
        private int _scoreListHeight;

        /// <summary>
        /// Score list height: 70 per result with no cap, or 100 when the list is empty.
        /// </summary>
        public int ScoreListHeight
        {
            get => _scoreListHeight;
            set
            {
                if (_scoreListHeight == value)
                    return;

                SetProperty(ref _scoreListHeight, value);
            }
        }

        private int _eventListHeight;

        /// <summary>
        /// Event list height: 55 per event capped at five rows, or 100 when the list is empty.
        /// </summary>
        public int EventListHeight
        {
            get => _eventListHeight;
            set
            {
                if (_eventListHeight == value)
                    return;

                SetProperty(ref _eventListHeight, value);
            }
        }

        /// <summary>
        /// Shows the current user's email and title in an alert. It reads CurrentUser directly,
        /// with no null check.
        /// </summary>
        public ICommand ShowCommand
        {
            get
            {
                return new Command(() =>
                {
                    UserDialogs.Instance.Alert(_workContext.CurrentUser.Email + " " + _workContext.CurrentUser.UserTitle);
                });
            }
        }

        #region Homepage Items (Mobil Optik, QRReader)

        private bool _isSliderExist;

        public bool IsSliderExist
        {
            get => _isSliderExist;
            set
            {
                if (_isSliderExist == value)
                    return;

                _isSliderExist = value;
                RaisePropertyChanged(nameof(IsSliderExist));
            }
        }

        private bool _isNewsExist;

        public bool IsNewsExist
        {
            get => _isNewsExist;
            set
            {
                if (_isNewsExist == value)
                    return;

                _isNewsExist = value;
                RaisePropertyChanged(nameof(IsNewsExist));
            }
        }

        private bool _isFavBookExist;

        public bool IsFavBookExist
        {
            get => _isFavBookExist;
            set
            {
                if (_isFavBookExist == value)
                    return;

                _isFavBookExist = value;
                RaisePropertyChanged(nameof(IsFavBookExist));
            }
        }

        private bool _isCounterSectionExist;

        public bool IsCounterSectionExist {
            get => _isCounterSectionExist; set {
                if (_isCounterSectionExist == value)
                    return;

                _isCounterSectionExist = value;
                RaisePropertyChanged(nameof(IsCounterSectionExist));
            }
        }

        private string _sliderHeader;

        public string SliderHeader
        {
            get => _sliderHeader;
            set
            {
                if (Equals(_sliderHeader, value))
                    return;

                _sliderHeader = value;
                RaisePropertyChanged(nameof(SliderHeader));
            }
        }

        private string _newsHeader;

        public string NewsHeader
        {
            get => _newsHeader;
            set
            {
                if (Equals(_newsHeader, value))
                    return;

                _newsHeader = value;
                RaisePropertyChanged(nameof(NewsHeader));
            }
        }

        private string _countersHeader;

        public string CountersHeader {
            get => _countersHeader;
            set {
                if (Equals(_countersHeader, value))
                    return;

                _countersHeader = value;
                RaisePropertyChanged(nameof(CountersHeader));
            }
        }

        private string _lastScoresHeader;

        public string LastScoresHeader
        {
            get => _lastScoresHeader;
            set
            {
                if (Equals(_lastScoresHeader, value))
                    return;

                _lastScoresHeader = value;
                RaisePropertyChanged(nameof(LastScoresHeader));
            }
        }

        private string _eventsHeader;

        public string EventsHeader
        {
            get => _eventsHeader;
            set
            {
                if (Equals(_eventsHeader, value))
                    return;

                _eventsHeader = value;
                RaisePropertyChanged(nameof(EventsHeader));
            }
        }

        private bool _showMobilOptik;

        public bool ShowMobilOptik
        {
            get => _showMobilOptik;
            set
            {
                if (_showMobilOptik == value)
                    return;

                _showMobilOptik = value;
                RaisePropertyChanged(nameof(ShowMobilOptik));
            }
        }

        private string _mobilOptikButtonText;

        public string MobilOptikButtonText
        {
            get => _mobilOptikButtonText;
            set
            {
                if (Equals(_mobilOptikButtonText, value))
                    return;

                _mobilOptikButtonText = value;
                RaisePropertyChanged(nameof(MobilOptikButtonText));
            }
        }

        private bool _showQrCodeButton;

        public bool ShowQrCodeButton
        {
            get => _showQrCodeButton;
            set
            {
                if (_showQrCodeButton == value)
                    return;

                _showQrCodeButton = value;
                RaisePropertyChanged(nameof(ShowQrCodeButton));
            }
        }

        private string _qrCodeButtonText;

        public string QrCodeButtonText
        {
            get => _qrCodeButtonText;
            set
            {
                if (Equals(_qrCodeButtonText, value))
                    return;

                _qrCodeButtonText = value;
                RaisePropertyChanged(nameof(QrCodeButtonText));
            }
        }


        /// <summary>
        /// Syncs app settings first, because the visibility flags below read AppContext.Settings.
        /// Each section is found by its type, and the first match wins. When the mobile optical, QR
        /// or slider section is missing, its flag is set to false. When the scores, events or
        /// favourite-book step is skipped, its earlier values stay as they were. Any exception
        /// stops the remaining steps, clears IsRefreshing and is logged.
        /// </summary>
        private async Task GetHomePageItems()
        {
            try
            {
                await _mainService.SyncAppSettings();
                MvxObservableCollection<HomePageItem> result = await _homePageService.GetHomePageItems();

                // The button shows only when the section exists and the synced setting allows it.
                // The button text comes from the section's Name.
                var mobilOptikItem = result.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.MobilOptik);
                if (mobilOptikItem != null)
                {
                    ShowMobilOptik = AppContext.Settings.ShowMobilOptikOnHome;
                    MobilOptikButtonText = mobilOptikItem.Name;
                }
                else
                {
                    ShowMobilOptik = false;
                }

                var qRReaderItem = result.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.QrCodeReader);
                if (qRReaderItem != null)
                {
                    ShowQrCodeButton = AppContext.Settings.ShowQrCodeOnHome;
                    QrCodeButtonText = qRReaderItem.Name;
                }
                else
                {
                    ShowQrCodeButton = false;
                }

                // Requires the batch-scan permission and internet access at load time. A change in
                // connectivity is picked up only on the next load.
                ShowBatchScanExamButton = _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.BatchScan) && Connectivity.NetworkAccess == NetworkAccess.Internet;

                var sliderItem = result.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.Slider);
                if (sliderItem != null)
                {
                    IsSliderExist = true;
                    // The sliders are copied into a new collection, so the bound list is replaced
                    // rather than edited.
                    SliderItems = new ObservableCollection<SliderModel>(sliderItem.Sliders);
                    SliderHeight = 200;
                    SliderHeader = sliderItem.Name;
                }
                else
                {
                    IsSliderExist = false;
                }


                // Requires a News section whose News list is non-null and non-empty.
                IsNewsExist = result.Any(x => x.HomePageItemType == HomePageItemType.News && x.News != null && x.News.Any());
                if (IsNewsExist)
                {
                    var news = result.First(x => x.HomePageItemType == HomePageItemType.News);
                    NewsSource = new ObservableCollection<View>();
                    NewsHeader = news.Name;

                    // Each news item becomes a HomePageNewsItem whose tap recognizer carries the
                    // item as its parameter, so a tap calls SelectNews with that item. A null or
                    // empty summary becomes "".
                    foreach (var item in news.News)
                    {
                        TapGestureRecognizer _gestureRecognizer = new TapGestureRecognizer
                        {
                            Command = SelectNewsCommand,
                            CommandParameter = item,
                        };

                        HomePageNewsItem _newsPanel = new HomePageNewsItem
                        {
                            NewsTitle = item.Title,
                            NewsImageUrl = item.ImageUrl,
                            GestureRecognizer = _gestureRecognizer,
                            NewsContent = IsNullOrEmpty(item.Summary) ? "" : item.Summary
                        };

                        NewsSource.Add(_newsPanel);
                    }

                }

                // The section is used only if its result list is non-null and non-empty.
                if (result.Any(x => x.HomePageItemType == HomePageItemType.LastScores && x.UserExamResults != null && x.UserExamResults.Any()))
                {

                    var scores = result.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.LastScores);
                    if (scores != null)
                    {
                        UserExamResults = scores.UserExamResults;
                        LastScoresHeader = scores.Name;

                        // The flag is reset to false first and set back to true only when results
                        // exist. For example, 3 results give a height of 70 * 3 = 210.
                        IsScoreSectionHasValue = false;
                        if (UserExamResults.Count > 0)
                        {
                            ScoreListHeight = ScoreRowHeight * UserExamResults.Count;
                            IsScoreSectionHasValue = true;
                        }
                        else
                        {
                            ScoreListHeight = 100;
                        }
                    }
                }

                // Same pattern as the scores: the section must carry a non-null, non-empty event
                // list.
                if (result.Any(x => x.HomePageItemType == HomePageItemType.EventsOfDay && x.UserEvents != null && x.UserEvents.Any()))

                {
                    var events = result.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.EventsOfDay);
                    if (events != null)
                    {
                        UserEvents = events.UserEvents;
                        EventsHeader = events.Name;
                        if (UserEvents.Count > 0)
                        {
                            EventListHeight = EventRowHeight * (UserEvents.Count < 5 ? UserEvents.Count : 5);
                            IsEventHasValue = true;
                        }
                        else
                        {
                            IsEventHasValue = false;
                            EventListHeight = 100;
                        }
                    }
                }

                // The counter section counts only if at least one countdown's end date is now or
                // later.
                IsCounterSectionExist = result.Any(x => x.HomePageItemType == HomePageItemType.Counter && x.Counter.Any(c => c.EndDate >= DateTime.Now));

                if (IsCounterSectionExist) {
                    var counterSection = result.First(x => x.HomePageItemType == HomePageItemType.Counter);
                    var counter = counterSection.Counter;
                    CountersHeader = counterSection.Name;

                    // Countdowns that have already ended are dropped. Each remaining one is
                    // wrapped in a new Counter view.
                    var notEndedCounters = counter.Where(x => x.EndDate >= DateTime.Now).ToList();
                    CounterSource = new ObservableCollection<View>();
                    foreach (var item in notEndedCounters.Select(item => new Counter {
                        CountDown = item
                    })) {
                        CounterSource.Add(item);
                    }

                }


                // Favourite books are fetched only when the settings show smart books and the user
                // may download books. FavBookSource is replaced only when at least one book comes
                // back.
                if (AppContext.Settings.ShowSmartBooks && _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.DownloadBook))
                {
                    var books = await _bookService.GetUserFavoriteBooks();
                    IsFavBookExist = books.Any();
                    if (IsFavBookExist)
                    {
                        FavBookSource = new ObservableCollection<BookModel>(books);
                    }
                }

                // The raw section list is published last, and refreshing is cleared only after
                // every step has finished.
                HomePageItems = result;
                IsRefreshing = false;

            }
            catch (Exception e)
            {
                IsRefreshing = false;

                Logs.Log(e);
            }
        }

        #endregion

        #region CountDown

        /// <summary>
        /// Countdown display strings held by the view model. OnCountdownCompleted resets them to
        /// "0".
        /// </summary>
        private string _days;

        public string Days
        {
            get => _days;
            set
            {
                if (Equals(_days, value))
                    return;

                SetProperty(ref _days, value);
            }
        }

        private string _hours;

        public string Hours
        {
            get => _hours;
            set
            {
                if (Equals(_hours, value))
                    return;

                SetProperty(ref _hours, value);
            }
        }

        private string _minutes;

        public string Minutes
        {
            get => _minutes;
            set
            {
                if (Equals(_minutes, value))
                    return;

                SetProperty(ref _minutes, value);
            }
        }

        /// <summary>
        /// Countdown progress value held by the view model. OnCountdownCompleted sets it to 0.
        /// </summary>
        private double _progress;

        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;

                SetProperty(ref _progress, value);
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Starts the countdown and subscribes the tick and completion handlers only when its end
        /// date is in the future. It always returns LoadCompleted, which is a finished task unless
        /// a subclass overrides it.
        /// </summary>
        public Task LoadCountDownAsync(Countdown countdown)
        {
            if (countdown.EndDate > DateTime.Now)
            {
                countdown.Start(1);
                countdown.Ticked += OnCountdownTicked;
                countdown.Completed += OnCountdownCompleted;
            }

            return LoadCompleted();
        }

        #region Mobil Optik Areas

        public ICommand ShowSmartBooksViewModelCommand
        {
            get
            {
                return new Command(async () =>
               await _navigationService.Navigate<SmartBookListViewModel>());
            }
        }

        public ICommand BookSelectedCommand => new Command<BookModel>(async book =>
            await _navigationService.Navigate<SmartBookViewModel, int>(book.BookId));

        /// <summary>
        /// Writes the TimeSpan components of RemainTime as strings onto the countdown itself. For
        /// example, 1 day 2 h 30 min gives "1", "2" and "30". Progress is RemainTime's total
        /// seconds divided by the seconds from now until EndDate.
        /// </summary>
        private void OnCountdownTicked(Countdown countdown)
        {
            countdown.Days = countdown.RemainTime.Days.ToString();
            countdown.Hours = countdown.RemainTime.Hours.ToString();
            countdown.Minutes = countdown.RemainTime.Minutes.ToString();
            var progress = (countdown.EndDate - DateTime.Now).TotalSeconds;
            var min = countdown.RemainTime.TotalSeconds;

            countdown.Progress = min / progress;
        }

        /// <summary>
        /// Resets the view model's own Days, Hours, Minutes and Progress rather than the
        /// countdown's fields.
        /// </summary>
        private void OnCountdownCompleted()
        {
            Days = "0";
            Hours = "0";
            Minutes = "0";
            Progress = 0;
        }

        /// <summary>
        /// Virtual hook that LoadCountDownAsync returns. Here it does nothing.
        /// </summary>
        public virtual Task LoadCompleted()
        {
            return Task.CompletedTask;
        }

        public virtual Task UnloadCompleted()
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// Passes a new empty object as the navigation parameter and awaits a ZXing Result from the
        /// scanner page.
        /// </summary>
        public ICommand OpenScannerCommand
        {
            get
            {
                return new Command(async () => await _navigationService.Navigate<ScannerViewModel, object, Result>(new object()));
            }
        }

        /// <summary>
        /// Same shape as the scanner command, but it awaits an OmrResult from the mobile optical
        /// page.
        /// </summary>
        public ICommand OpenMobilOptikCommand => new Command(
            async () =>
                await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object()));

        #endregion

        #endregion

        #region User Notification
        /// <summary>
        /// Recomputed on each read from the current user's read permission. No change notification
        /// is raised for it.
        /// </summary>
        public bool ShowNotifications => _workContext.CurrentUser.IsUserAllowedAnyOf(DevAppPermissions.NotificationPermissions.Read);

        /// <summary>
        /// Checks the permission again when the command runs. Without the permission, an alert is
        /// shown instead of navigating.
        /// </summary>
        public ICommand ToNotificationsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_workContext.CurrentUser.IsUserAllowedAnyOf(DevAppPermissions.NotificationPermissions.Read))
                    {
                        await _navigationService.Navigate<NotificationListViewModel>();
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Yetkiniz Yok", null, "Tamam");
                    }
                });
            }
        }

        #endregion

        #region Messages

        /// <summary>
        /// Recomputed on each read from the message read permission, like ShowNotifications.
        /// </summary>
        public bool ShowMessages => _workContext.CurrentUser.IsUserAllowedAnyOf(DevAppPermissions.MessagePermission.Read);

        /// <summary>
        /// Checks the message read permission again when the command runs and shows an alert if it
        /// is missing.
        /// </summary>
        public ICommand ToMessagesCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_workContext.CurrentUser.IsUserAllowedAnyOf(DevAppPermissions.MessagePermission.Read))
                    {
                        await _navigationService.Navigate<ConversationsViewModel>();
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Yetkiniz Yok", null, "Tamam");
                    }

                });
            }
        }

        #endregion

        #region Toplu Okutma

        private bool _showBatchScanExamButton;

        /// <summary>
        /// Set during GetHomePageItems from the batch-scan permission and connectivity.
        /// </summary>
        public bool ShowBatchScanExamButton
        {
            get => _showBatchScanExamButton;
            set
            {
                if (_showBatchScanExamButton == value)
                    return;

                _showBatchScanExamButton = value;
                RaisePropertyChanged(nameof(ShowBatchScanExamButton));
            }
        }

        /// <summary>
        /// Returns silently when no user is authenticated. When the user lacks the batch-scan
        /// permission it also does nothing and shows no alert, unlike the notification and message
        /// commands.
        /// </summary>
        public ICommand ToBathcScanExamsPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (!_workContext.CurrentUserIsAuthenticated)
                        return;

                    if (_workContext.CurrentUser.IsUserAllowedAnyOf(DevAppPermissions.BatchScan))
                    {
                        await _navigationService.Navigate<BatchScanExamsViewModel>();
                    }
                });
            }
        }

        #endregion
    }
}
