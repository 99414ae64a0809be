/*
 * A XAML markup extension that looks up a resource string by its Text key in AppResources, using
 * the culture the ILocalizeService reported when the extension was created.
 */
using System;
using System.Globalization;
using CalreRel.Core.Services.Interfaces;
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Resources
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo _cultureInfo;

        public TranslateExtension()
        {
            _cultureInfo = Mvx.IoCProvider.Resolve<ILocalizeService>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key yields null without any lookup.
            if (Text == null)
            {
                return null;
            }

            return AppResources.ResourceManager.GetString(Text, _cultureInfo);
        }
    }
}
