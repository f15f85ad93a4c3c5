/*
 * Builds the contact view from its compiled XAML and offers a template that makes one label per
 * item, showing that item's Display value.
 */
using WelsaNia.Components.Base;
using WelsaNia.Components.Main.Contact;
using WelsaNia.Controls;
using WelsaNia.Pages.Base;
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.Support;
using WelsaNia.Support.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        #region Initialization
        public ContactView()
        {
            InitializeComponent();
        }
        #endregion

        #region Templates
        private DataTemplate CreateDisplayItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                label.SetBinding(SPMLabel.TextProperty, new Binding("Display"));
                // An explicit source makes the font size come from Constants.Current as read when
                // each label is created, not from the item in the binding context.
                label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
                return label;
            });
        }
        #endregion
    }
}
