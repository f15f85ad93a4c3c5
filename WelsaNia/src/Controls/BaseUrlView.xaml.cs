/*
 * A settings dialog lets the user view and override the app's name, logo, icon, base URL, login,
 * cookie and user-agent options, a set of color strings, and a flag for simulating a newer SP6
 * version. Each value is a two-way bindable property that starts from Constants.Current, or from
 * AppVersion for the flag, so the XAML bindings show the active configuration when the view opens.
 * OK writes every value under a "Developer." key through SecureStorage, waits for all the writes,
 * reloads the developer configuration, and then raises OnFinished. Reset clears the flag and the
 * developer configuration, and Cancel stores nothing. Each handler sets IsBusy first and ends by
 * raising OnFinished with its own BaseUrlResult.
 */
namespace WelsaNia.Controls
{
    using WelsaNia.Tools;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Dialog zur der BasisURl
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseUrlView : ContentView
    {
        /// <summary>
        /// Delegate für das Finished-Ereignis
        /// </summary>
        /// <param name="result">Ergebnis des Dialogs</param>
        public delegate void Finished_EventHandler(BaseUrlResult result);

        /// <summary>
        /// Bindable-Eigenschaft IsBusy
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(BaseUrlView), default(bool));

        /// <summary>
        /// Bindable-Eigenschaft der AppName
        /// </summary>
        public static readonly BindableProperty AppNameTextProperty = BindableProperty.Create("AppNameText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.AppNameText, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft der AppLogo
        /// </summary>
        public static readonly BindableProperty AppLogoTextProperty = BindableProperty.Create("AppLogoText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.AppLogo, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft der AppIcon
        /// </summary>
        public static readonly BindableProperty AppIconTextProperty = BindableProperty.Create("AppIconText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.AppIcon, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft der AppIconIsVisible
        /// </summary>
        public static readonly BindableProperty AppIconIsVisibleValueProperty = BindableProperty.Create("AppIconIsVisibleValue", typeof(bool), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.AppIconIsVisible, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft die BaseUrl
        /// </summary>
        public static readonly BindableProperty BaseUrlTextProperty = BindableProperty.Create("BaseUrlText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.BaseUrl, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft CustomLogin
        /// </summary>
        public static readonly BindableProperty CustomLoginValueProperty = BindableProperty.Create("CustomLoginValue", typeof(bool), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.CustomLogin, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft CustomCookies
        /// </summary>
        public static readonly BindableProperty CustomCookiesTextProperty = BindableProperty.Create("CustomCookiesText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.CustomCookies != null ? string.Join(";", WelsaNia.Resources.Constants.Current.CustomCookies) : null, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft CustomUserAgent
        /// </summary>
        public static readonly BindableProperty CustomUserAgentTextProperty = BindableProperty.Create("CustomUserAgentText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.CustomUserAgent, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft PriimaryColor
        /// </summary>
        public static readonly BindableProperty PrimaryColorTextProperty = BindableProperty.Create("PrimaryColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.PrimaryColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft SecondaryColor
        /// </summary>
        public static readonly BindableProperty SecondaryColorTextProperty = BindableProperty.Create("SecondaryColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.SecondaryColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft TertiaryColor
        /// </summary>
        public static readonly BindableProperty TertiaryColorTextProperty = BindableProperty.Create("TertiaryColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.TertiaryColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft SuccessColor
        /// </summary>
        public static readonly BindableProperty SuccessColorTextProperty = BindableProperty.Create("SuccessColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.SuccessColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft WarningColor
        /// </summary>
        public static readonly BindableProperty WarningColorTextProperty = BindableProperty.Create("WarningColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.WarningColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft ErrorColor
        /// </summary>
        public static readonly BindableProperty ErrorColorTextProperty = BindableProperty.Create("ErrorColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.ErrorColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft InfoColor
        /// </summary>
        public static readonly BindableProperty InfoColorTextProperty = BindableProperty.Create("InfoColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.InfoColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft Background
        /// </summary>
        public static readonly BindableProperty BackgroundColorTextProperty = BindableProperty.Create("BackgroundColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.BackgroundColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft Dark
        /// </summary>
        public static readonly BindableProperty DarkColorTextProperty = BindableProperty.Create("DarkColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.DarkColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft Light
        /// </summary>
        public static readonly BindableProperty LightColorTextProperty = BindableProperty.Create("LightColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.LightColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft DarkSeparator
        /// </summary>
        public static readonly BindableProperty DarkSeparatorColorTextProperty = BindableProperty.Create("DarkSeparatorColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.DarkSeparatorColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft LightSeparator
        /// </summary>
        public static readonly BindableProperty LightSeparatorColorTextProperty = BindableProperty.Create("LightSeparatorColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.LightSeparatorColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft TextDarkColor
        /// </summary>
        public static readonly BindableProperty TextColorDarkTextProperty = BindableProperty.Create("TextColorDarkText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.TextColorDark, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft TextLightColor
        /// </summary>
        public static readonly BindableProperty TextColorLightTextProperty = BindableProperty.Create("TextColorLightText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.TextColorLight, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft PlaceholderColor
        /// </summary>
        public static readonly BindableProperty PlaceholderColorTextProperty = BindableProperty.Create("PlaceholderColorText", typeof(string), typeof(BaseUrlView), WelsaNia.Resources.Constants.Current.PlaceholderColor, BindingMode.TwoWay);

        /// <summary>
        /// Bindable-Eigenschaft SimulateNewerSP6Version
        /// </summary>
        public static readonly BindableProperty SimulateNewerSP6VersionProperty = BindableProperty.Create("SimulateNewerSP6Version", typeof(bool), typeof(BaseUrlView), AppVersion.SimulateIsNewerSP6Version, BindingMode.TwoWay);

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="BaseUrlView"/> Klasse.
        /// </summary>
        public BaseUrlView()
        {
            // The XAML is loaded first so its bindings exist before the assignments below, and
            // each assignment is then pushed into the bound controls.
            this.InitializeComponent();
            // The defaults in the BindableProperty.Create calls are evaluated once, when the
            // static fields are initialized, so they keep whatever Constants.Current held at that
            // moment. These assignments run for every new instance, so a view opened after a
            // configuration change shows the current values. This line reads AppName, while the
            // property's default reads AppNameText.
            this.AppNameText = WelsaNia.Resources.Constants.Current.AppName;
            this.AppLogoText = WelsaNia.Resources.Constants.Current.AppLogo;
            this.AppIconText = WelsaNia.Resources.Constants.Current.AppIcon;
            this.AppIconIsVisibleValue = WelsaNia.Resources.Constants.Current.AppIconIsVisible;
            // The base URL is copied as the raw string held by Constants.Current, and the view
            // does no parsing or validation before it is shown or saved.
            this.BaseUrlText = WelsaNia.Resources.Constants.Current.BaseUrl;
            // The boolean settings bind as values, not text, so their getters unbox with a cast
            // and no conversion takes place.
            this.CustomLoginValue = WelsaNia.Resources.Constants.Current.CustomLogin;
            // The cookie collection is flattened into one editable string joined with ";". For
            // example, the entries "a=1" and "b=2" become "a=1;b=2". A null collection stays null
            // instead of becoming an empty string. The same expression is used as the static
            // default, so both paths give the same text.
            this.CustomCookiesText = WelsaNia.Resources.Constants.Current.CustomCookies != null ? string.Join(";", WelsaNia.Resources.Constants.Current.CustomCookies) : null;
            this.CustomUserAgentText = WelsaNia.Resources.Constants.Current.CustomUserAgent;
            // The color settings from here down are all copied as strings, so whatever text format
            // Constants.Current uses is shown and later saved unchanged.
            this.PrimaryColorText = WelsaNia.Resources.Constants.Current.PrimaryColor;
            this.SecondaryColorText = WelsaNia.Resources.Constants.Current.SecondaryColor;
            this.TertiaryColorText = WelsaNia.Resources.Constants.Current.TertiaryColor;
            this.SuccessColorText = WelsaNia.Resources.Constants.Current.SuccessColor;
            this.WarningColorText = WelsaNia.Resources.Constants.Current.WarningColor;
            this.ErrorColorText = WelsaNia.Resources.Constants.Current.ErrorColor;
            this.InfoColorText = WelsaNia.Resources.Constants.Current.InfoColor;
            this.BackgroundColorText = WelsaNia.Resources.Constants.Current.BackgroundColor;
            this.DarkColorText = WelsaNia.Resources.Constants.Current.DarkColor;
            this.LightColorText = WelsaNia.Resources.Constants.Current.LightColor;
            this.DarkSeparatorColorText = WelsaNia.Resources.Constants.Current.DarkSeparatorColor;
            this.LightSeparatorColorText = WelsaNia.Resources.Constants.Current.LightSeparatorColor;
            this.TextColorDarkText = WelsaNia.Resources.Constants.Current.TextColorDark;
            this.TextColorLightText = WelsaNia.Resources.Constants.Current.TextColorLight;
            this.PlaceholderColorText = WelsaNia.Resources.Constants.Current.PlaceholderColor;
            // The flag comes from the static AppVersion, not from Constants.Current, so it has its
            // own reset path in Reset_Clicked.
            this.SimulateNewerSP6Version = AppVersion.SimulateIsNewerSP6Version;
        }

        /// <summary>
        /// Gets or sets der Busy-Indicator anzeigen/ausblenden
        /// </summary>
        public bool IsBusy
        {
            // Each of the three click handlers sets this to true as its first step. A binding on
            // it can therefore show a busy state while their work runs.
            get => (bool)this.GetValue(IsBusyProperty);
            set => this.SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// Gets or sets AppName-Text
        /// </summary>
        public string AppNameText
        {
            // Like the other string properties, this returns whatever GetValue holds, including
            // null if null was assigned or bound.
            get => (string)this.GetValue(AppNameTextProperty);
            set => this.SetValue(AppNameTextProperty, value);
        }

        /// <summary>
        /// Gets or sets AppLogo-Text
        /// </summary>
        public string AppLogoText
        {
            get => (string)this.GetValue(AppLogoTextProperty);
            set => this.SetValue(AppLogoTextProperty, value);
        }

        /// <summary>
        /// Gets or sets AppIcon-Text
        /// </summary>
        public string AppIconText
        {
            get => (string)this.GetValue(AppIconTextProperty);
            set => this.SetValue(AppIconTextProperty, value);
        }

        /// <summary>
        /// Gets or sets AppIconIsVisible-Text
        /// </summary>
        public bool AppIconIsVisibleValue
        {
            // The cast unboxes the stored object. The property was created with typeof(bool), so a
            // two-way binding from a switch-like control stores a bool here.
            get => (bool)this.GetValue(AppIconIsVisibleValueProperty);
            set => this.SetValue(AppIconIsVisibleValueProperty, value);
        }

        /// <summary>
        /// Gets or sets BaseUrl-Text
        /// </summary>
        public string BaseUrlText
        {
            // The text typed for the base URL lands here through the two-way binding, and
            // OK_Clicked saves it under "Developer.BaseUrl" as it stands.
            get => (string)this.GetValue(BaseUrlTextProperty);
            set => this.SetValue(BaseUrlTextProperty, value);
        }

        /// <summary>
        /// Gets or sets CustomLogin-Text
        /// </summary>
        public bool CustomLoginValue
        {
            get => (bool)this.GetValue(CustomLoginValueProperty);
            set => this.SetValue(CustomLoginValueProperty, value);
        }

        /// <summary>
        /// Gets or sets CustomCookies-Text
        /// </summary>
        public string CustomCookiesText
        {
            // The joined cookie string is edited and saved as one value. This view never splits it
            // back into separate entries.
            get => (string)this.GetValue(CustomCookiesTextProperty);
            set => this.SetValue(CustomCookiesTextProperty, value);
        }

        /// <summary>
        /// Gets or sets CustomUserAgent-Text
        /// </summary>
        public string CustomUserAgentText
        {
            get => (string)this.GetValue(CustomUserAgentTextProperty);
            set => this.SetValue(CustomUserAgentTextProperty, value);
        }

        /// <summary>
        /// Gets or sets PrimaryColor-Text
        /// </summary>
        public string PrimaryColorText
        {
            // The color getters and setters from here on follow the same pattern: the value is
            // stored in the bindable property, so the bound XAML control and this property always
            // hold the same string.
            get => (string)this.GetValue(PrimaryColorTextProperty);
            set => this.SetValue(PrimaryColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets SecondaryColor-Text
        /// </summary>
        public string SecondaryColorText
        {
            get => (string)this.GetValue(SecondaryColorTextProperty);
            set => this.SetValue(SecondaryColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets TertiaryColor-Text
        /// </summary>
        public string TertiaryColorText
        {
            get => (string)this.GetValue(TertiaryColorTextProperty);
            set => this.SetValue(TertiaryColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets SuccessColor-Text
        /// </summary>
        public string SuccessColorText
        {
            get => (string)this.GetValue(SuccessColorTextProperty);
            set => this.SetValue(SuccessColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets WarningColor-Text
        /// </summary>
        public string WarningColorText
        {
            get => (string)this.GetValue(WarningColorTextProperty);
            set => this.SetValue(WarningColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets ErrorColor-Text
        /// </summary>
        public string ErrorColorText
        {
            get => (string)this.GetValue(ErrorColorTextProperty);
            set => this.SetValue(ErrorColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets InfoColor-Text
        /// </summary>
        public string InfoColorText
        {
            get => (string)this.GetValue(InfoColorTextProperty);
            set => this.SetValue(InfoColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets BackgroundColor-Text
        /// </summary>
        public string BackgroundColorText
        {
            get => (string)this.GetValue(BackgroundColorTextProperty);
            set => this.SetValue(BackgroundColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets DarkColor-Text
        /// </summary>
        public string DarkColorText
        {
            get => (string)this.GetValue(DarkColorTextProperty);
            set => this.SetValue(DarkColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets LightColor-Text
        /// </summary>
        public string LightColorText
        {
            get => (string)this.GetValue(LightColorTextProperty);
            set => this.SetValue(LightColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets DarkSeparatorColor-Text
        /// </summary>
        public string DarkSeparatorColorText
        {
            get => (string)this.GetValue(DarkSeparatorColorTextProperty);
            set => this.SetValue(DarkSeparatorColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets LightSeparatorColor-Text
        /// </summary>
        public string LightSeparatorColorText
        {
            get => (string)this.GetValue(LightSeparatorColorTextProperty);
            set => this.SetValue(LightSeparatorColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets TextColorDark-Text
        /// </summary>
        public string TextColorDarkText
        {
            get => (string)this.GetValue(TextColorDarkTextProperty);
            set => this.SetValue(TextColorDarkTextProperty, value);
        }

        /// <summary>
        /// Gets or sets TextColorLight-Text
        /// </summary>
        public string TextColorLightText
        {
            get => (string)this.GetValue(TextColorLightTextProperty);
            set => this.SetValue(TextColorLightTextProperty, value);
        }

        /// <summary>
        /// Gets or sets PlaceholderColor-Text
        /// </summary>
        public string PlaceholderColorText
        {
            get => (string)this.GetValue(PlaceholderColorTextProperty);
            set => this.SetValue(PlaceholderColorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets SimulateNewerSP6Version
        /// </summary>
        public bool SimulateNewerSP6Version
        {
            // The flag is edited here but only written on OK, under the key
            // "Developer.SimulateIsNewerSP6Version", which differs from this property's name.
            get => (bool)this.GetValue(SimulateNewerSP6VersionProperty);
            set => this.SetValue(SimulateNewerSP6VersionProperty, value);
        }

        /// <summary>
        /// Gets or sets Delegate of Finished event.
        /// </summary>
        public event Finished_EventHandler OnFinished;

        /// <summary>
        /// Handles OK. It saves every edited value, reloads the developer configuration, and then
        /// reports OK. Because it is async void, the caller gets no task to await, and the event
        /// fires only when the whole sequence has finished.
        /// </summary>
        private async void OK_Clicked(object sender, EventArgs e)
        {
            // The flag is set before the first await, so the busy state is already applied when
            // control returns to the UI loop.
            this.IsBusy = true;
            // Awaiting the 50 ms delay hands control back to the UI loop after IsBusy changes.
            // This gives the busy state a chance to be drawn before the storage writes start.
            await Task.Delay(50);

            // All 24 writes start at once and are awaited together, so they may finish in any
            // order. If any write fails, WhenAll faults and the await rethrows. In that case the
            // reload and the OnFinished call below are skipped. Each key is "Developer." plus a
            // setting name, and renaming one here changes which entry is written. The bool values
            // are passed straight to SetAsync without conversion to text.
            await Task.WhenAll(new System.Collections.Generic.List<Task> {
                SecureStorage.SetAsync("Developer.AppName", this.AppNameText),
                SecureStorage.SetAsync("Developer.AppLogo", this.AppLogoText),
                SecureStorage.SetAsync("Developer.AppIcon", this.AppIconText),
                SecureStorage.SetAsync("Developer.AppIconIsVisible", this.AppIconIsVisibleValue),
                SecureStorage.SetAsync("Developer.BaseUrl", this.BaseUrlText),
                SecureStorage.SetAsync("Developer.CustomLogin", this.CustomLoginValue),
                SecureStorage.SetAsync("Developer.CustomCookies", this.CustomCookiesText),
                SecureStorage.SetAsync("Developer.CustomUserAgent", this.CustomUserAgentText),
                SecureStorage.SetAsync("Developer.PrimaryColor", this.PrimaryColorText),
                SecureStorage.SetAsync("Developer.SecondaryColor", this.SecondaryColorText),
                SecureStorage.SetAsync("Developer.TertiaryColor", this.TertiaryColorText),
                SecureStorage.SetAsync("Developer.SuccessColor", this.SuccessColorText),
                SecureStorage.SetAsync("Developer.WarningColor", this.WarningColorText),
                SecureStorage.SetAsync("Developer.ErrorColor", this.ErrorColorText),
                SecureStorage.SetAsync("Developer.InfoColor", this.InfoColorText),
                SecureStorage.SetAsync("Developer.BackgroundColor", this.BackgroundColorText),
                SecureStorage.SetAsync("Developer.DarkColor", this.DarkColorText),
                SecureStorage.SetAsync("Developer.LightColor", this.LightColorText),
                SecureStorage.SetAsync("Developer.DarkSeparatorColor", this.DarkSeparatorColorText),
                SecureStorage.SetAsync("Developer.LightSeparatorColor", this.LightSeparatorColorText),
                SecureStorage.SetAsync("Developer.TextColorDark", this.TextColorDarkText),
                SecureStorage.SetAsync("Developer.TextColorLight", this.TextColorLightText),
                SecureStorage.SetAsync("Developer.PlaceholderColor", this.PlaceholderColorText),
                SecureStorage.SetAsync("Developer.SimulateIsNewerSP6Version", this.SimulateNewerSP6Version)
            });

            // This runs only after WhenAll has completed, so it starts once every write above has
            // finished, never in the middle of the batch.
            await WelsaNia.Resources.Constants.Current.LoadDeveloperConfiguration();

            // The null-conditional call means nothing happens when no handler is attached. When
            // one is attached, it receives OK only after both the writes and the reload have
            // finished.
            this.OnFinished?.Invoke(BaseUrlResult.OK);
        }

        /// <summary>
        /// Handles Reset. It discards the values edited in this view without saving any of them,
        /// and returns the developer settings to their non-overridden state.
        /// </summary>
        private async void Reset_Clicked(object sender, EventArgs e)
        {
            // As in OK_Clicked, the busy state is set and then given 50 ms to render before the
            // reset work runs.
            this.IsBusy = true;
            await Task.Delay(50);

            // This is a static flag, so the change is seen by every reader of AppVersion. A
            // BaseUrlView created afterwards starts with the flag off.
            AppVersion.SimulateIsNewerSP6Version = false;
            // This call is not awaited, so the Reset result below is raised as soon as it returns.
            WelsaNia.Resources.Constants.Current.ClearDeveloperConfiguration();

            // Subscribers receive Reset. With no subscriber, the call does nothing.
            this.OnFinished?.Invoke(BaseUrlResult.Reset);
        }

        /// <summary>
        /// Handles Cancel. It is synchronous and has no delay, and it leaves SecureStorage,
        /// Constants.Current and AppVersion untouched. Any edits made in the view stay only in its
        /// bindable properties.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // The busy state is set even though no work follows, so the view shows the same state
            // after any of its three buttons.
            this.IsBusy = true;

            // Cancel is raised straight away. It maps to 0, the default value of BaseUrlResult.
            this.OnFinished?.Invoke(BaseUrlResult.Cancel);
        }

        /// <summary>
        /// Mögliche Ergebnisse des Dialogs
        /// </summary>
        public enum BaseUrlResult
        {
            /// <summary>
            /// Abbrechen
            /// </summary>
            Cancel = 0,

            /// <summary>
            /// OK
            /// </summary>
            OK = 1,

            /// <summary>
            /// Zurücksetzen
            /// </summary>
            Reset = 2
        }
    }
}
