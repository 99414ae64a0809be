using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamOpticalFormPage : MvxContentPage<ExamOpticalFormViewModel>
    {
        
    }
}
