/*
 * Tabbed MvvmCross page for ExamResultViewModel, shown wrapped in a navigation page and kept in
 * navigation history.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
        public ExamResultPage()
        {
            // Builds the tabs and bindings declared in the page's XAML.
            InitializeComponent();
        }
    }
}
