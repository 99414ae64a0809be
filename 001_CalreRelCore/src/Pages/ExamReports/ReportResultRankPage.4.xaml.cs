/*
 * Declares a page tied to ReportResultRankViewModel, with its XAML compiled at build time and
 * shown modally by MvvmCross with NoHistory false.
 */
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class ReportResultRankPage : MvxContentPage<ReportResultRankViewModel>
    {
        public ReportResultRankPage()
        {
            // Builds the XAML-declared controls, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
