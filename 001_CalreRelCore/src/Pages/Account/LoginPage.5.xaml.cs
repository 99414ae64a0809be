/*
 * Backs a login screen that is shown inside a navigation page, with its bar hidden, and kept out
 * of navigation history. Keyboard completion moves from user name to password and then runs the
 * view model's login command, while two toggles switch password masking.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();

            userNameEntry.Completed += (sender, args) => passwordEntry.Focus();

            // Finishing the password entry submits the login with no command parameter.
            passwordEntry.Completed += (sender, args) => ViewModel.LoginCommand.Execute(null);

            NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            // Runs the type selection command on every appearance, before the base handling.
            ViewModel.SelectTypeCommand.Execute(null);

            base.OnAppearing();
        }

        /// <summary>
        /// Unmasks the password and swaps the toggles so the hide control replaces the show
        /// control.
        /// </summary>
        private void ShowPass(object sender, EventArgs e)
        {
            passwordEntry.IsPassword = false;
            showPass.IsVisible = false;
            hidePass.IsVisible = true;
        }
        /// <summary>
        /// Reverses ShowPass by setting all three properties back.
        /// </summary>
        private void HidePass(object sender, EventArgs e)
        {
            passwordEntry.IsPassword = true;
            showPass.IsVisible = true;
            hidePass.IsVisible = false;
        }
    }
}
