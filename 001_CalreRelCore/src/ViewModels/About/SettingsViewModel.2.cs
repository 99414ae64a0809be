/*
 * Exposes the app version and two user toggles, vibration on option select and notifications, to a
 * settings view. Each toggle setter writes the new value to AppContext.Settings before updating
 * its own field.
 */
using System;
using Com.OneSignal;

namespace CalreRel.Core.ViewModels.About
{
    public partial class SettingsViewModel : BaseViewModel
    {
        public SettingsViewModel()
        {
            // Values are assigned through the property setters, so any stored value that differs
            // from the current field is written back to settings, and for notifications it also
            // calls SetSubscription.
            IsVibrationActiveOnSelectOption = AppContext.Settings.IsVibrationActiveOnSelectOption;
            IsNotificationActive = AppContext.Settings.IsNotificationActive;
        }

        public string Version
        {
            get => _version;
            set
            {
                // Ordinal comparison means a value differing only by case still counts as a
                // change.
                if (string.Equals(_version, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _version, value);
            }
        }
        
        public bool IsVibrationActiveOnSelectOption
        {
            get => _isVibrationActiveOnSelectOption;
            set
            {
                if (_isVibrationActiveOnSelectOption == value)
                    return;

                AppContext.Settings.IsVibrationActiveOnSelectOption = value;
                SetProperty(ref _isVibrationActiveOnSelectOption, value);
            }
        } 
        
        public bool IsNotificationActive
        {
            get => _isNotificationActive;
            set
            {
                if (_isNotificationActive == value)
                    return;

                AppContext.Settings.IsNotificationActive = value;
                // Runs only when the value actually changes, so the subscription call follows each
                // real toggle.
                OneSignal.Current.SetSubscription(value);
                SetProperty(ref _isNotificationActive, value);
            }
        }
    }
}
