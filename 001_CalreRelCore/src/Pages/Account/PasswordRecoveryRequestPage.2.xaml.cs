/*
 * Code-behind for an MvvmCross Forms page typed to PasswordRecoveryRequestViewModel, which
 * MvvmCross shows wrapped in a navigation page, with its XAML compiled at build time.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryRequestPage : MvxContentPage<PasswordRecoveryRequestViewModel>
    {
        public PasswordRecoveryRequestPage()
        {
            // Builds the controls declared in the page's XAML; named elements are null until this
            // runs.
            InitializeComponent();
        }
    }
}
