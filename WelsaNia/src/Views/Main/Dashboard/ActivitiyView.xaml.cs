/*
 * Filters the dashboard view model's activity list and exposes the result, plus a count title, for
 * binding. Activities are reloaded when the filter text, the open-only flag or the hidden status
 * list changes. They are also reloaded when the view model reports a change to CurrentView or
 * Activities while the Activity view is current. Each load first checks the app version against
 * SP6_6_2_14057. If that check returns true, activities are filtered by hidden status texts chosen
 * in a toggle popup; otherwise an open-only flag chosen in an action popup is used. Selecting a
 * row either shows a toast or opens a business case page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using WelsaNia.Controls;
using WelsaNia.Resources;
using WelsaNia.ViewModel;
using WelsaNia.Views.Popup;
using ValueConverter = WelsaNia.Converter;
using NorbeRio;
using WelsaNia.Converter;
using WelsaNia.Locales;
using WelsaNia.Tools;
using WelsaNia.Views.Shared;

namespace WelsaNia.Views.Main.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitiyView : ContentView
    {
        /// <summary>
        /// Always resolves the shared dashboard view model from the locator, so this view and its
        /// subscriber work on the same instance.
        /// </summary>
        public WelsaNia.ViewModel.DashboardViewModel ViewModel
        {
            get
            {
                return WelsaNia.ViewModel.ViewModelLocator.Current.DashboardView;
            }
        }

	    private string filter;
        private bool onlyOpenActivites;
        
        /// <summary>
        /// Setting the text triggers a reload. Since LoadActivities awaits the version check,
        /// Activities may be updated only after the setter returns.
        /// </summary>
        public string Filter
        {
            get { return this.filter; }
            set
            {
                this.filter = value;
                LoadActivities();
            }
        }

        public bool OnlyOpenActivites
        {
            get { return this.onlyOpenActivites; }
            set
            {
                this.onlyOpenActivites = value;
                LoadActivities();
            }
        }
        
        public List<string> hiddenFilterStates = new List<string>();
        public List<string> HiddenFilterStates
        {
            get { return this.hiddenFilterStates; }
        }

        /// <summary>
        /// The list is replaced rather than merged, so it always equals the last popup's set of
        /// switched-off states.
        /// </summary>
        private void SetFilterStates(List<string> hiddenStates)
        {
            this.hiddenFilterStates = hiddenStates;
            LoadActivities();
        }

        public string ActivitiesTitle
        {
            get
            {
                // A null list counts as 0. Because Activities is a deferred query, Count() reruns
                // the filter; three matches give "3 " followed by the localized label.
                int count = this.Activities == null ? 0 : this.Activities.Count();

                return string.Format("{0} {1}", count, StringLocator.Current.T(StringId.Dashboard_Activity));
            }
        }

        private IEnumerable<Activity> activities;
        public IEnumerable<Activity> Activities
        {
            get
            {
                return activities;
            }
            set
            {
                activities = value;
                // Title is also raised because its count depends on this list.
                OnPropertyChanged(nameof(Activities));
                OnPropertyChanged(nameof(ActivitiesTitle));
            }
        }

        public ActivitiyView()
        {
            InitializeComponent();

            ViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler((o, e) =>
            {
                // Both the property name and the current view must match, so changes that arrive
                // while another dashboard view is shown do not reload.
                if((e.PropertyName == nameof(ViewModel.CurrentView) || e.PropertyName == nameof(ViewModel.Activities)) && ViewModel.CurrentView == DashboardViewModel.DashboardViews.Activity)
                {
                    this.LoadActivities();
                }
            });
        }

        private async void LoadActivities()
        {
            // Without an Anstellung or its activities the list becomes null, and the title then
            // reads 0.
            if (ViewModel.Anstellung?.Activities != null)
            {
                var isNewerSPVersion = await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057);

                if (!string.IsNullOrEmpty(Filter))
                {
                    // Both the filter and the titles are lowercased, so matching ignores case:
                    // "Abc" finds the title "Report ABC".
                    var filter = Filter.ToLower();
                        
                    if (isNewerSPVersion)
                    {
                        // These lambdas capture this, so HiddenFilterStates and OnlyOpenActivites
                        // are read when the query is enumerated, not when it is built.
                        this.Activities = ViewModel.Anstellung.Activities.Where(x =>
                            (x.Title.ToLower().Contains(filter) ||
                             x.Subtitle.ToLower().Contains(filter)) &&
                            !this.HiddenFilterStates.Contains(x.StatusText));
                    }
                    else
                    {
                        this.Activities = ViewModel.Anstellung.Activities.Where(x =>
                        (x.Title.ToLower().Contains(filter) ||
                         x.Subtitle.ToLower().Contains(filter)) &&
                        (!OnlyOpenActivites || x.IsOpen));
                    }
                }
                else
                {
                    if (isNewerSPVersion)
                    {
                        this.Activities = ViewModel.Anstellung.Activities.Where(x =>
                            !this.HiddenFilterStates.Contains(x.StatusText));
                    }
                    else
                    {
                        this.Activities = ViewModel.Anstellung.Activities.Where(x =>
                            !OnlyOpenActivites || x.IsOpen);
                    }

                }
            }
            else
            {
                this.Activities = null;
            }
        }

        private async void Filter_Clicked(object sender, EventArgs e)
        {
            var isNewerSPVersion = await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14057);

            if (isNewerSPVersion)
            {
                var items = new ObservableCollection<TogglePopupItem>();
                // Grouping by StatusText yields each distinct state once, in first-appearance
                // order. A state is shown switched on unless it is currently hidden.
                var allStates = (ViewModel.Anstellung?.Activities ?? Enumerable.Empty<Activity>()).GroupBy(x => x.StatusText)
                    .Select(g => g.Key);

                foreach (var state in allStates)
                    items.Add(new TogglePopupItem
                        {Text = state, Value = state, IsToggled = !this.HiddenFilterStates.Contains(state)});
                
                var popup = new Popup.TogglePopup(StringLocator.Current.T(StringId.Filter), null, items)
                {
                    MinimumWidthRequest = Math.Min(300, DeviceDisplayInfo.Current.Width - 50) 
                };
                popup.ItemToggled += (item, selecteditems, unselecteditems) =>
                {
                    // States the user switched off become the hidden list, so unselected values
                    // are hidden states.
                    SetFilterStates(unselecteditems.Select(x => string.Format("{0}", x.Value)).ToList());
                };

                Tools.Popup.ShowPopup(popup, Tools.Popup.PopupMode.Center, null, false);
            }
            else
            {
                var items = new ObservableCollection<ActionPopupItem>();

                // Both actions only set the flag; the flag's setter performs the reload.
                items.Add(new ActionPopupItem(StringLocator.Current.T(StringId.DataGrid_Show_All),
                    () => { OnlyOpenActivites = false; }
                    , true));
                items.Add(new ActionPopupItem(StringLocator.Current.T(StringId.DataGrid_Show_Opens),
                    () => { OnlyOpenActivites = true; }
                    , true));

                Tools.Popup.ShowAction(StringLocator.Current.T(StringId.Filter), null, true, items, false);
            }
        }

        void ActivityListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Activity;
        }

        async void ActivityListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = sender as ListView;
            var item = e.SelectedItem as Activity;

            // Clearing the selection lets the same row be chosen again. The resulting event
            // carries a null item, which the check below ignores.
            listView.SelectedItem = null;

            if (listView != null && item != null)
            {
	            // Web-only activities stop here with an info toast and open nothing.
	            if(item.WebOnly)
	            {
		            ToastNotification.ShowToast(StringLocator.Current.T(StringId.MessageBox_NotSupported),
			            ToastNotificationType.Info);

		            return;
	            }

                // Only business cases with a positive Id open a page; other types are ignored.
                if (item.Type == ActivityType.BusinessCase && item.Id > 0)
                {
                    var busCasePage = new BusinessCasePage();

                    await App.Current.PushModal(busCasePage);
                    // The page is loaded with the activity's Id only after it has been pushed
                    // modally.
                    await busCasePage.Initialize(item.Id);
                }
            }
        }
    }
}
