/*
 * Code-behind for an MvvmCross Forms page typed to ExamResultDetailViewModel and presented
 * modally, with NoHistory set to false; its layout comes from compiled XAML.
 */
using DLToolkit.Forms.Controls;
using CalreRel.Core.ViewModels.OnlineExam;
using FFImageLoading.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultDetailPage : MvxContentPage<ExamResultDetailViewModel>
    {
        public ExamResultDetailPage()
        {
            // Builds the elements declared in the XAML; without this call the page has no content.
            InitializeComponent();
        }
    }
}
