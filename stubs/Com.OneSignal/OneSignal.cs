// Stand-in for Com.OneSignal (not served by any registry here): OneSignal.Current and the phone's side.
// Subscription, tags, external id, consent, outcomes and posted notifications are only kept here
// (readable through PhoneHooks; the phone shows the posted ones); nothing is sent anywhere. PhoneHooks delivers a notification to the
// handlers the app registered at start-up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal
{
    public static class OneSignal
    {
        public static IOneSignal Current { get; } = new PhoneOneSignal();
    }

    public static class PhoneHooks
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<string, string> TagValues = new Dictionary<string, string>();
        private static readonly List<Dictionary<string, object>> PostedList = new List<Dictionary<string, object>>();
        private static readonly List<string> OutcomeList = new List<string>();
        private static Action<OSNotificationOpenedResult> _opened;
        private static Action<OSNotification> _received;

        /// <summary>The app id given at start-up (null before EndInit).</summary>
        public static string AppId { get; private set; }
        public static bool Registered { get; internal set; }
        public static bool Subscribed { get; internal set; } = true;
        public static string ExternalUserId { get; internal set; }
        public static bool RequiresConsent { get; internal set; }
        public static bool ConsentGiven { get; internal set; }
        /// <summary>This phone's player id with the push service.</summary>
        public static string PlayerId { get; private set; } = Guid.NewGuid().ToString();

        public static IReadOnlyDictionary<string, string> Tags { get { lock (Gate) return new Dictionary<string, string>(TagValues); } }
        /// <summary>Every notification the app posted, as it gave it (include_player_ids, headings, contents, send_after).</summary>
        public static IReadOnlyList<Dictionary<string, object>> Posted { get { lock (Gate) return PostedList.ToArray(); } }
        /// <summary>Outcomes the app sent: "name" or "name=value".</summary>
        public static IReadOnlyList<string> Outcomes { get { lock (Gate) return OutcomeList.ToArray(); } }

        /// <summary>The user taps a notification: runs the app's opened handler. False when none is registered.</summary>
        public static bool Open(string title, string body, Dictionary<string, object> additionalData = null)
        {
            var handler = _opened;
            handler?.Invoke(new OSNotificationOpenedResult { notification = Notification(title, body, additionalData) });
            return handler != null;
        }

        /// <summary>A notification arrives while the app runs: runs the app's received handler. False when none is registered.</summary>
        public static bool Receive(string title, string body, Dictionary<string, object> additionalData = null)
        {
            var handler = _received;
            handler?.Invoke(Notification(title, body, additionalData));
            return handler != null;
        }

        /// <summary>Forgets everything kept (for a fresh install of the app).</summary>
        public static void Reset()
        {
            lock (Gate)
            {
                TagValues.Clear(); PostedList.Clear(); OutcomeList.Clear();
                _opened = null; _received = null; AppId = null;
                Registered = false; Subscribed = true; ExternalUserId = null; RequiresConsent = false; ConsentGiven = false;
                PlayerId = Guid.NewGuid().ToString();
            }
        }

        private static OSNotification Notification(string title, string body, Dictionary<string, object> data) =>
            new OSNotification { payload = new OSNotificationPayload { title = title, body = body, additionalData = data } };

        /// <summary>A later start without handlers (FormsApp's plain StartInit().EndInit()) keeps the ones given before.</summary>
        internal static void Init(OSInitBuilder builder)
        {
            AppId = builder.AppId;
            if (builder.Opened != null) _opened = builder.Opened;
            if (builder.Received != null) _received = builder.Received;
        }

        internal static void Tag(string key, string value) { lock (Gate) TagValues[key] = value; }
        internal static void Untag(IEnumerable<string> keys) { lock (Gate) foreach (var key in keys) TagValues.Remove(key); }
        internal static void Post(Dictionary<string, object> notification) { lock (Gate) PostedList.Add(notification); }

        internal static void Outcome(string outcome, bool unique = false)
        {
            lock (Gate) if (!unique || !OutcomeList.Contains(outcome)) OutcomeList.Add(outcome);
        }
    }

    internal sealed class PhoneOneSignal : IOneSignal
    {
        public OSInitBuilder StartInit(string appId) => new OSInitBuilder(appId);
        public void RegisterForPushNotifications() => PhoneHooks.Registered = true;
        public void SetSubscription(bool enable) => PhoneHooks.Subscribed = enable;
        public void SetExternalUserId(string externalId) => PhoneHooks.ExternalUserId = externalId;
        public void RemoveExternalUserId() => PhoneHooks.ExternalUserId = null;
        public void GetTags(Action<Dictionary<string, object>> inTagsReceived) =>
            inTagsReceived?.Invoke(PhoneHooks.Tags.ToDictionary(t => t.Key, t => (object)t.Value));
        public void SendTag(string key, string value) => PhoneHooks.Tag(key, value);
        public void DeleteTags(IList<string> keys) => PhoneHooks.Untag(keys);
        public Task<OSIdsAvailable> IdsAvailableAsync() => Task.FromResult(new OSIdsAvailable { PlayerId = PhoneHooks.PlayerId });
        public Task PostNotificationAsync(Dictionary<string, object> notification)
        {
            PhoneHooks.Post(notification);
            return Task.CompletedTask;
        }
        public void SetRequiresUserPrivacyConsent(bool required) => PhoneHooks.RequiresConsent = required;
        public void UserDidProvidePrivacyConsent(bool granted) => PhoneHooks.ConsentGiven = granted;
        public bool RequiresUserPrivacyConsent() => PhoneHooks.RequiresConsent && !PhoneHooks.ConsentGiven;
        public void SendOutcome(string name) => PhoneHooks.Outcome(name);
        public void SendUniqueOutcome(string name) => PhoneHooks.Outcome(name, unique: true);
        public void SendOutcomeWithValue(string name, float value) =>
            PhoneHooks.Outcome(name + "=" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
