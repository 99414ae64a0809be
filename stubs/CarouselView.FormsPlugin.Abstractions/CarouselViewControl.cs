// Stand-in for CarouselView.FormsPlugin (not served by any registry here): a carousel whose items
// are views or are made by ItemTemplate; it shows the item at Position as its content. The phone
// swipes by setting Position.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal, Vertical }

    public class CarouselViewControl : ContentView
    {
        static BindableProperty P<T>(string name, T def = default, bool refresh = false) =>
            BindableProperty.Create(name, typeof(T), typeof(CarouselViewControl), def, BindingMode.TwoWay,
                propertyChanged: refresh ? (b, o, n) => ((CarouselViewControl)b).OnItemsChanged(o, n) : null);

        public static readonly BindableProperty ItemsSourceProperty = P<IEnumerable>(nameof(ItemsSource), refresh: true);
        public static readonly BindableProperty ItemTemplateProperty = P<DataTemplate>(nameof(ItemTemplate), refresh: true);
        public static readonly BindableProperty PositionProperty = P(nameof(Position), 0, true);
        public static readonly BindableProperty OrientationProperty = P(nameof(Orientation), CarouselViewOrientation.Horizontal);
        public static readonly BindableProperty InterPageSpacingProperty = P(nameof(InterPageSpacing), 0);
        public static readonly BindableProperty ShowIndicatorsProperty = P(nameof(ShowIndicators), false);
        public static readonly BindableProperty IndicatorsTintColorProperty = P(nameof(IndicatorsTintColor), Color.Silver);
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = P(nameof(CurrentPageIndicatorTintColor), Color.Gray);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public CarouselViewOrientation Orientation { get => (CarouselViewOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public int InterPageSpacing { get => (int)GetValue(InterPageSpacingProperty); set => SetValue(InterPageSpacingProperty, value); }
        public bool ShowIndicators { get => (bool)GetValue(ShowIndicatorsProperty); set => SetValue(ShowIndicatorsProperty, value); }
        public Color IndicatorsTintColor { get => (Color)GetValue(IndicatorsTintColorProperty); set => SetValue(IndicatorsTintColorProperty, value); }
        public Color CurrentPageIndicatorTintColor { get => (Color)GetValue(CurrentPageIndicatorTintColorProperty); set => SetValue(CurrentPageIndicatorTintColorProperty, value); }

        void OnItemsChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged o && oldValue != newValue) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n && oldValue != newValue) n.CollectionChanged += OnCollectionChanged;
            ShowCurrent();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        /// <summary>The item at Position becomes the content: a view as it is, else made by ItemTemplate
        /// for the item (with no template, shown as its text).</summary>
        void ShowCurrent()
        {
            // Only the item at Position is made into a view, and a Position out of range leaves
            // Content null; the plugin itself lays its items out as pages of a native pager.
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            var view = item as View;
            if (view == null && item != null)
            {
                view = ItemTemplate?.CreateContent() as View ?? new Label { Text = item.ToString() };
                view.BindingContext = item;
            }
            if (!ReferenceEquals(Content, view)) Content = view;
        }
    }
}
