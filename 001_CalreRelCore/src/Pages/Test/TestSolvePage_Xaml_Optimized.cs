/*
 * Builds the view side of a page shown modally through MvvmCross, typed to TestSolveViewModel,
 * with compiler warnings turned off for the whole file. A nested template turns each answer option
 * into a round, bordered button. A runtime routine loads the page's XAML layout and then copies
 * each named element from the loaded tree into a field. The rest of the page class can then reach
 * the canvas, tool buttons, color and stroke-width rows, pager grid and timer directly.
 */
#pragma warning disable 

namespace CalreRel.Core.Pages.Test {
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using MvvmCross.Forms.Presenters.Attributes;
	using MvvmCross.Forms.Views;
	
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	[global::MvvmCross.Forms.Presenters.Attributes.MvxModalPresentation(NoHistory=false)]
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\Test\\TestSolvePage.xaml")]
	public partial class TestSolvePage : global::MvvmCross.Forms.Views.MvxContentPage<global::CalreRel.Core.ViewModels.Test.TestSolveViewModel> {

		/// <summary>
		/// Each call builds a new button, so every option shown from this template gets its own
		/// instance rather than sharing one view.
		/// </summary>
		private sealed class OptionButtonTemplate {
			internal object LoadDataTemplate ()
			{
				global::CalreRel.Core.Controls.ExtendedButton optionButton = new global::CalreRel.Core.Controls.ExtendedButton ();
				// These bindings resolve against the option item the button is created for, so
				// BackgroundColor, OptionText and OptionSelectedCommand must exist on that item,
				// not on the page's view model.
				optionButton.SetBinding (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColor");
				optionButton.SetValue (global::Xamarin.Forms.Button.BorderColorProperty, global::Xamarin.Forms.Color.Black);
				optionButton.SetValue (global::Xamarin.Forms.Button.BorderWidthProperty, (double)2);
				optionButton.SetBinding (global::Xamarin.Forms.Button.CommandProperty, "OptionSelectedCommand");
				// The "." path passes the bound option object itself to the command, which is how
				// the handler knows which option was tapped.
				optionButton.SetBinding (global::Xamarin.Forms.Button.CommandParameterProperty, ".");
				// A radius of 17 is half of the 34 by 34 size requested below, so the button draws
				// as a circle; changing the size without the radius breaks that shape.
				optionButton.SetValue (global::Xamarin.Forms.Button.CornerRadiusProperty, 17);
				optionButton.SetValue (global::Xamarin.Forms.Button.FontSizeProperty, (double)14);
				optionButton.SetValue (global::Xamarin.Forms.VisualElement.HeightRequestProperty, (double)34);
				optionButton.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				optionButton.SetBinding (global::Xamarin.Forms.Button.TextProperty, "OptionText");
				optionButton.SetValue (global::Xamarin.Forms.Button.TextColorProperty, global::Xamarin.Forms.Color.Black);
				optionButton.SetValue (global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				optionButton.SetValue (global::Xamarin.Forms.VisualElement.WidthRequestProperty, (double)34);
				return optionButton;
			}
		}

		void __InitComponentRuntime () {
			// Must run before any FindByName call, because the named elements are only registered
			// in the page's name scope while the XAML is loaded.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::CalreRel.Core.Pages.Test.TestSolvePage));
			contentPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::MvvmCross.Forms.Views.MvxContentPage<global::CalreRel.Core.ViewModels.Test.TestSolveViewModel>> ((global::Xamarin.Forms.Element)this, "contentPage");
			mainLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.AbsoluteLayout> ((global::Xamarin.Forms.Element)this, "mainLayout");
			questionImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalreRel.Core.Controls.PinchToZoomContainer> ((global::Xamarin.Forms.Element)this, "questionImage");
			skCanvasView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SkiaSharp.Views.Forms.SKCanvasView> ((global::Xamarin.Forms.Element)this, "skCanvasView");
			tools = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout> ((global::Xamarin.Forms.Element)this, "tools");
			handButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalreRel.Core.Controls.ExtendedButton> ((global::Xamarin.Forms.Element)this, "handButton");
			pencilButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalreRel.Core.Controls.ExtendedButton> ((global::Xamarin.Forms.Element)this, "pencilButton");
			// Each requested type must match the element declared in the XAML: the eraser is a
			// plain Button, while the other tool buttons are ExtendedButton.
			eraserButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button> ((global::Xamarin.Forms.Element)this, "eraserButton");
			colorButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalreRel.Core.Controls.ExtendedButton> ((global::Xamarin.Forms.Element)this, "colorButton");
			// The name lookup also covers non-view objects; this is the image source of the color
			// button, so code can change its glyph or color later.
			colorFont = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.FontImageSource> ((global::Xamarin.Forms.Element)this, "colorFont");
			colors = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout> ((global::Xamarin.Forms.Element)this, "colors");
			strokeWidths = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout> ((global::Xamarin.Forms.Element)this, "strokeWidths");
			topLine = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView> ((global::Xamarin.Forms.Element)this, "topLine");
			subLine = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView> ((global::Xamarin.Forms.Element)this, "subLine");
			gridPager = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid> ((global::Xamarin.Forms.Element)this, "gridPager");
			timerCotrol = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::CalreRel.Core.Controls.TimerControl> ((global::Xamarin.Forms.Element)this, "timerCotrol");
		}
	}
}
