/*
 * Page bound to PublicHomeViewModel; MvvmCross shows it inside a navigation page and leaves it out
 * of navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Home;
using Xamarin.Forms.Xaml;
using CalreRel.Core.AppContext;
using MvvmCross;

namespace CalreRel.Core.Pages.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    public partial class PublicHomePage : MvxContentPage<PublicHomeViewModel>
    {
        public PublicHomePage()
        {
            // Builds the controls declared in the compiled XAML.
            InitializeComponent();
        }
    }
}
