/*
 * Defines the handler signature for an item-added event, taking the sender and its arguments.
 */
using CalreRel.Core.Extensions;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    public delegate void RepeaterViewItemAddedEventHandler(object sender, RepeaterViewItemAddedEventArgs args);
}
