/*
 * A modal MvvmCross Forms page bound to ExamResultDetailViewModel that stays in navigation
 * history.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation(NoHistory = false)]
    public partial class ExamResultDetailPage : MvxContentPage<ExamResultDetailViewModel>
    {
        public ExamResultDetailPage()
        {
            // Builds the controls declared in this page's XAML part.
            InitializeComponent();
        }
    }
}
