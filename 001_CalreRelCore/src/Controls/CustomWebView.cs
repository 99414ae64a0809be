/*
 * Extends the Xamarin.Forms WebView with bindable delegate properties so pages and view models can
 * drive full-screen display and navigation. By default, the enter command wraps the view passed as
 * its parameter in a new ContentPage and pushes it modally on the application's main page, and the
 * exit command pops the top modal page. The refresh, back-navigation and can-go-back delegates
 * start out null and bind OneWayToSource, so whatever delegate the control holds is written back
 * to the bound source.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    public class CustomWebView : WebView
    {
        /// <summary>
        /// The default is a single Command instance held in the property metadata, so every
        /// CustomWebView that never sets this property shares it; its parameter is cast to View, so
        /// a non-View parameter throws instead of navigating.
        /// </summary>
        public static readonly BindableProperty EnterFullScreenCommandProperty = BindableProperty.Create(
            "EnterFullScreenCommand",
            typeof(ICommand),
            typeof(CustomWebView),
            new Command(async view => { await DefaultEnterAsync((View)view); })
        );

        public ICommand EnterFullScreenCommand
        {
            get { return (ICommand)GetValue(EnterFullScreenCommandProperty); }
            set
            {
                // An equal value returns early, so reassigning the current command neither calls
                // SetValue nor raises a second PropertyChanged notification.
                if (Equals(EnterFullScreenCommand, value))
                {
                    return;
                }

                SetValue(EnterFullScreenCommandProperty, value);
                OnPropertyChanged(nameof(EnterFullScreenCommand));
            }
        }

        public static readonly BindableProperty ExitFullScreenCommandProperty = BindableProperty.Create(
            "ExitFullScreenCommand",
            typeof(ICommand),
            typeof(CustomWebView),
            new Command(async view => { await DefaultExitAsync(); })
        );

        public ICommand ExitFullScreenCommand
        {
            get { return (ICommand)GetValue(ExitFullScreenCommandProperty); }
            set
            {
                if (Equals(ExitFullScreenCommand, value))
                {
                    return;
                }

                SetValue(ExitFullScreenCommandProperty, value);
                OnPropertyChanged(nameof(ExitFullScreenCommand));
            }
        }

        /// <summary>
        /// Requires Application.Current.MainPage to be set; the view becomes the sole content of a
        /// fresh ContentPage shown modally over the current navigation stack.
        /// </summary>
        static async Task DefaultEnterAsync(View view)
        {
            var contentPage = new ContentPage { Content = view };
            await Application.Current.MainPage.Navigation.PushModalAsync(contentPage);
        }

        /// <summary>
        /// Pops whatever modal page is on top, not necessarily the one DefaultEnterAsync pushed.
        /// </summary>
        static async Task DefaultExitAsync()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
		
		/// <summary>
		/// OneWayToSource sends the value from this control to the binding source, so a view model
		/// bound here receives whichever Action is assigned to the control and can invoke it later.
		/// </summary>
		public static BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(Action), typeof(CustomWebView), null, propertyChanged: null, defaultBindingMode: BindingMode.OneWayToSource);
        public Action RefreshCommand
        {
            get
            {
                return (Action) GetValue(RefreshCommandProperty);
            }

            set
            {
                // For delegates, Equals compares target and method, so assigning a delegate for
                // the same method on the same target is ignored.
                if (Equals(RefreshCommand, value))
                {
                    return;
                }

                SetValue(RefreshCommandProperty, value);
                OnPropertyChanged(nameof(RefreshCommand));
            }
        }

        public static BindableProperty GoBackCommandProperty = BindableProperty.Create(nameof(GoBackCommand), typeof(Action), typeof(CustomWebView), null, propertyChanged: null, defaultBindingMode: BindingMode.OneWayToSource);
        public Action GoBackCommand
        {
            get { return (Action)GetValue(GoBackCommandProperty); }
            set
            {
                if (Equals(GoBackCommand, value))
                {
                    return;
                }

                SetValue(GoBackCommandProperty, value);
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        public static BindableProperty CanGoBackFunctionProperty = BindableProperty.Create(nameof(CanGoBackFunction), typeof(Func<bool>), typeof(CustomWebView), null, propertyChanged: null, defaultBindingMode: BindingMode.OneWayToSource);
        public Func<bool> CanGoBackFunction
        {
            get { return (Func<bool>)GetValue(CanGoBackFunctionProperty); }
            set
            {
                if (Equals(CanGoBackFunction, value))
                {
                    return;
                }

                SetValue(CanGoBackFunctionProperty, value);
                OnPropertyChanged(nameof(CanGoBackFunction));
            }
        }
    }
}
