using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.Home;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using FFImageLoading.Forms;


namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
    }
}
