/*
 * Defines the Xamarin.Forms page bound to ActivationCodeListViewModel, which MvvmCross presents
 * inside a navigation page, with its XAML compiled ahead of time.
 */
using CalreRel.Core.ViewModels.ActivationCode;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ActivationCode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ActivationCodeListPage : MvxContentPage<ActivationCodeListViewModel>
    {
        public ActivationCodeListPage()
        {
            // Builds the controls declared in the page's XAML, so it must run before any code
            // touches them.
            InitializeComponent();
        }
    }
}
