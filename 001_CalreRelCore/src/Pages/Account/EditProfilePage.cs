/*
 * Declares an MvvmCross page for EditProfileViewModel, presented modally and kept in navigation
 * history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class EditProfilePage : MvxContentPage<EditProfileViewModel>
    {
        public EditProfilePage()
        {
            // Builds the page's markup-declared controls, so it must run before any of them are
            // used.
            InitializeComponent();
        }
    }
}
