/*
 * Page bound to ChangePasswordViewModel, which MvvmCross shows as a modal because of the
 * presentation attribute.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class ChangePasswordPage : MvxContentPage<ChangePasswordViewModel>
    {
        public ChangePasswordPage()
        {
            // Builds the controls declared in the matching XAML; it must run before any of them
            // are used.
            InitializeComponent();
        }
    }
}
