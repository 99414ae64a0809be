// Stand-in for DLToolkit.Forms.Controls.FlowListView (not served by any registry here): a ListView
// that lays out FlowItemsSource in rows of FlowColumnCount columns, each column made from
// FlowColumnTemplate. Tapping an item (TapFlowItem, a column's tap gesture, or a one-column row)
// runs FlowItemTappedCommand with the item and raises FlowItemTapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// Only None exists here; the library's enum also has First, Last and proportional modes.
    /// </summary>
    public enum FlowColumnExpand { None }

    /// <summary>
    /// Adds nothing to ObservableCollection here; the library's class adds range and batch updates.
    /// </summary>
    public class FlowObservableCollection<T> : ObservableCollection<T> { }

    /// <summary>A Grid used as a column's root view.</summary>
    public class FlowGridCell : Grid { }

    /// <summary>A StackLayout used as a column's root view.</summary>
    public class FlowStackCell : StackLayout { }

    /// <summary>One row of a flow list: the items shown side by side.</summary>
    public class FlowRow : List<object> { }

    /// <summary>One group of a grouped flow list: its rows, and the source group the header binds to.</summary>
    public class FlowGroup : List<FlowRow>
    {
        public FlowGroup(object group, IEnumerable<FlowRow> rows) : base(rows) { Group = group; }
        public object Group { get; }
    }

    public class FlowListView : ListView
    {
        static BindableProperty P<T>(string name, T def = default, bool rebuild = false) =>
            BindableProperty.Create(name, typeof(T), typeof(FlowListView), def,
                propertyChanged: rebuild ? (b, o, n) => ((FlowListView)b).Rebuild() : null);

        public static readonly BindableProperty FlowItemsSourceProperty = P<IList>(nameof(FlowItemsSource), rebuild: true);
        public static readonly BindableProperty FlowColumnCountProperty = P(nameof(FlowColumnCount), 1, true);
        public static readonly BindableProperty FlowColumnTemplateProperty = P<DataTemplate>(nameof(FlowColumnTemplate), rebuild: true);
        /// <summary>
        /// Never read in this stub: every column gets an equal star width whatever FlowColumnExpand
        /// is set to, unlike the library, which widens columns by this mode.
        /// </summary>
        public static readonly BindableProperty FlowColumnExpandProperty = P(nameof(FlowColumnExpand), FlowColumnExpand.None);
        public static readonly BindableProperty FlowItemTappedCommandProperty = P<ICommand>(nameof(FlowItemTappedCommand));

        public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }
        public int FlowColumnCount { get => (int)GetValue(FlowColumnCountProperty); set => SetValue(FlowColumnCountProperty, value); }
        public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }
        public FlowColumnExpand FlowColumnExpand { get => (FlowColumnExpand)GetValue(FlowColumnExpandProperty); set => SetValue(FlowColumnExpandProperty, value); }
        public ICommand FlowItemTappedCommand { get => (ICommand)GetValue(FlowItemTappedCommandProperty); set => SetValue(FlowItemTappedCommandProperty, value); }

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();

        /// <summary>Nothing to set up on this phone; kept for the app's start code.</summary>
        public static void Init() { }

        public FlowListView() : this(ListViewCachingStrategy.RetainElement) { }

        public FlowListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
            ItemTapped += (s, e) => { if (e.Item is FlowRow row && row.Count == 1) TapFlowItem(row[0]); };
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsGroupingEnabled)) Rebuild();
                else if (e.PropertyName == nameof(GroupHeaderTemplate)) WrapGroupHeaderTemplate();
            };
        }

        /// <summary>Phone hook: the user taps this item of the list.</summary>
        public void TapFlowItem(object item)
        {
            FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
            var command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item)) command.Execute(item);
        }

        public void FlowScrollTo(object item, ScrollToPosition position, bool animated)
        {
            if (ItemsSource is IEnumerable<FlowGroup> groups)
            {
                foreach (var g in groups)
                    foreach (var row in g.Where(r => r.Contains(item)))
                    { ScrollTo(row, g, position, animated); return; }
            }
            else if (ItemsSource is IEnumerable<FlowRow> rows)
            {
                var row = rows.FirstOrDefault(r => r.Contains(item));
                if (row != null) ScrollTo(row, position, animated);
            }
        }

        /// <summary>Turns FlowItemsSource (or its groups) into rows; any later change of the source redoes it.</summary>
        void Rebuild()
        {
            foreach (var w in _watched) w.CollectionChanged -= OnSourceChanged;
            _watched.Clear();
            var source = FlowItemsSource;
            if (source == null) { ItemsSource = null; return; }
            Watch(source);
            if (IsGroupingEnabled)
                ItemsSource = source.Cast<object>().Select(g => { Watch(g); return new FlowGroup(g, Rows(g as IEnumerable)); }).ToList();
            else
                ItemsSource = Rows(source).ToList();
        }

        IEnumerable<FlowRow> Rows(IEnumerable items)
        {
            int columns = Math.Max(1, FlowColumnCount);
            var row = new FlowRow();
            foreach (var item in items ?? Array.Empty<object>())
            {
                row.Add(item);
                if (row.Count == columns) { yield return row; row = new FlowRow(); }
            }
            if (row.Count > 0) yield return row;
        }

        void Watch(object o)
        {
            if (o is INotifyCollectionChanged n) { n.CollectionChanged += OnSourceChanged; _watched.Add(n); }
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        /// <summary>Group headers bind to the source group, not to the FlowGroup of rows.</summary>
        void WrapGroupHeaderTemplate()
        {
            var inner = GroupHeaderTemplate;
            if (inner == null || inner is HeaderTemplate) return;
            GroupHeaderTemplate = new HeaderTemplate(() =>
            {
                var cell = AsCell(inner.CreateContent());
                cell.BindingContextChanged += (s, e) => { if (cell.BindingContext is FlowGroup g) cell.BindingContext = g.Group; };
                return cell;
            });
        }

        class HeaderTemplate : DataTemplate { public HeaderTemplate(Func<object> load) : base(load) { } }

        static Cell AsCell(object content) => content as Cell ?? new ViewCell { View = content as View };

        /// <summary>The view of one column, bound to its item and tappable.</summary>
        internal View CreateColumn(object item)
        {
            View view = null;
            try
            {
                var template = FlowColumnTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, this) : FlowColumnTemplate;
                var content = template?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
            }
            catch (InvalidOperationException) { } // an empty <DataTemplate />
            if (view == null)
            {
                view = new Label();
                view.SetBinding(Label.TextProperty, ".");
            }
            view.BindingContext = item;
            view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TapFlowItem(item)) });
            return view;
        }

        class FlowRowCell : ViewCell
        {
            readonly FlowListView _list;
            readonly Grid _grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

            public FlowRowCell(FlowListView list) { _list = list; View = _grid; }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                _grid.Children.Clear();
                _grid.ColumnDefinitions.Clear();
                int columns = Math.Max(1, _list.FlowColumnCount);
                for (int i = 0; i < columns; i++)
                    _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                if (BindingContext is FlowRow row)
                    for (int i = 0; i < row.Count; i++)
                        _grid.Children.Add(_list.CreateColumn(row[i]), i, 0);
            }
        }
    }
}
