/*
 * Code-behind for an MvvmCross Forms page bound to SchoolReportsViewModel, shown in the detail
 * area of a master-detail layout, wrapped in a navigation page and kept in navigation history.
 */
using System;
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolReportsPage : MvxContentPage<SchoolReportsViewModel>
    {
        public SchoolReportsPage()
        {
            try
            {
                // Builds the page's controls from its XAML, which is compiled at build time.
                InitializeComponent();
            }
            catch (Exception ex)
            {

            }
        }
    }

}
