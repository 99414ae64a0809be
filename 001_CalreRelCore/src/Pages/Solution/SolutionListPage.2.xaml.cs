/*
 * Defines a Xamarin.Forms page bound to SolutionListViewModel, which MvvmCross presents wrapped in
 * a navigation page and keeps in navigation history.
 */
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Solution
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class SolutionListPage : MvxContentPage<SolutionListViewModel>
    {
        public SolutionListPage()
        {
            InitializeComponent();
        }
    }
}
