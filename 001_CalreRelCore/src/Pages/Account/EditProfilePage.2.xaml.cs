/*
 * Profile-editing page bound to EditProfileViewModel, which MvvmCross presents modally instead of
 * pushing onto the navigation stack.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class EditProfilePage : MvxContentPage<EditProfileViewModel>
    {
        public EditProfilePage()
        {
            // Builds the controls declared in this page's XAML; bindings have nothing to attach to
            // before it runs.
            InitializeComponent();
        }
    }
}
