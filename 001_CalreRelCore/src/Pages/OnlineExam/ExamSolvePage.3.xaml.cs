/*
 * Part of the modal exam-solving page. It loads the page's markup, copies its named controls into
 * fields, and supplies a template for answer-option buttons. The fields cover the zoomable
 * question image, the SkiaSharp drawing canvas and its tools, color and stroke-width pickers, a
 * pager grid and a timer. The option template builds each button in code and takes all its state
 * from the item bound to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Essentials;
using CalreRel.Core.Helpers;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.Interfaces;
using MvvmCross.ViewModels;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using CalreRel.Core.Controls;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamSolvePage : MvvmCross.Forms.Views.MvxContentPage<ExamSolveViewModel>
    {
        void __InitComponentRuntime()
        {
            // The markup must load first: named elements exist only once the tree is built, so
            // every lookup below depends on this call.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CalreRel.Core.Pages.OnlineExam.ExamSolvePage));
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
            timerCotrol = this.FindByName<global::CalreRel.Core.Controls.TimerControl>("timerCotrol");
        }

        /// <summary>
        /// Each item in the bound collection gets a fresh button, so its properties must include
        /// those bound below.
        /// </summary>
        static DataTemplate CreateOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                // CornerRadius 17 is half of the 34-unit width and height, which makes the button
                // a circle.
                var optionButton = new ExtendedButton
                {
                    BorderColor = Color.Black,
                    BorderWidth = 2,
                    CornerRadius = 17,
                    FontSize = 14,
                    HeightRequest = 34,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 34
                };
                optionButton.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
                // This resolves against the item, not the page's view model, so each option
                // supplies its own command.
                optionButton.SetBinding(Button.CommandProperty, "OptionSelectedCommand");
                // The "." path binds the whole item, so the command receives the option object
                // itself rather than its text.
                optionButton.SetBinding(Button.CommandParameterProperty, ".");
                optionButton.SetBinding(Button.TextProperty, "OptionText");
                return optionButton;
            });
        }
    }
}
