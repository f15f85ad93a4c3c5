/*
 * Builds the contact view as its own binding source and defines a label template bound to item
 * text and a shared micro font size.
 */
using WelsaNia.Controls;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        public ContactView()
        {
            // Bindings in the XAML loaded below resolve against this view's own properties.
            BindingContext = this;

            InitializeComponent();

            var LoadDataTemplate = new DataTemplate(() =>
            {
                var label = new SPMLabel();
                // Resolved against each templated item's binding context.
                label.SetBinding(SPMLabel.TextProperty, "Display");
                // Uses the shared Constants.Current object as the explicit source instead of the
                // item.
                label.SetBinding(Label.FontSizeProperty, new Binding(nameof(Constants.FontSize_Micro), source: Constants.Current));
                return label;
            });
        }
    }
}
