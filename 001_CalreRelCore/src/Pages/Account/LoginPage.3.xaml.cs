/*
 * Login page code-behind: completion handlers either move focus to the password entry or run the
 * view model's login command, and two handlers toggle password masking.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        void PasswordEntryCompleted(System.Object sender, System.EventArgs args)
        {
            // Moving focus lets the user go on typing in the password field once the earlier entry
            // completes.
            passwordEntry.Focus();
        }
        void OnCompleted(System.Object sender, System.EventArgs args)
        {
            ViewModel.LoginCommand.Execute(null);
        }

        private void ShowPass(object sender, System.EventArgs e)
        {
            // Unmasks the text and swaps the toggles so only the hide control shows; HidePass
            // reverses all three settings.
            passwordEntry.IsPassword = false;
            showPass.IsVisible = false;
            hidePass.IsVisible = true;
        }

        void HidePass(object sender, System.EventArgs e)
        {
            passwordEntry.IsPassword = true;
            showPass.IsVisible = true;
            hidePass.IsVisible = false;
        }
    }
}
