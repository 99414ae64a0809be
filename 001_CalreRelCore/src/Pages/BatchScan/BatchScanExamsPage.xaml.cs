/*
 * Hosts the batch scan exams view model, shown as the detail pane of a master-detail layout inside
 * a navigation page and kept in back history.
 */
using CalreRel.Core.Pages.BatchScan;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentation(MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class BatchScanExamsPage : MvxContentPage<ViewModels.BatchScan.BatchScanExamsViewModel>
    {
        public BatchScanExamsPage()
        {
            // Builds the controls from the compiled XAML, so it must run before any element named
            // in the markup is used.
            InitializeComponent();
        }
    }
}
