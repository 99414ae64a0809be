using CalreRel.Core.Enums;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    /// <summary>
    /// A toolbar item that can be hidden, with the kind of system item it stands for.
    /// </summary>
    public class ToolbarItemEx : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ToolbarItemEx), true);

        public static readonly BindableProperty ToolbarItemTypeProperty =
            BindableProperty.Create(nameof(ToolbarItemType), typeof(ToolbarItemType), typeof(ToolbarItemEx), ToolbarItemType.Standard);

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
    }
}
