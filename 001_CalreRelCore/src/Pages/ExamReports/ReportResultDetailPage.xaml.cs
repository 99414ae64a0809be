/*
 * Shows a report result detail as a modal MvvmCross page bound to ReportResultDetailViewModel,
 * with its XAML layout compiled at build time.
 */
using CalreRel.Core.ViewModels.ExamReports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.ExamReports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class ReportResultDetailPage : MvxContentPage<ReportResultDetailViewModel>
    {
        public ReportResultDetailPage()
        {
            // Builds the XAML-declared controls; code touching them must run after this call.
            InitializeComponent();
        }
    }
}
