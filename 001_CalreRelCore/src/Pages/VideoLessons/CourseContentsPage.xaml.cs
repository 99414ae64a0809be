/*
 * Declares the Xamarin.Forms page for video lesson contents, which MvvmCross binds to
 * VideoLessonContentsViewModel and shows inside a navigation page that stays in the back stack.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using CalreRel.Core.ViewModels;
using CalreRel.Core.ViewModels.VideoLessons;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.VideoLessons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentationAttribute(WrapInNavigationPage = true, NoHistory = false)]
    public partial class VideoLessonContentsPage : MvxContentPage<VideoLessonContentsViewModel>
    {
		public VideoLessonContentsPage()
		{
            // Builds the controls from the compiled XAML, so they exist before any binding reaches
            // them.
            InitializeComponent();
        }
    }
}
