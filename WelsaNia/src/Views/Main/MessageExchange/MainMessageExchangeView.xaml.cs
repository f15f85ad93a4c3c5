/*
 * Hosts the message-exchange XAML layout, binding it to the messages view model from the locator,
 * and adds a ShowHeader bindable property that defaults to true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelsaNia.ViewModel;

namespace WelsaNia.Views.Main.MessageExchange
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMessageExchangeView : ContentView
    {
        /// <summary>
        /// Reads the locator on every access rather than caching a reference.
        /// </summary>
        public MessagesContentViewModel ViewModel => ViewModelLocator.Current.MessagesContent;

        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(
            "ShowHeader", typeof(bool), typeof(MainMessageExchangeView), true, BindingMode.OneWay);

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        public MainMessageExchangeView()
        {
            InitializeComponent();
            // Set after the XAML is loaded, so the page's bindings resolve against the messages
            // view model.
            BindingContext = ViewModel;
        }
    }
}
