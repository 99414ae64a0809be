/*
 * Subclasses ScrollView with an empty constructor, adding no behavior.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Components
{
    public class AlwaysScrollView : ScrollView
    {
        public AlwaysScrollView()
        {
        }
    }
}
