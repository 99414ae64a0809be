/*
 * Defines the page MvvmCross shows for AssignmentDetailViewModel, wrapped in a navigation page and
 * kept in the back history.
 */
using CalreRel.Core.ViewModels.Assignments;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class AssignmentDetailPage : MvxContentPage<AssignmentDetailViewModel>
    {
        public AssignmentDetailPage()
        {
            // Builds the compiled XAML layout before the view model is bound.
            InitializeComponent();
        }
    }
}
