/*
 * Code-behind for a Forms page bound to PasswordRecoveryControlViewModel, which MvvmCross shows
 * wrapped in a navigation page and keeps in back history.
 */
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentation(NoHistory = false, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryControlPage : MvvmCross.Forms.Views.MvxContentPage<CalreRel.Core.ViewModels.Account.PasswordRecoveryControlViewModel>
    {
        public PasswordRecoveryControlPage()
        {
			// Builds the XAML-declared controls, so it must run before any code touches named
			// elements.
			InitializeComponent();
		}
	}
}
