/*
 * A Xamarin.Forms page that MvvmCross shows modally, bound to ReportResultChartsViewModel, with
 * its XAML compiled at build time.
 */
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation]
    public partial class ReportResultChartsPage : MvxContentPage<ReportResultChartsViewModel>
    {
        public ReportResultChartsPage()
        {
            // Builds the controls declared in the paired XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
