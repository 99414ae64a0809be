/*
 * Home screen page bound to the home view model, presented as the detail content of a
 * master-detail layout.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    /// <summary>
    /// Compiles the page's XAML at build time and wraps the page in a navigation page when shown.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Icon = "logo", NoHistory = true)]
    public class HomePage : MvxContentPage<HomeViewModel>
    {
    }
}
