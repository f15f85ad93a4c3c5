/*
 * Builds the item template for the dashboard's report list, where each item becomes an SPContent
 * header showing the item's Titel with a right-arrow icon, and a header click goes to
 * Report_Clicked.
 */
using Microsoft.AppCenter.Analytics;
using SPMobile.Business.Intern;
using WelsaNia.Controls;
using WelsaNia.Fonts;
using SPMobile.Offline;
using SPMobile.Resource.Locales;
using WelsaNia.Resources;
using WelsaNia.Views.Main.Dashboard;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentView
    {
        private DataTemplate CreateReportTemplate()
        {
            // The factory runs once per created item, so each item gets its own SPContent and its
            // own Header_Clicked subscription.
            return new DataTemplate(() =>
            {
                var content = new SPContent();
                content.Header_Clicked += Report_Clicked;
                // With no source given, this binding resolves against each item's BindingContext,
                // so report items need a Titel property.
                content.SetBinding(SPContent.HeaderTextProperty, new Binding("Titel"));
                // Dynamic resources let the header colours follow later changes to these resource
                // keys.
                content.SetDynamicResource(SPContent.HeaderTextColorProperty, "TextColorDark");
                content.SetDynamicResource(SPContent.HeaderIconColorProperty, "PrimaryColor");
                content.SetValue(SPContent.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                content.SetValue(SPContent.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                // The explicit source makes the text size follow Constants.Current rather than the
                // report item.
                content.SetBinding(SPContent.HeaderTextSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
                content.SetValue(SPContent.HeaderIconProperty, IconFontCode.ArrowRight);
                content.SetValue(SPContent.HeaderIconIsVisibleProperty, true);
                content.SetValue(SPContent.HeaderSeparatorIsVisibleProperty, false);
                content.SetValue(SPContent.HeaderContentPaddingProperty, new Thickness(0d, 10d));
                content.SetValue(SPContent.ExpandableProperty, false);
                return content;
            });
        }
    }
}
