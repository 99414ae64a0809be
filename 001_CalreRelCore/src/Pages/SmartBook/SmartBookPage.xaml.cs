/*
 * Part of the modal SmartBook page: it swaps the set of strokes drawn on the canvas and builds the
 * template for round option buttons whose colour, text and command come from each bound item.
 */
using System.Collections.Generic;
using CalreRel.Core.Controls;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.ViewModels.SmartBook;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SmartBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class SmartBookPage : MvxContentPage<SmartBookViewModel>
    {
        private void ApplySavedStrokes(List<SavedStrokes> savedStrokes)
        {
            // Stores a reference to the caller's list, not a copy, so later changes to that list
            // show on the next redraw.
            savedPaths = savedStrokes;
            // Without this the canvas keeps showing the old strokes until something else forces a
            // repaint.
            skCanvasView.InvalidateSurface();
        }

        DataTemplate LoadDataTemplate()
        {
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                // A width and height of 30 with a corner radius of 15 make the button a circle.
                ExtendedButton button = new ExtendedButton
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    TextColor = Color.Black,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    CornerRadius = 15,
                    BorderWidth = 2,
                    BorderColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                };
                button.SetBinding(Button.BackgroundColorProperty, new Binding("BackgroundColor"));
                button.SetBinding(Button.CommandProperty, new Binding("OptionSelectedCommand"));
                // Binding to "." passes the whole item as the parameter, so the command knows
                // which option was tapped.
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.SetBinding(Button.TextProperty, new Binding("OptionText"));
                return button;
            });

            return dataTemplate;
        }
    }
}
