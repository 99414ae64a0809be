/*
 * Exposes the app's installed version, build, previous version and version history as bindable
 * strings for an about screen. The constructor reads each value once from Xamarin.Essentials
 * VersionTracking and assigns it through the property setters, so a bound view gets change
 * notifications for them. Nothing in this class refreshes them afterwards.
 */
using MvvmCross.Navigation;
using System;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.About
{
    public class AboutViewModel : BaseViewModel
    {
        private string version;
        private string build;
        private string pVersion;
        private string vHistory;

        public AboutViewModel(IMvxNavigationService navigationService) : base()
        {
            Version = VersionTracking.CurrentVersion;
            Build = VersionTracking.CurrentBuild;
            PVersion = VersionTracking.PreviousVersion;
            // The history becomes one string with '>' between entries, so a history of 1.0 then
            // 1.1 gives "1.0>1.1", and an empty history gives an empty string.
            VHistory = string.Join(">", VersionTracking.VersionHistory); 
        }

        #region Properties

        public string Version
        {
            get => version;
            set
            {
                // Ordinal comparison means only an exact character-for-character change raises
                // PropertyChanged. Assigning an equal string, or null over null, returns early,
                // and the other three setters follow the same pattern.
                if (string.Equals(version, value, StringComparison.Ordinal))
                {

                    return;
                }

                version = value;

                RaisePropertyChanged(() => Version);
            }
        }

        public string Build
        {
            get => build;
            set
            {
                if (string.Equals(build, value, StringComparison.Ordinal))
                {

                    return;
                }

                build = value;

                RaisePropertyChanged(() => Build);
            }
        }

        public string PVersion
        {
            get => pVersion;
            set
            {
                if (string.Equals(pVersion, value, StringComparison.Ordinal))
                {

                    return;
                }

                pVersion = value;

                RaisePropertyChanged(() => PVersion);
            }
        }

        public string VHistory
        {
            get => vHistory;
            set
            {
                if (string.Equals(vHistory, value, StringComparison.Ordinal))
                {

                    return;
                }

                vHistory = value;

                RaisePropertyChanged(() => VHistory);
            }
        }

        public string SystemInfoUri => "https://systeminfo.example/publichome/devappsysteminfo";

        #endregion
    }
}
