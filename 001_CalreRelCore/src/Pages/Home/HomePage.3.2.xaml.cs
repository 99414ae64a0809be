using CalreRel.Core.ViewModels.Home;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(
        WrapInNavigationPage = true,
        Position = MasterDetailPosition.Detail,
        Icon = "logo", NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
    }
}
