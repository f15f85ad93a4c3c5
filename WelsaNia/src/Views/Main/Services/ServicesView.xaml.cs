/*
 * Shows the services tab content bound to the shared services view model. It also forwards
 * property-change notifications from the messages and document transfer view models, so bindings
 * on those property names refresh here, and it reloads data whenever the tab selection changes.
 */
using WelsaNia.ViewModel;
using System;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Services
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicesView : ContentView
    {
        public ServicesContentViewModel ViewModel
        {
            // Read from the locator on every access rather than cached, so it returns whichever
            // instance the locator currently holds.
            get { return ViewModelLocator.Current.ServicesContent; }
        }
        public ServicesView()
        {
            this.InitializeComponent();
            this.BindingContext = this.ViewModel;
            ViewModelLocator.Current.MessagesContent.PropertyChanged += (o, e) =>
            {
                ViewModel.OnPropertyChanged(e.PropertyName);
            };
            ViewModelLocator.Current.DocumentTransferContent.PropertyChanged += (o, e) =>
            {
                ViewModel.OnPropertyChanged(e.PropertyName);
            };
        }

        private async void Tab_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            await ViewModel.LoadData();
        }
    }
}
