/*
 * Code-behind for a detail page bound to CalculateScoreViewModel and wrapped in a navigation page;
 * its constructor only loads the compiled XAML.
 */
using System;
using CalreRel.Core.ViewModels.CalculateScore;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class CalculateScore : MvxContentPage<CalculateScoreViewModel>
    {
        public CalculateScore()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // Logs the XAML load failure to the console, then rethrows with the original stack
                // trace so construction still fails.
                System.Console.WriteLine(e);
                throw;
            }
        }
    }
}
