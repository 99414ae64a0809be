/*
 * Declares an MvvmCross Forms content page whose view model is typed as RegisterViewModel.
 */
namespace CalreRel.Core.Pages.Account {
    using CalreRel.Core.ViewModels.Account;
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// When presented, MvvmCross wraps this page in a NavigationPage, giving it its own navigation
    /// stack.
    /// </summary>
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class RegisterPage : MvxContentPage<RegisterViewModel> {
    }
}
