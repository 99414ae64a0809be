/*
 * Page shown for BatchOptikViewModel through MvvmCross, wrapped in a navigation page and kept in
 * the back stack; its layout comes from XAML compiled at build time.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class BatchOptikPage : MvxContentPage<BatchOptikViewModel>
    {
        public BatchOptikPage()
        {
            InitializeComponent();
        }
    }
}
