/*
 * Code-behind for a XAML page bound to SmartBookListViewModel, which MvvmCross presents in the
 * master-detail detail pane inside a navigation page.
 */
using CalreRel.Core.ViewModels.SmartBook;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SmartBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class SmartBookListPage : MvxContentPage<SmartBookListViewModel>
    {
        public SmartBookListPage()
        {
            // Builds the controls declared in the XAML; elements named in that markup are null
            // until this runs.
            InitializeComponent();
        }
    }
}
