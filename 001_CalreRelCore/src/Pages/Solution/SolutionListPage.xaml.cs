/*
 * Displays the solution list view model; MvvmCross presents it wrapped in a navigation page and
 * keeps it in the back stack.
 */
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Solution
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class SolutionListPage : MvvmCross.Forms.Views.MvxContentPage<SolutionListViewModel>
    {
        public SolutionListPage()
        {
            // Builds the controls declared in the page's XAML, so nothing on the page exists
            // before this call.
            InitializeComponent();
        }
    }
}
