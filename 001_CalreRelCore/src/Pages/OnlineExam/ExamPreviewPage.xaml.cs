/*
 * A XAML-compiled page bound to ExamPreviewViewModel, which MvvmCross shows in the detail pane of
 * a master-detail layout.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail)]
    public partial class ExamPreviewPage : MvxContentPage<ExamPreviewViewModel>
    {
        public ExamPreviewPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
