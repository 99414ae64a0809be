/*
 * Defines the password recovery control screen for its view model; MvvmCross shows it wrapped in a
 * navigation page and keeps it in navigation history.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(NoHistory = false, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryControlPage : MvxContentPage<PasswordRecoveryControlViewModel>
    {
        public PasswordRecoveryControlPage()
        {
            // Builds the page from its compiled XAML.
            InitializeComponent();
        }
    }
}
