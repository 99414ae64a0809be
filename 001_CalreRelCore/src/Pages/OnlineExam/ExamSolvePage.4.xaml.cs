/*
 * Loads the exam-solving page's layout from its XAML at runtime, stores its named elements in the
 * page's fields, and supplies a data template that draws each answer option as a round button.
 * __InitComponentRuntime must run before other code uses those fields, since they stay null until
 * the lookups fill them. The option template takes its colour, text and command from whatever item
 * it is bound to.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
namespace CalreRel.Core.Pages.OnlineExam
{
    using CalreRel.Core.ViewModels.OnlineExam;
    using global::Xamarin.Forms.Xaml;
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;

    #pragma warning disable 108
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlFilePath("Pages\\OnlineExam\\ExamSolvePage.xaml")]
    public partial class ExamSolvePage : MvxContentPage<ExamSolveViewModel>
    {
        private void __InitComponentRuntime()
        {
            // Building the element tree first is required, because the FindByName lookups below
            // can only find names once the XAML is loaded.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ExamSolvePage));
            // A name that is absent from the XAML leaves its field null.
            contentPage = this.FindByName<global::MvvmCross.Forms.Views.MvxContentPage<global::CalreRel.Core.ViewModels.OnlineExam.ExamSolveViewModel>>("contentPage");
            mainLayout = this.FindByName<global::Xamarin.Forms.AbsoluteLayout>("mainLayout");
            questionImage = this.FindByName<global::CalreRel.Core.Controls.PinchToZoomContainer>("questionImage");
            skCanvasView = this.FindByName<global::SkiaSharp.Views.Forms.SKCanvasView>("skCanvasView");
            tools = this.FindByName<global::Xamarin.Forms.StackLayout>("tools");
            handButton = this.FindByName<global::CalreRel.Core.Controls.ExtendedButton>("handButton");
            pencilButton = this.FindByName<global::CalreRel.Core.Controls.ExtendedButton>("pencilButton");
            eraserButton = this.FindByName<global::Xamarin.Forms.Button>("eraserButton");
            colorButton = this.FindByName<global::CalreRel.Core.Controls.ExtendedButton>("colorButton");
            colorFont = this.FindByName<global::Xamarin.Forms.FontImageSource>("colorFont");
            colors = this.FindByName<global::Xamarin.Forms.StackLayout>("colors");
            strokeWidths = this.FindByName<global::Xamarin.Forms.StackLayout>("strokeWidths");
            topLine = this.FindByName<global::Xamarin.Forms.BoxView>("topLine");
            subLine = this.FindByName<global::Xamarin.Forms.BoxView>("subLine");
            gridPager = this.FindByName<global::Xamarin.Forms.Grid>("gridPager");
            // The lookup string must match the XAML name exactly, spelling included.
            timerCotrol = this.FindByName<global::CalreRel.Core.Controls.TimerControl>("timerCotrol");
        }

        /// <summary>
        /// The factory builds a new button for each item, so no button is shared between options.
        /// </summary>
        private static global::Xamarin.Forms.DataTemplate CreateOptionTemplate()
        {
            return new global::Xamarin.Forms.DataTemplate(() =>
            {
                var optionButton = new global::CalreRel.Core.Controls.ExtendedButton
                {
                    // A corner radius of 17 is half the 34-unit width and height, which makes the
                    // button a circle.
                    WidthRequest = 34d,
                    HeightRequest = 34d,
                    CornerRadius = 17,
                    BorderWidth = 2d,
                    FontSize = 14d,
                    BorderColor = global::Xamarin.Forms.Color.Black,
                    TextColor = global::Xamarin.Forms.Color.Black
                };
                optionButton.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "BackgroundColor");
                optionButton.SetBinding(global::Xamarin.Forms.Button.TextProperty, "OptionText");
                optionButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, "OptionSelectedCommand");
                // Passing "." sends the whole bound item as the command parameter, so the command
                // receives the option that was tapped.
                optionButton.SetBinding(global::Xamarin.Forms.Button.CommandParameterProperty, ".");
                optionButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                optionButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                return optionButton;
            });
        }
    }
}
#pragma warning restore 108
#pragma warning restore RECS0108 // Warns about static fields in generic types
