/*
 * Defines the Xamarin.Forms page for PasswordRecoveryViewModel, which MvvmCross shows wrapped in a
 * navigation page and keeps in back-stack history.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentationAttribute(WrapInNavigationPage = true, NoHistory = false)]
    public partial class PasswordRecoveryPage : MvxContentPage<PasswordRecoveryViewModel>
    {
        public PasswordRecoveryPage()
        {
            // Builds the controls declared in this page's XAML, so it must run before any named
            // element is touched.
            InitializeComponent();
        }
    }
}
