/*
 * Defines the Xamarin.Forms page for ExamResultViewModel, with its XAML compiled ahead of time,
 * which the MvvmCross presenter shows inside a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.OnlineExam;
namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ExamResultPage : MvxContentPage<ExamResultViewModel>
    {
        public ExamResultPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows no
            // content.
            InitializeComponent();
        }
    }
}
