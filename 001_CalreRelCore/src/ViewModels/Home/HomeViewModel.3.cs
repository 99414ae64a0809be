/*
 * View model for the app's home screen, which fills a set of optional sections (slider, news, last
 * exam scores, today's events, countdowns, plus the MobilOptik and QR-scanner buttons) from one
 * list of items returned by IHomePageService. RefreshCommand runs GetHomePageItems, which finds
 * each section by HomePageItemType, builds the bound collections and Xamarin.Forms views, and sets
 * the header, height and visibility properties the page binds to. MessagingCenter "itemadded"
 * messages from elsewhere in the app reload just the score or event list without a full refresh.
 * Commands send the user on through IMvxNavigationService, and the scanner command turns a scanned
 * code into a typed model by asking IMainService and round-tripping the returned entity through
 * JSON.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Components;
using CalreRel.Core.Controls.HomePage;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.CountDown;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.HomePage;
using CalreRel.Core.Models.Main;
using CalreRel.Core.Models.News;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Browser;
using CalreRel.Core.ViewModels.Books;
using CalreRel.Core.ViewModels.Events;
using CalreRel.Core.ViewModels.Exam;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.ViewModels.News;
using CalreRel.Core.ViewModels.Scanner;
using CalreRel.Core.ViewModels.Test;
using CalreRel.Core.ViewModels.UserStatistics;
using DevOmr.Core;
using DevOmr.Core.Models;
using FFImageLoading.Forms;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;

namespace CalreRel.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Drives the refresh indicator: the constructor sets it to true, and GetHomePageItems sets
        /// it back to false both at the end of a successful load and in its catch block, so the
        /// indicator stops whichever way a load ends.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command. It is the only path in this class that
        /// calls GetHomePageItems, so the home sections stay empty until the view runs it.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await GetHomePageItems());

        /// <summary>
        /// The collections are created here so bindings never see null lists before the first load.
        /// The MessagingCenter subscription is registered before any data is fetched, so an
        /// "itemadded" message can arrive before the first refresh finishes.
        /// </summary>
        public HomeViewModel(IWorkContext workContext,
            IHomePageService homePageService, ITryingExamService tryingExamService, IUserEventService userEventService, IMvxNavigationService navigationService, IMainService mainService)
        {
            _workContext = workContext;
            _homePageService = homePageService;
            _navigationService = navigationService;
            _mainService = mainService;
            HomePageItems = new MvxObservableCollection<HomePageItem>();
            UserEvents = new MvxObservableCollection<UserEvent>();
            UserExamResults = new ObservableCollection<UserExamResult>();
            _tryingExamService = tryingExamService;
            _userEventService = userEventService;
            _selectedCountdown = new Countdown();
            // The handler runs whenever any sender publishes a NewItemAddedMessage under the
            // "itemadded" key. The subscription is tied to this instance as the subscriber.
            MessagingCenter.Subscribe<NewItemAddedMessage>(this, "itemadded", OnLocationMessage);
            SliderHeight = 200;
            // Starts in the refreshing state so the page shows a busy indicator until
            // GetHomePageItems clears it.
            IsRefreshing = true;
        }

        /// <summary>
        /// This is an async void handler, so any exception it threw would not reach the sender. The
        /// try/catch keeps a failed reload to a console write. If a message has both flags set,
        /// only the result branch runs, because the event branch is an else-if.
        /// </summary>
        private async void OnLocationMessage(NewItemAddedMessage message)
        {
            try
            {
                if (message.IsResultAdded)
                {
                    var results = await _tryingExamService.GetUserTryingExamResultList();
                    // The `is { }` pattern is a non-null test. A null reply leaves the previous
                    // list, height and flag untouched.
                    if (results is { })
                    {
                        UserExamResults = results;
                        if (UserExamResults.Count > 0)
                        {
                            // The score list grows by one row per result with no cap. For example,
                            // 4 results with a ScoreRowHeight of 50 would give a height of 200.
                            ScoreListHeight = ScoreRowHeight * results.Count;
                            IsScoreSectionHasValue = true;
                        }
                        else
                        {
                            // A fixed height of 100 leaves room for the empty-state view when
                            // there are no results.
                            ScoreListHeight = 100;
                            IsScoreSectionHasValue = false;
                        }
                    }
                }
                else if (message.IsEventAdded)
                {
                    // The service's collection replaces the old one outright. Because the setter
                    // compares references, a new instance always raises a change notification.
                    UserEvents = await _userEventService.GetUserLastEvents();
                    if (UserEvents.Count > 0)
                    {
                        // The height is capped at five rows. For example, 3 events give 3 ×
                        // EventRowHeight and 8 events give 5 × EventRowHeight, so longer lists
                        // must scroll inside that space.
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
                Console.WriteLine(e);
            }
        }

        public ICommand ShowTryingExamCategoryViewModelCommand => new Command(async () => await _navigationService.Navigate<ExamListViewModel>());

        /// <summary>
        /// Command&lt;T&gt; passes the tapped UserExamResult from the binding's CommandParameter to
        /// SelectUserScore.
        /// </summary>
        public ICommand SelectUserScoreCommand => new Command<UserExamResult>(SelectUserScore);

        /// <summary>
        /// async void because it is called straight from a Command. The loading dialog stays open
        /// until the navigation await finishes and is then disposed by the using block.
        /// </summary>
        public async void SelectUserScore(UserExamResult model)
        {
            using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
            {
                // ExamResultViewModel takes a pair, but only the result is known here, so the exam
                // slot is passed as null. The null-forgiving operator only silences the nullable
                // warning.
                var model2 = new Tuple<TryingExamModel, UserExamResult>(null!, model);
                await _navigationService.Navigate<ExamResultViewModel, Tuple<TryingExamModel, UserExamResult>>(model2);
            }
        }

        public ICommand SelectNewsCommand => new Command<NewsModel>(SelectNews);

        /// <summary>
        /// Shows the loading dialog for the length of the navigation to NewsViewModel, with the
        /// tapped news item as the parameter. GetHomePageItems wires this in through
        /// SelectNewsCommand on each news view.
        /// </summary>
        public async void SelectNews(NewsModel model)
        {
            using (UserDialogs.Instance.Loading("Yükleniyor", null, null, true))
            {
                await _navigationService.Navigate<NewsViewModel, NewsModel>(model);
            }
        }

        public ICommand SelectCountDownCommand => new Command<Countdown>(SelectCountDown);

        /// <summary>
        /// Keeps a single selected countdown by clearing the first selected entry in Counters
        /// before marking the new one. LoadCountDownAsync then starts the countdown timer only if
        /// its end date is still in the future.
        /// </summary>
        public async void SelectCountDown(Countdown model)
        {
            if (Counters.Any(x => x.IsSelected))
            {
                Counters.First(x => x.IsSelected).IsSelected = false;
            }

            // The selected countdown is kept in a field, which the constructor seeds with an empty
            // Countdown, so it is never null after construction.
            _selectedCountdown = model;
            _selectedCountdown.IsSelected = true;
            await LoadCountDownAsync(_selectedCountdown);
        }

        /// <summary>
        /// Opens the events page at the current moment, evaluated each time the command runs.
        /// </summary>
        public ICommand EventPageCommand => new Command(async () => await _navigationService.Navigate<EventsViewModel, DateTime>(DateTime.Now));

        public ICommand UserStatisticsEventCommand => new Command(async () => await _navigationService.Navigate<UserStatisticsViewModel>());

        public ICommand NewsListPageCommand => new Command(async () => await _navigationService.Navigate<NewsListViewModel>());

        /// <summary>
        /// Compares with ordinal string comparison, so a change only in letter case still counts as
        /// a change.
        /// </summary>
        public string HomePageItemName
        {
            get => _homePageItemName;
            set
            {
                if (string.Equals(_homePageItemName, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _homePageItemName, value);
            }
        }

        /// <summary>
        /// A new NoResultGrid, with its own tap recognizer, is built on every read. Its text comes
        /// from the localization key passed to T, and tapping it runs EventPageCommand.
        /// </summary>
        public NoResultGrid NoResultGridForUserEvent
        {
            get
            {
                return new NoResultGrid()
                {
                    Text = T("homepage_userCalendar_noResult"),
                    TabCommand = new TapGestureRecognizer()
                    {
                        Command = EventPageCommand
                    }
                };
            }
        }

        /// <summary>
        /// Built fresh on every read, like the event placeholder. It uses the score localization
        /// key, and its tap also runs EventPageCommand.
        /// </summary>
        public NoResultGrid NoResultGridForUserScore
        {
            get
            {
                return new NoResultGrid()
                {
                    Text = T("homepage_userScore_noResult"),
                    TabCommand = new TapGestureRecognizer()
                    {
                        Command = EventPageCommand
                    }
                };
            }
        }

        /// <summary>
        /// Equals on ObservableCollection compares references, so only assigning a different
        /// instance raises a change. Adding or removing items goes through the collection's own
        /// change events instead.
        /// </summary>
        public ObservableCollection<UserEvent> UserEvents
        {
            get => _userEvents;
            set
            {
                if (Equals(_userEvents, value))
                {
                    return;
                }

                SetProperty(ref _userEvents, value);
            }
        }

        /// <summary>
        /// SelectCountDown reads this collection to find and clear the previous selection.
        /// </summary>
        public ObservableCollection<Countdown> Counters
        {
            get => _counters;
            set
            {
                if (Equals(_counters, value))
                {
                    return;
                }

                SetProperty(ref _counters, value);
            }
        }

        public ObservableCollection<UserExamResult> UserExamResults
        {
            get => _userExamResults;
            set
            {
                if (Equals(_userExamResults, value))
                {
                    return;
                }

                SetProperty(ref _userExamResults, value);
            }
        }

        /// <summary>
        /// Holds ready-made CachedImage views, not data items. GetHomePageItems builds a new
        /// collection on each refresh, so the images from earlier loads are dropped.
        /// </summary>
        public ObservableCollection<View> SliderItems
        {
            get => _sliderItems;
            set
            {
                if (Equals(_sliderItems, value))
                {
                    return;
                }

                SetProperty(ref _sliderItems, value);
            }
        }

        /// <summary>
        /// Holds HomePageNewsItem views built in GetHomePageItems, each with a tap recognizer that
        /// carries its NewsModel.
        /// </summary>
        public ObservableCollection<View> NewsSource
        {
            get => _newsSource;
            set
            {
                if (Equals(_newsSource, value))
                {
                    return;
                }

                SetProperty(ref _newsSource, value);
            }
        }

        /// <summary>
        /// Holds Counter views, each wrapping one countdown whose end date had not passed when the
        /// page was last loaded.
        /// </summary>
        public ObservableCollection<View> CounterSource
        {
            get => _counterSource;
            set
            {
                if (Equals(_counterSource, value))
                {
                    return;
                }

                SetProperty(ref _counterSource, value);
            }
        }

        public bool IsEventHasValue
        {
            get => _isEventHasValue;
            set
            {
                if (_isEventHasValue == value)
                {
                    return;
                }

                SetProperty(ref _isEventHasValue, value);
            }
        }

        public bool IsScoreSectionHasValue
        {
            get => _isScoreSectionHasValue;
            set
            {
                if (_isScoreSectionHasValue == value)
                {
                    return;
                }

                SetProperty(ref _isScoreSectionHasValue, value);
            }
        }

        /// <summary>
        /// The constructor sets this to 200, and GetHomePageItems sets it to 200 again whenever a
        /// slider section is present.
        /// </summary>
        public int SliderHeight
        {
            get => _sliderHeight;
            set
            {
                if (_sliderHeight == value)
                {
                    return;
                }

                SetProperty(ref _sliderHeight, value);
            }
        }

        /// <summary>
        /// Assigned only after all the sections have been built in GetHomePageItems, so anything
        /// bound to it sees the full item list at once.
        /// </summary>
        public MvxObservableCollection<HomePageItem> HomePageItems
        {
            get => _homePageItems;
            set
            {
                if (Equals(_homePageItems, value))
                {
                    return;
                }

                SetProperty(ref _homePageItems, value);
            }
        }

        /// <summary>
        /// Bound to the score list height: the row height times the result count, or 100 for the
        /// empty placeholder.
        /// </summary>
        public int ScoreListHeight
        {
            get => _scoreListHeight;
            set
            {
                if (_scoreListHeight == value)
                {
                    return;
                }

                SetProperty(ref _scoreListHeight, value);
            }
        }

        /// <summary>
        /// Bound to the event list height: the row height times at most five events, or 100 when
        /// there are none.
        /// </summary>
        public int EventListHeight
        {
            get => _eventListHeight;
            set
            {
                if (_eventListHeight == value)
                {
                    return;
                }

                SetProperty(ref _eventListHeight, value);
            }
        }

        /// <summary>
        /// Shows an alert with the current user's email and title. It reads
        /// _workContext.CurrentUser directly, so that user must be set when the command runs.
        /// </summary>
        public ICommand ShowCommand => new Command(() => UserDialogs.Instance.Alert($"{_workContext.CurrentUser.Email} {_workContext.CurrentUser.UserTitle}"));

        /// <summary>
        /// Loads every section in one pass. Each section is found by its HomePageItemType, and the
        /// first match wins. The slider, news and counter sections, and both buttons, set their
        /// visibility flag on every refresh. The score and event sections change only when the
        /// service returns non-empty data for them, so otherwise they keep whatever the last load
        /// or message put there.
        /// </summary>
        private async Task GetHomePageItems()
        {
            try
            {
                var items = await _homePageService.GetHomePageItems();

                // If a MobilOptik item exists, the button is shown and takes the item's Name as
                // its label. Otherwise the button is hidden and keeps its last label.
                var mobilOptiks = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.MobilOptik);
                if (mobilOptiks != null)
                {
                    ShowMobilOptik = true;
                    MobilOptikButtonText = mobilOptiks.Name;
                }
                else
                {
                    ShowMobilOptik = false;
                }

                // The QR-scanner button follows the same rule: shown with the item's Name as its
                // label when a QrCodeReader item exists, hidden otherwise.
                var qrcodes = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.QrCodeReader);
                if (qrcodes != null)
                {
                    ShowQrCodeButton = true;
                    QrCodeButtonText = qrcodes.Name;
                }
                else
                {
                    ShowQrCodeButton = false;
                }

                var sliderItems = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.Slider);
                if (sliderItems != null)
                {
                    IsSliderExist = true;
                    SliderHeight = 200;
                    SliderHeader = sliderItems.Name;
                    SliderItems = new ObservableCollection<View>();
                    foreach (var sliderItem in sliderItems.Sliders)
                    {
                        // Each ImageUrl is resolved against a fixed base URI. A relative path such
                        // as "img/a.png" is appended to the base, while an absolute URL in
                        // ImageUrl replaces the base entirely, as Uri(Uri, string) does.
                        var uri = new Uri(new Uri("https://portal.example"), sliderItem.ImageUrl);
                        var image = new CachedImage()
                        {
                            Source = uri,
                            Aspect = Aspect.AspectFit
                        };
                        // Each image gets its own recognizer whose parameter is that slide's
                        // LinkUrl. GotoSliderLink ignores taps on slides that have no link.
                        var tapGestureRecognizer = new TapGestureRecognizer()
                        {
                            Command = new Command<string>(async (model) => await GotoSliderLink(model)),
                            CommandParameter = sliderItem.LinkUrl
                        };
                        image.GestureRecognizers.Add(tapGestureRecognizer);
                        SliderItems.Add(image);
                    }
                }
                else
                {
                    IsSliderExist = false;
                }

                // The news section counts as present only if a News item exists and its News list
                // is non-null and non-empty. When it is absent, NewsSource keeps its previous
                // contents but the flag hides it.
                IsNewsExist = items.Any(x => x.HomePageItemType == HomePageItemType.News && x.News != null && x.News.Any());

                if (IsNewsExist)
                {
                    // The first News-type item supplies the header and the list of views.
                    var news2 = items.First(x => x.HomePageItemType == HomePageItemType.News);
                    NewsSource = new ObservableCollection<View>();
                    NewsHeader = news2.Name;
                    foreach (var newsItem in news2.News)
                    {
                        var tapGestureRecognizer = new TapGestureRecognizer()
                        {
                            Command = SelectNewsCommand,
                            CommandParameter = newsItem
                        };
                        var view = new HomePageNewsItem()
                        {
                            NewsTitle = newsItem.Title,
                            NewsImageUrl = newsItem.ImageUrl,
                            GestureRecognizer = tapGestureRecognizer,
                            NewsContent = string.IsNullOrEmpty(newsItem.Summary) ? "" : newsItem.Summary
                        };
                        NewsSource.Add(view);
                    }
                }

                // Entered only when a LastScores item carries at least one result. Otherwise the
                // earlier list, header and height are kept.
                if (items.Any(x => x.HomePageItemType == HomePageItemType.LastScores && x.UserExamResults != null && x.UserExamResults.Any()))
                {
                    var lastscores = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.LastScores);
                    if (lastscores != null)
                    {
                        UserExamResults = lastscores?.UserExamResults;
                        LastScoresHeader = lastscores?.Name;
                        // The flag is cleared first and set again only if the list has entries, so
                        // it always matches the count just assigned.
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

                // Same pattern for today's events: entered only when an EventsOfDay item carries
                // events, with the height capped at five rows as in OnLocationMessage.
                if (items.Any(x => x.HomePageItemType == HomePageItemType.EventsOfDay && x.UserEvents != null && x.UserEvents.Any()))
                {
                    var eventsOfDay = items.FirstOrDefault(x => x.HomePageItemType == HomePageItemType.EventsOfDay);
                    if (eventsOfDay != null)
                    {
                        UserEvents = eventsOfDay.UserEvents;
                        EventsHeader = eventsOfDay.Name;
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

                // The counter section shows only if some Counter item has a countdown whose
                // EndDate is now or later. For example, a list with one countdown ending yesterday
                // and one ending next week qualifies, and only next week's countdown is shown.
                IsCounterSectionExist = items.Any(x => x.HomePageItemType == HomePageItemType.Counter && x.Counter.Any(c => c.EndDate >= DateTime.Now));
                if (IsCounterSectionExist)
                {
                    var counters1 = items.First(x => x.HomePageItemType == HomePageItemType.Counter);
                    var counters = counters1.Counter;
                    CountersHeader = counters1.Name;
                    // DateTime.Now is read again here, a moment after the check above. Items are
                    // filtered with the same >= rule, so expired countdowns are never wrapped in
                    // views.
                    var items1 = counters.Where(x => x.EndDate >= DateTime.Now).ToList();
                    CounterSource = new ObservableCollection<View>();
                    // Each remaining Countdown is wrapped in a Counter view through its CountDown
                    // property and added to a new CounterSource.
                    foreach (var item in items1.Select(item => new Counter()
                        {
                            CountDown = item
                        }))
                    {
                        CounterSource.Add(item);
                    }
                }

                HomePageItems = items;
                IsRefreshing = false;
            }
            catch (Exception e)
            {
                IsRefreshing = false;
                await _workContext.CheckConnection(false, false);
            }
        }

        /// <summary>
        /// These view-model-level countdown fields are written only by OnCountdownCompleted. Live
        /// ticks write to the Countdown object instead.
        /// </summary>
        public string Days
        {
            get => _days;
            set
            {
                if (string.Equals(_days, value, StringComparison.Ordinal))
                {
                    return;
                }

                _days = value;
                RaisePropertyChanged(() => Days);
                RaisePropertyChanged(() => Days);
            }
        }

        public string Hours
        {
            get => _hours;
            set
            {
                if (string.Equals(_hours, value, StringComparison.Ordinal))
                {
                    return;
                }

                _hours = value;
                RaisePropertyChanged(() => Hours);
                RaisePropertyChanged(() => Hours);
            }
        }

        public string Minutes
        {
            get => _minutes;
            set
            {
                if (string.Equals(_minutes, value, StringComparison.Ordinal))
                {
                    return;
                }

                _minutes = value;
                RaisePropertyChanged(() => Minutes);
                RaisePropertyChanged(() => Minutes);
            }
        }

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
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => Progress);
            }
        }

        /// <summary>
        /// Only a countdown whose end date is still ahead is started and gets its Ticked and
        /// Completed handlers. An expired one is left alone. Either way the method returns
        /// LoadCompleted, so subclasses can add work after loading.
        /// </summary>
        public Task LoadCountDownAsync(Countdown countdown)
        {
            if (countdown.EndDate > DateTime.Now)
            {
                countdown.Start();
                countdown.Ticked += OnCountdownTicked;
                countdown.Completed += OnCountdownCompleted;
            }

            return LoadCompleted();
        }

        /// <summary>
        /// Copies the components of RemainTime into the countdown's own display strings. For
        /// example, a remaining time of 2 days 5 hours 30 minutes gives "2", "5" and "30", since
        /// TimeSpan.Hours and TimeSpan.Minutes are the parts left over after whole days and hours.
        /// </summary>
        private void OnCountdownTicked(Countdown countdown)
        {
            countdown.Days = countdown.RemainTime.Days.ToString();
            countdown.Hours = countdown.RemainTime.Hours.ToString();
            countdown.Minutes = countdown.RemainTime.Minutes.ToString();
            // Progress is the countdown's remaining seconds divided by the seconds from now until
            // its EndDate, both read at the moment of the tick.
            var _totalTime = (countdown.EndDate - DateTime.Now).TotalSeconds;
            var _remainTime = countdown.RemainTime.TotalSeconds;
            countdown.Progress = _remainTime / _totalTime;
        }

        /// <summary>
        /// On completion the view-model's Days, Hours, Minutes and Progress are set to zero, not
        /// the fields of the countdown that finished.
        /// </summary>
        private void OnCountdownCompleted()
        {
            Days = "0";
            Hours = "0";
            Minutes = "0";
            Progress = 0;
        }

        /// <summary>
        /// Opens a slide's link in the in-app browser with an empty title. A null or empty link
        /// does nothing.
        /// </summary>
        private async Task GotoSliderLink(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                var model = new BrowserModel()
                {
                    Title = "",
                    Uri = url
                };
                await _navigationService.Navigate<BrowserViewModel, BrowserModel>(model);
            }
        }

        /// <summary>
        /// Virtual hook returning an already completed task. LoadCountDownAsync returns its result,
        /// so an override can run work after a countdown has been set up.
        /// </summary>
        public virtual Task LoadCompleted()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Virtual hook for unload work. The base version does nothing and returns a completed
        /// task.
        /// </summary>
        public virtual Task UnloadCompleted()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the scanner and waits for its ZXing Result. A null result, such as a scan that
        /// returned nothing, ends the command quietly. The scanned text is sent to IMainService.
        /// When the service finds nothing or returns an unknown type, a "no content" alert is
        /// shown, and when the payload cannot be read as the expected model, a retry alert is
        /// shown.
        /// </summary>
        public ICommand OpenScannerCommand => new Command(async () =>
        {
            var model = await _navigationService.Navigate<ScannerViewModel, object, Result>(new object());
            if (model != null)
            {
                var qrcodemodel = await _mainService.GetQrCodeResult(model.Text);
                if (qrcodemodel != null)
                {
                    // The JSON converter is resolved from the MvvmCross IoC container on every
                    // scan.
                    var jsonconvert = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                    // Entity is serialized once here, and each case deserializes that JSON into
                    // the model its target page expects. This converts whatever object shape the
                    // service returned into the typed model.
                    var jsonObject = jsonconvert.SerializeObject(qrcodemodel.Entity);

                    // Each recognized type returns right after a successful navigation. The break
                    // is reached only after a retry alert for a null deserialization.
                    switch (qrcodemodel.QrCodeType)
                    {
                        case QrCodeType.Test:
                            var test = jsonconvert.DeserializeObject<TestModel>(jsonObject);
                            if (test != null)
                            {
                                await _navigationService.Navigate<TestDetailViewModel, TestModel>(test);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        case QrCodeType.BookMembership:
                            var book = jsonconvert.DeserializeObject<BookModel>(jsonObject);
                            if (book != null)
                            {
                                await _navigationService.Navigate<BookDetailViewModel, BookModel>(book);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        case QrCodeType.OnlineExam:
                            var trying = jsonconvert.DeserializeObject<TryingExamModel>(jsonObject);
                            if (trying != null)
                            {
                                await _navigationService.Navigate<ExamDetailViewModel, TryingExamModel>(trying);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        case QrCodeType.BookActivity:
                            var bactivity = jsonconvert.DeserializeObject<BookActivityModel>(jsonObject);
                            if (bactivity != null)
                            {
                                // BookActivitiesViewModel takes a pair with an optional int, and a
                                // scanned activity passes null for it.
                                var tuple = new Tuple<BookActivityModel, int?>(bactivity, null);
                                await _navigationService.Navigate<BookActivitiesViewModel, Tuple<BookActivityModel, int?>>(tuple);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        case QrCodeType.BookExam:
                            // A BookExam code carries both the book and its content, deserialized
                            // together as one pair for TestListViewModel.
                            var bookandcontent = jsonconvert.DeserializeObject<Tuple<BookModel, BookContent>>(jsonObject);
                            if (bookandcontent != null)
                            {
                                await _navigationService.Navigate<TestListViewModel, Tuple<BookModel, BookContent>>(bookandcontent);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        case QrCodeType.News:
                            var news = jsonconvert.DeserializeObject<NewsModel>(jsonObject);
                            if (news != null)
                            {
                                await _navigationService.Navigate<NewsViewModel, NewsModel>(news);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        case QrCodeType.Browser:
                            var browser = jsonconvert.DeserializeObject<BrowserModel>(jsonObject);
                            if (browser != null)
                            {
                                await _navigationService.Navigate<BrowserViewModel, BrowserModel>(browser);
                                return;
                            }
                            else
                            {
                                await UserDialogs.Instance.AlertAsync("Lütfen tekrar deneyiniz.");
                            }

                            break;
                        // A QrCodeType with no case here gets the same "no content" alert as a
                        // failed lookup.
                        default:
                            await UserDialogs.Instance.AlertAsync("Kod ile ilişkili herhangi bir içerik bulunamadı.");
                            break;
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Kod ile ilişkili herhangi bir içerik bulunamadı.");
                }
            }
        });

        /// <summary>
        /// Opens the MobilOptik page. The OmrResult it returns is not used by this command.
        /// </summary>
        public ICommand OpenMobilOptikCommand => new Command(async () => await _navigationService.Navigate<MobilOptikViewModel, object, OmrResult>(new object()));

        /// <summary>
        /// These section flags raise PropertyChanged directly instead of calling SetProperty, after
        /// the same equality check that skips unchanged values.
        /// </summary>
        public bool IsSliderExist
        {
            get => _isSliderExist; set
            {
                if (_isSliderExist == value)
                {
                    return;
                }

                _isSliderExist = value;
                RaisePropertyChanged(() => IsSliderExist);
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
                RaisePropertyChanged(() => IsNewsExist);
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
                RaisePropertyChanged(() => IsCounterSectionExist);
            }
        }

        /// <summary>
        /// Section headers take the Name of their home page item and are compared ordinally, so
        /// only a real text change raises a notification.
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
                RaisePropertyChanged(() => SliderHeader);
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
                RaisePropertyChanged(() => NewsHeader);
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
                RaisePropertyChanged(() => CountersHeader);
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
                RaisePropertyChanged(() => LastScoresHeader);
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
                RaisePropertyChanged(() => EventsHeader);
            }
        }

        /// <summary>
        /// Set on every refresh from whether a MobilOptik item exists, and bound to the button's
        /// visibility.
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
                RaisePropertyChanged(() => ShowMobilOptik);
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
                RaisePropertyChanged(() => MobilOptikButtonText);
            }
        }

        /// <summary>
        /// Set on every refresh from whether a QrCodeReader item exists. Its label comes from
        /// QrCodeButtonText.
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
                RaisePropertyChanged(() => ShowQrCodeButton);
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
                RaisePropertyChanged(() => QrCodeButtonText);
            }
        }
    }
}
