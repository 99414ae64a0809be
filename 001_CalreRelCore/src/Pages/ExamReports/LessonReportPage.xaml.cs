/*
 * Xamarin.Forms page for LessonReportViewModel, which MvvmCross presents modally and, with
 * NoHistory false, keeps in navigation history.
 */
namespace CalreRel.Core.Pages.ExamReports
{
    using CalreRel.Core.ViewModels.ExamReports;
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class LessonReportPage : MvxContentPage<LessonReportViewModel>
    {
        public LessonReportPage()
        {
            // Builds the layout from the compiled XAML; elements named in the markup are only
            // available after this call.
            InitializeComponent();
        }
    }
}
