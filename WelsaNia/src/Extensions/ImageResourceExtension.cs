/*
 * A XAML markup extension that turns a short image name into an ImageSource loaded from this
 * assembly's embedded resources, under the SPMobile.Resources.Images prefix.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Extensions
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing Source yields null and skips the lookup.
            if (Source == null)
            {
                return null;
            }
          

            Source = "SPMobile.Resources.Images." + Source;


            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);

        }
    }
}
