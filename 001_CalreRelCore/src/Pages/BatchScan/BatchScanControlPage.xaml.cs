/*
 * Code-behind for the batch scan control page, which MvvmCross shows wrapped in a navigation page
 * with history kept; the constructor only loads the XAML and sets back-button text.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalreRel.Core.ViewModels.BatchScan;

namespace CalreRel.Core.Pages.BatchScan
{
    [MvxContentPagePresentation(NoHistory = false, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanControlPage : MvxContentPage<BatchScanControlViewModel>
    {
        public BatchScanControlPage()
        {
            InitializeComponent();
            // Sets an empty back-button title, so pages pushed over this one show the back arrow
            // without text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }
    }
}
