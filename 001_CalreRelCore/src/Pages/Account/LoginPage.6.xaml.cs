/*
 * Code-behind for a login page, shown wrapped in a navigation page with no history and its bar
 * hidden. Completing the user name moves focus to the password, and completing the password runs
 * the view model's login command. Two handlers toggle password masking and swap which toggle
 * control is visible.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using CalreRel.Core.Resources;


namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();

            userNameEntry.Completed += (sender, args) =>
            {
                passwordEntry.Focus();
            };
            passwordEntry.Completed += (sender, args) =>
            {
                // Runs with a null parameter and depends on MvvmCross having bound ViewModel
                // before the user submits.
                ViewModel.LoginCommand.Execute(null);
            };

            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void ShowPass(object sender, EventArgs e)
        {
            // Exactly one of showPass and hidePass stays visible, mirroring the masking state.
            passwordEntry.IsPassword = false;
            showPass.IsVisible = false;
            hidePass.IsVisible = true;
        }

        void HidePass(object sender, EventArgs e)
        {
            passwordEntry.IsPassword = true;
            showPass.IsVisible = true;
            hidePass.IsVisible = false;
        }
    }
}
