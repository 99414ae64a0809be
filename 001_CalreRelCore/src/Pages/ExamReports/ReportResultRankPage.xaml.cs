/*
 * Defines a page that MvvmCross presents modally, with NoHistory set to false, and binds to
 * ReportResultRankViewModel.
 */
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportResultRankPage : MvxContentPage<ReportResultRankViewModel>
    {
        public ReportResultRankPage()
        {
            // Builds the page's controls from its compiled XAML, so they exist only after this
            // call.
            InitializeComponent();
        }
    }
}
