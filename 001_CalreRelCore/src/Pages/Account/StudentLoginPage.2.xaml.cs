/*
 * Student login page code-behind, shown wrapped in a navigation page, whose completion handlers
 * move focus to the password entry or run the view model's login command.
 */
using System;
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class StudentLoginPage : MvxContentPage<StudentLoginViewModel>
    {
        private void Handle_Completed(object sender, EventArgs args) {
            passwordEntry.Focus();
        }

        private void Handle_Completed_1(object sender, EventArgs args) {
            // Executes the command directly with a null parameter, without checking CanExecute
            // first.
            ViewModel.LoginCommand.Execute(null);
        }
    }
}
