/*
 * A compiled-XAML MvvmCross page typed to BatchScanExamResultViewModel, shown inside a navigation
 * page and kept in the back stack.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    /// <summary>
    /// 批量阅卷结果页面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class BatchScanExamResultPage : MvxContentPage<BatchScanExamResultViewModel>
    {
        public BatchScanExamResultPage()
        {
            // Builds the compiled XAML layout, so its named elements exist only after this call.
            InitializeComponent();
        }
    }
}
