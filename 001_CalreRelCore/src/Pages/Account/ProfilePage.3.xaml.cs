/*
 * Xamarin.Forms page bound to ProfileViewModel, presented by MvvmCross and kept in navigation
 * history.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(NoHistory = false)]
    public partial class ProfilePage : MvxContentPage<ProfileViewModel>
    {
        public ProfilePage()
        {
            // Loads the page's XAML; its controls exist only after this call.
            InitializeComponent();
        }
    }
}
