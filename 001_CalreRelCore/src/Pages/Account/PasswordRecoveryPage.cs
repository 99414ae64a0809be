/*
 * Password recovery screen bound to PasswordRecoveryViewModel, which MvvmCross shows modally
 * inside its own navigation page, with its XAML compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms.Xaml;
using CalreRel.Core.Resources;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryPage : MvxContentPage<PasswordRecoveryViewModel>
    {
        public PasswordRecoveryPage()
        {
            // Builds the layout from the XAML markup; named elements from the markup are unset
            // until this runs.
            InitializeComponent();
        }
    }
}
