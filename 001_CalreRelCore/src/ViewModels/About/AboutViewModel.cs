/*
 * Gathers the app's version details from Xamarin.Essentials VersionTracking and exposes them as
 * bindable string properties for an about screen. The constructor reads each value once, so the
 * properties hold a snapshot taken when the view model is created, and each setter notifies bound
 * views only when the stored value changes.
 */
using System;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.About
{
    public partial class AboutViewModel : BaseViewModel
    {
        private string _version;
        private string _build;
        private string _pVersion;
        private string _vHistory;

        public AboutViewModel(IMvxNavigationService navigationService)
        {
            Version = VersionTracking.CurrentVersion;
            Build = VersionTracking.CurrentBuild;
            PVersion = VersionTracking.PreviousVersion;
            // The version history list is flattened into one string joined by '>', so versions
            // 1.0, 1.1 and 2.0 become "1.0>1.1>2.0"; an empty history gives an empty string.
            VHistory = string.Join(">",VersionTracking.VersionHistory);
        }

        #region Properties
        public string Version
        {
            set
            {
                if (SetProperty(ref _version, value))
                {
                    RaisePropertyChanged(() => Version);
                }
            }
            get
            {
                return _version;
            }
        }
        public string Build
        {
            set
            {
                if (SetProperty(ref _build, value))
                {
                    RaisePropertyChanged(() => Build);
                }
            }
            get
            {
                return _build;
            }
        }
        public string PVersion
        {
            set
            {
                if (SetProperty(ref _pVersion, value))
                {
                    RaisePropertyChanged(() => PVersion);
                }
            }
            get
            {
                return _pVersion;
            }
        }
        public string VHistory
        {
            set
            {
                if (SetProperty(ref _vHistory, value))
                {
                    RaisePropertyChanged(() => VHistory);
                }
            }
            get
            {
                return _vHistory;
            }
        }

        /// <summary>
        /// Returns a constant, so it never raises a change notification and needs no backing field.
        /// </summary>
        public string SystemInfoUri => @"https://dijital.publisher.example/publichome/devappsysteminfo";
        #endregion
    }
}
