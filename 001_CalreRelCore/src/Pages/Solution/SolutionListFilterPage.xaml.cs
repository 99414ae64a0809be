/*
 * Code-behind for a page bound to SolutionListFilterViewModel, which MvvmCross presents modally,
 * with its XAML compiled at build time.
 */
using CalreRel.Core.ViewModels.Solution;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Solution
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolutionListFilterPage : MvxContentPage<SolutionListFilterViewModel>
    {
        public SolutionListFilterPage ()
        {
            // Builds the controls declared in the page's XAML; without this call the page would be
            // empty.
            InitializeComponent ();
        }
    }
}
