/*
 * Provides the contact view with a parameterless constructor that only builds the page from its
 * XAML, which is compiled at build time.
 */
using SPMobile.LocalData;
using SPMobile.LocalData.DataManagers;
using SPMobile.LocalData.Models;
using SPMobile.LocalData.Models.MessageExchange;
using WelsaNia.Resources;
using WelsaNia.Services;
using SPMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView
    {
        public ContactView()
        {
            // Creates the page's XAML-defined elements; code that uses named elements must run
            // after this call.
            InitializeComponent();
        }
    }
}
