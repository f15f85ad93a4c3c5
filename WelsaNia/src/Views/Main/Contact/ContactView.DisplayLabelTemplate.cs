/*
 * Builds a data template whose labels show each item's Display value, with font size bound to the
 * shared Constants.Current object.
 */
using WelsaNia.Controls;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    public partial class ContactView : ContentView
    {
        private static DataTemplate CreateDisplayLabelTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                label.SetBinding(SPMLabel.TextProperty, new Binding("Display"));
                // The explicit source makes this binding ignore the item's binding context.
                label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
                return label;
            });
        }
    }
}
