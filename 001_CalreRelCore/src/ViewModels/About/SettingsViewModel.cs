/*
 * Mirrors stored user preferences from the static Settings store into bindable properties for a
 * settings screen. The constructor seeds each property through its setter. Each preference setter
 * ignores an unchanged value, writes the new value back to Settings and then raises change
 * notification. Two setters also act right away: notifications toggle the push subscription, and
 * dark mode switches the running app theme. Version is held only in memory.
 */
using System;

using Com.OneSignal;

using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;

using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.About
{
    public class SettingsViewModel : BaseViewModel
    {
        private readonly IWorkContext _workContext;
        private string _version;
        private bool _isVibrationActiveOnSelectOption;
        private bool _isNotificationActive;
        private bool _useOffline;
        private bool _autoTransparentToolBox;
        private bool _darkMode;
        private bool _showOpticImages;

        public SettingsViewModel(IWorkContext workContext)
        {
            _workContext = workContext;
            IsVibrationActiveOnSelectOption = Settings.IsVibrationActiveOnSelectOption;
            IsNotificationActive = Settings.IsNotificationActive;
            UseOffline = Settings.UseOffline;
            AutoTransparentToolBox = Settings.AutoTransparentToolBox;
            ShowOpticImages = Settings.ShowOpticImages;
            DarkMode = Settings.AppTheme == OSAppTheme.Dark;
        }

        /// <summary>
        /// Worked out on every read with no change notification. It is true only when the
        /// smart-books flag is set and the current user has the download-book permission, so a
        /// current user must exist.
        /// </summary>
        public bool ShowSmartBookSettings => Settings.ShowSmartBooks && _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.DownloadBook);

        public string Version
        {
            get => _version;
            set
            {
                // Ordinal comparison, so two strings that differ only in case or culture still
                // count as a change.
                if (string.Equals(_version, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _version, value);
            }
        }

        public bool IsVibrationActiveOnSelectOption
        {
            get => _isVibrationActiveOnSelectOption;
            set
            {
                if (_isVibrationActiveOnSelectOption == value) return;
                Settings.IsVibrationActiveOnSelectOption = value;
                SetProperty(ref _isVibrationActiveOnSelectOption, value);
            }
        }

        public bool IsNotificationActive
        {
            get => _isNotificationActive;
            set
            {
                // Because the field starts false, seeding a stored true from the constructor gets
                // past this check and calls SetSubscription(true) during construction.
                if (_isNotificationActive == value) return;
                Settings.IsNotificationActive = value;
                OneSignal.Current.SetSubscription(value);
                SetProperty(ref _isNotificationActive, value);
            }
        }

        public bool UseOffline
        {
            get => _useOffline;
            set
            {
                if (_useOffline == value) return;
                Settings.UseOffline = value;
                SetProperty(ref _useOffline, value);
            }
        }

        public bool AutoTransparentToolBox
        {
            get => _autoTransparentToolBox;
            set
            {
                if (_autoTransparentToolBox == value) return;
                Settings.AutoTransparentToolBox = value;
                SetProperty(ref _autoTransparentToolBox, value);
            }
        }

        public bool DarkMode
        {
            get => _darkMode;
            set
            {
                if (_darkMode == value) return;
                // The theme is applied first and then read back for storage, so Settings.AppTheme
                // always ends up Dark or Light, never unspecified. On the next start DarkMode is
                // true only when the stored value is Dark.
                Application.Current.UserAppTheme = value ? OSAppTheme.Dark : OSAppTheme.Light;
                Settings.AppTheme = Application.Current.UserAppTheme;
                SetProperty(ref _darkMode, value);
            }
        }

        public bool ShowOpticImages
        {
            get => _showOpticImages;
            set
            {
                if (_showOpticImages == value) return;
                Settings.ShowOpticImages = value;
                SetProperty(ref _showOpticImages, value);
            }
        }
    }
}
