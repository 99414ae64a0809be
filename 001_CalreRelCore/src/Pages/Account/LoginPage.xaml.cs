/*
 * Code-behind for the login page that only loads its XAML layout and passes the appearing and
 * disappearing events to the base page.
 */
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    public partial class LoginPage
    {
        public LoginPage()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
