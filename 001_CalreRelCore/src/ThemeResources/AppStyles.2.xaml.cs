using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.ThemeResources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStyles : ResourceDictionary
    {
    }
}
