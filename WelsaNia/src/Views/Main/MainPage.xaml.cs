/*
 * Hosts the app's main tab view and keeps three things in step: the tab index, the named tab and
 * the view model of the shown tab. The constructor removes whichever of the Services, Nachrichten
 * and DokumentenTransfer tabs their feature flags rule out, so at most one of them stays at index
 * 2, and the Profil and Kontakt indices shift with VisibleTabHeaderCount. When the tab control's
 * SelectedIndex changes, the view model bound to the new tab's first grid child becomes
 * CurrentViewModel, and setting it starts that model's LoadData. The back button defers to that
 * view model, or logs out from the main page. A pending password change blocks tab taps and opens
 * the password wizard on Profil.
 */
using WelsaNia.Locales;
using WelsaNia.ViewModel;
using WelsaNia.Resources;
using WelsaNia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TabView;
using WelsaNia.Extensions;

namespace WelsaNia.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : BaseContentPage
    {
        private IContentViewModelBase currentViewModel;

        /// <summary>
        /// Every assignment, even of the same value, raises the change and starts a new load.
        /// LoadData is not awaited, so the setter returns before loading ends.
        /// </summary>
        public IContentViewModelBase CurrentViewModel
        {
            get => currentViewModel;
            set
            {
                currentViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
                LoadData();
            }
        }

        private Thickness tabViewMargin = 0.0;

        public Thickness TabViewMargin
        {
            get => tabViewMargin;
            set
            {
                tabViewMargin = value;
                OnPropertyChanged(nameof(TabViewMargin));
            }
        }

        /// <summary>
        /// These indices count only the tabs left after the constructor's removals. With 5 headers
        /// the order is 0 Übersicht, 1 Dokumente, 2 the one visible service tab, 3 Profil, 4
        /// Kontakt. With 4 headers Profil is 2 and Kontakt is 3.
        /// </summary>
        public int DashboardTabIndex => 0;
        public int StorageFileTabIndex => 1;
        public int ServicesTabIndex => 2;
        /// <summary>
        /// Message exchange and document transfer share index 2 with Services, since the three
        /// visibility flags below are never true together.
        /// </summary>
        public int MessageExchangeTabIndex => 2;
        public int DocumentTransferTabIndex => 2;
        public int ProfileTabIndex => VisibleTabHeaderCount == 5 ? 3 : 2;
        public int ContactTabIndex => VisibleTabHeaderCount == 5 ? 4 : 3;


        /// <summary>
        /// With both features on, only Services shows. With one on, that feature's own tab shows.
        /// With neither on, none of the three shows.
        /// </summary>
        public bool ServicesTabVisible => Constants.Current.IsMessageExchangeEnabled && Constants.Current.IsDocumentTransferEnabled;

        public bool MessageExchangeTabVisible => Constants.Current.IsMessageExchangeEnabled && !Constants.Current.IsDocumentTransferEnabled;

        public bool DocumentTransferTabVisible => !Constants.Current.IsMessageExchangeEnabled && Constants.Current.IsDocumentTransferEnabled;

        private int selectedTabIndex;
        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                selectedTabIndex = value;
                OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        /// <summary>
        /// Five headers when either feature is on, since exactly one middle tab then remains; four
        /// otherwise.
        /// </summary>
        public int VisibleTabHeaderCount
            => Constants.Current.IsMessageExchangeEnabled || Constants.Current.IsDocumentTransferEnabled
                    ? 5
                    : 4;

        /// <summary>
        /// Maps the index back to a tab. For example, with both features off there are 4 headers,
        /// so index 2 returns Profil and index 3 returns Kontakt. Any other index falls back to
        /// Übersicht.
        /// </summary>
        public TabPages SelectedTab
        {
            get
            {
                switch (SelectedTabIndex)
                {
                    case 0:
                        return TabPages.Übersicht;
                    case 1:
                        return TabPages.Dokumente;

                    case 2:
                        if (ServicesTabVisible)
                            return TabPages.Services;
                        if (MessageExchangeTabVisible)
                            return TabPages.Nachrichten;
                        if (DocumentTransferTabVisible)
                            return TabPages.DokumentenTransfer;
                        return TabPages.Profil;
                    case 3:
                        return VisibleTabHeaderCount == 5 ? TabPages.Profil : TabPages.Kontakt;
                    case 4:
                        return TabPages.Kontakt;
                    default:
                        return TabPages.Übersicht;
                }
            }
            set
            {
                switch (value)
                {
                    case TabPages.Übersicht:
                        SelectedTabIndex = DashboardTabIndex;
                        break;
                    case TabPages.Dokumente:
                        SelectedTabIndex = StorageFileTabIndex;
                        break;
                    case TabPages.Services:
                        SelectedTabIndex = ServicesTabIndex;
                        break;
                    case TabPages.Nachrichten:
                        SelectedTabIndex = MessageExchangeTabIndex;
                        break;
                    case TabPages.DokumentenTransfer:
                        SelectedTabIndex = DocumentTransferTabIndex;
                        break;
                    case TabPages.Profil:
                        SelectedTabIndex = ProfileTabIndex;
                        break;
                    case TabPages.Kontakt:
                        SelectedTabIndex = ContactTabIndex;
                        break;
                }
            }
        }

        public MainPage()
        {
            InitializeComponent();

            NavigationBackButton_Clicked += MainPage_NavigateBack;

            // Wait until the page is fully loaded and the tool bar is visible. Same with the bottom tab control, in case of modal view.
            MessagingCenter.Subscribe<BaseContentPage>(this, "ViewLoaded", page =>
            {
                Tools.Popup.ShowSecureNewsPopups(ViewModelLocator.Current?.DashboardView?.SecurePopupNews);
            });

            // Each removal shifts every later tab down by one, which the index properties above
            // rely on.
            if (!ServicesTabVisible)
                Register.Items.Remove(TabServices);

            if (!MessageExchangeTabVisible)
                Register.Items.Remove(TabNachrichten);

            if (!DocumentTransferTabVisible)
                Register.Items.Remove(TabDokumentenTransfer);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Check if password change needed. Than goto Profile Tab and start change password wizard
            if (App.Current.UserInfo.MustChangePassword)
            {
                // Profil is selected before the wizard starts. The settings editors are loaded
                // only if they have not been loaded yet, and the password editor is then found by
                // its Type key.
                SelectedTab = TabPages.Profil;
                if (ViewModelLocator.Current.SettingsContent.Editors == null)
                    await ViewModelLocator.Current.SettingsContent.LoadData();
                var passwordEditor = ViewModelLocator.Current.SettingsContent.Editors.FirstOrDefault(x => x.Type == "Andere.Einstellungen.Kennwort");
                if (passwordEditor == null)
                    await App.Current.HandleException(new ArgumentNullException(nameof(passwordEditor)));
                await ViewModelLocator.Current.SettingsContent.StartWizard(passwordEditor);
            }
        }

        private bool MainPage_NavigateBack()
        {
            if (CurrentViewModel != null && CurrentViewModel.NavigationBackButton)
            {
                // GoBack runs on a thread pool task that is not awaited, so true is returned
                // before it finishes and its exceptions are not caught here.
                Task.Run(async () =>
                {
                    await CurrentViewModel.GoBack();
                });
                return true;
            }

            // Back logs out only on the main page with the logout button visible; in every other
            // case false is returned.
            if (this.IsMainPage() && LogoutButtonIsVisible)
            {
                App.Current.Logout(true, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs as async void from the CurrentViewModel setter, so failures go to HandleException
        /// rather than back to the setter. A null view model loads nothing.
        /// </summary>
        private async void LoadData()
        {
            if (CurrentViewModel != null)
            {
                try
                {
                    await CurrentViewModel.LoadData();
                }
                catch (Exception ex)
                {
                    await App.Current.HandleException(ex);
                }
            }
        }

        private void Register_TabItemTapped(object sender, TabItemTappedEventArgs e)
        {
            // While a password change is pending, every tab tap is cancelled, which keeps the user
            // on Profil, where OnAppearing started the wizard.
            if (App.Current.UserInfo.MustChangePassword)
            {
                // Message: Passwort muss zuerst geändert werden.
                ToastNotification.ShowToast(StringLocator.Current.T("mustChangePassword", null), ToastNotificationType.Warning, 2);
                e.Cancel = true;
            }
        }

        private void Register_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                // The tab item is looked up by SelectedTabIndex rather than by an index read from
                // the tab control.
                var tabItem = Register.Items[SelectedTabIndex];
                if (tabItem != null && tabItem.Content is Grid grid)
                {
                    // The view model is taken from the BindingContext of the grid's first child. A
                    // tab whose content is not a Grid sets CurrentViewModel to null. Either
                    // assignment goes through the setter and so triggers a load.
                    var vm = grid.Children[0]?.BindingContext as IContentViewModelBase;
                    CurrentViewModel = vm;
                }
                else
                {
                    CurrentViewModel = null;
                }

            }
        }
    }
}
