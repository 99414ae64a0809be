/*
 * Change-password page shown modally and bound to its view model; NoHistory false keeps it in
 * navigation history, and the constructor just loads the markup.
 */
using CalreRel.Core.Resources;
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class ChangePasswordPage : MvxContentPage<ChangePasswordViewModel>
	{
		public ChangePasswordPage ()
		{
            InitializeComponent();
		}
	}
}
