/*
 * Login page code-behind, shown inside a navigation page without history, that moves focus to the
 * password entry and forwards login clicks to the view model.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        void OnEntryCompleted(object sender, System.EventArgs args)
        {
            passwordEntry.Focus();
        }

        void OnLoginClicked(object sender, System.EventArgs args)
        {
            // The login command runs with a null parameter.
            ViewModel.LoginCommand.Execute(null);
        }
    }
}
