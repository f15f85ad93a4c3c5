/*
 * Builds the dashboard form item template: each view binds its value to the whole item and its
 * header text to the item's Key, styles the header from resource keys and a shared font size, and
 * sends header clicks to DashboardForm_Clicked.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Controls;
using WelsaNia.Fonts;
using WelsaNia.Interfaces;
using WelsaNia.iOS.DI;
using WelsaNia.Locales;
using WelsaNia.Models;
using WelsaNia.Resources;
using WelsaNia.Utility;
using WelsaNia.ViewModels;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class DashboardView : ContentView
    {
        private DataTemplate CreateDashboardFormTemplate()
        {
            // The factory runs for each item view created, so each item gets its own instance and
            // its own click subscription.
            return new DataTemplate(() =>
            {
                var content = new SPContent();
                // Path "." binds Value to the item itself, not to one of its properties.
                content.SetBinding(SPContent.ValueProperty, ".");
                content.Header_Clicked += DashboardForm_Clicked;
                content.SetBinding(SPContent.HeaderTextProperty, "Key");
                // Dynamic resources pick up a new color whenever the value under that key changes.
                content.SetDynamicResource(SPContent.HeaderTextColorProperty, "TextColorDark");
                content.SetDynamicResource(SPContent.HeaderIconColorProperty, "PrimaryColor");
                content.SetValue(SPContent.HeaderContentPaddingProperty, new Thickness(0d, 10d));
                content.SetValue(SPContent.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // The source is fixed to Constants.Current, so the size ignores the item's binding
                // context.
                content.SetBinding(SPContent.HeaderTextSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
                content.SetValue(SPContent.HeaderIconProperty, IconFontCode.ArrowRight);
                content.SetValue(SPContent.HeaderIconIsVisibleProperty, true);
                content.SetValue(SPContent.HeaderSeparatorIsVisibleProperty, true);
                content.SetDynamicResource(SPContent.HeaderSeparatorColorProperty, "LightSeparatorColor");
                content.SetValue(SPContent.ExpandableProperty, false);
                return content;
            });
        }
    }
}
