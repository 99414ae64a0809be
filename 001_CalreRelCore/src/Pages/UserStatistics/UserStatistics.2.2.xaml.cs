using CalreRel.Core.ViewModels.UserStatistics;
using FFImageLoading;
using FFImageLoading.Transformations;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using SkiaSharp;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    /// <summary>
    /// Detail placement, navigation-page wrapping and NoHistory false make this page open in the
    /// detail area with a navigation bar and stay on the back stack.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentationAttribute(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory=false)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
    }
}
