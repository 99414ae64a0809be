/*
 * Xamarin.Forms page for the score types view model, presented by MvvmCross as a detail page
 * inside a navigation page; its constructor loads the compiled XAML and logs any load failure.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public partial class ScoreTypesPage : MvxContentPage<ViewModels.CalculateScore.ScoreTypesViewModel>
	{
		public ScoreTypesPage()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				// A bare throw keeps the original stack trace, so construction still fails after
				// the error is printed.
				throw;
			}

		}
	}
}
