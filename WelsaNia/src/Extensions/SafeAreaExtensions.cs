/*
 * Turns on iOS safe-area handling for a page. On iOS phones it also moves the bottom inset out of
 * Padding into the page's PaddingBottom and keeps the other insets as padding.
 */
using WelsaNia.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using PageiOS = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace WelsaNia.Extensions
{
    public static class SafeAreaExtensions
    {
        public static void SetSafeArea(this BaseContentPage page, bool value = true)
        {
            PageiOS.SetUseSafeArea(page.On<iOS>(), value);

            if (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Phone)
            {
                var padding = PageiOS.SafeAreaInsets(page.On<iOS>());
                page.PaddingBottom = padding.Bottom;
                // For example, insets (0, 44, 0, 34) leave Padding at (0, 44, 0, 0) and set
                // PaddingBottom to 34.
                padding.Bottom = 0.0;
                page.Padding = padding;
            }
        }
    }
}
