/*
 * Loads this page's XAML at runtime and fills the list view field, for a page shown inside a
 * navigation page.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class BatchScanExamResultPage : MvxContentPage<BatchScanExamResultViewModel>
    {
        private void __InitComponentRuntime()
        {
            // Must run before the lookup below, because FindByName searches the element tree this
            // call builds.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(BatchScanExamResultPage));
            // Gets null if the XAML names no such element.
            lessonStatistics = this.FindByName<ListView>("lessonStatistics");
        }
    }
}
