/*
 * Code-behind for a page bound to UserResultsViewModel, which MvvmCross presents inside a
 * navigation page and keeps in navigation history.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserResultsPage : MvxContentPage<UserResultsViewModel>
    {
        public UserResultsPage()
        {
            // Builds the controls declared in the page's compiled XAML.
            InitializeComponent();
        }
    }
}
