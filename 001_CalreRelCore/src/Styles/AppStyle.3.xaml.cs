using Xamarin.Forms;

namespace CalreRel.Core.Styles
{
    public partial class AppStyle : ResourceDictionary
    {
    }
}
