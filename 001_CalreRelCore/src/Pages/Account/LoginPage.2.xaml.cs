/*
 * Code-behind for the login page that moves keyboard completion from user name to password and
 * then to the view model's login command, and lets the user toggle password masking with two
 * controls.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();

            // Pressing return in the user name field moves focus on instead of submitting.
            userNameEntry.Completed += (sender, args) => passwordEntry.Focus();
            // Completing the password runs the login command with a null parameter.
            passwordEntry.Completed += (sender, args) => this.ViewModel.LoginCommand.Execute(null);
        }

        void ShowPass(object sender, System.EventArgs e)
        {
            // SHOW PASSWORD
            passwordEntry.IsPassword = false;
            // Swapping the two toggles shows only the one that reverses the current masking state.
            showPass.IsVisible = false;
            hidePass.IsVisible = true;
        }

        void HidePass(object sender, System.EventArgs e)
        {
            // HIDE PASSWORD
            passwordEntry.IsPassword = true;
            showPass.IsVisible = true;
            hidePass.IsVisible = false;
        }
    }
}
