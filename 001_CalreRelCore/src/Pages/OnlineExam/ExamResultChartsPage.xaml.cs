/*
 * Shows a modal Xamarin.Forms page bound through MvvmCross to ExamResultChartsViewModel, with its
 * layout taken from XAML compiled at build time.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultChartsPage : MvvmCross.Forms.Views.MvxContentPage<ExamResultChartsViewModel>
    {
        public ExamResultChartsPage()
        {
            // Builds the controls declared in the matching XAML file, so it must run before the
            // page is displayed.
            InitializeComponent();
        }
    }
}
