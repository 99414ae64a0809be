/*
 * Displays a page bound to ReportResultViewModel, presented inside a navigation page that stays in
 * back history, and replaces the lessonStatistics item template once the XAML has loaded.
 */
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportResultPage : MvxContentPage<ReportResultViewModel>
    {
        public ReportResultPage()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which assigns the XAML-named
            // lessonStatistics field; before that call the field is still null.
            lessonStatistics.ItemTemplate = CreateResultTemplate();
        }
    }
}
