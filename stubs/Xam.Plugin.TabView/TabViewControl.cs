// Stand-in for Xam.Plugin.TabView (not served by any registry here): a tab control holding TabItems.
// It shows a row of header buttons and the selected tab; the phone taps a header button (or sets
// SelectedTabIndex) to switch tabs.
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Xam.Plugin.TabView
{
    public class TabItem : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabItem));

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
    }

    public class TabViewControl : ContentView
    {
        static BindableProperty P<T>(string name, T def = default) =>
            BindableProperty.Create(name, typeof(T), typeof(TabViewControl), def, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((TabViewControl)b).Sync());

        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(nameof(ItemSource),
            typeof(ObservableCollection<TabItem>), typeof(TabViewControl), null,
            propertyChanged: (b, o, n) => ((TabViewControl)b).OnItemSourceChanged(o, n),
            defaultValueCreator: b => ((TabViewControl)b).Watch(new ObservableCollection<TabItem>()));
        public static readonly BindableProperty SelectedTabIndexProperty = P(nameof(SelectedTabIndex), 0);
        public static readonly BindableProperty HeaderBackgroundColorProperty = P(nameof(HeaderBackgroundColor), Color.Default);
        public static readonly BindableProperty HeaderSelectionUnderlineColorProperty = P(nameof(HeaderSelectionUnderlineColor), Color.Default);
        public static readonly BindableProperty HeaderTabTextColorProperty = P(nameof(HeaderTabTextColor), Color.Default);
        public static readonly BindableProperty HeaderTabTextFontAttributesProperty = P(nameof(HeaderTabTextFontAttributes), FontAttributes.None);
        /// <summary>
        /// IsSwipeEnabled is only stored in this stub and no swipe gesture switches tabs; in the
        /// plugin it turns swiping between tabs on or off.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty = P(nameof(IsSwipeEnabled), true);
        public static readonly BindableProperty TabHeaderSpacingProperty = P(nameof(TabHeaderSpacing), 0d);

        public ObservableCollection<TabItem> ItemSource { get => (ObservableCollection<TabItem>)GetValue(ItemSourceProperty); set => SetValue(ItemSourceProperty, value); }
        public int SelectedTabIndex { get => (int)GetValue(SelectedTabIndexProperty); set => SetValue(SelectedTabIndexProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public Color HeaderSelectionUnderlineColor { get => (Color)GetValue(HeaderSelectionUnderlineColorProperty); set => SetValue(HeaderSelectionUnderlineColorProperty, value); }
        public Color HeaderTabTextColor { get => (Color)GetValue(HeaderTabTextColorProperty); set => SetValue(HeaderTabTextColorProperty, value); }
        public FontAttributes HeaderTabTextFontAttributes { get => (FontAttributes)GetValue(HeaderTabTextFontAttributesProperty); set => SetValue(HeaderTabTextFontAttributesProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public double TabHeaderSpacing { get => (double)GetValue(TabHeaderSpacingProperty); set => SetValue(TabHeaderSpacingProperty, value); }

        readonly StackLayout _header = new StackLayout { Orientation = StackOrientation.Horizontal };
        readonly StackLayout _root = new StackLayout { Spacing = 0 };

        public TabViewControl()
        {
            _root.Children.Add(_header);
            Content = _root;
        }

        ObservableCollection<TabItem> Watch(ObservableCollection<TabItem> items)
        {
            if (items != null) items.CollectionChanged += (s, e) => { if (s == ItemSource) Sync(); };
            return items;
        }

        void OnItemSourceChanged(object oldValue, object newValue)
        {
            Watch(newValue as ObservableCollection<TabItem>);
            Sync();
        }

        /// <summary>Rebuilds the header buttons and shows only the selected tab (the tabs stay in place, keeping their bindings).</summary>
        void Sync()
        {
            if (_root == null) return; // a property default set before construction
            _header.Spacing = TabHeaderSpacing;
            _header.BackgroundColor = HeaderBackgroundColor;
            _header.Children.Clear();
            var items = ItemSource;
            bool same = items != null && _root.Children.Skip(1).SequenceEqual(items);
            if (!same) while (_root.Children.Count > 1) _root.Children.RemoveAt(1);
            if (items == null) return;
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                bool selected = i == SelectedTabIndex;
                // The selection underline colour is drawn as a 2-wide border around the whole
                // selected header button in this stub, unlike the plugin, which shows an underline
                // beneath the selected header.
                var button = new Button
                {
                    TextColor = HeaderTabTextColor, FontAttributes = HeaderTabTextFontAttributes,
                    BackgroundColor = Color.Transparent, BorderWidth = selected ? 2 : 0,
                    BorderColor = selected ? HeaderSelectionUnderlineColor : Color.Transparent,
                    Command = new Command(() => SelectedTabIndex = index)
                };
                button.SetBinding(Button.TextProperty, new Binding(nameof(TabItem.HeaderText), source: items[i]));
                _header.Children.Add(button);
                items[i].IsVisible = selected;
                if (!same) _root.Children.Add(items[i]);
            }
        }
    }
}
