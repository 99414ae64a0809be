/*
 * Loads notifications through INotificationService and exposes them for binding as Notifications.
 * Every action reloads the whole list through FetchNotifications afterwards: marking read or
 * unread, deleting one or all, marking all read, changing FilterString and selecting an item.
 * FetchNotifications sets IsRefreshing to true, and assigning Notifications sets it back to false
 * and recomputes IsNotFound. Both delete commands ask for confirmation first and show the
 * service's description as a toast only when the deletion succeeds.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Notification;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Notification
{
    public partial class NotificationListViewModel : BaseViewModel
    {
        private string _filterString;
        private bool _isNotFound;
        private bool _isRefreshing;
        private NotificationModel _notification;
        private ObservableCollection<NotificationModel> _notifications;
        private INotificationService _notificationService;


        public NotificationListViewModel(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public override async Task Initialize()
        {
            await FetchNotifications();
        }
        /// <summary>
        /// Bound to the selected item. Setting an item raises the change, runs the selection
        /// command, then resets to null so the same item can be selected again. The reset re-enters
        /// this setter, raises a second change and stops at the null check.
        /// </summary>
        public NotificationModel Notification
        {
            get => _notification;
            set
            {
                if (Equals(_notification, value))
                    return;

                _notification = value;
                RaisePropertyChanged(nameof(Notification));

                if (_notification == null) return;
                NotificationtSelectedCommand.Execute(_notification);

                Notification = null;
            }
        }

        /// <summary>
        /// Like the other command properties here, each read of this expression-bodied property
        /// builds a new Command instance.
        /// </summary>
        public ICommand NotificationtSelectedCommand => new Command<NotificationModel>(async (NotificationModel notification) => { await NotificationSelected(notification); });

        public ICommand MarkAsReadCommand => new Command<NotificationModel>(async (NotificationModel notification) =>
        {
            // Passes the inverse of the current flag, so the command toggles: a read item becomes
            // unread and an unread one becomes read.
            await _notificationService.MarkAsRead(notification.Id, !notification.IsRead);
            await FetchNotifications();
        });

        public ICommand DeleteCommand => new Command<NotificationModel>(async (NotificationModel notification) =>
        {
            var confirm = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Message = "Bu kaydı silmek istediğine emin misin?",
                OkText = T("common_yes"),
                CancelText = T("common_no")
            });

            if (!confirm) return;

            // When the deletion is not successful, nothing follows: there is no reload and no
            // toast.
            var delres = await _notificationService.Delete(notification.Id);
            if (delres.IsSuccess)
            {
                await FetchNotifications();
                UserDialogs.Instance.Toast(delres.Description);
            }
        });

        public ICommand DeleteAllCommand => new Command(async () =>
        {
            var confirm = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Message = "Tüm bildirimleri silmek istediğine emin misin?",
                OkText = T("common_yes"),
                CancelText = T("common_no")
            });

            if (!confirm) return;

            var delres = await _notificationService.DeleteAll();
            if (!delres.IsSuccess) return;
            await FetchNotifications();
            UserDialogs.Instance.Toast(delres.Description);
        });

        public ICommand MarkAllAsRead => new Command(async () =>
        {
            await _notificationService.MarkAllAsRead();
            await FetchNotifications();
        });

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                    return;

                SetProperty(ref _isNotFound, value, nameof(IsNotFound));
            }
        }

        public ICommand FetchNotificationsCommand => new Command(async () => { await FetchNotifications(); });

        private async Task NotificationSelected(NotificationModel notification)
        {
            // The body shows the message and its date on separate lines, with the title as
            // caption. Marking read waits until the alert is dismissed.
            await UserDialogs.Instance.AlertAsync(notification.ClearMessage + Environment.NewLine + notification.NotifyDateStr, notification.Title, "Tamam");

            // Only an unread item triggers a service call and reload, so opening an already read
            // item leaves the list untouched.
            if (!notification.IsRead)
            {
                await _notificationService.MarkAsRead(notification.Id, true);
                await FetchNotifications();
            }
        }

        public ObservableCollection<NotificationModel> Notifications
        {
            get => _notifications;
            set
            {
                if (Equals(_notifications, value))
                    return;

                // Fetches always assign a new collection, and Equals on a collection compares
                // references. A fetch result therefore passes the guard, which keeps IsRefreshing
                // from staying true.
                SetProperty(ref _notifications, value, nameof(Notifications));
                // For example, an empty result gives IsNotFound true, and a list of three items
                // gives false.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _filterString, value, nameof(FilterString));
                // The reload is not awaited, so this setter returns before the filtered list
                // arrives.
                FetchNotifications();
            }
        }

        private async Task FetchNotifications()
        {
            IsRefreshing = true;
            await Task.Delay(100);
            try
            {
                // The continuation replaces Notifications, with an empty collection when the
                // service returns null. If the service task faults, reading Result throws inside
                // the continuation. That error surfaces at this await and lands in the catch
                // below.
                await _notificationService.GetNotifications(FilterString).ContinueWith(res =>
                {
                    if (!res.IsCompleted || res.Result == null)
                        Notifications = new ObservableCollection<NotificationModel>();
                    else
                        Notifications = new ObservableCollection<NotificationModel>(res.Result);
                });
            }
            catch (Exception)
            {
                // On any failure the list becomes empty rather than keeping stale items.
                // IsNotFound turns true and IsRefreshing turns false.
                Notifications = new ObservableCollection<NotificationModel>();
            }
        }
    }
}
