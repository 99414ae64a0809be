// Stand-in for Com.OneSignal (not served by any registry here): the push-service types the app uses,
// written from its callers. Nothing reaches any push service: the phone keeps what the app gives it
// (see PhoneHooks) and delivers notifications only when the phone or a test asks for it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { None, Notification }

    public static class iOSSettingsKeys
    {
        public const string kOSSettingsKeyAutoPrompt = "kOSSettingsKeyAutoPrompt";
        public const string kOSSettingsKeyInAppLaunchURL = "kOSSettingsKeyInAppLaunchURL";
    }

    public class OSNotificationPayload
    {
        public string title { get; set; }
        public string body { get; set; }
        public Dictionary<string, object> additionalData { get; set; }
    }

    public class OSNotification
    {
        public OSNotificationPayload payload { get; set; }
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification { get; set; }
    }

    /// <summary>Argument of the in-app-message handler; the app reads nothing from it (no in-app messages here).</summary>
    public class OSInAppMessageAction { }

    /// <summary>This phone's ids with the push service.</summary>
    public class OSIdsAvailable
    {
        public string PlayerId { get; set; }
    }

    /// <summary>Collects the start-up settings and handlers; EndInit hands them to the phone.</summary>
    public sealed class OSInitBuilder
    {
        internal readonly string AppId;
        internal Action<OSNotificationOpenedResult> Opened;
        internal Action<OSNotification> Received;

        internal OSInitBuilder(string appId) { AppId = appId; }

        // Display and iOS settings change nothing on the text phone.
        public OSInitBuilder Settings(Dictionary<string, bool> settings) => this;
        public OSInitBuilder InFocusDisplaying(OSInFocusDisplayOption option) => this;
        public OSInitBuilder UnsubscribeWhenNotificationsAreDisabled(bool unsubscribe) => this;
        public OSInitBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler) { Opened = handler; return this; }
        public OSInitBuilder HandleNotificationReceived(Action<OSNotification> handler) { Received = handler; return this; }
        // The phone shows no in-app messages, so this handler is never called.
        public OSInitBuilder HandleInAppMessageClicked(Action<OSInAppMessageAction> handler) => this;
        public void EndInit() => Com.OneSignal.PhoneHooks.Init(this);
    }

    public interface IOneSignal
    {
        OSInitBuilder StartInit(string appId);
        void RegisterForPushNotifications();
        void SetSubscription(bool enable);
        void SetExternalUserId(string externalId);
        void RemoveExternalUserId();
        void GetTags(Action<Dictionary<string, object>> inTagsReceived);
        void SendTag(string key, string value);
        void DeleteTags(IList<string> keys);
        Task<OSIdsAvailable> IdsAvailableAsync();
        Task PostNotificationAsync(Dictionary<string, object> notification);
        void SetRequiresUserPrivacyConsent(bool required);
        void UserDidProvidePrivacyConsent(bool granted);
        bool RequiresUserPrivacyConsent();
        void SendOutcome(string name);
        void SendUniqueOutcome(string name);
        void SendOutcomeWithValue(string name, float value);
    }
}
