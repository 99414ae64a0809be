/*
 * Page shown by MvvmCross in the detail area of a master-detail layout, bound to
 * ExamReportsViewModel, wrapped in a navigation page and kept in navigation history.
 */
using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamReportsPage : MvxContentPage<ExamReportsViewModel>
    {

        public ExamReportsPage()
        {
            // Any exception raised while loading the XAML is caught and discarded, so construction
            // still completes.
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
            
        }
    }
}
