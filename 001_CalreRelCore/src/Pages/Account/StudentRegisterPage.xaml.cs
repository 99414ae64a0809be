/*
 * MvvmCross Forms page bound to StudentRegisterViewModel, presented modally and kept in navigation
 * history because NoHistory is false.
 */
using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentRegisterPage : MvxContentPage<StudentRegisterViewModel>
    {
        #region Constructors and Destructors

        public StudentRegisterPage()
        {
            // Builds the page from its XAML, which the XamlCompilation attribute compiles at build
            // time.
            this.InitializeComponent();
        }

        #endregion
    }
}
