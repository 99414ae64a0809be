/*
 * Defines the modally presented, compiled-XAML page that MvvmCross pairs with
 * ChangePasswordViewModel.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : MvxContentPage<ChangePasswordViewModel>
    {
        public ChangePasswordPage()
        {
            // Builds the page's elements from its compiled XAML, so it must run before any of them
            // are used.
            InitializeComponent();
        }
    }
}
