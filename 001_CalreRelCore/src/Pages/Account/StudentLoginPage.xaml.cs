/*
 * A Xamarin.Forms login page bound to StudentLoginViewModel and shown inside a navigation page.
 * Pressing return on the user name moves focus to the password, and pressing return there runs the
 * view model's login command. The two handlers toggle whether the password is masked.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentationAttribute(WrapInNavigationPage = true, NoHistory = false)]
    public partial class StudentLoginPage : MvxContentPage<StudentLoginViewModel>
    {
        public StudentLoginPage()
        {
            // This must run first, because it creates the entries the next lines subscribe to.
            InitializeComponent();
            userNameEntry.Completed += (sender, args) => passwordEntry.Focus();
            passwordEntry.Completed += (sender, args) => ViewModel.LoginCommand.Execute(null);
        }

        /// <summary>
        /// Unmasks the password and swaps the toggle elements so that only hidePass stays visible.
        /// HidePass reverses all three settings.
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
