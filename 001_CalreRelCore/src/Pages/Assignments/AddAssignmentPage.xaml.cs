/*
 * Code-behind for an MvvmCross page bound to AddAssignmentViewModel, shown modally inside its own
 * navigation page.
 */
using CalreRel.Core.ViewModels.Assignments;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(WrapInNavigationPage = true)]
    public partial class AddAssignmentPage : MvxContentPage<AddAssignmentViewModel>
    {
        public AddAssignmentPage()
        {
            // Loads the page's compiled XAML.
            InitializeComponent();
        }
    }
}
