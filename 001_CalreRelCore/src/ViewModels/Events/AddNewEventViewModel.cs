/*
 * Backs a screen for creating or editing a single-day user event. Prepare reads an untyped
 * navigation parameter through reflection to choose create or update mode and to fill the form.
 * The property setters notify the view, and the StartTime setter keeps the start from passing the
 * end. DoneCommand runs Done, which builds a UserEvent, saves or updates it through the event
 * service, broadcasts an "itemadded" message and closes with true. CancelCommand closes with
 * false, and ViewDestroy cancels the pending result if the view goes away without either.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using System.Windows.Input;
using CalreRel.Core.Resources;
using CalreRel.Core.AppContext;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;
using Debug = System.Diagnostics.Debug;

namespace CalreRel.Core.ViewModels.Events
{
    public class AddNewEventViewModel : BaseViewModel<object, bool>
    {
        #region Properties

        private IUserEventService _userEventService;
        private IWorkContext _workContext;
        /// <summary>
        /// Set only in Prepare, from the parameter's IsUpdate property; Done uses it to choose
        /// between SaveEventToApi and UpdateUserEvent.
        /// </summary>
        private bool _isUpdate;
        protected async Task Done()
        {
            try
            {
                // Both timestamps take the calendar day from StartDate and only the clock part
                // from the time fields, so the event never spans days: with StartTime 09:30 and
                // EndTime 11:00, both fall on StartDate's day.
                var startDate = new DateTime(_startDate.Year, _startDate.Month, _startDate.Day,
                    _startTime.Hours, _startTime.Minutes, _startTime.Seconds, DateTimeKind.Local);
                var endDate = new DateTime(_startDate.Year, _startDate.Month, _startDate.Day,
                    _endTime.Hours, _endTime.Minutes, _endTime.Seconds, DateTimeKind.Local);
                // Id stays 0 for a new event unless Prepare received a SelectedEvent; every event
                // built here is marked as not completed and not from the API.
                var userEvent = new UserEvent
                {
                    Id = EventId,
                    UserId = _workContext.CurrentUser.Id,
                    StartDate = startDate,
                    EndDate = endDate,
                    Name = Name,
                    Description = Description,
                    IsCompleted = false,
                    IsApiEvent = false,
                    ReminderActive = ReminderActive
                };
                if (!_isUpdate)
                {
                    var response = await _userEventService.SaveEventToApi(userEvent);

                    // The service's response counts as success when it converts to a non-zero
                    // number; zero returns early and leaves the screen open without an alert.
                    if (Convert.ToInt32(response) != 0)
                    {
                        // Subscribers to the "itemadded" message name are notified before the
                        // screen closes.
                        MessagingCenter.Send(new NewItemAddedMessage(this, true, false), "itemadded");

                        if (ReminderActive)
                            Debug.WriteLine("ADDED TO CALENDAR");
                    }
                    else
                    {
                        Debug.WriteLine("ADDo TO CALENDAR FAILED");
                        return;
                    }
                }
                else
                {
                    var response = await  _userEventService.UpdateUserEvent(userEvent);
                    if (Convert.ToInt32(response) != 0)
                    {
                        MessagingCenter.Send(new NewItemAddedMessage(this, true, false), "itemadded");


                        if (ReminderActive)
                            Debug.WriteLine("ADDED TO CALENDAR");
                    }
                    else
                        return;
                }


                // This runs after either branch only when the response was non-zero, and passes true back
                // to the screen that opened this one. An exception thrown earlier skips it: the
                // screen stays open and the user is told the save failed.
                await _navigationService.Close(this, true); //zur MyEvents oder MyDay seite wieder den RESULT zurück geben
            }
            catch (Exception)
            {
                // Any exception from building the event, calling the service or closing lands here
                // and shows the localized "common_alert" text with a fixed button label.
                await UserDialogs.Instance.AlertAsync(T("common_alert"), null, "Tamam");
            }
        }
        private int _eventId;
        public int EventId{
            get => _eventId;
            set
            {
                // Every setter skips notification when the value is unchanged; each change is
                // raised twice, once by the PropertyNames constant and once by expression.
                if(_eventId != value)
                {
                    _eventId = value;
                    RaisePropertyChanged(PropertyNames.EventId);
                    RaisePropertyChanged(() => EventId);
                }
            }
        }
        public string Title { get => T("addneweventviewmodel_title"); }
        /// <summary>A new event gets the focus on its name; the publisher's events cannot be changed.</summary>
        public bool IsCreating => !_isUpdate;
        /// <summary>
        /// Stays true for new events and for edited events that are not API events; Prepare sets it
        /// false when the selected event has IsApiEvent set.
        /// </summary>
        public bool CanEdit { get; private set; } = true;
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(PropertyNames.Name);
                    RaisePropertyChanged(() => Name);
                }

            }
        }
        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(PropertyNames.Description);
                    RaisePropertyChanged(() => Description);
                }
            }
        }
        private DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate == value) return;
                _startDate = value;
                RaisePropertyChanged(PropertyNames.StartDate);
                RaisePropertyChanged(() => StartDate);
            }
        }
        private TimeSpan _startTime;
        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value) return;
                _startTime = value;
                RaisePropertyChanged(PropertyNames.StartTime);
                // Moves EndTime forward so a start change never leaves the end earlier: with
                // EndTime 10:00, setting StartTime to 11:00 also sets EndTime to 11:00.
                if (_startTime > EndTime)
                    EndTime = _startTime;
                RaisePropertyChanged(() => StartTime);
            }
        }
        private TimeSpan _endTime;
        public TimeSpan EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    RaisePropertyChanged(PropertyNames.EndTime);
                    RaisePropertyChanged(() => EndTime);
                }
            }
        }

        private bool _reminderActive;

        public bool ReminderActive
        {
            get => _reminderActive;
            set
            {
                if (_reminderActive == value)
                    return;
                _reminderActive = value;
                RaisePropertyChanged(PropertyNames.ReminderActive);
                RaisePropertyChanged(() => ReminderActive);
            }
        }

        private IMvxNavigationService _navigationService;
        /// <summary>
        /// A new Command is built on each read; Done catches its own exceptions, so the async
        /// lambda passes no failure back to the command.
        /// </summary>
        public ICommand DoneCommand
        {
            get =>
                new Command(async () =>
                {
                    await Done();
                });
        }
        public ICommand CancelCommand
        {
            get =>
                new Command(async () =>
                {
                    // Closes with false, so the opening screen gets a negative result and nothing
                    // is saved.
                    await _navigationService.Close(this,  false);
                });
        }
        #endregion
        #region Methods
        public AddNewEventViewModel(IUserEventService userEventService, IWorkContext workContext, IMvxNavigationService navigationService)
        {
            _workContext = workContext;
            _userEventService = userEventService;
            _navigationService = navigationService;
        }
        public override async Task Initialize()
        {
            await base.Initialize();
        }

        #endregion

        /// <summary>
        /// Reads IsUpdate, StartDate and SelectedEvent by name through reflection, so any object
        /// that carries those properties works, including an anonymous type; a missing property
        /// leaves its default. With a null parameter nothing is set, and the date and times keep
        /// their default values.
        /// </summary>
        public override void Prepare(object parameter)
        {
            if (parameter != null)
            {
                var updateProperty = parameter.GetType().GetProperty("IsUpdate");
                if (updateProperty != null) _isUpdate = (bool)updateProperty.GetValue(parameter, null);
                var startDateProperty = parameter.GetType().GetProperty("StartDate");
                if (startDateProperty != null)
                    StartDate = (DateTime)startDateProperty.GetValue(parameter, null);
                else
                    StartDate = DateTime.Now;

                // StartTime is set before EndTime, so its clamping compares against the old
                // EndTime; the next line then overwrites EndTime with the current time plus two
                // hours.
                StartTime = DateTime.Now.TimeOfDay;

                EndTime = DateTime.Now.AddHours(2).TimeOfDay;
                if (_isUpdate)
                {
                    // In update mode, the selected event's values override the defaults set above;
                    // StartTime and EndTime come from the clock parts of its StartDate and End.
                    var selectedEventProperty = parameter.GetType().GetProperty("SelectedEvent");
                    if (selectedEventProperty != null)
                    {
                        var selectedEvent = (UserEventAppModel)selectedEventProperty.GetValue(parameter, null);
                        EventId = selectedEvent.Id;
                        CanEdit = !selectedEvent.IsApiEvent;
                        Name = selectedEvent.Name;
                        Description = selectedEvent.Description;
                        StartDate = selectedEvent.StartDate;
                        StartTime = selectedEvent.StartDate.TimeOfDay;
                        EndTime = selectedEvent.End.TimeOfDay;
                    }
                }
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // When the view finishes and no result has been set, the completion source is
            // cancelled, so the screen awaiting this one's bool result is not left waiting.
            if (viewFinishing && CloseCompletionSource != null &&
                !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted) CloseCompletionSource?.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }
}
