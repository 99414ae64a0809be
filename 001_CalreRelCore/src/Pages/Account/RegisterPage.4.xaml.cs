using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Account;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Account
{
    /// <summary>
    /// Page to register for a new account.
    /// </summary>
    [MvxContentPagePresentation(NoHistory = false, WrapInNavigationPage = true)]
    public partial class RegisterPage : MvxContentPage<RegisterViewModel>
    {
        /// <summary>
        /// CTor - Build the UI
        /// </summary>
        public RegisterPage()
        {
            // Creates the named elements from the XAML, schoolName and schoolPicker among them, so
            // it must run before any handler touches those fields.
            InitializeComponent();
        }

        /// <summary>
        /// Use the Checkbox to focus the school Name Entry when checked, or the school picker when unchecked.
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">the new checked state</param>
        private void CheckBox_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The handler is wired from XAML and fires on every toggle in both directions, so the
            // focus always follows the current checked state.
            if (e.Value)
            {
                schoolName.Focus();
            }
            else
            {
                schoolPicker.Focus();
            }
        }
    }
}
