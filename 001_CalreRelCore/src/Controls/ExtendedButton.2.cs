/*
 * Subclasses the Xamarin.Forms Button without adding any members or behavior.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    public class ExtendedButton : Button
    {

    }
}
