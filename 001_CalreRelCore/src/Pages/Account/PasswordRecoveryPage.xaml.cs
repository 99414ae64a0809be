/*
 * Defines the Xamarin.Forms page that MvvmCross binds to PasswordRecoveryViewModel; the presenter
 * shows it wrapped in a navigation page, and its XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.Resources;
using MvvmCross.Forms.Presenters.Attributes;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class PasswordRecoveryPage : MvxContentPage<PasswordRecoveryViewModel>
    {
        public PasswordRecoveryPage()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
