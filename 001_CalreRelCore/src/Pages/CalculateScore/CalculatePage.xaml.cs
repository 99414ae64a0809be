/*
 * Defines the MvvmCross page for CalculateViewModel, wrapped in a navigation page, whose
 * constructor loads the compiled XAML and logs any load failure.
 */
using System;
using CalreRel.Core.ViewModels.CalculateScore;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalculatePage : MvxContentPage<CalculateViewModel>
    {
        public CalculatePage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Rethrowing after logging still stops page creation when the XAML fails to load.
                throw;
            }
        }
    }
}
