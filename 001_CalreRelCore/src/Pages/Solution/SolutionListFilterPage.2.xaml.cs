/*
 * Modal page for SolutionListFilterViewModel, which MvvmCross presents modally and keeps in
 * navigation history.
 */
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Solution
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class SolutionListFilterPage : MvxContentPage<SolutionListFilterViewModel>
    {
        public SolutionListFilterPage ()
        {
            // Builds the controls from the paired XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
