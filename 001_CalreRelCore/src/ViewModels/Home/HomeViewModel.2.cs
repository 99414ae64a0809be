/*
 * Backs a home screen that is built from a list of typed home page items fetched from a service,
 * turning each item type into a bindable section: a slider of tappable images, news cards, recent
 * exam scores, today's events, countdown counters, and optional MobilOptik and QR code buttons.
 * RefreshCommand drives GetHomePageItems, which first syncs app settings so the Settings flags it
 * reads are current, then fills every section's collections, headers, visibility flags and list
 * heights. A MessagingCenter subscription made in the constructor reloads only the score or event
 * section when an item is added elsewhere. Selecting a countdown starts its ticking and wires tick
 * and completion handlers. The scanner command resolves a scanned code through the main service
 * and opens the screen that matches the returned code type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Components;
using CalreRel.Core.CrossCutting;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.CountDown;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Models.HomePage;
using CalreRel.Core.Models.Main;
using CalreRel.Core.Models.News;
using CalreRel.Core.Models.Result;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Books;
using CalreRel.Core.ViewModels.Browser;
using CalreRel.Core.ViewModels.Events;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.ViewModels.News;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Scanner;
using CalreRel.Core.ViewModels.Test;
using CalreRel.Core.ViewModels.UserStatistics;
using DevOmr.Core;
using DevOmr.Core.Models;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace CalreRel.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        #region Attributes

        private string _homePageItemName;

        private bool _isRefreshing;

        private ObservableCollection<UserEvent> _userEvents;

        private bool _isEventHasValue;

        private ObservableCollection<Countdown> _counters;

        private ObservableCollection<UserExamResult> _userExamResults;

        private ObservableCollection<View> _sliderItems;

        private ObservableCollection<View> _newsSource;

        private ObservableCollection<View> _counterSource;

        private bool _isScoreSectionHasValue;

        private int _sliderHeight;

        private Countdown _selectedCountdown;

        private MvxObservableCollection<HomePageItem> _homePageItems;

        private int _scoreListHeight;

        private int _eventListHeight;

        private string _days;

        private string _hours;

        private string _minutes;

        private double _progress;

        private bool _isSliderExist;

        private bool _isNewsExist;

        private bool _isCounterSectionExist;

        private string _sliderHeader;

        private string _newsHeader;

        private string _countersHeader;

        private string _lastScoresHeader;

        private string _eventsHeader;

        private bool _showMobilOptik;

        /// <summary>
        /// Seeded from Settings when the instance is created; GetHomePageItems reassigns it after
        /// syncing app settings, so the toolbar reflects the pre-sync value until the first refresh
        /// completes.
        /// </summary>
        private bool _showMobilOptikOnToolBar = Settings.ShowMobilOptikOnToolBar;

        private string _mobilOptikButtonText;

        /// <summary>
        /// Seeded from Settings at construction and reassigned by GetHomePageItems after the
        /// settings sync, same as the MobilOptik toolbar flag.
        /// </summary>
        private bool _showQrCodeButtonOnToolBar = Settings.ShowQrCodeOnToolBar;

        private bool _showQrCodeButton;

        private string _qrCodeButtonText;

        /// <summary>
        /// Right-hand logo margin derived in GetHomePageItems from how many toolbar buttons are
        /// shown.
        /// </summary>
        private Thickness _logoMargin;

        #endregion Attributes

        #region Members

        /// <summary>
        /// Each setter in this region returns early when the value is unchanged, so bindings get a
        /// change notification only on a real change; this flag follows whether the fetched items
        /// contain a slider entry.
        /// </summary>
        public bool IsSliderExist
        {
            get => _isSliderExist;
            set
            {
                if (_isSliderExist == value)
                {
                    return;
                }

                _isSliderExist = value;
                RaisePropertyChanged(rk.IsSliderExist);
            }
        }

        public bool IsNewsExist
        {
            get => _isNewsExist;
            set
            {
                if (_isNewsExist == value)
                {
                    return;
                }

                _isNewsExist = value;
                RaisePropertyChanged(rk.IsNewsExist);
            }
        }

        public bool IsCounterSectionExist
        {
            get => _isCounterSectionExist;
            set
            {
                if (_isCounterSectionExist == value)
                {
                    return;
                }

                _isCounterSectionExist = value;
                RaisePropertyChanged(rk.IsCounterSectionExist);
            }
        }

        /// <summary>
        /// Section headers take the Name of the matching home page item; the ordinal comparison
        /// means a change in letter case alone still raises a notification.
        /// </summary>
        public string SliderHeader
        {
            get => _sliderHeader;
            set
            {
                if (string.Equals(_sliderHeader, value, StringComparison.Ordinal))
                {
                    return;
                }

                _sliderHeader = value;
                RaisePropertyChanged(rk.SliderHeader);
            }
        }

        public string NewsHeader
        {
            get => _newsHeader;
            set
            {
                if (string.Equals(_newsHeader, value, StringComparison.Ordinal))
                {
                    return;
                }

                _newsHeader = value;
                RaisePropertyChanged(rk.NewsHeader);
            }
        }

        public string CountersHeader
        {
            get => _countersHeader;
            set
            {
                if (string.Equals(_countersHeader, value, StringComparison.Ordinal))
                {
                    return;
                }

                _countersHeader = value;
                RaisePropertyChanged(rk.CountersHeader);
            }
        }

        public string LastScoresHeader
        {
            get => _lastScoresHeader;
            set
            {
                if (string.Equals(_lastScoresHeader, value, StringComparison.Ordinal))
                {
                    return;
                }

                _lastScoresHeader = value;
                RaisePropertyChanged(rk.LastScoresHeader);
            }
        }

        public string EventsHeader
        {
            get => _eventsHeader;
            set
            {
                if (string.Equals(_eventsHeader, value, StringComparison.Ordinal))
                {
                    return;
                }

                _eventsHeader = value;
                RaisePropertyChanged(rk.EventsHeader);
            }
        }

        /// <summary>
        /// True only when the fetched items contain a MobilOptik entry and
        /// Settings.ShowMobilOptikOnHome is set; forced false when the entry is absent.
        /// </summary>
        public bool ShowMobilOptik
        {
            get => _showMobilOptik;
            set
            {
                if (_showMobilOptik == value)
                {
                    return;
                }

                _showMobilOptik = value;
                RaisePropertyChanged(rk.ShowMobilOptik);
            }
        }

        public bool ShowMobilOptikOnToolBar
        {
            get => _showMobilOptikOnToolBar;
            set
            {
                if (_showMobilOptikOnToolBar == value)
                {
                    return;
                }

                _showMobilOptikOnToolBar = value;
                RaisePropertyChanged(rk.ShowMobilOptikOnToolBar);
            }
        }

        public string MobilOptikButtonText
        {
            get => _mobilOptikButtonText;
            set
            {
                if (string.Equals(_mobilOptikButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _mobilOptikButtonText = value;
                RaisePropertyChanged(rk.MobilOptikButtonText);
            }
        }

        public bool ShowQrCodeButtonOnToolBar
        {
            get => _showQrCodeButtonOnToolBar;
            set
            {
                if (_showQrCodeButtonOnToolBar == value)
                {
                    return;
                }

                _showQrCodeButtonOnToolBar = value;
                RaisePropertyChanged(rk.ShowQrCodeButtonOnToolBar);
            }
        }

        /// <summary>
        /// True only when the fetched items contain a QrCodeReader entry and
        /// Settings.ShowQrCodeOnHome is set; forced false otherwise.
        /// </summary>
        public bool ShowQrCodeButton
        {
            get => _showQrCodeButton;
            set
            {
                if (_showQrCodeButton == value)
                {
                    return;
                }

                _showQrCodeButton = value;
                RaisePropertyChanged(rk.ShowQrCodeButton);
            }
        }

        public string QrCodeButtonText
        {
            get => _qrCodeButtonText;
            set
            {
                if (string.Equals(_qrCodeButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _qrCodeButtonText = value;
                RaisePropertyChanged(rk.QrCodeButtonText);
            }
        }

        /// <summary>
        /// Thickness is compared by value, so assigning an equal margin raises nothing.
        /// </summary>
        public Thickness LogoMargin
        {
            get => _logoMargin;
            set
            {
                if (_logoMargin == value)
                {
                    return;
                }

                _logoMargin = value;
                RaisePropertyChanged(rk.LogoMargin);
            }
        }

        #endregion Members

        /// <summary>
        /// The constructor does not load any items; IsRefreshing starts true and is cleared by
        /// GetHomePageItems on both its success and failure paths.
        /// </summary>
        public HomeViewModel(IWorkContext workContext, IHomePageService homePageService
            , ITryingExamService tryingExamService, IUserEventService userEventService,
            IMvxNavigationService navigationService
            , IMainService mainService)
        {
            _workContext = workContext;
            _homePageService = homePageService;
            _navigationService = navigationService;
            _mainService = mainService;
            // Creating empty collections up front means bindings for items, events and scores see
            // an empty list rather than null before the first load.
            HomePageItems = new MvxObservableCollection<HomePageItem>();
            UserEvents = new MvxObservableCollection<UserEvent>();
            UserExamResults = new ObservableCollection<UserExamResult>();
            _tryingExamService = tryingExamService;
            _userEventService = userEventService;

            _selectedCountdown = new Countdown();

            // Listens for "itemadded" messages with this instance as subscriber, so later
            // additions of a result or event refresh only that section without a full reload.
            MessagingCenter.Subscribe<NewItemAddedMessage>(this, "itemadded", OnLocationMessage);
            // Default slider height, matching the value GetHomePageItems sets again when a slider
            // item is present.
            SliderHeight = 200;
            IsRefreshing = true;
        }

        #region Properties

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// A new command instance is built each time the property is read; running it reloads the
        /// whole home page through GetHomePageItems.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            await GetHomePageItems();
        });

        /// <summary>
        /// Runs as async void from the message callback, so every exception is caught here; if a
        /// message sets both flags, only the result branch runs.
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
                    // Replaces the events collection with the service's latest events rather than
                    // merging them with the current list.
                    UserEvents = await _userEventService.GetUserLastEvents();
                    if (UserEvents.Count > 0)
                    {
                        // Height is capped at five rows: 3 events give 3 × EventRowHeight, while 8
                        // events give 5 × EventRowHeight.
                        EventListHeight = EventRowHeight * ((UserEvents.Count < 5) ? UserEvents.Count : 5);
                        IsEventHasValue = true;
                    }
                    else
                    {
                        // An empty list falls back to a fixed height of 100 and hides the event
                        // rows.
                        EventListHeight = 100;
                        IsEventHasValue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the section keeps its previous
                // contents.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Requests up to five latest exam results and resizes the score list to match; a null
        /// response leaves the current results, height and flag untouched.
        /// </summary>
        public async Task FetchLastExams()
        {
            MvxObservableCollection<UserExamResult> results =
                    await _tryingExamService.GetUserTryingExamResultList(5);
            if (results != null)
            {
                UserExamResults = results;
                if (UserExamResults.Count > 0)
                {
                    // No cap beyond the requested five: 4 results give 4 × ScoreRowHeight, and an
                    // empty list falls back to a height of 100.
                    ScoreListHeight = ScoreRowHeight * results.Count;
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
        /// The loading dialog stays up until the navigation call returns and is then disposed by
        /// the using block.
        /// </summary>
        public ICommand SelectUserScoreCommand => new Command<UserExamResult>(async (param) =>
        {
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {
                await _navigationService.Navigate<ExamResultViewModel, Guid>(param.Guid);
            }
        });

        /// <summary>
        /// Asks for confirmation first and stops if the user declines; after a delete attempt the
        /// service's description is shown whether or not it succeeded.
        /// </summary>
        public ICommand DeleteUserScoreCommand => new Command<UserExamResult>(async (param) =>
        {
            var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
            {
                Message = "Bu kaydı silmek istediğine emin misin?",
                OkText = T("common_yes"),
                CancelText = T("common_no")
            });
            if (!result) return;
            var delres = await _tryingExamService.DeleteScore(param.Guid);
            // The score list is re-fetched only on success, so a failed delete leaves the current
            // list as shown.
            if (delres.IsSuccess)
            {
                await FetchLastExams();
            }

            await UserDialogs.Instance.AlertAsync(delres.Description, null, "Tamam");
        });

        public ICommand SelectNewsCommand => new Command<NewsModel>(SelectNews);

        /// <summary>
        /// Shared by SelectNewsCommand and the tap gestures on news cards; as async void, errors
        /// from navigation are not awaited by the caller.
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
        /// Keeps at most one countdown marked as selected: the first one currently flagged is
        /// cleared before the tapped one is flagged and started.
        /// </summary>
        public async void SelectCountDown(Countdown model)
        {
            if (Counters.Any(x => x.IsSelected))
            {
                Counters.First(x => x.IsSelected).IsSelected = false;
            }

            // The selection is stored in _selectedCountdown, which the constructor initialises to
            // an empty Countdown so it is never null.
            _selectedCountdown = model;
            _selectedCountdown.IsSelected = true;
            await LoadCountDownAsync(_selectedCountdown);
        }

        /// <summary>
        /// Opens the events page for the current date and time.
        /// </summary>
        public ICommand EventPageCommand => new Command(async () =>
        {
            await _navigationService.Navigate<EventsViewModel, DateTime>(DateTime.Now);
        });

        public ICommand UserStatisticsEventCommand => new Command(async () =>
        {
            await _navigationService.Navigate<UserStatisticsViewModel>();
        });

        public ICommand NewsListPageCommand => new Command(async () =>
        {
            await _navigationService.Navigate<NewsListViewModel>();
        });

        public string HomePageItemName
        {
            get => _homePageItemName;
            set => SetProperty(ref _homePageItemName, value);
        }

        /// <summary>
        /// A new grid is built on every read; tapping it runs EventPageCommand.
        /// </summary>
        public NoResultGrid NoResultGridForUserEvent
        {
            get
            {
                var grid = new NoResultGrid()
                {
                    Text = T("homepage_userCalendar_noResult"),
                    TabCommand = new TapGestureRecognizer()
                    {
                        Command = EventPageCommand
                    }
                };
                return grid;
            }
        }

        /// <summary>
        /// Built fresh on each read like the event grid, and its tap also runs EventPageCommand.
        /// </summary>
        public NoResultGrid NoResultGridForUserScore
        {
            get
            {
                var grid = new NoResultGrid()
                {
                    Text = T("homepage_userScore_noResult"),
                    TabCommand = new TapGestureRecognizer()
                    {
                        Command = EventPageCommand
                    }
                };
                return grid;
            }
        }

        /// <summary>
        /// Typed as ObservableCollection so it can hold either the MvxObservableCollection created
        /// in the constructor or the collection returned by the event service.
        /// </summary>
        public ObservableCollection<UserEvent> UserEvents
        {
            get => _userEvents;
            set => SetProperty(ref _userEvents, value);
        }

        public ObservableCollection<Countdown> Counters
        {
            get => _counters;
            set => SetProperty(ref _counters, value);
        }

        public ObservableCollection<UserExamResult> UserExamResults
        {
            get => _userExamResults;
            set => SetProperty(ref _userExamResults, value);
        }

        public ObservableCollection<View> SliderItems
        {
            get => _sliderItems;
            set => SetProperty(ref _sliderItems, value);
        }

        public ObservableCollection<View> NewsSource
        {
            get => _newsSource;
            set => SetProperty(ref _newsSource, value);
        }

        public ObservableCollection<View> CounterSource
        {
            get => _counterSource;
            set => SetProperty(ref _counterSource, value);
        }

        public bool IsEventHasValue
        {
            get => _isEventHasValue;
            set => SetProperty(ref _isEventHasValue, value);
        }

        public bool IsScoreSectionHasValue
        {
            get => _isScoreSectionHasValue;
            set => SetProperty(ref _isScoreSectionHasValue, value);
        }

        public int SliderHeight
        {
            get => _sliderHeight;
            set => SetProperty(ref _sliderHeight, value);
        }

        public MvxObservableCollection<HomePageItem> HomePageItems
        {
            get => _homePageItems;
            set => SetProperty(ref _homePageItems, value);
        }

        public int ScoreListHeight
        {
            get => _scoreListHeight;
            set => SetProperty(ref _scoreListHeight, value);
        }

        public int EventListHeight
        {
            get => _eventListHeight;
            set => SetProperty(ref _eventListHeight, value);
        }

        /// <summary>
        /// Shows an alert with the current user's email and title joined by a space.
        /// </summary>
        public ICommand ShowCommand => new Command(() =>
        {
            UserDialogs.Instance.Alert(
                $"{_workContext.CurrentUser.Email} {_workContext.CurrentUser.UserTitle}");
        });

        #endregion Properties

        #region Methods

        /// <summary>
        /// Rebuilds every home section in a fixed order inside one try block; if any step throws,
        /// the later sections are skipped, HomePageItems keeps its old value, and the connection
        /// check runs instead.
        /// </summary>
        private async Task GetHomePageItems()
        {
            try
            {
                // Settings are synced before any Settings flag is read, so the toolbar and home
                // visibility choices below use the freshly synced values.
                await _mainService.SyncAppSettings();
                ShowMobilOptikOnToolBar = Settings.ShowMobilOptikOnToolBar;
                ShowQrCodeButtonOnToolBar = Settings.ShowQrCodeOnToolBar;
                // Combined with the next branch this yields -20 when both toolbar buttons are
                // shown, 25 when exactly one is (XOR), and 70 when neither is.
                int margin = (Settings.ShowMobilOptikOnToolBar && Settings.ShowQrCodeOnToolBar) ? -20 : 70;
                if (!Settings.ShowMobilOptikOnToolBar && !Settings.ShowQrCodeOnToolBar) margin = 70;
                else if (Settings.ShowMobilOptikOnToolBar ^ Settings.ShowQrCodeOnToolBar) margin = 25;
                LogoMargin = new Thickness(0, 0, margin, 0);

                // Each section below picks its data from this list by HomePageItemType; only the
                // first item of a given type is used.
                MvxObservableCollection<HomePageItem> items = await _homePageService.GetHomePageItems();

                #region MobilOptik

                var mobilOpItem = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.MobilOptik);

                if (mobilOpItem != null)
                {
                    // The button is shown only when the home setting allows it, even if the server
                    // sends the item; its caption comes from the item's Name.
                    ShowMobilOptik = Settings.ShowMobilOptikOnHome;
                    MobilOptikButtonText = mobilOpItem.Name;
                }
                else
                {
                    ShowMobilOptik = false;
                }
                #endregion

                #region QrCode
                var qrCodeItem = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.QrCodeReader);

                if (qrCodeItem != null)
                {
                    ShowQrCodeButton = Settings.ShowQrCodeOnHome;
                    QrCodeButtonText = qrCodeItem.Name;
                }
                else
                {
                    ShowQrCodeButton = false;
                }
                #endregion

                #region Slider

                // When a slider item exists, a new SliderItems collection replaces the old one, so
                // images from an earlier refresh are dropped rather than appended.
                var slider = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.Slider);
                if (slider != null)
                {
                    IsSliderExist = true;
                    SliderHeight = 200;
                    SliderHeader = slider.Name;
                    SliderItems = new ObservableCollection<View>();
                    foreach (var item in slider.Sliders)
                    {
                        // Each ImageUrl is resolved against a fixed base address; with the
                        // Uri(Uri, string) constructor, a relative path is appended to that base
                        // and an absolute URL is used as given.
                        var url = new Uri("https://content.example");
                        Uri uri = new Uri(url, item.ImageUrl);

                        var image = new FFImageLoading.Forms.CachedImage()
                        {
                            Source = uri, Aspect = Aspect.AspectFit
                        };
                        // The tap passes the item's LinkUrl to GotoSliderLink, which ignores empty
                        // links.
                        var gesture = new TapGestureRecognizer
                        {
                            Command = new Command<string>(async model => { await GotoSliderLink(model); }),
                            CommandParameter = item.LinkUrl
                        };
                        image.GestureRecognizers.Add(gesture);
                        SliderItems.Add(image);
                    }
                }
                else
                {
                    IsSliderExist = false;
                }

                #endregion

                #region News

                // The section counts as present only if some News item carries a non-null,
                // non-empty news list.
                IsNewsExist = items.Any(x =>
                    x.HomePageItemType == HomePageItemType.News && x.News != null && x.News.Any());
                if (IsNewsExist)
                {
                    // The first News-type item supplies the header and the cards; each card's tap
                    // sends its NewsModel to SelectNewsCommand.
                    var news = items.First(x => x.HomePageItemType == HomePageItemType.News);
                    NewsSource = new ObservableCollection<View>();
                    NewsHeader = news.Name;
                    foreach (var item in news.News)
                    {
                        var gesure = new TapGestureRecognizer()
                        {
                            Command = SelectNewsCommand,
                            CommandParameter = item
                        };
                        var newsItem = new Controls.HomePage.HomePageNewsItem()
                        {
                            NewsTitle = item.Title,
                            NewsImageUrl = item.ImageUrl,
                            GestureRecognizer = gesure,
                            NewsContent = string.IsNullOrEmpty(item.Summary) ? "" : item.Summary,
                        };
                        NewsSource.Add(newsItem);
                    }
                }

                #endregion

                #region UserResults

                // Runs only when some LastScores item has results; otherwise the score section
                // keeps whatever it held before this refresh.
                if (items.Any(x =>
                    x.HomePageItemType == HomePageItemType.LastScores && x.UserExamResults != null &&
                    x.UserExamResults.Any()))
                {
                    var lastScores = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.LastScores);
                    if (lastScores != null)
                    {
                        UserExamResults = lastScores?.UserExamResults;
                        LastScoresHeader = lastScores?.Name;
                        // The flag is cleared first and set again only when there are results; the
                        // list height is ScoreRowHeight per result, with no five-row cap here.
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

                #endregion


                #region Events

                // Runs only when some EventsOfDay item has events; if none does, the previous
                // event list and header stay as they were.
                if (items.Any(x => x.HomePageItemType == HomePageItemType.EventsOfDay && x.UserEvents != null && x.UserEvents.Any()))
                {
                    var ev = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.EventsOfDay);
                    if (ev != null)
                    {
                        UserEvents = ev.UserEvents;
                        EventsHeader = ev.Name;
                        if (UserEvents.Count > 0)
                        {
                            // Uses the same five-row cap as the message handler: 7 events give 5 ×
                            // EventRowHeight.
                            EventListHeight = EventRowHeight * ((UserEvents.Count < 5) ? UserEvents.Count : 5);
                            IsEventHasValue = true;
                        }
                        else
                        {
                            IsEventHasValue = false;
                            EventListHeight = 100;
                        }

                    }
                }
                #endregion

                #region Counters

                // The section exists only if a Counter item has at least one countdown whose
                // EndDate is now or later.
                IsCounterSectionExist = items.Any(x =>
                    x.HomePageItemType == HomePageItemType.Counter &&
                    x.Counter.Any(c => c.EndDate >= DateTime.Now));
                if (IsCounterSectionExist)
                {
                    var counters = items.First(x => x.HomePageItemType == HomePageItemType.Counter);
                    List<Countdown> counterList = counters.Counter;
                    CountersHeader = counters.Name;
                    // Expired countdowns are filtered out: of three counters where one ended
                    // yesterday, only two controls are added to CounterSource.
                    List<Countdown> notPassCounters = counterList.Where(x => x.EndDate >= DateTime.Now).ToList();
                    CounterSource = new ObservableCollection<View>();
                    // Each remaining Countdown is wrapped in a Counter control, and the controls
                    // are added to a fresh collection.
                    foreach (var counter in notPassCounters.Select(item => new Controls.HomePage.Counter()
                    {
                        CountDown = item
                    }))
                    {
                        CounterSource.Add(counter);
                    }
                }

                #endregion

                // The raw item list is published only after every section has been built, and the
                // refreshing indicator is cleared at the same point.
                HomePageItems = items;
                IsRefreshing = false;
            }
            catch (Exception)
            {
                // On any failure the spinner is stopped first, then the work context is asked to
                // check the connection.
                IsRefreshing = false;
                await _workContext.CheckConnection(false, false);
            }
        }

        #region OnlineExam

        /// <summary>
        /// Days, Hours and Minutes each raise two notifications, one through the rk entry and one
        /// through a property expression; string.Equals here compares ordinally.
        /// </summary>
        public string Days
        {
            get => _days;
            set
            {
                if (string.Equals(_days, value))
                {
                    return;
                }

                _days = value;
                RaisePropertyChanged(rk.Days);
                RaisePropertyChanged(() => Days);
            }
        }

        public string Hours
        {
            get => _hours;
            set
            {
                if (string.Equals(_hours, value))
                {
                    return;
                }

                _hours = value;
                RaisePropertyChanged(rk.Hours);
                RaisePropertyChanged(() => Hours);
            }
        }

        public string Minutes
        {
            get => _minutes;
            set
            {
                if (string.Equals(_minutes, value))
                {
                    return;
                }

                _minutes = value;
                RaisePropertyChanged(rk.Minutes);
                RaisePropertyChanged(() => Minutes);
            }
        }

        /// <summary>
        /// Exact double equality decides whether a notification is raised.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                {
                    return;
                }

                _progress = value;
                RaisePropertyChanged(rk.Progress);
                RaisePropertyChanged(() => Progress);
            }
        }

        /// <summary>
        /// Only a countdown whose EndDate is still in the future is started and gets tick and
        /// completion handlers; an expired one goes straight to LoadCompleted.
        /// </summary>
        public async Task LoadCountDownAsync(Countdown countdown)
        {
            if (countdown.EndDate > DateTime.Now)
            {
                countdown.Start(1);
                // Handlers are attached on each call, and nothing in this class detaches them.
                countdown.Ticked += OnCountdownTicked;
                countdown.Completed += OnCountdownCompleted;
            }

            await LoadCompleted();
        }

        /// <summary>
        /// Writes the day, hour and minute parts of RemainTime onto the countdown itself, so a
        /// RemainTime of 2 days 5 hours 30 minutes gives "2", "5" and "30".
        /// </summary>
        private void OnCountdownTicked(Countdown countdown)
        {
            countdown.Days = countdown.RemainTime.Days.ToString();
            countdown.Hours = countdown.RemainTime.Hours.ToString();
            countdown.Minutes = countdown.RemainTime.Minutes.ToString();
            var total = countdown.EndDate - DateTime.Now;
            var totalSeconds = total.TotalSeconds;
            var remain = countdown.RemainTime.TotalSeconds;
            // Progress is the countdown's remaining seconds divided by the seconds from now until
            // EndDate, both measured on this tick.
            double progress = remain / totalSeconds;
            countdown.Progress = progress;
        }

        /// <summary>
        /// Resets this view model's own Days, Hours, Minutes and Progress to zero, not the fields
        /// of the countdown that completed.
        /// </summary>
        private void OnCountdownCompleted()
        {
            Days = "0";
            Hours = "0";
            Minutes = "0";
            Progress = 0;
        }

        /// <summary>
        /// Opens a non-empty slider link in the in-app browser with an empty title; a null or empty
        /// link does nothing.
        /// </summary>
        private async Task GotoSliderLink(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                var bim = new BrowserModel()
                {
                    Title = "",
                    Uri = url
                };
                await _navigationService.Navigate<BrowserViewModel, BrowserModel>(bim);
            }
        }

        #endregion

        /// <summary>
        /// Overridable hook called by LoadCountDownAsync after a countdown is handled; the base
        /// version does nothing.
        /// </summary>
        public virtual async Task LoadCompleted()
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Overridable counterpart of LoadCompleted that also completes at once by default.
        /// </summary>
        public virtual async Task UnloadCompleted()
        {
            await Task.CompletedTask;
        }

        #region qrCodeMethods

        /// <summary>
        /// Opens the scanner and waits for its ZXing result; a null result, such as when no code is
        /// read, ends the command without any message.
        /// </summary>
        public ICommand OpenScannerCommand => new Command(async () =>
        {
            var result = await _navigationService.Navigate<ScannerViewModel, object, ZXing.Result>(new object());
            if (result != null)
            {
                // The scanned text is looked up by the main service; a null model shows the "no
                // content" alert.
                QrCodeModel qrCodeModel = await _mainService.GetQrCodeResult((result).Text);
                if (qrCodeModel != null)
                {
                    // Entity is serialized to JSON and then deserialized into the concrete model
                    // chosen by QrCodeType, so one loosely typed payload can become a test, book,
                    // activity, news or browser model.
                    IMvxJsonConverter serializer = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                    var faaa = serializer.SerializeObject(qrCodeModel.Entity);
                    // Each case navigates only when it gets a usable value and otherwise shows a
                    // retry alert; the loading dialog covers only the navigation call.
                    switch (qrCodeModel.QrCodeType)
                    {
                        case QrCodeType.Test:
                            var test = serializer.DeserializeObject<TestModel>(faaa);
                            if (test != null)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    await _navigationService.Navigate<TestDetailViewModel, TestModel>(test);
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        case QrCodeType.Book:
                            var book = serializer.DeserializeObject<BookModel>(faaa);
                            if (book != null)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    await _navigationService.Navigate<BookDetailViewModel, BookModel>(book);
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        case QrCodeType.OnlineExam:
                            // Online exams are identified by the model's Guid rather than by
                            // Entity; Guid.Empty leads to the retry alert.
                            if (qrCodeModel.Guid != Guid.Empty)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    await _navigationService.Navigate<ExamPreviewViewModel, Guid>(qrCodeModel.Guid);
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        case QrCodeType.Activity:
                            var activity = serializer.DeserializeObject<BookActivityModel>(faaa);
                            if (activity != null)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    // The activities screen takes a tuple whose second value is
                                    // left null here.
                                    await _navigationService
                                        .Navigate<BookActivitiesViewModel,
                                            Tuple<BookActivityModel, int?>>(
                                            new Tuple<BookActivityModel, int?>(
                                                activity, null
                                            ));
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        case QrCodeType.BookTestActivity:
                            // The JSON is deserialized into a book and book content pair and
                            // passed as a tuple to the test list screen.
                            var btActivity = serializer.DeserializeObject<Tuple<BookModel, BookContent>>(faaa);
                            if (btActivity != null)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    await _navigationService
                                        .Navigate<TestListViewModel,
                                            Tuple<BookModel, BookContent>>(btActivity);
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        case QrCodeType.News:
                            var news = serializer.DeserializeObject<NewsModel>(faaa);
                            if (news != null)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    await _navigationService.Navigate<NewsViewModel, NewsModel>(news);
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        case QrCodeType.Browser:
                            var browser = serializer.DeserializeObject<BrowserModel>(faaa);
                            if (browser != null)
                            {
                                using (UserDialogs.Instance.Loading("Yükleniyor"))
                                {
                                    await _navigationService.Navigate<BrowserViewModel, BrowserModel>(browser);
                                }
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.", null, "Tamam");
                            }

                            break;
                        // Any code type not listed above gets the same "no content" alert as an
                        // unresolved code.
                        default:
                            await UserDialogs.Instance.AlertAsync("Kod ile ilişkili herhangi bir içerik bulunamadı.", null, "Tamam");
                            break;
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Kod ile ilişkili herhangi bir içerik bulunamadı.", null, "Tamam");
                }
            }
        });

        #endregion

        /// <summary>
        /// Opens the MobilOptik screen, which returns an OmrResult; the result is not used here.
        /// </summary>
        public ICommand OpenMobilOptikCommand => new Command(async () =>
        {
            await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object());
        });

        #endregion Methods
    }
}
