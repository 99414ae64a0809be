using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.BatchScan;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    /// <summary>
    /// Binds this page to BatchScanResultsViewModel; XAML is compiled at build time.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanResultsPage : MvxContentPage<BatchScanResultsViewModel>
    {
    }
}
