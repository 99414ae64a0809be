using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SchoolManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class AddStudentToClassRoomPage : MvxContentPage<AddStudentToClassRoomViewModel>
    {
    }
}
