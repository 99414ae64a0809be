/*
 * Sends notifications with an optional title and send date, lists them by filter, marks one or all
 * as read, and deletes one or all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.Notification;

namespace CalreRel.Core.Services.Interfaces
{
    public interface INotificationService
    {
        Task SendNotification(string message, string title = null, System.DateTime? sendDate = null);
        Task<List<NotificationModel>> GetNotifications(string filter);
        /// <summary>
        /// isRead is passed explicitly, so the same call can set either state, and it returns the
        /// resulting model.
        /// </summary>
        Task<NotificationModel> MarkAsRead(int id, bool isRead);
        Task MarkAllAsRead();
        Task<ResultStatus> Delete(int id);
        Task<ResultStatus> DeleteAll();
    }
}
