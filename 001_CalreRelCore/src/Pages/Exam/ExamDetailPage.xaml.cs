/*
 * Shows ExamDetailViewModel in the detail pane of a master-detail layout, wrapped in a navigation
 * page, with its XAML compiled at build time.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.Helpers;
using CalreRel.Core.ViewModels.Exam;

namespace CalreRel.Core.Pages.Exam
{
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamDetailPage : MvxContentPage<ExamDetailViewModel>
    {
        public ExamDetailPage()
        {
            // Creates the controls declared in the page's XAML, so it must run before any of them
            // are accessed.
            InitializeComponent();
        }
    }
}
