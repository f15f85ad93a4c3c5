/*
 * Builds the dashboard view from its compiled XAML and binds it to the dashboard view model that
 * the locator returns.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelsaNia.ViewModel;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentView
    {        
        public DashboardViewModel ViewModel
        {   
            // Looked up through the locator on every read, not stored in a field.
            get { return ViewModelLocator.Current.DashboardView; }
        }

        public MainView()
        {
            InitializeComponent();

            this.BindingContext = ViewModel;
        }
    }
}
