/*
 * Detail page for ExamReportDetailViewModel: MvvmCross presents it inside a navigation page and
 * keeps it in history, and InitializeComponent builds its layout from the compiled XAML.
 */
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.ExamReports;

namespace CalreRel.Core.Pages.ExamReports
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamReportDetailPage : MvxContentPage<ExamReportDetailViewModel>
    {
        public ExamReportDetailPage()
        {
            InitializeComponent();
        }
    }
}
