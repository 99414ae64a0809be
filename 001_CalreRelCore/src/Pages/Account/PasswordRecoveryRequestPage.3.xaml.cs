/*
 * Xamarin.Forms page bound to PasswordRecoveryRequestViewModel, with its XAML compiled at build
 * time and presented by MvvmCross inside a navigation page that keeps back-stack history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class PasswordRecoveryRequestPage : MvxContentPage<PasswordRecoveryRequestViewModel>
    {
        public PasswordRecoveryRequestPage()
        {
            // Builds the controls declared in the page's XAML, so it must run in the constructor.
            InitializeComponent();
        }
    }
}
