// Stand-in for MvvmCross.Forms (not served by any registry here): the MvxBind markup extension,
// which the app's XAML uses exactly like {Binding Path} against the page's view model.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MvvmCross.Forms.Bindings
{
    [ContentProperty(nameof(Path))]
    public class MvxBindExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
            => new Xamarin.Forms.Binding(Path, Mode, Converter, ConverterParameter, StringFormat);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

namespace MvvmCross.Forms.Binding.Extensions
{
    /// <summary>Placeholder so `using MvvmCross.Forms.Binding.Extensions;` compiles: nothing in it is used.</summary>
    public static class MvxFormsBindingExtensionsNamespace
    {
    }
}
