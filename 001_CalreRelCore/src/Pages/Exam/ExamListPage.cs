/*
 * Exam list screen bound to ExamListViewModel; MvvmCross shows it in the master-detail layout's
 * detail area, wrapped in a navigation page.
 */
using CalreRel.Core.ViewModels.Exam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Exam
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class ExamListPage : MvxContentPage<ExamListViewModel>
    {
        public ExamListPage()
        {
            // Builds the page's controls from its XAML markup; skipping this leaves the page
            // empty.
            InitializeComponent();
        }
    }
}
