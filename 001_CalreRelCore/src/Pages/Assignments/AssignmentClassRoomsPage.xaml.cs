/*
 * MvvmCross page for AssignmentClassRoomsViewModel, built from compiled XAML and shown inside a
 * navigation page that keeps back history.
 */
using CalreRel.Core.ViewModels.Assignments;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class AssignmentClassRoomsPage : MvxContentPage<AssignmentClassRoomsViewModel>
    {
        public AssignmentClassRoomsPage()
        {
            // Builds the controls declared in the page's XAML; named elements are null until this
            // runs.
            InitializeComponent();
        }
    }
}
