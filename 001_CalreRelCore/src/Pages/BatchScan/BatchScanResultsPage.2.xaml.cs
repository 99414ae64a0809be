/*
 * Code-behind for an MvvmCross page bound to BatchScanResultsViewModel, with its XAML compiled at
 * build time.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    using CalreRel.Core.ViewModels.BatchScan;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanResultsPage : MvxContentPage<BatchScanResultsViewModel>
    {
        public BatchScanResultsPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
