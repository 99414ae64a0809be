/*
 * Android renderer for CustomWebView that configures the native WebView and links it with the
 * shared element in two ways. On attach it fills the element's refresh, go-back and can-go-back
 * delegates with closures over the native control. It also supplies a chrome client whose
 * fullscreen events go to the element's EnterFullScreenCommand and ExitFullScreenCommand, and the
 * activity's bar is hidden or shown to match. _webView holds the current element for those event
 * handlers.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Webkit;
using CalreRel.Core.Controls;
using CalreRel.Droid;
using CalreRel.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CalreRel.Core.Controls.CustomWebView), typeof(CalreRel.Droid.CustomRenderers.CustomWebViewRenderer))]

namespace CalreRel.Droid.CustomRenderers
{
    /// <summary>
    /// Carries the native view sent with an enter-fullscreen request; the renderer converts it to a
    /// Forms view before passing it to the command.
    /// </summary>
    public class EnterFullScreenRequestedEventArgs : EventArgs
    {
        public EnterFullScreenRequestedEventArgs(View view)
        {
            View = view;
        }

        public View View { get; }
    }

    public class CustomWebViewRenderer : WebViewRenderer
    {
        private CustomWebView _webView;

        public CustomWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // Stored even when it is null on detach; the fullscreen handlers read this field.
            this._webView = (CustomWebView)e.NewElement;

            if (Control != null && e.NewElement != null)
            {
                this.InitializeCommands((CustomWebView)e.NewElement);
            }

            if (Control == null)
            {
                return;
            }
            // Even though the Google documentation claims that javascript is disabled by default, using the client causes javascript errors.
            // So just to make sure it is enabled.
            Control.Settings.JavaScriptEnabled = true;

            // Hide that annoying zoom controls.
            Control.Settings.BuiltInZoomControls = true;
            // Pinch zoom stays enabled by the line above; this only hides the on-screen zoom
            // buttons.
            Control.Settings.DisplayZoomControls = false;

            // Shows the page zoomed out all the way.
            Control.Settings.LoadWithOverviewMode = true;

            // Force the cache clear on every load. Just in case.
            Control.ClearCache(true);
        }

        private void InitializeCommands(CustomWebView element)
        {
            // The closures read Control each time they run, so they act on whatever native view
            // the renderer holds then and do nothing when it is gone.
            element.RefreshCommand = () =>
            {
                this.Control?.Reload();
            };

            element.GoBackCommand = () =>
            {
                var webView = this.Control;
                if (webView == null)
                {
                    return;
                }

                if (webView.CanGoBack())
                {
                    webView.GoBack();
                }
            };
            element.CanGoBackFunction = () =>
            {
                var webView = this.Control;
                return webView != null && webView.CanGoBack();
            };
        }

        /// <summary>
        /// Each client created here is subscribed to both fullscreen events, routing them to the
        /// handlers below.
        /// </summary>
        protected override FormsWebChromeClient GetFormsWebChromeClient()
        {
            var client = new CustomWebChromeClient();

            client.EnterFullscreenRequested += OnEnterFullscreenRequested;
            client.ExitFullscreenRequested += OnExitFullscreenRequested;

            return client;
        }
        private void OnEnterFullscreenRequested(object sender, EnterFullScreenRequestedEventArgs eventArgs)
        {
            // If the command is missing or its CanExecute returns false, the request is ignored
            // and the bar is not hidden.
            if (this._webView.EnterFullScreenCommand == null || !this._webView.EnterFullScreenCommand.CanExecute(null))
            {
                return;
            }

            this._webView.EnterFullScreenCommand.Execute(eventArgs.View.ToView());

            FormsApplicationActivity.Current?.HideBar();
        }

        private void OnExitFullscreenRequested(object sender, EventArgs eventArgs)
        {
            if (this._webView.ExitFullScreenCommand == null || !this._webView.ExitFullScreenCommand.CanExecute(null))
            {
                return;
            }

            this._webView.ExitFullScreenCommand.Execute(null);

            FormsApplicationActivity.Current?.ShowBar();
        }
    }
}
