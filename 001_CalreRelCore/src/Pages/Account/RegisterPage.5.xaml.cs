using CalreRel.Core.Behaviors;
using CalreRel.Core.Entities;
using CalreRel.Core.Resources;
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class RegisterPage : MvxContentPage<RegisterViewModel>
    {
    }
}
