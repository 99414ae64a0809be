/*
 * A XAML-compiled page for VideoLessonListViewModel, which MvvmCross shows wrapped in a navigation
 * page and keeps in the back stack.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.ViewModels.VideoLessons;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.VideoLessons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class VideoLessonListPage : MvxContentPage<VideoLessonListViewModel>
    {
        public VideoLessonListPage()
        {
            // Builds the controls declared in the matching XAML; without this call the page shows
            // no content.
            InitializeComponent();
        }
    }
}
