/*
 * Code-behind for an MvvmCross page bound to UserStatisticsViewModel, shown as the detail pane of
 * a master-detail layout, wrapped in a navigation page and kept in back history.
 */
using Microcharts;
using CalreRel.Core.Services.Configuration;
using CalreRel.Core.ViewModels.UserStatistics;
using PritaVel.Core.Application.Repositories.Course;
using PritaVel.Core.DomainEntities;
using LiteDB;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Logging;
using CalreRel.Core.Utils;
using MvvmHelpers.Commands;

namespace CalreRel.Core.Pages.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
        public UserStatistics()
        {
            // Builds the element tree declared in the XAML, so named elements from the XAML stay
            // null until this call has run.
            InitializeComponent();
        }
    }
}
