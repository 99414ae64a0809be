/*
 * Declares the Xamarin.Forms page for PasswordRecoveryControlViewModel, which MvvmCross presents
 * inside a navigation page, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryControlPage : MvxContentPage<PasswordRecoveryControlViewModel>
    {
        public PasswordRecoveryControlPage()
        {
            // Builds the layout from the XAML; named controls declared there stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
