/*
 * Code-behind for a page that MvvmCross shows inside a navigation page, with its XAML compiled
 * ahead of time.
 */
using CalreRel.Core.ViewModels.About;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.About
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage
    {
        public AboutPage()
        {
            // Builds the controls declared in XAML, so it must run before any named control is
            // used.
            InitializeComponent();
        }
    }
}
