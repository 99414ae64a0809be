using CalreRel.Core.Behaviors;
using CalreRel.Core.Resources;
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.AppContext;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(NoHistory = false, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : MvxContentPage<RegisterViewModel>
    {
    }
}
