/*
 * Represents one user calendar event as a bindable view model, holding its data in
 * change-notifying properties. ShowEventDetail opens an action sheet titled with the event name
 * that offers complete, delete and close. Complete and delete resolve IUserEventService from the
 * MvvmCross IoC container and act only on events that are not API events. After a successful
 * service call they publish a NewItemAddedMessage under the "itemadded" key through
 * MessagingCenter so that subscribers can refresh; API events get an alert instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels;
using MvvmCross;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Events
{
    /// <summary>
    /// Every setter returns early on an equal value, so assigning the same value raises no
    /// PropertyChanged.
    /// </summary>
    public class UserEvent : BaseViewModel
    {
        private int _id;
        private int _userId;
        private string _name;
        private string _description;
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _isCompleted;
        private bool _isApiEvent;
        /// <summary>
        /// Null when the event did not come from the API; compared with lifted nullable equality,
        /// so null to null counts as unchanged.
        /// </summary>
        private int? _apiEventId;
        private bool _isLast;
        private bool _reminderActive;

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }
        public int UserId
        {
            get => _userId;
            set
            {
                if (_userId == value)
                {
                    return;
                }

                _userId = value;
                RaisePropertyChanged(() => UserId);
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate.Equals(value))
                {
                    return;
                }

                _startDate = value;
                RaisePropertyChanged(() => StartDate);
            }
        }
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate.Equals(value))
                {
                    return;
                }

                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }
        public bool IsCompleted
        {
            get => _isCompleted;
            set
            {
                if (_isCompleted == value)
                {
                    return;
                }

                _isCompleted = value;
                RaisePropertyChanged(() => IsCompleted);
            }
        }
        public bool IsApiEvent
        {
            get => _isApiEvent;
            set
            {
                if (_isApiEvent == value)
                {
                    return;
                }

                _isApiEvent = value;
                RaisePropertyChanged(() => IsApiEvent);
            }
        }
        public int? ApiEventId
        {
            get => _apiEventId;
            set
            {
                if (_apiEventId == value)
                {
                    return;
                }

                _apiEventId = value;
                RaisePropertyChanged(() => ApiEventId);
            }
        }
        public bool IsLast
        {
            get => _isLast;
            set
            {
                if (_isLast == value)
                {
                    return;
                }

                _isLast = value;
                RaisePropertyChanged(() => IsLast);
            }
        }

        public bool ReminderActive
        {
            get => _reminderActive;
            set
            {
                if (_reminderActive == value)
                {
                    return;
                }

                _reminderActive = value;
                RaisePropertyChanged(() => ReminderActive);
            }
        }

        /// <summary>
        /// The getter creates a new Command on every read, so a binding that reads it again gets a
        /// fresh instance.
        /// </summary>
        public ICommand ShowEventDetail => new Command(async () =>
        {
            ActionSheetConfig config = new ActionSheetConfig()
                .SetTitle(Name);
            // The complete option appears only for events not yet completed; delete and close are
            // always added.
            if (!IsCompleted)
            {
                // Labels come from T using resource keys, so the sheet text follows whatever T
                // returns for each key.
                config.Add(T("common_completed"), async () => await CompleteEvent());
            }

            config.Add(T("common_delete"), async () => await DeleteEvent()).Add(T("common_close"));
            // ActionSheet shows the sheet and returns without waiting for a choice; the chosen
            // option's callback runs CompleteEvent or DeleteEvent later.
            UserDialogs.Instance.ActionSheet(config);
            // Awaits an already finished task only so the async lambda contains an await; it adds
            // no delay.
            await Task.CompletedTask;
        });

        /// <summary>
        /// The service is resolved on each call, so it must be registered in the IoC container
        /// before the user picks delete.
        /// </summary>
        private async Task DeleteEvent()
        {
            IUserEventService eventService = Mvx.IoCProvider.Resolve<IUserEventService>();
            // Only events that are not API events are deleted through the service; for API events
            // the alert below is shown and nothing is deleted.
            if (!IsApiEvent)
            {
                // A non-null result from DeleteEvent counts as success; on a null result no
                // message is sent and the list is not told to refresh.
                if (await eventService.DeleteEvent(Id) != null)
                {
                    // Passes this event and refreshCountdownList true, so subscribers to
                    // "itemadded" can reload both the event list and the countdowns.
                    MessagingCenter.Send(
                        new NewItemAddedMessage(this, refreshCountdownList: true, false),
                        "itemadded"
                    );
                }
                return;
            }

            UserDialogs.Instance.Alert(new AlertConfig
            {
                Message = "Bu etkinlik sizin tarafınızdan oluşturulmadığı için silemezsiniz.",
                OkText = "Kapat"
            });
        }

        /// <summary>
        /// Marks the event completed, saves it through the service for non-API events, and
        /// announces the change when the save reports a non-zero result.
        /// </summary>
        private async Task CompleteEvent()
        {
            // Set before the API check, so the in-memory event stays completed and notifies
            // bindings even when the alert path runs and nothing is saved.
            IsCompleted = true;
            IUserEventService eventService = Mvx.IoCProvider.Resolve<IUserEventService>();
            if (!IsApiEvent)
            {
                // The service result is converted to an int and any non-zero value counts as
                // success; zero skips the message.
                if (Convert.ToInt32(await eventService.UpdateUserEvent(this)) != 0)
                {
                    MessagingCenter.Send(
                        new NewItemAddedMessage(this, refreshCountdownList: true, false),
                        "itemadded"
                    );
                }

                return;
            }

            UserDialogs.Instance.Alert(new AlertConfig
            {
                Message = "Bu etkinlik sizin tarafınızdan oluşturulmadığı için silemezsiniz.",
                OkText = "Kapat"
            });
        }
    }
}
