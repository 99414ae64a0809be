/*
 * Declares a Xamarin.Forms page with compiled XAML, bound to AddStudentToClassRoomViewModel, which
 * MvvmCross presents modally and keeps in navigation history.
 */
using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SchoolManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentationAttribute(NoHistory = false)]
    public partial class AddStudentToClassRoomPage : MvxContentPage<AddStudentToClassRoomViewModel>
    {
        public AddStudentToClassRoomPage()
        {   
            // Builds the controls declared in the page's XAML; they are not available until this
            // call returns.
            InitializeComponent();
        }
    }
}
