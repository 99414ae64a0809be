/*
 * Shows a Forms content page modally through MvvmCross, typed to ChangeClassViewModel.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class ChangeClassPage : MvxContentPage<ChangeClassViewModel>
    {
        public ChangeClassPage()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
