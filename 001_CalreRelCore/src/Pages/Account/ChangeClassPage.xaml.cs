/*
 * Defines a page that MvvmCross presents modally, with NoHistory turned off, and binds to
 * ChangeClassViewModel; its XAML is compiled at build time.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeClassPage : MvxContentPage<ChangeClassViewModel>
    {
        public ChangeClassPage()
        {
            // Builds the controls declared in the matching XAML file; without this call the page
            // would be empty.
            InitializeComponent();
        }
    }
}
