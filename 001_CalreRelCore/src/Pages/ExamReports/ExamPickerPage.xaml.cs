/*
 * Code-behind for a page that MvvmCross shows modally, bound to ExamPickerViewModel, with its XAML
 * compiled at build time; it adds no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.ExamReports
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamPickerPage : MvxContentPage<ExamPickerViewModel>
    {
        public ExamPickerPage()
        {
            // Builds the controls declared in the page's XAML, so any named elements are null
            // until this call.
            InitializeComponent();
        }
    }
}
