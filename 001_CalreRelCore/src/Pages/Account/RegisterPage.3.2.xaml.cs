/*
 * Code-behind for a registration page bound to RegisterViewModel, presented inside a navigation
 * page and kept in navigation history.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory =false)]
    public partial class RegisterPage : MvxContentPage<RegisterViewModel>
    {
        public RegisterPage()
        {
            // Builds the XAML-declared layout, which must exist before the page is displayed.
            InitializeComponent();
        }
    }
}
