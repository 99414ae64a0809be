using System;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace CalreRel.Droid.CustomRenderers
{
    /// <summary>
    /// Passes the page's full screen requests (e.g. a video's full screen button) on as events.
    /// </summary>
    public class CustomWebChromeClient : FormsWebChromeClient
    {
        public event EventHandler<EnterFullScreenRequestedEventArgs> EnterFullscreenRequested;

        public event EventHandler ExitFullscreenRequested;

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            EnterFullscreenRequested?.Invoke(this, new EnterFullScreenRequestedEventArgs(view));
        }

        public override void OnHideCustomView()
        {
            ExitFullscreenRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
