/*
 * Code-behind for a Xamarin.Forms page bound to StudentRegisterViewModel, which MvvmCross presents
 * modally with NoHistory set to false.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class StudentRegisterPage : MvvmCross.Forms.Views.MvxContentPage<StudentRegisterViewModel>
    {
        public StudentRegisterPage()
        {
            // InitializeComponent loads the page's compiled XAML, so controls declared there stay
            // null until this call has run.
            InitializeComponent();
        }
    }
}
