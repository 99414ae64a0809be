/*
 * Builds a full-screen camera overlay as a three-by-three grid: translucent red frames mark the
 * four corners, labels in the top and bottom middle cells show text, and a flash button sits in
 * the centre cell. The labels' text and the button's visibility are bound to the overlay's own
 * bindable properties, so a caller or view model sets TopText, BottomText and ShowFlashButton
 * rather than touching the child views. A tap on the button raises FlashButtonClicked, and any
 * command assigned to FlashCommand is copied onto the button so it runs on the same tap.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.Omr.Views
{
    public class ObnoLixOptikDefaultOverlay : Grid
    {
        /// <summary>
        /// Created once in the constructor and never replaced; their Text follows the bindings set
        /// there.
        /// </summary>
        private readonly Label
            topText,
            botText
            ;
        /// <summary>
        /// The button also receives FlashCommand through OnFlashCommandChanged, which needs this
        /// field to be set first.
        /// </summary>
        private readonly Button flash;

        public ObnoLixOptikDefaultOverlay()
        {
            // The bindings below use the overlay as their source, so they resolve against
            // TopText, BottomText and ShowFlashButton.

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Rows split the height 1 : 1.5 : 1, so the middle row gets 1.5/3.5 of it; on a
            // 700-high grid that is 300, against 200 for each outer row.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Three equal columns: the corner frames use the outer two, and the labels and button
            // use the middle one.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            // Page size is read only once, here, so a later rotation or resize doesn't change the
            // frames' size requests.
            var myWidth = Application.Current.MainPage.Width;
            var myHeight = Application.Current.MainPage.Height;

            // For example, a 360 by 640 page gives each corner frame a request of 120 wide and 256
            // high.
            var criteria = myWidth / 3;

            var criteriaHeight = myHeight / 2.5;

            // Grid Children.Add takes the column before the row, so this frame lands in column 0,
            // row 0 (top-left); the next three fill bottom-left, top-right and bottom-right.
            Children.Add(new Frame
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                BackgroundColor = Color.Transparent,
                BorderColor = Color.Red,
                Opacity = 0.7,
                CornerRadius = 7,
                WidthRequest = criteria,
                HeightRequest = criteriaHeight
                   
            }, 0, 0);
            Children.Add(new Frame
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                BackgroundColor = Color.Transparent,
                BorderColor = Color.Red,
                WidthRequest = criteria,
                HeightRequest = criteriaHeight,
                CornerRadius = 7,
                Opacity=0.7,
            }, 0, 2);


            Children.Add(new Frame
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                BackgroundColor = Color.Transparent,
                BorderColor = Color.Red,
                WidthRequest = criteria,
                HeightRequest = criteriaHeight,
                CornerRadius = 7,
                 Opacity=0.7,
            }, 2, 0);


            Children.Add(new Frame
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                BackgroundColor = Color.Transparent,
                BorderColor = Color.Red,
                 Opacity=0.7,
                WidthRequest = criteria,
                HeightRequest = criteriaHeight,
                CornerRadius = 7

            }, 2, 2);
            topText = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                AutomationId = nameof(topText)
            };
            // Because the source is the overlay itself, the label shows TopText whatever
            // BindingContext it inherits.
            topText.SetBinding(Label.TextProperty, new Binding("TopText", source: this));
            Children.Add(topText, 1, 0);

            botText = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                AutomationId = nameof(botText)
            };
            botText.SetBinding(Label.TextProperty, new Binding("BottomText", source: this));
            Children.Add(botText, 1, 2);

            flash = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Text = "Flash",
                TextColor = Color.White,
                AutomationId = nameof(flash),
            };
            // The button stays hidden until ShowFlashButton is true, because that property
            // defaults to false.
            flash.SetBinding(IsVisibleProperty, new Binding("ShowFlashButton", source: this));
            flash.Clicked += (sender, e) =>
            {
                // Handlers receive the button, not the overlay, as sender.
                FlashButtonClicked?.Invoke(flash, e);
            }; ;
            Children.Add(flash, 1, 1);
        }


        public string TopText
        {
            get => (string)this.GetValue(TopTextProperty);
            set
            {
                // The ordinal comparison is case-sensitive, so a change of case alone still counts
                // as a new value; an equal value returns early without setting or notifying.
                if (String.Equals(this.TopText, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.SetValue(TopTextProperty, value);
                this.OnPropertyChanged(nameof(TopText));
            }
        }

        public string BottomText
        {
            get => (string)this.GetValue(BottomTextProperty);
            set
            {
                if (String.Equals(this.BottomText, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.SetValue(BottomTextProperty, value);
                this.OnPropertyChanged(nameof(this.BottomText));
            }
        }
        public bool ShowFlashButton
        {
            get => (bool)this.GetValue(ShowFlashButtonProperty);
            set
            {
                if (this.ShowFlashButton == value)
                {
                    return;
                }
                this.SetValue(ShowFlashButtonProperty, value);
                this.OnPropertyChanged(nameof(this.ShowFlashButton));
            }
        }

        public ICommand FlashCommand
        {
            get => (ICommand)this.GetValue(FlashCommandProperty);
            set
            {
                // The static Equals handles null on either side, so clearing an already null
                // command is a no-op.
                if (Equals(this.FlashCommand, value))
                {
                    return;
                }
                this.SetValue(FlashCommandProperty, value);
                this.OnPropertyChanged(nameof(this.FlashCommand));
            }
        }

        public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);

        public event FlashButtonClickedDelegate FlashButtonClicked;

        /// <summary>
        /// Both text properties start as an empty string and bind two-way by default.
        /// </summary>
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(
                propertyName: nameof(TopText),
                returnType: typeof(string),
                declaringType: typeof(ObnoLixOptikDefaultOverlay),
                defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);
            

        public static readonly BindableProperty BottomTextProperty =
            BindableProperty.Create(
                propertyName: nameof(BottomText),
                returnType: typeof(string),
                declaringType: typeof(ObnoLixOptikDefaultOverlay),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ShowFlashButtonProperty =
            BindableProperty.Create(
                nameof(ShowFlashButton),
                returnType: typeof(bool),
                declaringType: typeof(ObnoLixOptikDefaultOverlay),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// This property has no default value, so FlashCommand is null until it is set; each change
        /// goes through OnFlashCommandChanged.
        /// </summary>
        public static BindableProperty FlashCommandProperty =
            BindableProperty.Create(nameof(FlashCommand),
                typeof(ICommand),
                typeof(ObnoLixOptikDefaultOverlay),
                propertyChanged: OnFlashCommandChanged,
                defaultBindingMode: BindingMode.TwoWay);

        private static void OnFlashCommandChanged(BindableObject bindable, object oldvalue, object newValue)
        {
            // Returns early when the bindable isn't this overlay or its button doesn't exist yet;
            // otherwise the button's Command takes the new value, and a value that isn't an
            // ICommand becomes null.
            if ((bindable as ObnoLixOptikDefaultOverlay)?.flash == null) return;
            ((ObnoLixOptikDefaultOverlay)bindable).flash.Command = newValue as ICommand;
        }

        private void OnFlash(object sender, EventArgs e)
        {
            FlashButtonClicked?.Invoke(flash, e);
        }
    }
}
