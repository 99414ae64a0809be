/*
 * Code-behind for a XAML page bound to QuestionPickerViewModel, which MvvmCross shows inside a
 * navigation page and keeps in back history.
 */
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Solution
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionPickerPage : MvxContentPage<QuestionPickerViewModel>
    {
        public QuestionPickerPage()
        {
            // Builds the page from its compiled XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
