/*
 * Shows one Monday-to-Sunday week of user events, grouped into one bucket per day, starting from
 * the date passed in on navigation. Prepare sets SelectedDate to that date at midnight, which also
 * sets the dates one week before and after, and Initialize then loads the week containing it.
 * FetchEvents asks the event service for that week, wraps each result in a UserEventAppModel whose
 * state changes are saved back through the service, and builds the day groups with
 * GroupEventsByDay. The add, edit, header, delete, week-navigation and today commands reload
 * through FetchEvents after a successful change or a date change, while IsBusy stops overlapping
 * loads.
 */
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Services.Interfaces;
using LiteDB;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Events
{
    public partial class EventsViewModel : MvxViewModel<DateTime>
    {
        private IMvxNavigationService _navigationService;

        /// <summary>
        /// Groups are kept in ascending order of their midnight date key; the insert logic in
        /// AddEventToGroup and CreateEventGroupForWeek relies on that order.
        /// </summary>
        private ObservableCollection<Grouping<DateTime,UserEventAppModel>> _eventsByDay;
        private bool _isBusy;
        private DateTime _nextWeekDate;
        private DateTime _previousWeekDate;
        private DateTime _selectedDate;
        private IUserEventService _userEventService;


        public EventsViewModel(IMvxNavigationService navigationService, IUserEventService userEventService)
        {
            _navigationService = navigationService;
            _userEventService = userEventService;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            await FetchEvents();
        }

        public override void Prepare(DateTime startDate)
        {
            // The time of day is dropped so the week arithmetic and the group keys all compare at
            // midnight.
            SelectedDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
        }

        public ObservableCollection<Grouping<DateTime, UserEventAppModel>> EventsByDay
        {
            get
            {
                return _eventsByDay;
            }
            set
            {
                if (_eventsByDay != value)
                {
                    _eventsByDay = value;
                    RaisePropertyChanged(() => EventsByDay);
                    // Assigning a new collection also clears the busy flag, so the view stops its
                    // loading state as soon as the groups are published.
                    IsBusy = false;
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged(() => IsBusy);
                }
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                    RaisePropertyChanged(() => SelectedDate);
                    // Next and previous dates are recomputed only when the selected date actually
                    // changes, because of the equality check above.
                    NextWeekDate = _selectedDate.AddDays(7);
                    PreviousWeekDate = _selectedDate.AddDays(-7);
                }
            }
        }

        public DateTime NextWeekDate
        {
            get
            {
                return _nextWeekDate;
            }
            set
            {
                if (_nextWeekDate != value)
                {
                    _nextWeekDate = value;
                    RaisePropertyChanged(() => NextWeekDate);
                }
            }
        }


        public DateTime PreviousWeekDate
        {
            get
            {
                return _previousWeekDate;
            }
            set
            {
                if (_previousWeekDate != value)
                {
                    _previousWeekDate = value;
                    RaisePropertyChanged(() => PreviousWeekDate);
                }
            }
        }

        public ICommand FetchEventsCommand
        {
            get
            {
                // A new Command instance is built on every read of this property.
                return new Xamarin.Forms.Command(async () =>
                {
                    await FetchEvents();
                });
            }
        }

        public ICommand AddNewEventCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    // Sunday is mapped to 7 so the week starts on Monday. A Wednesday gives 3, and
                    // AddDays(-2) reaches Monday. A Sunday gives 7, and AddDays(-6) reaches the
                    // Monday before. The end is that Monday plus seven days minus one second,
                    // which is Sunday 23:59:59.
                    var dayOfWeek = SelectedDate.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)SelectedDate.DayOfWeek;
                    bool success = await _navigationService.Navigate<AddNewEventViewModel, object, bool>(new { IsApiEvent = false, StartDate = SelectedDate.AddDays(1 - dayOfWeek), EndDate = SelectedDate.AddDays(1 - dayOfWeek).AddDays(7).AddSeconds(-1) });

                    // A true result from the navigated page triggers a reload; false leaves the
                    // list as it is.
                    if (success)
                    {
                        await FetchEvents();
                    }
                });
            }
        }

        public ICommand HeaderSelectedCommand
        {
            get
            {
                return new Xamarin.Forms.Command<object>(async (obj) =>
                {
                    await HeaderSelect(obj);
                });
            }
        }

        public async Task HeaderSelect(object item)
        {
            // The header parameter must be a boxed DateTime for this cast to succeed, and only a
            // start date is passed, with no week range.
            bool success = await _navigationService.Navigate<AddNewEventViewModel, object, bool>(new { IsApiEvent = false, StartDate = (DateTime)item });

            if (success)
            {
                await FetchEvents();
            }
        }

        public ICommand DeleteEventCommand
        {
            get
            {
                return new Xamarin.Forms.Command<UserEventAppModel>(async (UserEventAppModel evnt) =>
                {
                    await DeleteEvent(evnt);
                });
            }
        }

        public ICommand EditEventCommand
        {
            get
            {
                return new Xamarin.Forms.Command<UserEventAppModel>(async (UserEventAppModel evnt) =>
                {
                    await EditEvent(evnt);
                });
            }
        }

        public ICommand PrevWeekRelayCommand
        {
            get
            {
                // The previous and next commands behave the same; the direction comes only from
                // the date passed as the command parameter.
                return new Xamarin.Forms.Command<DateTime>(async (sd) =>
                {
                    await GetWeekEvents(sd);
                });
            }
        }

        public ICommand NextWeekRelayCommand
        {
            get
            {
                return new Xamarin.Forms.Command<DateTime>(async (sd) =>
                {
                    await GetWeekEvents(sd);
                });
            }
        }

        public ICommand TodayRelayCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    // If SelectedDate is already today at midnight, the setter does nothing, but
                    // the list is still reloaded.
                    SelectedDate = new System.DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                    await FetchEvents();
                });
            }
        }

        private async Task GetWeekEvents(DateTime date)
        {
            SelectedDate = date;
            await FetchEvents();
        }

        private async Task EditEvent(UserEventAppModel ev)
        {
            // Any exception from navigation or the reload is caught and dropped, so the command
            // ends without feedback.
            try
            {
                var dayOfWeek = SelectedDate.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)SelectedDate.DayOfWeek;
                bool success = await _navigationService.Navigate<AddNewEventViewModel, object, bool>(new { IsUpdate = true, StartDate = SelectedDate.AddDays(1 - dayOfWeek), EndDate = SelectedDate.AddDays(1 - dayOfWeek).AddDays(7).AddSeconds(-1), SelectedEvent = ev });

                if (success)
                {
                    await FetchEvents();
                }
            }
            catch (Exception) { }
        }

        private async Task DeleteEvent(UserEventAppModel ev)
        {
            try
            {
                // Only events that are not API events can be deleted; for the rest the user gets
                // an alert and nothing is called.
                if (ev.IsApiEvent == false)
                {
                    var response = await _userEventService.DeleteEvent(ev.Id);
                    // The item-added message is sent only when the service returns a non-null
                    // response, but the reload runs in either case.
                    if (response != null)
                    {
                        MessagingCenter.Send(new NewItemAddedMessage(this, true), "itemadded");
                    }

                    await FetchEvents();
                }
                else
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert(new Acr.UserDialogs.AlertConfig() { Message = "Bu etkinlik sizin tarafınızdan oluşturulmadığı için silemezsiniz.", OkText = "Kapat" });
                }
            }
            catch (Exception) { }

        }

        private async Task FetchEvents()
        {
            try
            {
                // The 50 ms wait comes before the busy check, so every call yields once before
                // deciding whether to load.
                await Task.Delay(50);

                // A call that arrives while another load is running returns at once. It is
                // dropped, not queued.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                try
                {
                    // This is the same Monday-based week calculation as in the add and edit
                    // commands, with DayOfWeek 0 (Sunday) turned into 7.
                    var dayOfWeek = (int)SelectedDate.DayOfWeek;
                    dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;

                    var selectedWeekStart = SelectedDate.AddDays(1 - dayOfWeek);
                    var selectedWeekEnd = selectedWeekStart.AddDays(7).AddSeconds(-1);

                    var events = await _userEventService.GetEventsOfSpecialDate(selectedWeekStart, selectedWeekEnd);
                    var eventAppModels = new ObservableCollection<UserEventAppModel>();

                    // A null result still produces a full week of seven empty groups, because
                    // grouping runs on the empty list.
                    if (events != null)
                    {
                        foreach (var item in events)
                        {
                            var eventAppModel = new UserEventAppModel()
                            {
                                Id = item.Id,
                                Name = item.Name,
                                Description = item.Description,
                                End = item.EndDate,
                                StartDate = item.StartDate,
                                IsCompleted = item.IsCompleted,
                                IsApiEvent = item.IsApiEvent
                            };
                            // Each new model is subscribed here, so a state change raised by it is
                            // saved through UpdateUserEvent.
                            eventAppModel.EventStatedChangedEvent += ProgressEvent_EventStatedChanged;

                            eventAppModels.Add(eventAppModel);
                        }
                    }

                    // The setter clears IsBusy when the collection differs from the current one.
                    EventsByDay = GroupEventsByDay(eventAppModels, selectedWeekStart, selectedWeekEnd);
                }
                catch (Exception)
                {
                }

                // This line runs even when the inner block failed, so a failed load does not leave
                // the view busy.
                IsBusy = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The changed event is sent to the service. As an async void handler, its completion and
        /// errors are not awaited by whoever raised the event.
        /// </summary>
        private async void ProgressEvent_EventStatedChanged(UserEvent userEvent)
        {
            await _userEventService.UpdateUserEvent(userEvent);
        }

        /// <summary>
        /// Seven empty day groups are created first so days without events still appear. Then each
        /// event is added to every day it spans.
        /// </summary>
        private static ObservableCollection<Grouping<DateTime, UserEventAppModel>> GroupEventsByDay(IEnumerable<UserEventAppModel> events, DateTime startDate, DateTime endDate)
        {
            var eventsByDay = new ObservableCollection<Grouping<DateTime, UserEventAppModel>>();
            CreateEventGroupForWeek(startDate, endDate, eventsByDay);

            foreach (var ev in events)
            {
                AddEventToGroup(ev, eventsByDay);
            }

            return eventsByDay;
        }

        /// <summary>
        /// Add the event to the group of each day from its start date to its end, creating missing groups
        /// </summary>
        private static void AddEventToGroup(UserEventAppModel ev, ObservableCollection<Grouping<DateTime, UserEventAppModel>> eventsByDay)
        {

            // The loop compares midnight dates against the full end time. An event ending Tuesday
            // at 10:00 is added to Tuesday, because Tuesday 00:00 <= 10:00. An event reaching
            // outside the week creates extra groups: one from Saturday to the next Tuesday adds
            // groups for the following Monday and Tuesday after Sunday.
            var end = ev.End;
            DateTime date = ev.StartDate.Date;

            while (date <= end)
            {
                // The lookup is a linear search matching the exact midnight key.
                var day = eventsByDay.FirstOrDefault(d => d.Key == date);

                if (day != null)
                {
                    day.Add(ev);
                }
                else
                {
                    day = new Grouping<DateTime, UserEventAppModel>(date, new List<UserEventAppModel>() { ev });
                    // The new group goes before the first group with a later key. When there is
                    // none, FirstOrDefault returns null, IndexOf gives -1, and the group is
                    // appended, which keeps the ascending order.
                    var index = eventsByDay.IndexOf(eventsByDay.FirstOrDefault(e => e.Key > day.Key));

                    if (index < 0)
                    {
                        index = eventsByDay.Count;
                    }

                    eventsByDay.Insert(index, day);
                }

                date = date.AddDays(1);
            }
        }

        /// <summary>
        /// Add empty group for each day of the provided week
        /// </summary>
        private static void CreateEventGroupForWeek(DateTime startDate, DateTime endDate, ObservableCollection<Grouping<DateTime, UserEventAppModel>> eventsByDay)
        {
            // Both bounds are cut to midnight, so a Sunday 23:59:59 end becomes Sunday 00:00. The
            // loop then covers Monday through Sunday inclusive, which is seven groups.
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, 0);
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 0, 0, 0, 0);
            DateTime date = startDate;

            while (date <= endDate)
            {
                // On the fresh collection built by GroupEventsByDay no day exists yet, so every
                // day is inserted. The check only matters if the collection is already populated.
                var day = eventsByDay.FirstOrDefault(d => d.Key == date);
                if (day == null)
                {
                    day = new Grouping<DateTime, UserEventAppModel>(date, new List<UserEventAppModel>());
                    // The same ordered insert as in AddEventToGroup: the group goes before the
                    // first later key, or at the end when there is none.
                    var index = eventsByDay.IndexOf(eventsByDay.FirstOrDefault(e => e.Key > day.Key));

                    if (index < 0)
                    {
                        index = eventsByDay.Count;
                    }

                    eventsByDay.Insert(index, day);
                }

                date = date.AddDays(1);
            }
        }
    }
}
