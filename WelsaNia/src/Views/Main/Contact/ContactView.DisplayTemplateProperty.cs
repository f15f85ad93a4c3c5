/*
 * Builds one label per item, showing the item's Display text at a shared micro font size.
 */
namespace WelsaNia.Views.Main.Contact
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using WelsaNia.Services;
    using System.Web;
    using SPMobile.ViewModels.Contact;
    using WelsaNia.Controls;
    using WelsaNia.Resources;

    public partial class ContactView : ContentView
    {
        /// <summary>
        /// Each read returns a new DataTemplate wrapping the factory below.
        /// </summary>
        DataTemplate DisplayLabelTemplate => new DataTemplate(LoadDataTemplate);

        static object LoadDataTemplate()
        {
            var label = new SPMLabel();
            label.SetBinding(SPMLabel.TextProperty, new Binding("Display"));
            // Font size binds to Constants.Current, not the item, so all labels share one size
            // source.
            label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));

            return label;
        }
    }
}
