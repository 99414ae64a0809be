/*
 * Shows a report result page bound to ReportResultViewModel, presented inside a navigation page
 * that keeps back history, with its XAML compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.ExamReports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ReportResultPage : MvxContentPage<ReportResultViewModel> {
        public ReportResultPage () {
            // Builds the XAML-declared controls, so named elements exist only after this call.
            InitializeComponent ();
        }
    }
}
