/*
 * Shows the contact screen bound to the locator's shared contact view model and turns label taps
 * into platform launches: an email label opens a mailto URI, a phone label opens a tel URI, and a
 * link label launches its Value. Each handler ignores senders that aren't SPMLabel, fetches the
 * launcher per tap, and routes exceptions to the app's handler.
 */
using System;
using WelsaNia.Controls;
using WelsaNia.Services;
using WelsaNia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        /// <summary>
        /// Read from the locator on each access, so the binding context takes whichever instance it
        /// holds at construction.
        /// </summary>
        public ContactContentViewModel ViewModel => ViewModelLocator.Current.ContactContent;

        public ContactView()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }

        private async void Mail_Click(object sender, EventArgs e)
        {
            if (sender is SPMLabel label)
            {
                try
                {
                    var appLauncher = DependencyService.Get<IAppLauncher>();
                    appLauncher?.Launch($"mailto:{label.Text}");
                }
                catch (Exception ex)
                {
                    // Launch errors go to the app-wide handler rather than escaping the async void
                    // handler.
                    await App.Current.HandleException(ex);
                }
            }
        }

        private async void Phone_Click(object sender, EventArgs e)
        {
            if (sender is SPMLabel label)
            {
                try
                {
                    var appLauncher = DependencyService.Get<IAppLauncher>();
                    appLauncher?.Launch($"tel:{label.Text}");
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
            }
        }

        private async void Link_Click(object sender, EventArgs e)
        {
            if (sender is SPMLabel label)
            {
                try
                {
                    var appLauncher = DependencyService.Get<IAppLauncher>();
                    // Uses Value, not Text, with no scheme added, so Value must already be a
                    // complete URI.
                    appLauncher?.Launch($"{label.Value}");
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
            }
        }
    }
}
