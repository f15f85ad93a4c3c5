/*
 * Xamarin.Forms content view with two plain string properties that builds its compiled XAML layout
 * when constructed.
 */
using WelsaNia.Services;
using SPMobile.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        #region Properties
        public string Display { get; set; }
        public string Title { get; set; }
        #endregion

        #region Constructor
        public ContactView()
        {
            // Loads the compiled XAML markup, so the view's child elements exist only after this
            // call.
            InitializeComponent();
        }
        #endregion
    }
}
