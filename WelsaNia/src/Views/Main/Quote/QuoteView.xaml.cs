/*
 * Creates the quote view by loading its compiled XAML layout through InitializeComponent, with no
 * other setup in the constructor.
 */
using WelsaNia.Resources;
using WelsaNia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Quote
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteView : ContentView
    {
        #region Initialization
        public QuoteView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
