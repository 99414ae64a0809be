/*
 * Offers navigation from the home screen to the two login pages and to the solution list, which
 * opens only when the synced settings allow it. ShowSolutionsEveryone has no backing field, so
 * bound views refresh it only when the settingsupdated message raises PropertyChanged.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers.Commands;
using CalreRel.Core.Services.Interfaces;

namespace CalreRel.Core.ViewModels.Home
{
    public class PublicHomeViewModel : BaseViewModel
    {
        private IMainService _mainService;


        public PublicHomeViewModel(IMvxNavigationService navigationService, IWorkContext workContext, IMainService mainService)
        {
            _navigationService = navigationService;
            _workContext = workContext;
            _mainService = mainService;
            // The settings sync at start ends with "settingsupdated"; the shortcut follows it.
            Xamarin.Forms.MessagingCenter.Subscribe<Messenger.BoolMessage>(this, "settingsupdated", sender => RaisePropertyChanged(() => ShowSolutionsEveryone));
        }
        /// <summary>
        /// Read from Settings on every get, so it always reflects the latest synced value.
        /// </summary>
        public bool ShowSolutionsEveryone => Settings.ShowSolutionsEveryone;

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command instance.
        /// </summary>
        public ICommand LoginPageCommand =>
           new Command(async () =>
            {
                await _navigationService.Navigate<LoginViewModel>();
            });

        public ICommand StudentLoginPageCommand =>
          new Command(async () =>
           {
               await _navigationService.Navigate<StudentLoginViewModel>();
           });

        public ICommand SolutionsPageCommand =>
          new Command(async () =>
          {
              // Syncs first so the check below reads the value just fetched rather than a stale
              // one.
              await _mainService.SyncAppSettings();

              // When the flag is false, the user stays on this page and only sees a toast.
              if (Settings.ShowSolutionsEveryone)
                  await _navigationService.Navigate<SolutionListViewModel>();
              else
                  UserDialogs.Instance.Toast("Çözümleri görüntülemek için giriş yapmanız gerekmektedir.");
          });
    }
}
