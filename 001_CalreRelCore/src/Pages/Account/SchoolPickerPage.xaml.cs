/*
 * A modal MvvmCross page for SchoolPickerViewModel whose checkbox moves input focus between the
 * schoolName and schoolPicker controls.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class SchoolPickerPage : MvxContentPage<SchoolPickerViewModel>
    {
        public SchoolPickerPage()
        {
            // InitializeComponent loads the XAML and assigns schoolName and schoolPicker, so the
            // checkbox handler depends on it having run.
            InitializeComponent();
        }

        private void CheckBox_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
                schoolName.Focus();
            else
                schoolPicker.Focus();
        }
    }
}
