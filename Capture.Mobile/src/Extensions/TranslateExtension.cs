/*
 * XAML markup extension that looks up its Text as a key in a string resource container and returns
 * that string. The container is static: the first instance creates it and all later ones share it.
 */
using System;
using WELVOTO.Mobile.Core.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Extensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        static IResourceContainer _resourceContainer;
        public TranslateExtension()
            {
                if (_resourceContainer == null)
                {
                    _resourceContainer = new ResourceContainer(typeof(App), "Capture.Mobile.Resx.AppResources");
                }
            }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return _resourceContainer.GetString(Text);
        }
    }
}
