/*
 * Defines the password recovery request screen as an MvvmCross Forms page bound to its view model,
 * with compiled XAML, presented inside a navigation page.
 */
using CalreRel.Core.ViewModels.Account;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class PasswordRecoveryRequestPage : MvxContentPage<PasswordRecoveryRequestViewModel>
    {
        //
        // Constructors
        //
        public PasswordRecoveryRequestPage()
        {
            // Builds the XAML-declared controls, so they stay unset until this call.
            InitializeComponent();
        }
    }
}
