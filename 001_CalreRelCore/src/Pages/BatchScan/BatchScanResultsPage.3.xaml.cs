/*
 * Shows batch scan results in an MvvmCross Forms page typed to its view model, laid out by
 * compiled XAML.
 */
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.BatchScan;
using Xamarin.Forms.Xaml;
namespace CalreRel.Core.Pages.BatchScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanResultsPage : MvxContentPage<BatchScanResultsViewModel>
    {
        public BatchScanResultsPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
