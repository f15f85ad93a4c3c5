using WelsaNia.Components.Base;
using WelsaNia.Components.Main.Quote;
using WelsaNia.Components.Main.Sale;
using WelsaNia.Containers.CellFactory;
using WelsaNia.Pages.Base;
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.Support;
using WelsaNia.Support.Animations;
using WelsaNia.Support.Enums;
using WelsaNia.UIRepository;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Quote
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuoteView : ContentView
    {
        #region Initialization
        /// <summary>
        /// Builds the view only from its compiled XAML. Code-behind adds no handlers or bindings,
        /// so any behaviour change belongs in the markup.
        /// </summary>
        public QuoteView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
