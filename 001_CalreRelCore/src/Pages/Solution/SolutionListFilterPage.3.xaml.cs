/*
 * Shows a page as a modal through MvvmCross, bound to SolutionListFilterViewModel, with its layout
 * defined in the matching XAML partial class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.Solution;

namespace CalreRel.Core.Pages.Solution
{
    [MvxModalPresentation]
    public partial class SolutionListFilterPage: MvxContentPage<SolutionListFilterViewModel>
    {
        public SolutionListFilterPage()
        {
            // Builds the controls declared in XAML, so it must run before any code uses the page's
            // named elements.
            InitializeComponent();
        }
    }
}
