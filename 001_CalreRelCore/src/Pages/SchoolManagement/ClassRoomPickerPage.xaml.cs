/*
 * Defines a XAML-compiled MvvmCross page bound to ClassRoomPickerViewModel, which the presenter
 * shows modally and keeps in navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SchoolManagement
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassRoomPickerPage : MvxContentPage<ClassRoomPickerViewModel>
    {
        public ClassRoomPickerPage()
        {
            // Builds the controls declared in the matching XAML.
            InitializeComponent();
        }
    }
}
