// Stand-in for Xamarin.Forms.Platform.Android's renderers and extensions as 002_CalreRelDroid uses them:
// a renderer is an Android view that holds its Forms element and a native control, created and
// updated as the element changes. Nothing is drawn on this screenless phone.
using System;
using System.ComponentModel;
using Android.Content;
using AView = Android.Views.View;
using AButton = Android.Widget.Button;
using AEditText = Android.Widget.EditText;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : AView, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        /// <summary>Whether the renderer wraps its control in a container (no effect on this phone).</summary>
        protected bool AutoPackage { get; set; } = true;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>Attaches the renderer to an element (null detaches it).</summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// Only stores the control here; in Xamarin.Forms, SetNativeControl also adds the control
        /// as the renderer's child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class EntryRenderer : ViewRenderer<Entry, AEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null) SetNativeControl(new AEditText(Context));
                // Text flows only from the element to the control here; the Xamarin.Forms
                // EntryRenderer also writes native edits back to Entry.Text.
                Control.Text = e.NewElement.Text;
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
            base.OnElementPropertyChanged(sender, e);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (e.NewElement != null)
            {
                // No click listener is set here, so tapping the native button never raises the
                // element's Clicked; the Xamarin.Forms renderer passes clicks on to the Button.
                if (Control == null) SetNativeControl(new AButton(Context));
                Control.Text = e.NewElement.Text;
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Button.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
            base.OnElementPropertyChanged(sender, e);
        }
    }

    /// <summary>
    /// Adds nothing to WebChromeClient here; the Xamarin.Forms class adds its own handling, such as
    /// the file chooser.
    /// </summary>
    public class FormsWebChromeClient : global::Android.Webkit.WebChromeClient
    {
    }

    /// <summary>The native web view loads the element's source; the page's chrome client comes from GetFormsWebChromeClient.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected virtual FormsWebChromeClient GetFormsWebChromeClient() => new FormsWebChromeClient();

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AWebView(Context));
                    // Only a chrome client is set here; the Xamarin.Forms renderer also sets its
                    // own WebViewClient, which raises Navigating and Navigated.
                    Control.SetWebChromeClient(GetFormsWebChromeClient());
                }
                Load();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
            base.OnElementPropertyChanged(sender, e);
        }

        void Load()
        {
            if (Control == null) return;
            switch (Element?.Source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url): Control.LoadUrl(url.Url); break;
                case HtmlWebViewSource html: Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null); break;
            }
        }
    }

    /// <summary>A native view placed in the Forms tree.</summary>
    public class NativeViewWrapper : View
    {
        public NativeViewWrapper(AView nativeView) { NativeView = nativeView; }
        public AView NativeView { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            byte Part(double v) => (byte)Math.Round(255 * Math.Clamp(v, 0, 1));
            return new global::Android.Graphics.Color(Part(self.R), Part(self.G), Part(self.B), Part(self.A));
        }
    }

    public static class LayoutExtensions
    {
        public static View ToView(this AView view) => new NativeViewWrapper(view);
    }
}
