// The phone program (stubs/Device), not a stand-in: turns what the app shows (the Xamarin.Forms page
// tree of the current page) into numbered text lines, and keeps with each line what a finger on it
// would do (tap, type, pick). Runs on the phone's main thread only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalreRel.Device
{
    /// <summary>One numbered line of the screen.</summary>
    public sealed class ScreenItem
    {
        internal ScreenItem(string kind, string text, Element element, int depth)
        {
            Kind = kind; Text = text ?? ""; Element = element; Depth = depth;
        }

        public int Number { get; internal set; }
        /// <summary>label, button, entry, editor, search, switch, checkbox, radio, picker, date, time, slider,
        /// stepper, carousel, web, map, tap, row, action (a row's long-press menu item), header, refresh, toolbar, tab.</summary>
        public string Kind { get; }
        /// <summary>Placeholder or title of an input, if any.</summary>
        public string Hint { get; internal set; }
        public string Text { get; }
        /// <summary>Nesting under a list row or a tappable element (0 at top).</summary>
        public int Depth { get; }
        public bool Enabled { get; internal set; } = true;
        public Element Element { get; }

        internal Action Tap;
        internal Action<string> Type;
        internal Action<string> Pick;
        /// <summary>For pickers: the choices, shown when `pick N` is given without a choice.</summary>
        internal IList<string> Choices;

        public override string ToString()
        {
            var line = $"{new string(' ', 2 * Depth)}{Number}. {Kind}";
            if (!string.IsNullOrEmpty(Hint)) line += $" [{Hint}]";
            line += ":";
            if (Text.Length > 0) line += " " + Text;
            if (!Enabled) line += " (disabled)";
            return line;
        }
    }

    /// <summary>A command's input that does not fit the line it names (the message says why).</summary>
    public sealed class BadInputException : Exception
    {
        public BadInputException(string message) : base(message) { }
    }

    /// <summary>Builds the screen lines of one page (call on the main thread).</summary>
    internal sealed class ScreenBuilder
    {
        const int MaxText = 400, MaxRows = 200;
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new();
        readonly List<ScreenItem> _items = new List<ScreenItem>();

        public IReadOnlyList<ScreenItem> Items => _items;

        ScreenItem Add(string kind, string text, Element element, int depth, Action tap = null)
        {
            var item = new ScreenItem(kind, Clip(text), element, depth) { Tap = tap, Number = _items.Count + 1 };
            if (element is VisualElement ve) item.Enabled = ve.IsEnabled;
            _items.Add(item);
            return item;
        }

        public void AddToolbar(ToolbarItem t) =>
            Add("toolbar", !string.IsNullOrEmpty(t.Text) ? t.Text : ImageName(t.IconImageSource), t, 0,
                () => ((IMenuItemController)t).Activate()).Enabled = t.IsEnabled;

        public void AddTab(TabbedPage tabs, Page page) =>
            Add("tab", Title(page) + (tabs.CurrentPage == page ? " (selected)" : ""), page, 0, () => tabs.CurrentPage = page);

        /// <summary>Adds the lines of a view and what it holds.</summary>
        public void Walk(Element element, int depth = 0)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            switch (element)
            {
                case null: return;
                case FlowListView flow: Flow(flow, depth); return;
                case ListView list: List(list, depth); return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) Add("header", section.Title, table, depth);
                        foreach (var cell in section) CellRow("row", cell, depth, null);
                    }
                    return;
                case ItemsView items: ItemsOf(items, depth); return;
                case Layout<View> layout when BindableLayout.GetItemsSource(layout) != null:
                    foreach (var child in layout.Children.Where(c => c.IsVisible).Take(MaxRows))
                        if (child is Button) Walk(child, depth); else Row("row", child, depth, null);   // an item that is a button stays one
                    return;
                case Label label:
                    var spanTaps = label.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers.OfType<TapGestureRecognizer>()).ToList();
                    var taps = Taps(label).Concat(spanTaps ?? new List<TapGestureRecognizer>()).ToList();
                    var text = LabelText(label);
                    if (taps.Count > 0) Add("tap", text, label, depth, () => Fire(taps, label));
                    else if (text.Length > 0) Add("label", text, label, depth);
                    return;
                case Button button:
                    Add("button", !string.IsNullOrEmpty(button.Text) ? button.Text : ImageName(button.ImageSource), button, depth,
                        () => ((IButtonController)button).SendClicked());
                    return;
                case ImageButton ib:
                    Add("button", ImageName(ib.Source), ib, depth, () => ((IButtonController)ib).SendClicked());
                    return;
                case Entry entry:
                    Input("entry", entry.Placeholder, entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text, entry, depth,
                        t => { entry.Text = t; entry.SendCompleted(); });
                    return;
                case Editor editor:
                    Input("editor", editor.Placeholder, editor.Text, editor, depth, t => { editor.Text = t; editor.SendCompleted(); });
                    return;
                case SearchBar search:
                    Input("search", search.Placeholder, search.Text, search, depth,
                        t => { search.Text = t; ((ISearchBarController)search).OnSearchButtonPressed(); });
                    return;
                case Switch sw:
                    Add("switch", sw.IsToggled ? "on" : "off", sw, depth, () => sw.IsToggled = !sw.IsToggled);
                    return;
                case CheckBox cb:
                    Add("checkbox", cb.IsChecked ? "[x]" : "[ ]", cb, depth, () => cb.IsChecked = !cb.IsChecked);
                    return;
                case RadioButton rb:
                    Add("radio", $"{(rb.IsChecked ? "(o)" : "( )")} {rb.Content}", rb, depth, () => rb.IsChecked = true);
                    return;
                case Picker picker:
                    var p = Add("picker", picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "", picker, depth);
                    p.Hint = picker.Title;
                    p.Choices = picker.Items.ToList();
                    p.Pick = s => picker.SelectedIndex = Choice(s, picker.Items);
                    return;
                case DatePicker dp:
                    Add("date", dp.Date.ToString(string.IsNullOrEmpty(dp.Format) ? "d" : dp.Format), dp, depth).Pick = s => dp.Date = ParseDate(s);
                    return;
                case TimePicker tp:
                    Add("time", DateTime.Today.Add(tp.Time).ToString(string.IsNullOrEmpty(tp.Format) ? "t" : tp.Format), tp, depth)
                        .Pick = s => tp.Time = ParseTime(s);
                    return;
                case Slider slider:
                    Add("slider", Num(slider.Value), slider, depth).Pick = s => slider.Value = Number(s);
                    return;
                case Stepper stepper:
                    Add("stepper", Num(stepper.Value), stepper, depth).Pick = s => stepper.Value = Number(s);
                    return;
                case WebView web:
                    Add("web", web.Source is UrlWebViewSource u ? u.Url : web.Source is HtmlWebViewSource h ? Clean(h.Html, true) : "", web, depth);
                    return;
                case Xamarin.Forms.Maps.Map map:
                    Add("map", Join(map.Pins.Select(pin => FormattableString.Invariant($"pin {pin.Label} ({pin.Position.Latitude}, {pin.Position.Longitude})"))), map, depth);
                    return;
                case RefreshView refresh:
                    if (refresh.Command != null) Add("refresh", "pull to refresh", refresh, depth, () => refresh.IsRefreshing = true);
                    break;
            }
            var viewTaps = element is View v ? Taps(v).ToList() : new List<TapGestureRecognizer>();
            if (viewTaps.Count > 0)
            {
                var view = (View)element;
                Add("tap", Folded(view), view, depth, () => Fire(viewTaps, view));
                foreach (var child in Children(element)) Walk(child, depth + 1, inside: true);
                return;
            }
            if (element.GetType().Name == "CarouselViewControl") Carousel(element, depth);
            foreach (var child in Children(element)) Walk(child, depth);
        }

        /// <summary>Inside a row or tappable element: its texts are in its line already; what else it holds is listed.</summary>
        void Walk(Element element, int depth, bool inside)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            bool plain = element switch
            {
                Label l => !Taps(l).Any() && (l.FormattedText?.Spans.All(s => s.GestureRecognizers.Count == 0) ?? true),
                Image or ActivityIndicator or ProgressBar or BoxView => true,
                _ => element.GetType().Name == "CachedImage",
            };
            if (plain) return;
            bool wrapper = (element is Layout || element is ContentView) && !Taps((View)element).Any()
                && !(element is Layout<View> l2 && BindableLayout.GetItemsSource(l2) != null) && element.GetType().Name != "CarouselViewControl";
            if (!wrapper) { Walk(element, depth); return; }
            foreach (var child in Children(element)) Walk(child, depth, true);
        }

        void Input(string kind, string hint, string text, Element element, int depth, Action<string> type)
        {
            var item = Add(kind, text, element, depth);
            item.Hint = hint;
            item.Type = type;
        }

        /// <summary>A list row (or column of a flow list): one line of its texts; its own taps, then what it holds.</summary>
        void Row(string kind, View view, int depth, Action listTap)
        {
            if (view == null || !view.IsVisible) return;
            var taps = RootTaps(view);
            Action tap = taps.Count > 0 ? () => Fire(taps, view) : listTap;
            Add(kind, Folded(view), view, depth, tap);
            foreach (var child in Children(view)) Walk(child, depth + 1, inside: true);
        }

        void CellRow(string kind, Cell cell, int depth, Action listTap)
        {
            switch (cell)
            {
                case ViewCell vc:
                    Row(kind, vc.View, depth, listTap);
                    foreach (var mi in vc.ContextActions)   // a long press's menu, as lines of their own
                        Add("action", !string.IsNullOrEmpty(mi.Text) ? mi.Text : ImageName(mi.IconImageSource), mi, depth + 1, () => ((IMenuItemController)mi).Activate());
                    break;
                case TextCell tc: Add(kind, Join(new[] { tc.Text, tc.Detail }), tc, depth, listTap); break;
                case SwitchCell sc:
                    Add(kind, sc.Text + (sc.On ? " [on]" : " [off]"), sc, depth, () => sc.On = !sc.On);
                    break;
                case EntryCell ec:
                    var item = Add("entry", ec.Text, ec, depth);
                    item.Hint = string.IsNullOrEmpty(ec.Label) ? ec.Placeholder : ec.Label;
                    item.Type = t => { ec.Text = t; ec.SendCompleted(); };
                    break;
            }
        }

        void ListFrame(ListView list, int depth, bool start)
        {
            var part = start ? list.HeaderElement : list.FooterElement;
            if (part is View view) Walk(view, depth);
            else if ((start ? list.Header : list.Footer) is string s && s.Length > 0) Add("label", s, list, depth);
            if (start && list.IsPullToRefreshEnabled && (list.RefreshCommand != null || list.IsRefreshing == false))
                Add("refresh", "pull to refresh", list, depth, () => list.BeginRefresh());
        }

        void List(ListView list, int depth)
        {
            ListFrame(list, depth, true);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count && g < MaxRows; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null) CellRow("header", group.HeaderContent, depth, null);
                    for (int i = 0; i < group.Count && i < MaxRows; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        CellRow("row", cell, depth, () => list.NotifyRowTapped(gi, ii, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count && i < MaxRows; i++)
                {
                    int ii = i;
                    var cell = items[i];
                    CellRow("row", cell, depth, () => list.NotifyRowTapped(ii, cell));
                }
            }
            ListFrame(list, depth, false);
        }

        /// <summary>A flow list: each item (column of a row) is a line of its own.</summary>
        void Flow(FlowListView flow, int depth)
        {
            ListFrame(flow, depth, true);
            var items = ((ITemplatedItemsView<Cell>)flow).TemplatedItems;
            IEnumerable<Cell> Rows(ITemplatedItemsList<Cell> list) { for (int i = 0; i < list.Count && i < MaxRows; i++) yield return list[i]; }
            void Columns(Cell cell)
            {
                var view = (cell as ViewCell)?.View;
                var columns = view is Layout<View> grid ? grid.Children.ToList() : new List<View> { view };
                foreach (var column in columns)
                {
                    var item = column?.BindingContext;
                    Row("row", column, depth, () => flow.TapFlowItem(item));
                }
            }
            if (flow.IsGroupingEnabled)
                for (int g = 0; g < items.Count && g < MaxRows; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null) CellRow("header", group.HeaderContent, depth, null);
                    foreach (var cell in Rows(group)) Columns(cell);
                }
            else foreach (var cell in Rows(items)) Columns(cell);
            ListFrame(flow, depth, false);
        }

        /// <summary>CollectionView / CarouselView (Xamarin.Forms): each item made from its template once.</summary>
        void ItemsOf(ItemsView view, int depth)
        {
            var cache = ItemViews.GetOrCreateValue(view);
            View Make(object item, DataTemplate template)
            {
                if (item == null) return null;
                if (cache.TryGetValue(item, out var made)) return made;
                if (template is DataTemplateSelector sel) template = sel.SelectTemplate(item, view);
                var content = template?.CreateContent();
                made = content as View ?? (content as ViewCell)?.View;
                if (made == null) { made = new Label(); made.SetBinding(Label.TextProperty, "."); }
                made.Parent = view;
                made.BindingContext = item;
                return cache[item] = made;
            }
            Action Select(object item) => view is SelectableItemsView s && s.SelectionMode != SelectionMode.None
                ? () =>
                {
                    if (s.SelectionMode == SelectionMode.Single) s.SelectedItem = item;
                    else if (s.SelectedItems.Contains(item)) s.SelectedItems.Remove(item);
                    else s.SelectedItems.Add(item);
                }
                : (Action)null;
            var source = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (view.EmptyView is View empty) Walk(empty, depth);
                else if (view.EmptyView != null) Add("label", view.EmptyView.ToString(), view, depth);
                return;
            }
            bool grouped = view is GroupableItemsView gv && gv.IsGrouped;
            foreach (var entry in source.Take(MaxRows))
            {
                if (grouped)
                {
                    var header = Make(new GroupKey(entry), ((GroupableItemsView)view).GroupHeaderTemplate);
                    if (header != null) { header.BindingContext = entry; Row("header", header, depth, null); }
                    foreach (var item in ((entry as IEnumerable) ?? new object[0]).Cast<object>().Take(MaxRows))
                        Row("row", Make(item, view.ItemTemplate), depth, Select(item));
                }
                else Row("row", Make(entry, view.ItemTemplate), depth, Select(entry));
            }
        }

        /// <summary>Key of a group header in the item-view cache (distinct from the group used as an item).</summary>
        sealed record GroupKey(object Group);

        void Carousel(Element carousel, int depth)
        {
            var type = carousel.GetType();
            var position = type.GetProperty("Position");
            int count = (type.GetProperty("ItemsSource")?.GetValue(carousel) as IEnumerable)?.Cast<object>().Count() ?? 0;
            var item = Add("carousel", $"{(int)position.GetValue(carousel) + 1}/{count}", carousel, depth);
            item.Pick = s => position.SetValue(carousel, (int)Number(s) - 1);
        }

        internal static IEnumerable<Element> Children(Element element) =>
            ((IElementController)element).LogicalChildren.ToList();

        static IEnumerable<TapGestureRecognizer> Taps(View view) =>
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1);

        /// <summary>Tap recognizers of the view, or of the single view it wraps (a cell's Frame around a layout ...).</summary>
        static List<TapGestureRecognizer> RootTaps(View view)
        {
            while (view != null)
            {
                var taps = Taps(view).ToList();
                if (taps.Count > 0) return taps;
                var kids = Children(view).OfType<View>().Where(v => v.IsVisible).ToList();
                view = kids.Count == 1 && (kids[0] is Layout || kids[0] is ContentView || kids[0] is Frame) ? kids[0] : null;
            }
            return new List<TapGestureRecognizer>();
        }

        static void Fire(List<TapGestureRecognizer> taps, View sender)
        {
            foreach (var tap in taps) tap.SendTapped(sender);
        }

        /// <summary>The visible texts inside a view, joined with " | " (image names when it has no text).</summary>
        static string Folded(View view)
        {
            var texts = new List<string>();
            var images = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement ve && !ve.IsVisible) return;
                switch (e)
                {
                    case Label l: texts.Add(LabelText(l)); return;
                    case Button b: return;
                    case Image i: images.Add(ImageName(i.Source)); return;
                }
                if (e.GetType().Name == "CachedImage") images.Add(ImageName(e.GetType().GetProperty("Source")?.GetValue(e) as ImageSource));
                foreach (var child in Children(e)) Collect(child);
            }
            Collect(view);
            var text = Join(texts);
            return text.Length > 0 ? text : Join(images.Where(s => s.Length > 0).Select(s => s));
        }

        static string Join(IEnumerable<string> parts) => string.Join(" | ", parts.Select(p => Clean(p)).Where(p => p.Length > 0));

        static string LabelText(Label label)
        {
            if (label.FormattedText != null) return Clean(string.Concat(label.FormattedText.Spans.Select(s => s.Text)));
            return Clean(label.Text, label.TextType == TextType.Html);
        }

        static string Clean(string text, bool html = false)
        {
            if (string.IsNullOrEmpty(text)) return "";
            if (html) text = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, @"<(br|/p|/div|/li)\s*/?>", " ", RegexOptions.IgnoreCase), "<[^>]*>", ""));
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        static string Clip(string text)
        {
            text = Clean(text);
            return text.Length > MaxText ? text.Substring(0, MaxText) + "…" : text;
        }

        internal static string ImageName(ImageSource source) => source switch
        {
            FileImageSource f => $"[{f.File}]",
            UriImageSource u => $"[{System.IO.Path.GetFileName(u.Uri?.AbsolutePath ?? "")}]",
            FontImageSource g => $"[{g.Glyph}]",
            null => "",
            _ => "[image]",
        };

        internal static string Title(Page page) =>
            !string.IsNullOrEmpty(page.Title) ? Clean(page.Title) : page.IconImageSource != null ? ImageName(page.IconImageSource) : $"({page.GetType().Name})";

        static string Num(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>A choice given as its number (from 1) or its text.</summary>
        internal static int Choice(string answer, IList<string> choices)
        {
            if (int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) && n >= 1 && n <= choices.Count) return n - 1;
            for (int i = 0; i < choices.Count; i++)
                if (string.Equals(choices[i], answer, StringComparison.CurrentCultureIgnoreCase)) return i;
            throw new BadInputException($"no choice '{answer}' (choices: {string.Join(", ", choices.Select((c, i) => $"{i + 1}) {c}"))})");
        }

        static readonly string[] DateFormats = { "yyyy-MM-dd", "dd.MM.yyyy", "d.M.yyyy", "dd/MM/yyyy" };

        static double Number(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
            : throw new BadInputException($"not a number: {s}");

        static DateTime ParseDate(string s) =>
            DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d
            : DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? d
            : throw new BadInputException($"not a date: {s} (e.g. 2024-03-05 or 05.03.2024)");

        static TimeSpan ParseTime(string s) =>
            TimeSpan.TryParseExact(s, new[] { @"h\:mm", @"hh\:mm", @"hh\:mm\:ss" }, CultureInfo.InvariantCulture, out var t) ? t
            : throw new BadInputException($"not a time: {s} (e.g. 09:15)");
    }
}
