/*
 * Backs an in-app browser page that opens the address from a BrowserModel and offers close, back,
 * refresh and share actions. Going back and refreshing are not done here: the Refresh, GoBack and
 * CanGoBack delegates are assigned from outside, and the commands only call them. Each command
 * property builds a new Command on every read. The delegate setters therefore raise change
 * notifications for the commands that depend on them, so bound controls read those commands again.
 */
using System;
using System.Windows.Input;
using CalreRel.Core.Models.Common;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Browser
{
    public partial class BrowserViewModel : BaseViewModel<BrowserModel>
    {
        private BrowserModel _browserModel;
        /// <summary>
        /// GoBackCommand queries this each time it runs, to choose between going back and closing.
        /// </summary>
        private Func<bool> _canGoBack;
        private Action _goBack;
        private bool _goBackIsActive;
        private Action _refresh;
        private string _uri;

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
                    return;
                SetProperty(ref _refresh, value);

                RaisePropertyChanged(nameof(RefreshCommand));
            }
        }

        public Action GoBack
        {
            get => _goBack;
            set
            {
                if (Equals(_goBack, value))
                    return;

                _goBack = value;

                // GoBackCommand and GoNextCommand both call the GoBack delegate, so both are
                // announced again when it changes.
                RaisePropertyChanged(nameof(GoBackCommand));
                RaisePropertyChanged(nameof(GoNextCommand));
                RaisePropertyChanged(nameof(GoBack));
            }
        }

        public Func<bool> CanGoBack
        {
            get => _canGoBack;
            set
            {
                if (Equals(_canGoBack, value))
                    return;

                _canGoBack = value;

                RaisePropertyChanged(nameof(GoBackCommand));
                RaisePropertyChanged(nameof(CanGoBack));
            }
        }

        public bool GoBackIsActive
        {
            get => _goBackIsActive;
            set
            {
                if (_goBackIsActive == value)
                    return;

                SetProperty(ref _goBackIsActive, value);
            }
        }

        public string Uri
        {
            get => _uri;
            set
            {
                if (string.Equals(_uri, value))
                    return;
                SetProperty(ref _uri, value);

                RaisePropertyChanged(nameof(GoCommand));
            }
        }

        /// <summary>
        /// Uri is copied from the model here. ShareCommand reads BrowserModel.Uri, so sharing uses
        /// the address passed at navigation rather than a later value of Uri.
        /// </summary>
        public override void Prepare(BrowserModel model)
        {
            BrowserModel = model;
            Uri = model.Uri;
        }

        public BrowserModel BrowserModel
        {
            get => _browserModel;
            set
            {
                if (Equals(_browserModel, value))
                    return;
                SetProperty(ref _browserModel, value);
            }
        }

        /// <summary>
        /// Closes this view model through the MvvmCross navigation service.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

        /// <summary>
        /// When CanGoBack returns false, the back action closes the browser through CloseCommand
        /// instead of being ignored; when it returns true, GoBack is called.
        /// </summary>
        public ICommand GoBackCommand => new Command(() =>
        {
            if (CanGoBack())
                GoBack();
            else
                CloseCommand.Execute(null);
        });

        public ICommand GoCommand => new Command(() => Uri = Uri);

        public ICommand GoNextCommand => new Command(() => GoBack());

        public ICommand RefreshCommand => new Command(() => Refresh());

        /// <summary>
        /// Opens the Xamarin.Essentials share sheet with the model's title and address.
        /// </summary>
        public ICommand ShareCommand => new Command(async () =>
            await Share.RequestAsync(new ShareTextRequest
                {Uri = BrowserModel.Uri, Title = BrowserModel.Title}));
    }
}
