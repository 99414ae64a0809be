// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and platform: LoadApplication
// shows the app on a screenless phone. As Android's platform does, it sends Appearing/Disappearing
// when the visible pages change (main page, modal pages, navigation, flyout and tab pages), sends the
// application its start/sleep/resume, creates the renderers registered with [assembly: ExportRenderer]
// for elements in the tree, and handles the back key (top modal, then the main page, else finish).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        readonly ConditionalWeakTable<Element, IVisualElementRenderer> _renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        readonly HashSet<Page> _hooked = new HashSet<Page>();
        List<Page> _visible = new List<Page>();
        Application _application;
        bool _started, _refreshPosted;

        /// <summary>The application loaded into this activity.</summary>
        public Application Application => _application;

        /// <summary>The pages shown now, outermost first (the top modal page, else the main page, and the pages it shows).</summary>
        public IReadOnlyList<Page> VisiblePages => _visible;

        /// <summary>The renderer created for an element, if its type has one registered.</summary>
        public IVisualElementRenderer GetRenderer(Element element) => _renderers.TryGetValue(element, out var r) ? r : null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Refresh(); };
            application.ModalPushed += (s, e) => Refresh();
            application.ModalPopped += (s, e) => Refresh();
            application.DescendantAdded += (s, e) => CreateRenderers(e.Element);
            Refresh();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null) return;
            if (_started) _application.SendResume();
            else _application.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            _application?.SendSleep();
            base.OnStop();
        }

        public override void OnBackPressed()
        {
            var modals = _application?.MainPage?.Navigation.ModalStack;
            if (modals != null && modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed()) _application.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }

        void Refresh()
        {
            if (_refreshPosted) return;
            _refreshPosted = true;
            Forms.MainThread.Post(() =>
            {
                _refreshPosted = false;
                var modals = _application.MainPage?.Navigation.ModalStack;
                var root = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : _application.MainPage;
                var now = new List<Page>();
                Collect(root, now);
                foreach (var gone in _visible.Except(now).Reverse()) gone.SendDisappearing();
                var added = now.Except(_visible).ToList();
                _visible = now;
                foreach (var page in added)
                {
                    CreateRenderers(page);
                    page.SendAppearing();
                }
            });
        }

        void Collect(Page page, List<Page> into)
        {
            if (page == null) return;
            into.Add(page);
            if (_hooked.Add(page) && (page is FlyoutPage || page is IPageContainer<Page>))
                page.PropertyChanged += OnContainerChanged;
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, into);
                Collect(flyout.Detail, into);
            }
            else if (page is IPageContainer<Page> container) Collect(container.CurrentPage, into);
        }

        void OnContainerChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is "CurrentPage" or "Detail" or "Flyout" or "Master") Refresh();
        }

        void CreateRenderers(Element element)
        {
            if (element is VisualElement visual && !_renderers.TryGetValue(visual, out _))
            {
                var type = Registrar.Registered.GetHandlerTypeForObject(visual);
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, this);
                    _renderers.Add(visual, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) CreateRenderers(child);
        }
    }
}
