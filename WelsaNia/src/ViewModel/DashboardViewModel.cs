/*
 * Drives the dashboard screen: it loads the user's Anstellung entries and secure-area news from
 * the web services, keeps one Anstellung selected and exposes lists derived from it for binding. A
 * stack of (view, source) pairs handles in-screen navigation, where LoadDashboardView pushes an
 * entry, GoBack pops one and the top entry decides Title, the back button and the shown sub-view.
 * Selecting an Anstellung can filter its web-only items and switches the locale dictionary and
 * theme by its STID. LoadData loads once, while RefreshData clears the state and reloads user
 * info, strings, Anstellung entries with news, and notifications together.
 */
using NorbeRio;
using NorbeRio.News;
using WelsaNia.Locales;
using WelsaNia.Tools;
using WelsaNia.Web;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WelsaNia.ViewModel
{
    public class DashboardViewModel : CustomViewModelBase, IViewModel, IContentViewModelBase
    {
        private ObservableCollection<SecureAreaNews> secureNews;
        private Anstellung anstellung;

        /// <summary>
        /// Numbered from 1; CurrentViewInt gives the same number as an int for bindings.
        /// </summary>
        public enum DashboardViews
        {
            Dashboard = 1,
            DashboardForm = 2,
            ReportForm = 3,
            Activity = 4
        }
        /// <summary>
        /// Used as a stack, so the last entry is the shown sub-view with its data source, and an
        /// empty stack means the Dashboard itself with a null source.
        /// </summary>
        private List<Tuple<DashboardViews, object>> dashboardViews = new List<Tuple<DashboardViews, object>>();

        public string Title 
        { 
            get 
            {
                // A DashboardForm view takes the first form's ButtonTitle when its source is a
                // non-empty ObservableCollection<DashboardForm>. Any other source, and the
                // ReportForm and Activity views, give the localized dashboard title. Only
                // Dashboard falls through to the app name.
                switch (CurrentView) 
                {
                    case DashboardViews.DashboardForm: 
                        ObservableCollection<DashboardForm> forms = CurrentViewSource as ObservableCollection<DashboardForm>;
                        if (forms != null && forms.Count > 0)
                        {
                            return forms[0].ButtonTitle;
                        }
                        else 
                        {
                            return StringLocator.Current.T("Andere.Mobile.Menu.Dashboard");
                        }
                    case DashboardViews.ReportForm: 
                        return StringLocator.Current.T("Andere.Mobile.Menu.Dashboard");
                    case DashboardViews.Activity:
                        return StringLocator.Current.T("Andere.Mobile.Menu.Dashboard");
                }
                return Resources.Constants.Current.AppNameText;
            } 
        }
        /// <summary>
        /// Ids in this list are left out of SecurePopupNews.
        /// </summary>
        public List<int> SecurePopupNewsShowed { get; private set; } = new List<int>();
        public bool NavigationBackButton
        {
            get 
            {
                return CurrentView != DashboardViews.Dashboard;
            }
        }

        public DashboardViews CurrentView 
        {
            get 
            {
                if (dashboardViews.Count > 0)
                {
                    return dashboardViews[dashboardViews.Count - 1].Item1;
                }
                return DashboardViews.Dashboard;
            }
        }
        public int CurrentViewInt 
        {
            get
            {
                return (int)CurrentView;
            }
        }
        
        public object CurrentViewSource 
        {
            get
            {
                if (dashboardViews.Count > 0)
                {
                    return dashboardViews[dashboardViews.Count - 1].Item2;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Title and the back button are raised at once, and the view properties only after a 20 ms
        /// delay while IsBusy is true. Being async void, it returns to the caller at the delay and
        /// cannot be awaited.
        /// </summary>
        public async void LoadDashboardView(DashboardViews view, object viewSource)
        {
            dashboardViews.Add(new Tuple<DashboardViews, object>(view, viewSource));
            OnPropertyChanged("Title");
            OnPropertyChanged("NavigationBackButton");

            IsBusy = true;
            await Task.Delay(20);
            OnPropertyChanged("CurrentViewSource");
            OnPropertyChanged("CurrentView");
            OnPropertyChanged("CurrentViewInt");
            IsBusy = false;
        }
        /// <summary>
        /// Pops the top entry if there is one, and raises the same properties in the same order as
        /// LoadDashboardView; on an empty stack it only re-raises them.
        /// </summary>
        private async void RemoveDashboardView()
        {
            if (dashboardViews.Count > 0)
            {
                dashboardViews.RemoveAt(dashboardViews.Count - 1);
            }
            OnPropertyChanged("Title");
            OnPropertyChanged("NavigationBackButton");

            IsBusy = true;
            await Task.Delay(20);
            OnPropertyChanged("CurrentViewSource");
            OnPropertyChanged("CurrentView");
            OnPropertyChanged("CurrentViewInt");
            IsBusy = false;
        }
        
        public ObservableCollection<SecureAreaNews> SecureNews
        {
            get { return secureNews; }
            // The banner and popup lists are computed from secureNews, so both are raised whenever
            // it is replaced.
            set {
                secureNews = value;
                OnPropertyChanged("SecureNews");
                OnPropertyChanged("SecureBannerNews");
                OnPropertyChanged("SecurePopupNews");
            }
        }
        /// <summary>
        /// Each read builds a new collection; the value is null while no news are loaded.
        /// </summary>
        public ObservableCollection<SecureAreaNews> SecureBannerNews
        {
            get 
            {
                if (secureNews == null)
                {
                    return null;
                }
                return new ObservableCollection<SecureAreaNews>(secureNews.Where(x => x.BannerOnDashboard == true));
            }
        }
        public ObservableCollection<SecureAreaNews> SecurePopupNews
        {
            get 
            {
                if (secureNews == null)
                {
                    return null;
                }
                return new ObservableCollection<SecureAreaNews>(secureNews.Where(x => x.PopupOnDashboard == true && !SecurePopupNewsShowed.Contains(x.Id)));
            }
        }
        
        private IEnumerable<Anstellung> anstellungen = new List<Anstellung>();
        public IEnumerable<Anstellung> Anstellungen
        {
            get { return anstellungen; }
            set 
            { 
                anstellungen = value;
                OnPropertyChanged("Anstellungen");
            }
        }
        /// <summary>
        /// Returns every entry except the selected one, matched by AnstID, or null rather than an
        /// empty sequence when none is selected.
        /// </summary>
        public IEnumerable<Anstellung> AnstellungenWithoutCurrent
        {
            get 
            {
                if (Anstellung != null)
                {
                    return Anstellungen.Where(x => x.AnstID != Anstellung.AnstID);
                }
                return null;
            }
        }

        public bool MultipleAnstellungen
        {
            get
            {
                return Anstellungen != null && Anstellungen.Count() > 1;
            }
        }
        public Anstellung Anstellung 
        {
            get
            {
                return anstellung;
            }
            set 
            {
                // Changes the assigned object itself: unless OnlyWebBusinessCasesVisible is set,
                // WebOnly business cases and activities are filtered out. It then switches locale
                // dictionary and theme to its STID, or 0 when null.
                anstellung = value;
                if (!Resources.Constants.Current.OnlyWebBusinessCasesVisible && anstellung != null)
                {
                    anstellung.BusinessCases = anstellung.BusinessCases.Where(x => x.WebOnly == false);
                    anstellung.Activities = anstellung.Activities.Where(x => x.WebOnly == false);
                }
                
                StringLocator.Current.UpdateLocalesDictionary(anstellung == null ? 0 : anstellung.STID);
                Resources.Constants.Current.SetTheme(anstellung == null ? 0 : anstellung.STID);

                OnPropertyChanged("MultipleAnstellungen");
                OnPropertyChanged("AnstellungenWithoutCurrent");
                OnPropertyChanged("Anstellung");
            }
        }
        
        private string activityFilter = string.Empty;
        public string ActivityFilter
        {
            get
            {
                return activityFilter;
            }
            set
            {
                activityFilter = value;

                // The filter itself is not raised; only while the Activity view is shown are
                // CurrentView and CurrentViewInt re-raised, so that view is notified.
                if (CurrentView == DashboardViews.Activity)
                {
                    OnPropertyChanged("CurrentView");
                    OnPropertyChanged("CurrentViewInt");
                }
            }
        }
        
        /// <summary>
        /// Returns at most the first three activities, or null when there are none; ActivitiesCount
        /// gives the full number.
        /// </summary>
        public ObservableCollection<Activity> Activities
        {
            get
            {
                if (anstellung?.Activities?.Count() > 0)
                {
                    return new ObservableCollection<Activity>(anstellung?.Activities.Take(3).ToList());
                }                
                return null;
            }
        }
        public int ActivitiesCount
        {
            get
            {
                if (anstellung?.Activities != null)
                {
                    return anstellung.Activities.Count();
                }
                return 0;
            }
        }

        /// <summary>
        /// Runs only while no Anstellung entries are loaded. LoadAnstellungen already loads news
        /// for the selection, and LoadNews fetches them again. IsBusy is cleared in finally, and
        /// errors reach the caller.
        /// </summary>
        public async Task LoadData()
        {
            if (anstellungen.Count() > 0)
            {
                return;
            }
            try 
            {
                IsBusy = true;

                await LoadAnstellungen();
                await LoadNews();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally 
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Without an argument it uses the selected AnstID, or null when none is selected; the
        /// result replaces SecureNews and so raises its derived lists.
        /// </summary>
        private async Task LoadNews(int? anstID = null)
        {
            if (anstID == null)
            {
                anstID = anstellung?.AnstID;
            }
            var newsModel = await WebClient.Current.NewsService.GetSecureAreaNews(stid: null, agid: null, anstid: anstID);
            SecureNews = new ObservableCollection<SecureAreaNews>(newsModel.ToList());
        }
        private async Task LoadAnstellungen(int anstId = -1)
        {
            var anstellungModel = await WebClient.Current.InsurantService.GetAnstellungen();
            // Writes the field, so no Anstellungen change is raised here. The Anstellung setter
            // reached through LoadAnstellung raises MultipleAnstellungen and
            // AnstellungenWithoutCurrent instead.
            anstellungen = new ObservableCollection<Anstellung>(anstellungModel);
            await LoadAnstellung(anstId);
        }

        private async Task LoadAnstellungenAndNews(int anstId)
        {
            await LoadAnstellungen(anstId);
            await LoadNews();
        }

        public async Task LoadReport(ReportForm reportForm)
        {
            // Forms that need input are pushed as a ReportForm sub-view; the others are fetched
            // for the selected Anstellung and opened, and their errors go to
            // App.Current.HandleException instead of being thrown on.
            if (reportForm.IsInputNeeded)
            {
                LoadDashboardView(DashboardViews.ReportForm, reportForm);
            }
            else
            {
                // The file name splits the title plus ".pdf" at characters invalid in file names
                // and joins the pieces with '_', so "A/B" becomes "A_B.pdf" where '/' is invalid.
                try 
                {
                    // Request
                    FileContent fileContent = await WebClient.Current.InsurantService.GetReport(Anstellung.AnstID, reportForm.Name);
                    
                    // Destination
                    string filename = string.Join("_", (reportForm.Titel + ".pdf").Split(System.IO.Path.GetInvalidFileNameChars()));
                    
                    // Open or save
                    await FileManager.OpenFile(fileContent.Contents, filename);
                }
                catch (Exception ex) 
                {
                    await App.Current.HandleException(ex);
                }
            }
        }

        public async Task RefreshData()
        {
            // The selected AnstID (-1 when none) is kept before the fields are cleared without
            // change events, so the reload selects the same entry again. If it has left the list,
            // no Anstellung is selected.
            int anstellungId = anstellung != null ? anstellung.AnstID : -1;
            IsRefreshing = true;
            anstellung = null;
            anstellungen = new List<Anstellung>(); 

            // The tasks run in parallel; the news are loaded again after the employments, so the
            // last news set are those of the selected employment.
            try
            {
                await Task.WhenAll(new List<Task> {
                    App.Current.LoadUserInfo(),
                    App.StringLocatorAccessor.Initialize(),
                    LoadAnstellungenAndNews(anstellungId),
                    App.Current.RefreshNotifications(),
                });
            }
            finally
            {
                IsRefreshing = false;
            }

            // Reached only when every task succeeds, since an exception leaves the method after
            // the finally.
            Popup.ShowSecureNewsPopups(SecurePopupNews);
        }

        /// <summary>
        /// Chooses the given anstid, otherwise the selected one, otherwise the first entry. With
        /// ids 5 and 7 and nothing selected, -1 gives 5. An id not in the list, or an empty list,
        /// gives null. News load before the detail fetch.
        /// </summary>
        public async Task LoadAnstellung(int anstid = -1, bool propertyChanged = true)
        {
            Anstellung anstellung = null;
            if (Anstellungen.Count() > 0)
            {
                if (anstid == -1 && this.anstellung != null)
                {
                    anstid = this.anstellung.AnstID;
                }
                else if (anstid == -1)
                {
                    anstid = Anstellungen.First().AnstID;
                }

                if (Anstellungen.Any(x => x.AnstID == anstid))
                {
                    await LoadNews(anstid);
                    anstellung = await WebClient.Current.InsurantService.GetAnstellung(anstid);
                }
                else
                {
                    anstellung = null;
                }
            }
            else
            {
                anstellung = null;
            }

            // With propertyChanged false only the field is set, so the setter's WebOnly filtering,
            // its locale and theme switch and its change events are skipped.
            if (propertyChanged)
            {
                Anstellung = anstellung;
                OnPropertyChanged("Activities");
            }
            else
            {
                this.anstellung = anstellung;
            }
        }

        public async Task GoBack()
        {
            RemoveDashboardView();
            await Task.CompletedTask;
        }
        
        public void CleanUp()
        {
            // Goes through the setters so bindings are notified; Anstellung = null also resets
            // locale dictionary and theme to STID 0.
            Anstellung = null;
            Anstellungen = new List<Anstellung>();
            SecureNews = null;
            ActivityFilter = null;

            // The next session starts on the overview, not on the view this one left open.
            dashboardViews.Clear();
            // Clear bypasses RemoveDashboardView, so the view-dependent properties are raised here
            // by hand.
            foreach (var name in new[] { "Title", "NavigationBackButton", "CurrentViewSource", "CurrentView", "CurrentViewInt" })
                OnPropertyChanged(name);
        }
    }
}
