/*
 * Code-behind for a tabbed exam result page bound to ExamResultViewModel, shown wrapped in a
 * navigation page and kept in navigation history.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.ViewModels.Exam;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Exam
{  
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvvmCross.Forms.Views.MvxTabbedPage<ExamResultViewModel>
    {
        public ExamResultPage()
        {
            // Builds the page's XAML-declared content, so it must run before the constructor
            // touches any named element.
            InitializeComponent();
        }
    }
}
