/*
 * Backs a form for creating or editing a single user event. Prepare reads an IsUpdate flag, a
 * start date and, when updating, a selected event from whatever object the caller passes, and
 * fills the bound properties from them. Each setter raises a change notification only when the
 * value actually differs. DoneCommand merges the chosen day with the start and end times, builds a
 * UserEvent for the current user, saves or updates it through the event service, broadcasts an
 * "itemadded" message and closes with true. CancelCommand closes with false.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using CalreRel.Core.AppContext;
using CalreRel.Core.Services;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Messenger;
using System.Reflection;

namespace CalreRel.Core.ViewModels.Events
{
    public partial class AddNewEventViewModel : BaseViewModel<object, bool>
    {
        /// <summary>
        /// Stays at its default unless an existing event is loaded in Prepare; it becomes the Id of
        /// the saved UserEvent.
        /// </summary>
        public int EventId
        {
            get => _eventId;
            set
            {
                if (_eventId != value)
                {
                    _eventId = value;
                    RaisePropertyChanged(() => EventId);
                }
            }
        }


        public string Title => T("addneweventviewmodel_title");

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// Only the date part matters when saving, because Done takes year, month and day from it
        /// and ignores its time of day.
        /// </summary>
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    RaisePropertyChanged(() => StartDate);
                }
            }
        }


        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    RaisePropertyChanged(() => StartTime);
                    // Keeps the end from falling before the start: moving the start from 09:00 to
                    // 11:00 while the end is 10:00 moves the end to 11:00. Setting EndTime
                    // directly is not checked against StartTime.
                    if (_startTime > EndTime)
                    {
                        EndTime = _startTime;
                    }
                }
            }
        }

        public TimeSpan EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    RaisePropertyChanged(() => EndTime);
                }
            }
        }

        /// <summary>
        /// Copied into UserEvent.ReminderActive on save; Prepare never loads it from the selected
        /// event.
        /// </summary>
        public bool ReminderActive
        {
            get => _reminderActive;
            set
            {
                if (_reminderActive != value)
                {
                    _reminderActive = value;
                    RaisePropertyChanged(() => ReminderActive);
                }
            }
        }

        /// <summary>
        /// Both command getters build a new Command object on every read.
        /// </summary>
        public ICommand DoneCommand => new Command(async () => await Done());


        public ICommand CancelCommand => new Command(async () => await _navigationService.Close(this, false));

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

        /// <summary>
        /// Properties are looked up by name through reflection, so any object type works, anonymous
        /// ones included, as long as the names and types match. Missing properties are skipped, and
        /// a null parameter leaves every field at its default.
        /// </summary>
        public override void Prepare(object parameter)
        {
            
            if (parameter != null)
            {

                //get IsUpdate flag
                PropertyInfo isUpdateProperty = parameter.GetType().GetProperty("IsUpdate");
            if (isUpdateProperty != null)
                _isUpdate = (bool)isUpdateProperty.GetValue(parameter, null);

                //get Selected Date
                PropertyInfo startDateProperty = parameter.GetType().GetProperty("StartDate");
                // Without a StartDate property, the form starts at the current date and time.
                if (startDateProperty != null)
                    StartDate =(DateTime) startDateProperty.GetValue(parameter, null);
                else
                    StartDate = DateTime.Now;
                // IsUpdate is read first because it decides whether SelectedEvent is consulted at
                // all.
                if (_isUpdate)
                {
                    //get selected Event
                    PropertyInfo selectedEventdateProperty = parameter.GetType().GetProperty("SelectedEvent");
                    if (selectedEventdateProperty != null)
                    {
                        var ev = (UserEventAppModel)selectedEventdateProperty.GetValue(parameter, null);
                        EventId = ev.Id;
                        Name = ev.Name;
                        Description = ev.Description;
                        StartDate = ev.StartDate;
                        StartTime = ev.StartDate.TimeOfDay;
                        // StartTime is set before EndTime, so the clamp in the StartTime setter is
                        // overwritten here. For example, loading 14:00–15:30 over a default end of
                        // 00:00 first pushes EndTime to 14:00, then this line sets it to 15:30.
                        EndTime = ev.End.TimeOfDay;
                    }



                }
            }
        }


        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancels the pending close result only when the view is finishing and that result has
            // neither completed nor faulted, so anyone awaiting it sees cancellation rather than
            // no outcome.
            if (viewFinishing && CloseCompletionSource != null &&
                !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }

        protected async Task Done()
        {
            try
            {


                // Both values share the day from _startDate and take hours, minutes and seconds
                // from the time fields. On day D, times 09:30 and 10:45 give D 09:30:00 and D
                // 10:45:00, both local. Milliseconds and any whole days in the TimeSpan are
                // dropped.
                DateTime StartDateTime = new DateTime(_startDate.Year, _startDate.Month, _startDate.Day, _startTime.Hours, _startTime.Minutes, _startTime.Seconds, DateTimeKind.Local);
                DateTime EndDateTime = new DateTime(_startDate.Year, _startDate.Month, _startDate.Day, _endTime.Hours, _endTime.Minutes, _endTime.Seconds, DateTimeKind.Local);

            UserEvent userevent = new UserEvent()
            {
                Id=EventId,
                UserId = _workContext.CurrentUser.Id,
                StartDate = StartDateTime,
                EndDate = EndDateTime,
                Name = Name,
                Description = Description,
                IsCompleted = false,
                IsApiEvent = false,
                ReminderActive = ReminderActive
            };
            // New events go to SaveEventToApi and loaded ones go to UpdateUserEvent; both branches
            // send the same message on success.
            if (!_isUpdate)
            {
               // A zero result from either service call is treated as nothing saved: no message is
               // sent and the screen stays open.
               int insertResult =  Convert.ToInt32(await _userEventService.SaveEventToApi(userevent));
                if (insertResult != 0)
                {
                    // Subscribers to "itemadded" get this view model as the sender, and they are
                    // notified before the view closes.
                    MessagingCenter.Send(new NewItemAddedMessage(this, true, false), "itemadded");
                }
                else
                    return;
                       
            }
            else
            {
               int updateResult = Convert.ToInt32(await _userEventService.UpdateUserEvent(userevent));
                if (updateResult != 0)
                {
                    MessagingCenter.Send(new NewItemAddedMessage(this, true, false), "itemadded");

                }
                else
                    return;
            }
                // Reached only after a non-zero service result; the true result tells the caller
                // that something was saved.
                await _navigationService.Close(this, true);
            }
            catch(Exception ex)
            {
                // Any exception raised while building or saving the event ends here. An alert is
                // shown and the screen stays open.
                await UserDialogs.Instance.AlertAsync(T("common_alert"), null, "Tamam");
            }
        }


    }
}
