/*
 * Page for ScoreChartsViewModel that MvvmCross presents modally over the current page instead of
 * pushing it; the constructor loads its compiled XAML layout.
 */
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.ExamReports;

namespace CalreRel.Core.Pages.ExamReports
{
    [MvxModalPresentation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreChartsPage : MvxContentPage<ScoreChartsViewModel>
    {
        public ScoreChartsPage()
        {
            InitializeComponent();
        }
    }
}
