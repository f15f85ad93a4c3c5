/*
 * Runs the profile and settings screen on top of the shared settings view model, which becomes its
 * binding context. Button handlers start, step through and cancel an edit wizard, confirm account
 * removal and reload data on pull-to-refresh. A success toast appears each time the view model
 * raises EditorFinished.
 */
using WelsaNia.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentView
    {
        /// <summary>
        /// Every read asks ViewModelLocator.Current again, so it returns whatever SettingsContent
        /// the locator holds at that moment.
        /// </summary>
        public SettingsContentViewModel ViewModel { get => ViewModelLocator.Current.SettingsContent; }

        public ProfileView()
        {
            InitializeComponent();

            BindingContext = ViewModel;

            // Each constructed view adds its own handler. A null localized text falls back to an
            // empty string.
            ViewModel.EditorFinished += delegate { Tools.ToastNotification.ShowToast(Locales.StringLocator.Current.T("Andere.Settings.Erfolgreich") ?? "", Tools.ToastNotificationType.Success, 3); };
        }


        private void RemoveAccount_Clicked(object sender, System.EventArgs eventArgs)
        {
            string title = Locales.StringLocator.Current.T("Andere.Mobile.Settings.Account.Dialog.Titel");
            string message = Locales.StringLocator.Current.T("Andere.Mobile.Settings.Account.Dialog.Text");
            Tools.ActionPopupItem actionItem5 = new Tools.ActionPopupItem(Locales.StringLocator.Current.T("Andere.Button.Nein"), null, true);
            // Only "Ja" carries an action: it logs out with forget false and silent true. "Nein"
            // just closes the dialog.
            Tools.ActionPopupItem actionItem6 = new Tools.ActionPopupItem(Locales.StringLocator.Current.T("Andere.Button.Ja"), () =>
            {
                App.Current.Logout(forget: false, silent: true);
            }, true);

            Tools.Popup.ShowAlert(title, message, actionItem6, actionItem5);
        }

        private async void Setting_Clicked(object sender, System.EventArgs eventArgs)
        {
            // Only a button whose binding context is a MobileSettingsEditor starts the wizard; any
            // other context is ignored.
            if (((WelsaNia.Controls.SPButton)sender).BindingContext is MobileSettingsEditor mobileSettings)
                await ViewModel.StartWizard(mobileSettings);
        }

        private async void Back_Clicked(object sender, System.EventArgs eventArgs)
        {
            WelsaNia.Controls.SPButton btn = sender as WelsaNia.Controls.SPButton;
            // The button shows busy while the previous step loads, and is reset after the await.
            btn.IsBusy = true;
            await ViewModel.GetPreviousWizardStep();
            btn.IsBusy = false;
        }

        private async void Next_Clicked(object sender, System.EventArgs eventArgs)
        {
            WelsaNia.Controls.SPButton btn = sender as WelsaNia.Controls.SPButton;
            btn.IsBusy = true;
            await ViewModel.GetNextWizardStep();
            btn.IsBusy = false;
        }

        private void Cancel_Clicked(object sender, System.EventArgs eventArgs)
        {
            // Setting Editor to null is how the wizard is cancelled.
            if (ViewModel.Editor != null)
                ViewModel.Editor = null;
        }

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            if (sender is RefreshView rv)
            {
                // Runs only for a RefreshView sender: CleanUp first, then the awaited reload with
                // true.
                ViewModel.CleanUp();
                await ViewModel.RefreshData(true);
            }
        }
    }
}
