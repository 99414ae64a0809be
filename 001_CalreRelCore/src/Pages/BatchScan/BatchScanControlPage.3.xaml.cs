/*
 * MvvmCross page for BatchScanControlViewModel, shown inside a navigation page and kept in back
 * history; its XAML is compiled ahead of time.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanControlPage : MvxContentPage<BatchScanControlViewModel>
    {
        #region konstruktory
        public BatchScanControlPage()
        {

            // Builds the controls declared in the XAML partial, so named elements stay null until
            // this runs.
            InitializeComponent();
        }
        #endregion

    }
}
