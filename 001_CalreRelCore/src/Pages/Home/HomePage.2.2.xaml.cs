/*
 * Code-behind for a home page bound to HomeViewModel, which MvvmCross shows in the detail area of
 * a master-detail page, wrapped in a navigation page with NoHistory set.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        public HomePage()
        {
            // Builds the page from its compiled XAML; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
