/*
 * Handles taps on grouped dashboard entries. The click handler reads the tapped element's binding
 * context as a string-keyed group of DashboardForm items and hands a copy of the group to the
 * shared dashboard view model.
 */
using NorbeRio;
using System;
using System.Linq;
using Xamarin.Forms.Xaml;
using WelsaNia.ViewModel;
using WelsaNia.Controls;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardFormView : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Looked up from the locator on every access, not cached.
        /// </summary>
        public DashboardViewModel ViewModel => ViewModelLocator.Current.DashboardView;
        public DashboardFormView()
        {
            InitializeComponent();
        }

        private void DashboardForm_Clicked(object sender, EventArgs e)
        {
            // Senders of any other type, and contexts that are not such a group, are ignored.
            var item = sender as SPContent;
            if (item != null)
            {
                var bindingContext = item.BindingContext as IGrouping<string, DashboardForm>;
                // Empty groups load nothing.
                if (bindingContext != null && bindingContext.Count() > 0)
                {
                    // The collection is a new copy holding the group's items.
                    ViewModel.LoadDashboardView(DashboardViewModel.DashboardViews.DashboardForm, new ObservableCollection<DashboardForm>(bindingContext));
                }
            }
        }
    }
}
