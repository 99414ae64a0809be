/*
 * Defines an MvvmCross page for TestOpticalFormViewModel that builds its layout from XAML and
 * supplies a DataTemplate rendering each option item as a small round button. The page is wrapped
 * in a navigation page and kept in history.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.Controls;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Test
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class TestOpticalFormPage : MvxContentPage<TestOpticalFormViewModel>
    {
        public TestOpticalFormPage()
        {
            // Builds the page's content from the XAML tied to this type.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TestOpticalFormPage));
        }

        internal static DataTemplate CreateOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                // Width 24, height 24 and corner radius 12 together make the button a circle.
                var optionButton = new ExtendedButton
                {
                    BorderColor = Color.Black,
                    BorderWidth = 2d,
                    CornerRadius = 12,
                    FontSize = 10d,
                    HeightRequest = 24d,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 24d
                };

                optionButton.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
                optionButton.SetBinding(Button.CommandProperty, "OptionSelectedCommand");
                // Binding "." passes the whole item to OptionSelectedCommand, so the command
                // receives the tapped option.
                optionButton.SetBinding(Button.CommandParameterProperty, ".");
                optionButton.SetBinding(Button.TextProperty, "OptionText");

                return optionButton;
            });
        }
    }
}
