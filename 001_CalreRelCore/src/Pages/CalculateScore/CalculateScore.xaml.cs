/*
 * Code-behind for a XAML page that MvvmCross presents in the detail pane of a master-detail
 * layout, wrapped in a navigation page; the constructor only loads the compiled markup.
 */
using MvvmCross.Forms.Presenters.Attributes;
using System;
using CalreRel.Core.ViewModels.CalculateScore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class CalculateScore
    {
        public CalculateScore()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                // Rethrowing keeps the original stack trace, so building the page still fails
                // after the error is logged.
                throw;
            }
        }
    }
}
