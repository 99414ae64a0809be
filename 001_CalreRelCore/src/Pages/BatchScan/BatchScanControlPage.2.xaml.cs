using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels;

namespace CalreRel.Core.Pages.BatchScan
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanControlPage : MvxContentPage<BatchScanControlViewModel>
    {
    }
}
