/*
 * Tabbed page bound to PackageDetailViewModel, which MvvmCross shows in the master-detail layout's
 * detail pane, wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Packages;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Packages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class PackageDetailPage : MvxTabbedPage<PackageDetailViewModel>
    {
        public PackageDetailPage()
        {
            // Builds the tabs and controls from the compiled XAML.
            InitializeComponent();
        }
    }
}
