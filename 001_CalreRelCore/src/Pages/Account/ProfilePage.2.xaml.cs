/*
 * Code-behind for a profile page bound to ProfileViewModel, which MvvmCross presents as a content
 * page with NoHistory turned off.
 */
using CalreRel.Core.ViewModels.Account;

using FFImageLoading.Forms;
using FFImageLoading.Work;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentationAttribute(NoHistory = false)]
    public partial class ProfilePage : MvxContentPage<ProfileViewModel>
    {
        public ProfilePage()
        {
            // Builds the page's XAML-declared controls, so it must run before any code touches
            // them.
            InitializeComponent();
        }
    }
}
