/*
 * Handles notifications in two ways: SendNotification builds a OneSignal payload and posts it
 * through the OneSignal client, while the other methods call the server's notification endpoints
 * to list, mark as read and delete. Only the list is kept in a local store, so it can be shown
 * offline. The write operations need a connection and report failure with a toast and, where they
 * return a value, null. Failures go through ConnectionProblem, and a true answer reruns the same
 * method recursively with the same arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Com.OneSignal.Abstractions;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Notification;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using static Com.OneSignal.OneSignal;

namespace CalreRel.Core.Services.Implementations
{
    public class NotificationService : BaseService, INotificationService
    {
	    /// <summary>
	    /// Local copy of notifications, filled in bulk by GetNotifications and updated one at a
	    /// time by MarkAsRead.
	    /// </summary>
	    private readonly LiteDbService<NotificationModel> _db;

	    public NotificationService()
	    {
		    _db = new LiteDbService<NotificationModel>();
	    }
        /// <summary>
        /// Computed once, from Constants.BaseUrl, when the type is first used.
        /// </summary>
        static readonly string BaseUri = Constants.BaseUrl + "/notifications/notification";

        /// <summary>
        /// Has no try/catch, so failures from OneSignal reach the caller. Title and message are
        /// each added only when non-empty; with both empty and no date, the payload holds only the
        /// recipient list.
        /// </summary>
        public async Task SendNotification(string message, string title = null, DateTime? sendDate = null)
        {

            // The device's own player id is looked up first because it is the only recipient
            // placed in the payload.
            var ids = await Current.IdsAvailableAsync();
            var notification = new Dictionary<string, object>
                {
                    {"include_player_ids", new List<string>{ ids.PlayerId } } // for testing without sending notification to other users
                };

            if (!string.IsNullOrEmpty(title))
            {
                // The same text is sent under both the en and tr language keys.
                notification["headings"] = new Dictionary<string, string>
                    {
                        {"en", title},
                        {"tr", title}
                    };
            }

            if (!string.IsNullOrEmpty(message))
            {
                notification["contents"] =  new Dictionary<string, string>
                    {
                        {"en", message},
                        {"tr", message}
                    };
            }

            if (sendDate.HasValue)
            {
                // ToUniversalTime treats a DateTime of Kind Unspecified as local time. "U" with the
                // invariant culture produces the full date and time in universal time on every device.
                notification["send_after"] = sendDate.Value.ToUniversalTime().ToString("U", CultureInfo.InvariantCulture);
            }

            await Current.PostNotificationAsync(notification);
        }

		/// <summary>
		/// When offline, or after a declined retry, the cached notifications are returned if there
		/// are any; an empty cache gives a toast and null. The whole cache is returned, without the
		/// filter applied to it.
		/// </summary>
		public async Task<List<NotificationModel>> GetNotifications(string filter)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var url = BaseUri.AppendPathSegment("GetAllByUser");
                var request = url.SetToken();
                var result = await request.SetQueryParams(new { filter = filter ?? "" }).GetJsonAsync<List<NotificationModel>>();
                return _db.Upsert(result);
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await GetNotifications(filter);
                }

                var result = _db.All().ToList();
                if (result.Any())
                {
                    return result;
                }

                UserDialogs.Instance.Toast("Bildirimler yüklenemedi. Sonuç için internet bağlantısı gerekmektedir.");

                return null;
            }
        }

        /// <summary>
        /// The model returned by the server is stored and then returned, so the cached copy matches
        /// what the server reports after the change.
        /// </summary>
        public async Task<NotificationModel> MarkAsRead(int id, bool isRead)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var result = await BaseUri.AppendPathSegment("MarkAsRead")
                    .SetToken()
                    .SetQueryParams(new { id, isRead })
                    .PostAsync()
                    .ReceiveJson<NotificationModel>();
                _db.Upsert(result);
                return result;
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await MarkAsRead(id, isRead);
                }

                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");

                return null;
            }
        }

        /// <summary>
        /// Only the server is updated here; cached notifications keep their old read state until
        /// the next GetNotifications.
        /// </summary>
        public async Task MarkAllAsRead()
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                await BaseUri.AppendPathSegment("MarkAllAsRead")
                    .SetToken()
                    .PostAsync();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    await MarkAllAsRead();
                    return;
                }

                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
            }
        }

        /// <summary>
        /// Returns null instead of an error ResultStatus on failure, so callers must check for
        /// null. The cached entry is not removed here.
        /// </summary>
        public async Task<ResultStatus> Delete(int id)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                return await BaseUri.AppendPathSegment("Delete")
                    .SetToken()
                    .SetQueryParams(new { id })
                    .PostAsync()
                    .ReceiveJson<ResultStatus>();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await Delete(id);
                }

                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");

                return null;
            }
        }

        public async Task<ResultStatus> DeleteAll()
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                return await BaseUri.AppendPathSegment("DeleteAll")
                    .SetToken()
                    .PostAsync()
                    .ReceiveJson<ResultStatus>();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await DeleteAll();
                }

                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");

                return null;
            }
        }
    }
}
