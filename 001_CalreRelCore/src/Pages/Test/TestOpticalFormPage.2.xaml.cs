/*
 * Code-behind page bound to TestOpticalFormViewModel, presented inside a navigation page and kept
 * in the back stack.
 */
namespace CalreRel.Core.Pages.Test {
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using Xamarin.Forms.Xaml;
    using CalreRel.Core.ViewModels.Test;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class TestOpticalFormPage : MvxContentPage<TestOpticalFormViewModel> {

        public TestOpticalFormPage() {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
