/*
 * Declares a XAML-compiled page for AssignmentUsersViewModel that MvvmCross shows wrapped in a
 * navigation page and keeps in the back history.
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
    public partial class AssignmentUsersPage : MvxContentPage<AssignmentUsersViewModel>
    {
        public AssignmentUsersPage()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
