/*
 * Exposes the app's version details from Xamarin.Essentials VersionTracking as bindable
 * properties. The constructor reads the current version, build, previous version and full history
 * once, and each setter raises a change notification only when the new value differs by ordinal
 * comparison.
 */
using System;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.About
{
    public class AboutViewModel : BaseViewModel
    {
        #region Method Region

        public AboutViewModel(IMvxNavigationService navigationService)
        {
            Version = VersionTracking.CurrentVersion;
            Build = VersionTracking.CurrentBuild;
            PVersion = VersionTracking.PreviousVersion;
            // Joins the history entries with ">", so ["1.0","1.1"] becomes "1.0>1.1", and an empty
            // history gives an empty string.
            VHistory = String.Join(">", VersionTracking.VersionHistory);
        }

        #endregion

        #region Property Region

        string version;
        public string Version
        {
            get => version;
            set
            {
                // Ordinal comparison treats any difference in case as a change, while equal
                // values, including two nulls, return early without notifying bound views.
                if (String.Equals(version, value, StringComparison.Ordinal))
                    return;
                version = value;
                RaisePropertyChanged(() => Version);
            }
        }

        string build;
        public string Build
        {
            get => build;
            set
            {
                if (String.Equals(build, value, StringComparison.Ordinal))
                    return;
                build = value;
                RaisePropertyChanged(() => Build);
            }
        }

        string pVersion;
        public string PVersion
        {
            get => pVersion;
            set
            {
                if (String.Equals(pVersion, value, StringComparison.Ordinal))
                    return;
                pVersion = value;
                RaisePropertyChanged(() => PVersion);
            }
        }

        string vHistory;
        public string VHistory
        {
            get => vHistory;
            set
            {
                if (String.Equals(vHistory,value, StringComparison.Ordinal))
                    return;
                vHistory = value;
                RaisePropertyChanged(() => VHistory);
            }
        }

        public string SystemInfoUri
        {
            // Read-only and constant, so it never raises a change notification.
            get => "https://portal.example/publichome/devappsysteminfo";
        }

        #endregion
    }
}
