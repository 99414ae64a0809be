/*
 * Code-behind for a page bound to BatchScanExamResultViewModel, shown inside a navigation page
 * that keeps history, which loads its XAML at runtime and then looks up its lesson statistics
 * list.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanExamResultPage : MvxContentPage<BatchScanExamResultViewModel>
    {
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(BatchScanExamResultPage));
            // The lookup must come after LoadFromXaml, because the named ListView exists only once
            // the XAML tree is built; if no element has that name, lessonStatistics is left null.
            lessonStatistics = this.FindByName<ListView>("lessonStatistics");
        }
    }
}
