/*
 * Shows a page bound to SolutionContentViewModel, which MvvmCross presents inside a navigation
 * page and keeps in the back stack.
 */
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Solution
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class SolutionContentPage : MvxContentPage<SolutionContentViewModel>
    {
        public SolutionContentPage()
        {
            // Builds the controls from the compiled XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
