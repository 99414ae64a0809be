using CalreRel.Core.Enums;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    /// <summary>
    /// A toolbar item that can be hidden, with the kind of system item it stands for. A hidden item
    /// is taken off its page's toolbar and put back at its place when it is visible again.
    /// </summary>
    public class ToolbarItemEx : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ToolbarItemEx), true,
                propertyChanged: (b, o, n) => ((ToolbarItemEx)b).UpdatePlace());

        public static readonly BindableProperty ToolbarItemTypeProperty =
            BindableProperty.Create(nameof(ToolbarItemType), typeof(ToolbarItemType), typeof(ToolbarItemEx), ToolbarItemType.Standard);

        private int _index;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public ToolbarItemType ToolbarItemType
        {
            get => (ToolbarItemType)GetValue(ToolbarItemTypeProperty);
            set => SetValue(ToolbarItemTypeProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            UpdatePlace();
        }

        // The page sets the parent while adding the item, so the toolbar is changed after that.
        private void UpdatePlace()
        {
            if (!(Parent is Page page)) return;
            Device.BeginInvokeOnMainThread(() =>
            {
                var items = page.ToolbarItems;
                if (!IsVisible && items.Contains(this))
                {
                    _index = items.IndexOf(this);
                    items.Remove(this);
                }
                else if (IsVisible && !items.Contains(this))
                    items.Insert(System.Math.Min(_index, items.Count), this);
            });
        }
    }
}
