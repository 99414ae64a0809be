/*
 * Shows a bound collection as a scrollable stack: a Grid holds a ScrollView whose StackLayout is
 * rebuilt from ItemsSource through ItemTemplate each time ItemsSource changes. Each item view gets
 * a tap recognizer tied to an inner command, which sets SelectedItem to the item's binding context
 * and then back to null. The SelectedItem change callback raises SelectedItemChanged and runs
 * SelectedCommand when it can execute. ListOrientation and Spacing are plain properties read only
 * while rebuilding or scrolling, so set them before ItemsSource.
 */
using MvvmCross.Binding.Extensions;
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    public class HvScrollGridView : Grid
    {
        public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create("SelectedCommand", typeof(ICommand), typeof(HvScrollGridView), null, propertyChanged: null);
        /// <summary>
        /// Every change of the source, including to null, rebuilds all item views through SetItems.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(HvScrollGridView), null, BindingMode.TwoWay, propertyChanged: ItemsSourceChanged);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(HvScrollGridView), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(HvScrollGridView), null, propertyChanged: null);
        private ICommand _innerSelectedCommand;
        private readonly ScrollView _scrollView;
        private readonly StackLayout _itemsStackLayout;
        /// <summary>
        /// Defaults to Vertical, the zero value of StackOrientation.
        /// </summary>
        private StackOrientation _listOrientation;
        private double _spacing;

        public event EventHandler SelectedItemChanged;

        public HvScrollGridView()
        {
            _scrollView = new ScrollView();
            // BackgroundColor, Padding and Spacing are copied once here, at their
            // construction-time values; later changes reach the stack only where SetItems copies
            // Spacing and BackgroundColor again.
            _itemsStackLayout = new StackLayout
            {
                BackgroundColor = BackgroundColor,
                Padding = Padding,
                Spacing = Spacing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _scrollView.BackgroundColor = BackgroundColor;
            _scrollView.Content = _itemsStackLayout;
            Children.Add(_scrollView);
        }

        public StackOrientation ListOrientation
        {
            get => _listOrientation;
            set
            {
                // Changing this does not re-lay out existing items; it takes effect at the next
                // SetItems or ScrollToSelectedItem.
                if (_listOrientation == value)
                    return;
                _listOrientation = value;
                OnPropertyChanged(nameof(ListOrientation));
            }
        }

        public double Spacing
        {
            get => _spacing;
            set
            {
                if (_spacing == value)
                    return;
                _spacing = value;
                OnPropertyChanged(nameof(Spacing));
            }
        }

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set
            {
                if (Equals(SelectedCommand, value))
                    return;
                SetValue(SelectedCommandProperty, value);
                OnPropertyChanged(nameof(SelectedCommand));
            }
        }
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set
            {
                if (Equals(ItemsSource, value))
                    return;
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set
            {
                if (Equals(SelectedItem, value))
                    return;
                SetValue(SelectedItemProperty, value);
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set
            {
                if (Equals(ItemTemplate, value))
                    return;
                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }

        /// <summary>
        /// Being async void, the caller cannot await the scroll or observe its exceptions.
        /// </summary>
        public async void ScrollToAsync(double x, double y, bool animated)
        {
            await _scrollView.ScrollToAsync(x, y, animated);
        }

        public async void ScrollToSelectedItem(bool animated)
        {
            // The offset math below assumes every item has the same size, so index times item size
            // gives the item's position.
            int selectedItemIndex = ItemsSource.GetPosition(SelectedItem);

            switch(ListOrientation)
            {
                case StackOrientation.Vertical:
                    // Content height is split evenly per item and Spacing is added: height 500, 5
                    // items, spacing 10 gives 110, so index 2 scrolls to y = 220.
                    double offsetHeight = _scrollView.Content.Height / ItemsSource.Count() + Spacing;
                    await _scrollView.ScrollToAsync(0, offsetHeight * selectedItemIndex, animated);
                    break;
                case StackOrientation.Horizontal:
                    // Horizontal scrolling centres the item in this view rather than aligning its
                    // left edge.
                    double screenHorizontalCenter = this.Width / 2;
                    double offsetWidth = _scrollView.Content.Width / ItemsSource.Count() + Spacing;
                    // Width 400, content 1000, 10 items, spacing 0: offsetWidth 100, centre 200,
                    // so index 5 scrolls to 500 - (200 - 50) = 350.
                    await _scrollView.ScrollToAsync(((selectedItemIndex * offsetWidth) - (screenHorizontalCenter - (offsetWidth / 2))), 0, animated);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (HvScrollGridView)bindable;
            listView.SetItems();
        }

        protected virtual void SetItems()
        {
            _itemsStackLayout.Children.Clear();
            _itemsStackLayout.Spacing = Spacing;
            // A new command is made on each rebuild and must exist before the loop, because
            // GetItemView hands it to every tap recognizer it creates.
            _innerSelectedCommand = new Command<View>(view =>
            {
                SelectedItem = view.BindingContext;
                // Resetting to null makes the next tap on the same item a real change again, so
                // the change callback runs twice per tap: once with the item, once with null.
                SelectedItem = null;
            });

            _itemsStackLayout.Orientation = ListOrientation;
            _scrollView.Orientation = ListOrientation == StackOrientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
            // A null source leaves the stack empty, since its children were cleared above.
            if (ItemsSource == null)
                return;


            foreach (var item in ItemsSource)
                _itemsStackLayout.Children.Add(GetItemView(item));
            _itemsStackLayout.BackgroundColor = BackgroundColor;

            // Clears any selection left over from the previous items.
            SelectedItem = null;
        }

        /// <summary>
        /// Requires ItemTemplate to be set; a template whose content is not a View yields null.
        /// </summary>
        protected virtual View GetItemView(object item)
        {
            // ItemTemplate binding
            var content = ItemTemplate.CreateContent() as View;
            if (content == null)
                return null;
            content.BindingContext = item;

            // Selected event logic
            var tap = new TapGestureRecognizer
            {
                Command = _innerSelectedCommand,
                CommandParameter = content,
            };
            AddGesture(content, tap);

            return content;
        }

        /// <summary>
        /// Adds the same recognizer to the view and, recursively, to every child of nested
        /// Layout&lt;View&gt; containers, so a tap anywhere inside an item still passes the item's
        /// root view as CommandParameter.
        /// </summary>
        private void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);

            // Add redirect for layouts
            var vl = view as Layout<View>;
            if (vl == null)
                return;
            foreach (var child in vl.Children)
                AddGesture(child, gesture);
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (HvScrollGridView)bindable;
            // Returns early only when the same non-null object is set again.
            if (newValue == oldValue && newValue != null)
                return;
            listView.SelectedItemChanged?.Invoke(listView, EventArgs.Empty);

            // Runs only when a command is bound and its CanExecute accepts the value, which
            // includes the null set right after each tap.
            if (listView.SelectedCommand?.CanExecute(newValue) ?? false)
                listView.SelectedCommand?.Execute(newValue);
        }
    }
}
