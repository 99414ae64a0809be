using System;
using System.Net;
using System.Text.RegularExpressions;
using LiteDB;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Notification
{
    /// <summary>A notification sent to the user; cached in LiteDB by Id.</summary>
    public class NotificationModel
    {
        [BsonId]
        public int Id { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime NotifyDate { get; set; }
        public bool IsRead { get; set; }

        /// <summary>Message as plain text: HTML tags removed and entities decoded.</summary>
        [BsonIgnore, JsonIgnore]
        public string ClearMessage => WebUtility.HtmlDecode(Regex.Replace(Message ?? "", "<[^>]*>", "")).Trim();

        [BsonIgnore, JsonIgnore]
        public string NotifyDateStr => NotifyDate.ToString("dd.MM.yyyy HH:mm");

        /// <summary>Read notifications are greyed out.</summary>
        [BsonIgnore, JsonIgnore]
        public Color IsReadColor => IsRead ? Color.Gray : Color.Default;
    }
}
