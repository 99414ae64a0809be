/*
 * Declares an MvvmCross content page for ExamOpticalFormViewModel, with compiled XAML, shown
 * inside a navigation page.
 */
namespace CalreRel.Core.Pages.OnlineExam
{
    using Core.ViewModels.OnlineExam;
    using Helpers;
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ExamOpticalFormPage : MvxContentPage<ExamOpticalFormViewModel>
    {
        public ExamOpticalFormPage()
        {
            // Builds the controls declared in this partial class's XAML; named elements are null
            // until this call runs.
            InitializeComponent();
        }
    }
}
