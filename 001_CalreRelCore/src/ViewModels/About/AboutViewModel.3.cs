/*
 * Exposes the running app's version details for binding. The constructor reads them once from
 * Xamarin.Essentials VersionTracking into four string properties, and each raises a change
 * notification only when its new value differs by ordinal comparison. A fixed system information
 * address is also exposed.
 */
using System;
using CalreRel.Core.ViewModels;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.About
{
    public partial class AboutViewModel : BaseViewModel
    {
        #region Constructors

        public AboutViewModel(IMvxNavigationService navigationService)
        {
            Version = VersionTracking.CurrentVersion;
            Build = VersionTracking.CurrentBuild;
            PVersion = VersionTracking.PreviousVersion;
            // The version history list is flattened into one string joined with '>', so a history
            // of 1.0 then 1.1 becomes 1.0>1.1.
            VHistory = string.Join(">", VersionTracking.VersionHistory);
        }

        #endregion Constructors

        #region Public Properties

        public string Version
        {
            get => _version;
            set
            {
                // Ordinal comparison is case-sensitive, so only a real change in text raises
                // PropertyChanged, and assigning the same text does nothing.
                if (string.Equals(_version, value, StringComparison.Ordinal))
                {
                    return;
                }

                _version = value;

                RaisePropertyChanged();
            }
        }

        public string Build
        {
            get => _build;
            set
            {
                if (string.Equals(_build, value, StringComparison.Ordinal))
                {
                    return;
                }

                _build = value;

                RaisePropertyChanged();
            }
        }

        public string PVersion
        {
            get => _pVersion;
            set
            {
                if (string.Equals(_pVersion, value, StringComparison.Ordinal))
                {
                    return;
                }

                _pVersion = value;

                RaisePropertyChanged();
            }
        }

        public string VHistory
        {
            get => _vHistory;
            set
            {
                if (string.Equals(_vHistory, value, StringComparison.Ordinal))
                {
                    return;
                }

                _vHistory = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The value is constant and has no setter, so it never raises a change notification.
        /// </summary>
        public string SystemInfoUri => "https://digital.publisher.example/publichome/devappsysteminfo";

        #endregion Public Properties
    }
}
