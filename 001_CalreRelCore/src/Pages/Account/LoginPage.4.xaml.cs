/*
 * Login page tied to its view model: return in the user name field moves focus to the password
 * field, return there runs the login command, and two handlers toggle password masking.
 */
using CalreRel.Core.ViewModels.Account;
using System;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    public partial class LoginPage : MvvmCross.Forms.Views.MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            // Must run before the subscriptions below, since it creates the named controls they
            // use.
            InitializeComponent();

            userNameEntry.Completed += (sender, args) => { passwordEntry.Focus(); };

            passwordEntry.Completed += (sender, args) => { ViewModel.LoginCommand.Execute(null); };

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Unmasks the password and swaps the toggles so only the hide control shows; HidePass
        /// reverses all three settings.
        /// </summary>
        private void ShowPass(object sender, EventArgs e)
        {
            passwordEntry.IsPassword = false;
            showPass.IsVisible = false;
            hidePass.IsVisible = true;
        }

        private void HidePass(object sender, EventArgs e)
        {
            passwordEntry.IsPassword = true;
            showPass.IsVisible = true;
            hidePass.IsVisible = false;
        }
    }
}
