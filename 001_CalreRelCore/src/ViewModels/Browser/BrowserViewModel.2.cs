/*
 * Backs an in-app browser page. The hosting view supplies the web view's Refresh, GoBack and
 * CanGoBack as delegates, and this view model wraps them in commands. Setting a delegate raises
 * change notifications for the commands built on it, so bindings re-read them. Prepare takes the
 * BrowserModel from navigation and copies its Uri for the view to load. Each command getter builds
 * a new Command on every read. The commands invoke the delegates directly, so the view must assign
 * them before the user can trigger those commands.
 */
using CalreRel.Core.Models.Common;
using System;
using Xamarin.Forms;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.Browser
{
    public partial class BrowserViewModel : BaseViewModel<BrowserModel>
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// The delegates stay null until the hosting view assigns them.
        /// </summary>
        private Action _refresh;
        private Action _goBack;
        private Func<bool> _canGoBack;
        private bool _goBackIsActive;
        private string _uri;
        private BrowserModel _browserModel;

        public BrowserViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public Action Refresh
        {
            get => _refresh;
            set
            {
                if (Equals(_refresh, value))
                {
                    return;
                }
                SetProperty(ref _refresh, value);
                // Notifies RefreshCommand as well, so controls bound to it re-read the command
                // after the delegate changes.
                RaisePropertyChanged(() => RefreshCommand);
            }
        }

        public Action GoBack
        {
            get => _goBack;
            set
            {
                if (Equals(_goBack, value))
                {
                    return;
                }

                _goBack = value;
                // GoBackCommand and GoNextCommand both invoke this delegate, so both are
                // re-announced to bindings.
                RaisePropertyChanged(() => GoBackCommand);
                RaisePropertyChanged(() => GoNextCommand);
                RaisePropertyChanged(() => GoBack);
            }
        }

        public Func<bool> CanGoBack
        {
            get => _canGoBack;
            set
            {
                if (Equals(_canGoBack, value))
                {
                    return;
                }

                _canGoBack = value;
                RaisePropertyChanged(() => GoBackCommand);
                RaisePropertyChanged(() => CanGoBack);
            }
        }

        public bool GoBackIsActive
        {
            get => _goBackIsActive;
            set
            {
                if (_goBackIsActive == value)
                {
                    return;
                }

                _goBackIsActive = value;
                SetProperty(ref _goBackIsActive, CanGoBack());
            }
        }

        public string Uri
        {
            get => _uri;
            set
            {
                // The comparison is ordinal, so addresses that differ only in letter case count as
                // different and trigger a change.
                if (string.Equals(_uri, value, StringComparison.Ordinal))
                {
                    return;
                }
                else
                {
                    SetProperty(ref _uri, value);
                    // GoCommand is re-announced whenever the address changes.
                    RaisePropertyChanged(() => GoCommand);
                }
            }
        }

        // Bu metot Browserı göstermek istediğimiz metota parametre olarak verdiğimiz modeli browser'a atar.
        public override void Prepare(BrowserModel model)
        {
            // The model is kept whole for ShareCommand, which reads its Uri and Title rather than
            // the Uri property below.
            BrowserModel = model;
            // This is a one-way copy: later changes to Uri leave BrowserModel.Uri unchanged, so
            // sharing always sends the address passed in at navigation.
            Uri = model.Uri;
        }

        public BrowserModel BrowserModel
        {
            get => _browserModel;
            set
            {
                if (Equals(_browserModel, value))
                {
                    return;
                }

                SetProperty(ref _browserModel, value);
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Asks the navigation service to close this view model's page.
                    await _navigationService.Close(this);
                });
            }
        }

        public ICommand GoBackCommand
        {
            get
            {
                return new Command(() =>
                {
                    // When the web view has history, it steps back one page; otherwise the back
                    // action closes the browser, so pressing back on the first page exits.
                    if (CanGoBack())
                    {
                        GoBack();
                    }
                    else
                    {
                        CloseCommand.Execute(null);
                    }
                });
            }
        }

        public ICommand GoCommand
        {
            get
            {
                return new Command(() =>
                {
                    Uri = Uri;
                });
            }
        }

        public ICommand GoNextCommand
        {
            get
            {
                return new Command(() =>
                {
                    GoBack();
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                    Refresh();
                });
            }
        }

        public ICommand ShareCommand
        {
            get
            {
                return new Command(async () =>
                   {
                       // Opens the platform share sheet through Xamarin.Essentials, sending the
                       // original title and address.
                       await Share.RequestAsync(new ShareTextRequest { Uri = BrowserModel.Uri, Title = BrowserModel.Title });
                   });
            }
        }
    }
}
