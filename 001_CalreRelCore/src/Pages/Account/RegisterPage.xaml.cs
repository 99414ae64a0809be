/*
 * Registration page that MvvmCross binds to RegisterViewModel and presents inside a navigation
 * page, with its XAML compiled at build time.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : MvxContentPage<RegisterViewModel>
    {
        public RegisterPage()
        {
            // Builds the controls declared in the paired XAML markup; bindings to the view model
            // need these controls to exist.
            InitializeComponent();
        }
    }
}
