/*
 * Supplies a template that builds a small circular bordered button for each answer option on the
 * exam page, binding its colour, text and command to the option item it represents.
 */
namespace CalreRel.Core.Pages.OnlineExam
{
	using MvvmCross.Forms.Presenters.Attributes;
	using MvvmCross.Forms.Views;

	using CalreRel.Core.Controls;
	using CalreRel.Core.ViewModels.OnlineExam;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[MvxModalPresentation(NoHistory = false)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExamSolvePage : MvxContentPage<ExamSolveViewModel>
	{
		/// <summary>
		/// Each read returns a fresh DataTemplate, and the factory runs once for each rendered
		/// item.
		/// </summary>
		public static DataTemplate OptionTemplate => new DataTemplate(CreateOptionButton);

		private static object CreateOptionButton()
		{
			var optionButton = new ExtendedButton
			{
				BorderColor = Color.Black,
				BorderWidth = 2.0,
				CornerRadius = 14,
				FontSize = 10,
				HeightRequest = 28.0,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 28.0
			};

			optionButton.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
			optionButton.SetBinding(Button.CommandProperty, "OptionSelectedCommand");
			// The path "." passes the option item itself as the command parameter.
			optionButton.SetBinding(Button.CommandParameterProperty, ".");
			optionButton.SetBinding(Button.TextProperty, "OptionText");

			return optionButton;
		}
	}
}
