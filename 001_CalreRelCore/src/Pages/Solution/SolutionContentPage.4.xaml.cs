/*
 * Code-behind for a Xamarin.Forms page bound to SolutionContentViewModel, which MvvmCross shows
 * inside a navigation page and keeps in back-navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Solution;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CalreRel.Core.Pages.Solution
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolutionContentPage : MvxContentPage<SolutionContentViewModel>
    {
        public SolutionContentPage()
        {
            // Builds the page from its compiled XAML; elements declared in the markup cannot be
            // used before this runs.
            InitializeComponent();
        }


    }
}
