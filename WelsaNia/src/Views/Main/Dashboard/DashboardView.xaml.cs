/*
 * A dashboard ContentView that hands most of its state to the DashboardViewModel from
 * ViewModelLocator and turns taps into view-model calls or modal page pushes. It listens to the
 * view model's PropertyChanged and re-raises change notifications for its own derived properties
 * whenever the Anstellung list or the current Anstellung changes. Tap handlers find the tapped
 * item through the sending control's BindingContext, and web-only items get a toast instead of
 * navigation. Two bindable properties decide whether business cases show as a carousel or a list
 * and whether the user may switch, both seeded from Constants.Current.BusinessCaseMode.
 */
using NorbeRio;
using NorbeRio.BusinessCase;
using WelsaNia.Controls;
using WelsaNia.Converter;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.ViewModel;
using WelsaNia.Views.Shared;
using Syncfusion.SfTabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentView
    {
        /// <summary>
        /// Fetched from the locator on every access rather than stored, so every member sees
        /// whatever instance the locator currently holds.
        /// </summary>
        public DashboardViewModel ViewModel { get { return ViewModelLocator.Current.DashboardView; } }
        public NorbeRio.Anstellung SelectedAnstellung { get { return ViewModel.Anstellung; } }
        /// <summary>
        /// Builds a new collection on each read, so bindings get a fresh list after each change
        /// notification.
        /// </summary>
        public ObservableCollection<Tuple<bool, NorbeRio.Anstellung>> Anstellungen
        {
            get
            {
                if (ViewModel.Anstellungen != null && ViewModel.Anstellung != null)
                {
                    // Pairs each entry with a flag that is true when its AnstID equals the current
                    // one; for example ids 3, 5, 7 with current id 5 give (false,3), (true,5),
                    // (false,7).
                    return new ObservableCollection<Tuple<bool, NorbeRio.Anstellung>>(ViewModel.Anstellungen.Select(x => new Tuple<bool, NorbeRio.Anstellung>(x.AnstID == ViewModel.Anstellung.AnstID, x)));
                }
                // Null while either the list or the current Anstellung is missing.
                return null;
            }
        }
        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value does
        /// not change.
        /// </summary>
        private bool anstellugIsLoading = false;
        /// <summary>
        /// Set while Anstellung_Clicked is loading, so further taps are turned away until the load
        /// ends.
        /// </summary>
        public bool AnstellungIsLoading
        {
            get => anstellugIsLoading;
            set
            {
                anstellugIsLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses link text from the mix of business cases: both booked (Book true) and simulated
        /// (Book false) give the combined key, one kind alone gives its own key, and a null or
        /// empty list gives null.
        /// </summary>
        public string GoToBusinessCaseTitle
        {
            get
            {
                if (ViewModel.Anstellung?.BusinessCases != null)
                {
                    var showBookedBusinessCases =
                        ViewModel.Anstellung.BusinessCases.Any(x => x.Book);

                    var showSimulatedBusinessCases =
                        ViewModel.Anstellung.BusinessCases.Any(x => !x.Book);
                    if (showBookedBusinessCases && showSimulatedBusinessCases)
                    {
                        return Locales.StringLocator.Current.T("Personen.Dashboard.Simulationen_Mutationen.Link");
                    }

                    if (showBookedBusinessCases)
                    {
                        return Locales.StringLocator.Current.T("Personen.Dashboard.Mutationen.Link");
                    }

                    if (showSimulatedBusinessCases)
                    {
                        return Locales.StringLocator.Current.T("Personen.Dashboard.Simulationen.Link");
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Same selection as GoToBusinessCaseTitle but with heading keys instead of link keys; both
        /// are refreshed together in ViewModel_PropertyChanged.
        /// </summary>
        public string BusinessCaseTitle
        {
            get
            {
                if (ViewModel.Anstellung?.BusinessCases != null)
                {
                    var showBookedBusinessCases =
                        ViewModel.Anstellung.BusinessCases.Any(x => x.Book);
                    var showSimulatedBusinessCases =
                        ViewModel.Anstellung.BusinessCases.Any(x => !x.Book);

                    if (showBookedBusinessCases && showSimulatedBusinessCases)
                    {
                        return Locales.StringLocator.Current.T("Andere.Dashboard.Simulationen_Mutationen");
                    }

                    if (showBookedBusinessCases)
                    {
                        return Locales.StringLocator.Current.T("Andere.Dashboard.Mutationen");
                    }

                    if (showSimulatedBusinessCases)
                    {
                        return Locales.StringLocator.Current.T("Andere.Dashboard.Simulationen");
                    }
                }

                return null;
            }
        }

        #region BindableProperties
        /// <summary>
        /// False shows business cases as a list; the header tap toggles it when switching is
        /// allowed.
        /// </summary>
        public bool IsBusinessCaseCarouselView
        {
            get => (bool)this.GetValue(IsBusinessCaseCarouselViewProperty);
            set { SetValue(IsBusinessCaseCarouselViewProperty, value); }
        }

        public static readonly BindableProperty IsBusinessCaseCarouselViewProperty =
            BindableProperty.Create(nameof(IsBusinessCaseCarouselView), typeof(bool), typeof(DashboardView),
                false);

        public bool IsBusinessCaseViewChangeable
        {
            get => (bool)this.GetValue(IsBusinessCaseViewChangeableProperty);
            set { SetValue(IsBusinessCaseViewChangeableProperty, value); }
        }

        public static readonly BindableProperty IsBusinessCaseViewChangeableProperty =
            BindableProperty.Create(nameof(IsBusinessCaseViewChangeable), typeof(bool), typeof(DashboardView),
                false);

        #endregion

        public DashboardView()
        {
            InitializeComponent();

            // Bound to Constants.Current.BusinessCaseMode through IsEqualConverter with parameter
            // 2, so this follows later changes of the mode, unlike the carousel flag below.
            SetBinding(IsBusinessCaseViewChangeableProperty,
                new Binding("BusinessCaseMode", BindingMode.Default, new IsEqualConverter(), 2, source: Constants.Current));
            // Read once here, not bound: the view starts as a carousel unless the mode equals the
            // List value, and later mode changes do not switch it.
            IsBusinessCaseCarouselView = Constants.Current.BusinessCaseMode != (int)SPiBusinessCaseViewMode.List;

            // Without this subscription the derived properties above would keep showing the values
            // from their first read.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two names trigger a refresh; other view-model changes leave the derived
            // properties untouched.
            if (e.PropertyName == nameof(ViewModel.Anstellungen)
                || e.PropertyName == nameof(ViewModel.Anstellung))
            {
                OnPropertyChanged(nameof(SelectedAnstellung));
                OnPropertyChanged(nameof(Anstellungen));
                OnPropertyChanged(nameof(BusinessCaseTitle));
                OnPropertyChanged(nameof(GoToBusinessCaseTitle));
            }
        }

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            var refreshView = sender as RefreshView;
            try
            {
                // The carousel is given its IndicatorView again before each data refresh.
                CarouselViewBusinessCase.IndicatorView = indicatorView;
                await ViewModel.RefreshData();
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
            finally
            {
                // Runs whether the refresh succeeds or fails, so the pull-to-refresh spinner
                // always stops.
                refreshView.IsRefreshing = false;
            }
        }

        private async void Anstellung_Clicked(object sender, EventArgs e)
        {
            // Taps are ignored while the view model is busy or an earlier Anstellung is still
            // loading.
            if (ViewModel.IsBusy || AnstellungIsLoading) return;

            // A sender or binding context of another type ends the handler silently.
            if (!(sender is SPContent anstellungContent)) return;
            if (!(anstellungContent.BindingContext is NorbeRio.Anstellung anstellung)) return;

            // Set before the first await, so a second tap during the load is rejected by the guard
            // above.
            AnstellungIsLoading = true;
            AnstellungenView.Expanded = false;

            var anstID = anstellung.AnstID;
            try
            {
                // Title, subtitle and icon are copied onto the current object and announced at
                // once, so the header shows the chosen Anstellung before LoadAnstellung finishes.
                ViewModel.Anstellung.Titel = anstellung.Titel;
                ViewModel.Anstellung.Subtitel = anstellung.Subtitel;
                ViewModel.Anstellung.Icon = anstellung.Icon;
                OnPropertyChanged(nameof(SelectedAnstellung));
                await ViewModel.LoadAnstellung(anstID, true);
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
            finally
            {
                // Cleared in finally so a failed load does not block later taps.
                this.AnstellungIsLoading = false;
            }
        }

        private async void BusinessCase_Click(object sender, EventArgs eventArgs)
        {
            #region nur WEB

            // Expects an SPButton whose BindingContext is a BusinessCaseDisplay; the casts throw
            // on anything else.
            var button = (SPButton)sender;
            var businessCase = (BusinessCaseDisplay)button.BindingContext;
            // Web-only cases open no page; Book picks the mutation or the simulation message.
            if (businessCase.WebOnly)
            {
                if (businessCase.Book)
                {
                    ToastNotification.ShowToast(
                        Locales.StringLocator.Current.T("Andere.Mobile.BusinessCase.OnlyWeb.Mutation"),
                        ToastNotificationType.Info);
                }
                else
                {
                    ToastNotification.ShowToast(
                        Locales.StringLocator.Current.T("Andere.Mobile.BusinessCase.OnlyWeb.Simulation"),
                        ToastNotificationType.Info);
                }

                return;
            }

            #endregion

            var page = new Shared.BusinessCasePage();
            await App.Current.PushModal(page, true);
            // The page is pushed first and initialised afterwards, so the modal
            // shows without waiting for its data.
            try
            {
                // Initialize gets the current AnstID and the case Name; its errors go to
                // HandleException.
                await page.Initialize(ViewModel.Anstellung.AnstID, businessCase.Name);
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
        }

        private async void Report_Clicked(object sender, EventArgs eventArgs)
        {
            // Expects an SPContent bound to a ReportForm.
            var reportContent = (SPContent)sender;
            var report = (ReportForm)reportContent.BindingContext;

            // The header shows busy while LoadReport runs.
            reportContent.HeaderIsBusy = true;
            await ViewModel.LoadReport(report);
            reportContent.HeaderIsBusy = false;
        }

        private void Activities_Clicked(object sender, EventArgs e)
        {
            // The filter is cleared first, so the activity view opens with the full activity list
            // of the current Anstellung, copied into a new collection.
            ViewModel.ActivityFilter = null;
            ViewModel.LoadDashboardView(
                DashboardViewModel.DashboardViews.Activity,
                new ObservableCollection<Activity>(ViewModel.Anstellung.Activities));
        }

        private async void Activity_Clicked(object sender, EventArgs eventArgs)
        {
            var button = (SPButton)sender;
            var activity = (Activity)button.BindingContext;

            #region nur WEB

            // Web-only activities show a toast and open nothing.
            if (activity.WebOnly)
            {
                ToastNotification.ShowToast(
                    Locales.StringLocator.Current.T("Andere.Mobile.Activity.OnlyWeb"),
                    ToastNotificationType.Info);
                return;
            }

            #endregion

            // Only BusinessCase activities navigate; any other type does nothing.
            switch (activity.Type)
            {
                case ActivityType.BusinessCase:
                    // Ids of zero or below are not opened.
                    if (activity.Id <= 0) return;

                    var page = new BusinessCasePage();
                    // Unlike BusinessCase_Click, the push and Initialize start together and both
                    // are awaited through WhenAll.
                    await Task.WhenAll(new List<Task>
                    {
                        App.Current.PushModal(page, true),
                        page.Initialize(activity.Id)
                    });
                    break;
            }
        }

        private void DashboardForm_Clicked(object sender, EventArgs e)
        {
            if (sender is SPContent content)
            {
                // Only a non-empty group opens the form view; an empty group or another binding
                // context does nothing.
                if (content.BindingContext is IGrouping<string, DashboardForm> group && group.Count() > 0)
                {
                    ViewModel.LoadDashboardView(
                        DashboardViewModel.DashboardViews.DashboardForm,
                        new ObservableCollection<DashboardForm>(group));
                }
            }
        }

        private void DashboardBoxForm_Clicked(object sender, EventArgs e)
        {
            if (sender is SPButton button)
            {
                // A box form with no children opens nothing.
                if (button.BindingContext is DashboardForm boxForm
                    && boxForm.Children.Count > 0)
                {
                    ViewModel.LoadDashboardView(
                        DashboardViewModel.DashboardViews.DashboardForm,
                        new ObservableCollection<DashboardForm>(boxForm.Children));
                }
            }
        }

        private async void GoToBusinessCases_Click(object sender, EventArgs e)
        {
            // On iOS the scroll target is the end of the business case section in carousel mode
            // and its start in list mode; other platforms always scroll to its start.
            if (Device.RuntimePlatform == "iOS")
            {
                await ScrollView.ScrollToAsync(BusinessCaseView,
                                   IsBusinessCaseCarouselView ? ScrollToPosition.End : ScrollToPosition.Start, false);
            }
            else
            {
                await ScrollView.ScrollToAsync(BusinessCaseView,
                                   ScrollToPosition.Start, false);
            }
        }

        private async void BusinessCaseHeader_Clicked(object sender, EventArgs e)
        {
            // The mode can only be toggled while IsBusinessCaseViewChangeable is true.
            if (!IsBusinessCaseViewChangeable) return;

            IsBusinessCaseCarouselView = !IsBusinessCaseCarouselView;

            // Scrolling happens only after switching to the list; because the flag is false here,
            // the iOS branch always resolves to Start.
            if (IsBusinessCaseCarouselView == false)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    await ScrollView.ScrollToAsync(BusinessCaseView,
                        IsBusinessCaseCarouselView ? ScrollToPosition.End : ScrollToPosition.Start, false);
                }
                else
                {
                    await ScrollView.ScrollToAsync(BusinessCaseView,
                        ScrollToPosition.Start, false);
                }
            }
        }
    }
}
