/*
 * Holds one user event as a bindable object that LiteDB stores under its Id, and lets the user
 * complete or delete it from an action sheet. Each setter stores a new value and raises
 * PropertyChanged only when the value differs. Complete and delete resolve IUserEventService from
 * the MvvmCross container at call time. They act only when IsApiEvent is false, and after a
 * successful service call they send a NewItemAddedMessage under the "itemadded" key through
 * MessagingCenter. When IsApiEvent is true, an alert is shown instead.
 */
using System;
using CalreRel.Core.Messenger;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels;
using LiteDB;
using MvvmCross;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace CalreRel.Core.Models.Events
{
    /// <summary>
    /// Inherits RaisePropertyChanged and T from BaseViewModel.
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
        private int? _apiEventId;
        private bool _isLast;
        private bool _reminderActive;

        /// <summary>
        /// The completed entry is added only while IsCompleted is false, then delete and a close
        /// entry with no action follow; awaiting Task.CompletedTask only gives the async method
        /// something to await.
        /// </summary>
        private async void ShowEventMenu()
        {
            var menu = new ActionSheetConfig()
                .SetTitle(this.Name);
            if(!this.IsCompleted)
                menu.Add(T("common_completed"), async () => await CompleteEvent());
            
            menu.Add(T("common_delete"), async () => await DeleteEvent())
				  .Add(T("common_close"));
            UserDialogs.Instance.ActionSheet(menu);
            await Task.CompletedTask;
        }

        async void Complete_Clicked()
        {
            await CompleteEvent();
        }

        async void Delete_Clicked()
        {
            await DeleteEvent();
        }

        /// <summary>
        /// LiteDB uses this property as the document key, and DeleteEvent passes it to the service.
        /// </summary>
        [BsonId]
        public int Id
        {
            get => _id;
            set
            {
                // Returning early on equal values keeps bindings from refreshing needlessly, and
                // every setter in this class uses the same guard.
                if (_id == value)
                    return;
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
                    return;
                _userId = value;
                RaisePropertyChanged(() => UserId);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Ordinal comparison is case-sensitive, so "Meeting" to "meeting" raises a change
                // while null to null does not.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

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
                    return;
                _description = value;

                RaisePropertyChanged(() => Description);
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                // DateTime.Equals compares ticks only, so a value differing just in Kind counts as
                // unchanged.
                if (DateTime.Equals(_startDate, value))
                    return;
                _startDate = value;
                RaisePropertyChanged(() => StartDate);
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (DateTime.Equals(_endDate, value))
                    return;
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
                    return;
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
                    return;
                _isApiEvent = value;
                RaisePropertyChanged(() => IsApiEvent);
            }
        }

        public int? ApiEventId
        {
            get => _apiEventId;
            set
            {
                // Null to null is equal and returns early, while null to 5 or 5 to null counts as
                // a change.
                if (_apiEventId == value)
                    return;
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
                    return;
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
                    return;
                _reminderActive = value;
                RaisePropertyChanged(() => ReminderActive);
            }
        }

        /// <summary>
        /// Builds the same action sheet as ShowEventMenu, and a new Command object is created on
        /// every read of this property.
        /// </summary>
        public ICommand ShowEventDetail => new Command(async () =>
        {
			var menu = new ActionSheetConfig()
				.SetTitle(this.Name);
			if(!this.IsCompleted)
				menu.Add(T("common_completed"), async () => await CompleteEvent());
            menu.Add(T("common_delete"), async () => await DeleteEvent())
				.Add(T("common_close"));
			UserDialogs.Instance.ActionSheet(menu);
			await Task.CompletedTask;
		});

        async Task DeleteEvent()
        {
            var service = Mvx.IoCProvider.Resolve<IUserEventService>();
            // Only events with IsApiEvent false reach the service; otherwise an alert is shown and
            // no service call is made.
            if (IsApiEvent==false)
            {
                var isDeleted = await service.DeleteEvent(this.Id);

                // A non-null service result counts as success, and only then is the message sent
                // with this event and true.
                if (isDeleted!=null)
                {
                    MessagingCenter.Send(new NewItemAddedMessage(this, true), "itemadded");
                }
                    
                
            }
            else
            {
                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    Message = "Bu etkinlik sizin tarafınızdan oluşturulmadığı için silemezsiniz.",
                    OkText = "Kapat"
                });
            }
        }

        async Task CompleteEvent()
        {
            // The flag is set before the service call so UpdateUserEvent receives the completed
            // state. Server events are not changed, and a refused update puts the flag back.
            var service = Mvx.IoCProvider.Resolve<IUserEventService>();
            if (IsApiEvent== false)
            {
                IsCompleted = true;
                var isUpdated = await service.UpdateUserEvent(this);

                // Convert.ToInt32 makes the result numeric, so true or 1 counts as success, while
                // false or 0 sets IsCompleted back to false and raises PropertyChanged again.
                if (Convert.ToInt32(isUpdated) != 0)
                {
                    MessagingCenter.Send(new NewItemAddedMessage(this, true), "itemadded");
                }
                else
                    IsCompleted = false;

            }
            else
            {
                UserDialogs.Instance.Alert(new AlertConfig()
                {
                    Message = "Bu etkinlik sizin tarafınızdan oluşturulmadığı için silemezsiniz.",
                    OkText = "Kapat"
                });
            }
        }
    }
}
