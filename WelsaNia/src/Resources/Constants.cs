namespace WelsaNia.Resources
{
    using WelsaNia.Fonts;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Threading.Tasks;
    using WelsaNia.Controls;
    using WelsaNia.Locales;
    using WelsaNia.Services;
    using WelsaNia.Tools;
    using WelsaNia.Web;
    using NorbeRio;
    using NorbeRio.Layout;
    using NorbeRio.Maintenance;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Class Constants.
    /// </summary>
    public class Constants : INotifyPropertyChanged
    {
        /// <summary>
        /// The current constants
        /// </summary>
        private static Constants current;

        /// <summary>
        /// The resource manager
        /// </summary>
        private static ResourceManager rsMgr;

        /// <summary>
        /// The maintenance window
        /// </summary>
        private MaintenanceWindow maintenanceWindow;

        /// <summary>
        /// The news
        /// </summary>
        private ObservableCollection<NorbeRio.News.StartPageNews> news;

        /// <summary>
        /// The custom cookies
        /// </summary>
        private List<string> customCookies;

        /// <summary>
        /// Gets the popup news showed.
        /// </summary>
        /// <value>The popup news showed.</value>
        public List<int> PopupNewsShowed { get; private set; } = new List<int>();

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        public static Constants Current
        {
            get
            {
                // Built lazily on first access. ClearDeveloperConfiguration resets it, so the next
                // access re-reads the configuration defaults.
                if (current == null)
                {
                    current = new Constants();
                }

                return current;
            }
        }

        /// <summary>
        /// Gets the demo URL.
        /// </summary>
        /// <value>The demo URL.</value>
        public static string DemoUrl
        {
            get
            {
                return GetResource<string>("DemoUrl");
            }
        }

        /// <summary>
        /// Gets the Syncfusion license key.
        /// </summary>
        /// <value>The Syncfusion license key.</value>
        public static string SyncfusionLicenseKey
        {
            get
            {
                return "YOUR-SYNCFUSION-LICENSE-KEY";
            }
        }

        /// <summary>
        /// Gets or sets the base URL.
        /// </summary>
        /// <value>The base URL.</value>
        public string BaseUrl { get; set; } = GetResource<string>("BaseUrl");

        /// <summary>
        /// Gets or sets the login URL.
        /// </summary>
        /// <value>The login URL.</value>
        public string LoginUrl { get; set; } = GetResource<string>("LoginUrl");

        /// <summary>
        /// Gets the whitelist urls.
        /// </summary>
        /// <value>The whitelist urls.</value>
        public List<string> WhitelistUrls { get; } = (GetResource<string>("WhitelistUrls") ?? "").Split(';').Where(x => !string.IsNullOrEmpty(x)).ToList();

        /// <summary>
        /// Gets the custom settings auto redirect paths.
        /// </summary>
        /// <value>The custom settings auto redirect paths.</value>
        public List<string> CustomSettingsAutoRedirectPaths { get; } = (GetResource<string>("CustomSettingsAutoRedirectPaths") ?? "").Split(';').Where(x => !string.IsNullOrEmpty(x)).ToList();

        /// <summary>
        /// Gets a value indicating whether this instance can change base URL.
        /// </summary>
        /// <value><c>true</c> if this instance can change base URL; otherwise, <c>false</c>.</value>
        public bool CanChangeBaseUrl { get; } = !string.IsNullOrEmpty(GetResource<string>("CanChangeBaseUrl")) && GetResource<bool>("CanChangeBaseUrl");

        /// <summary>
        /// Gets or sets a value indicating whether [custom login].
        /// </summary>
        /// <value><c>true</c> if [custom login]; otherwise, <c>false</c>.</value>
        public bool CustomLogin { get; set; } = !string.IsNullOrEmpty(GetResource<string>("CustomLogin")) && GetResource<bool>("CustomLogin");

        /// <summary>
        /// Gets or sets the custom user agent.
        ///
        /// sample value: Mozilla/5.0 (Linux; Android 6.0.1; Nexus 6P Build/MMB29P) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/69.0.3497.62 Mobile Safari/537.36"
        /// </summary>
        /// <value>The custom user agent.</value>
        public string CustomUserAgent { get; set; } = GetResource<string>("CustomUserAgent");

        /// <summary>
        /// Gets a value indicating whether [allow invalid certificates].
        /// </summary>
        /// <value><c>true</c> if [allow invalid certificates]; otherwise, <c>false</c>.</value>
        public bool AllowInvalidCertificate { get; } = !string.IsNullOrEmpty(GetResource<string>("AllowInvalidCertificate")) && GetResource<bool>("AllowInvalidCertificate");

        /// <summary>
        /// Gets the MS app center android identifier.
        /// </summary>
        /// <value>The MS app center android identifier.</value>
        public string AppCenter_Android { get; } = GetResource<string>("AppCenter.Android");

        /// <summary>
        /// Gets the MS app center i os identifier.
        /// </summary>
        /// <value>The MS app center i os identifier.</value>
        public string AppCenter_iOS { get; } = GetResource<string>("AppCenter.iOS");

        /// <summary>
        /// The application identifier
        /// </summary>
        public readonly string AppIdentifier = GetResource<string>("AppIdentifier");

        /// <summary>
        /// The application name
        /// </summary>
        private string appName = GetResource<string>("AppName");

        /// <summary>
        /// The application logo
        /// </summary>
        private string appLogo = GetResource<string>("AppLogo");

        /// <summary>
        /// The application icon
        /// </summary>
        private string appIcon = GetResource<string>("AppIcon");

        /// <summary>
        /// A value indicating whether the AppIcon is visible
        /// </summary>
        private bool appIconIsVisible = (string.IsNullOrEmpty(GetResource<string>("AppIconIsVisible")) || GetResource<bool>("AppIconIsVisible"));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is message exchange enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is message exchange enabled; otherwise, <c>false</c>.</value>
        public bool IsMessageExchangeEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is message exchange upload enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is message exchange upload enabled; otherwise, <c>false</c>.</value>
        public bool IsMessageExchangeUploadEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is document transfer enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is document transfer enabled; otherwise, <c>false</c>.</value>
        public bool IsDocumentTransferEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is Skribble document transfer enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is document transfer enabled; otherwise, <c>false</c>.</value>
        public bool IsDocumentTransferSkribbleEnabled { get; set; }

        /// <summary>
        /// Gets or sets the accepted signature qualities for the document transfer.
        /// </summary>
        /// <value>The document transfer accepted sign qualities.</value>
        public string DocumentTransferAcceptedSignQualities { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether required fields are marked with a star.
        /// </summary>
        /// <value><c>true</c> if required fields get a star; otherwise, <c>false</c>.</value>
        public bool AddStarToRequiredFields { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether to warn when the user has no e-mail.
        /// </summary>
        /// <value><c>true</c> to warn; otherwise, <c>false</c>.</value>
        public bool WarnWhenUserHasNoEmail { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether to warn when the user has no mobile number.
        /// </summary>
        /// <value><c>true</c> to warn; otherwise, <c>false</c>.</value>
        public bool WarnWhenUserHasNoMobile { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether pausing business cases is enabled.
        /// </summary>
        /// <value><c>true</c> if pausing business cases is enabled; otherwise, <c>false</c>.</value>
        public bool IsPausingBusinessCasesEnabled { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether [only web business cases visible].
        /// </summary>
        /// <value><c>true</c> if [only web business cases visible]; otherwise, <c>false</c>.</value>
        public bool OnlyWebBusinessCasesVisible { get; set; } = true;

        /// <summary>
        /// The supported languages
        /// </summary>
        private string[] supportedLanguages;

        /// <summary>
        /// Gets or sets the supported languages.
        /// </summary>
        /// <value>The supported languages.</value>
        public string[] SupportedLanguages
        {
            get
            {
                return this.supportedLanguages;
            }

            private set
            {
                this.supportedLanguages = value;
                this.OnPropertyChanged("SupportedLanguages");
            }
        }

        /// <summary>
        /// Gets or sets the default language.
        /// </summary>
        /// <value>The default language.</value>
        public string DefaultLanguage { get; internal set; } = "D";

        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <value>The language.</value>
        public string Language
        {
            get
            {
                return StringLocator.Sprache;
            }
        }

        /// <summary>
        /// The language texts
        /// </summary>
        public Dictionary<string, string> LanguageTexts = new Dictionary<string, string>()
        {
            { "D", "Deutsch" },
            { "F", "Français" },
            { "I", "Italiano" },
            { "E", "English" }
        };

        /// <summary>
        /// Gets the language text.
        /// </summary>
        /// <value>The language text.</value>
        public string LanguageText
        {
            get
            {
                return this.LanguageTexts[this.Language].Substring(0, 2).ToUpper();
            }
        }

        /// <summary>
        /// Gets the LanguageText in a long form.
        /// </summary>
        /// <value>The LanguageText.</value>
        public string LanguageTextLong
        {
            get
            {
                return this.LanguageTexts[this.Language];
            }
        }

        /// <summary>
        /// Gets the application name text.
        /// </summary>
        /// <value>The application name text.</value>
        public string AppNameText
        {
            get
            {
                return StringLocator.Current.T("Andere.Mobile.Name", this.AppName);
            }
        }

        /// <summary>
        /// Gets the application icon font.
        /// </summary>
        /// <value>The application icon font.</value>
        public string IconFont
        {
            get;
        } = "Iconic";

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        /// <value>The application name.</value>
        public string AppName
        {
            get
            {
                return this.appName;
            }

            set
            {
                this.appName = value;
                this.OnPropertyChanged("AppName");
                // AppNameText is built from AppName, so it is raised as well.
                this.OnPropertyChanged("AppNameText");
            }
        }

        /// <summary>
        /// Gets or sets the application logo.
        /// </summary>
        /// <value>The application logo.</value>
        public string AppLogo
        {
            get
            {
                return this.appLogo;
            }

            set
            {
                this.appLogo = value;
                this.OnPropertyChanged("AppLogo");
            }
        }

        /// <summary>
        /// Gets or sets the application icon.
        /// </summary>
        /// <value>The application icon.</value>
        public string AppIcon
        {
            get
            {
                return this.appIcon;
            }

            set
            {
                this.appIcon = value;
                this.OnPropertyChanged("AppIcon");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the AppIcon is visible
        /// </summary>
        /// <value><c>true</c> if the AppIcon is visible; otherwise, <c>false</c>.</value>
        public bool AppIconIsVisible
        {
            get
            {
                // True when AppIconIsVisible is missing or empty in the configuration, unlike the
                // other configuration flags, which default to false.
                return this.appIconIsVisible;
            }

            set
            {
                this.appIconIsVisible = value;
                this.OnPropertyChanged("AppIconIsVisible");
            }
        }

        /// <summary>
        /// The font density
        /// </summary>
        private double fontDensity = 1;

        /// <summary>
        /// Gets or sets the font density.
        /// </summary>
        /// <value>The font density.</value>
        public double FontDensity
        {
            get
            {
                return this.fontDensity;
            }

            set
            {
                // Changing the density raises no notification, so bound fixed font sizes keep
                // their old value until read again.
                this.fontDensity = value;
            }
        }

        // os dependent scaling mechanism

        /// <summary>
        /// Gets the font size calculate value.
        /// </summary>
        /// <value>The font size calculate value.</value>
        public double FontSizeCalculateValue
        {
            get
            {
                // default label font
                var labelFontSize = Device.GetNamedSize(NamedSize.Default, new Label());

                // Android examples: a default label size of 14 gives 1.1, 17 gives 1, 20 gives
                // 0.95, and 21 or more gives 0.9. On iOS, below 20 gives 1, below 22 gives 0.95,
                // and anything larger gives 0.9. All other platforms use 1.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (labelFontSize < 16)
                    {
                        return 1.1;
                    }
                    else if (labelFontSize < 18)
                    {
                        return 1;
                    }
                    else if (labelFontSize < 21)
                    {
                        return 0.95;
                    }
                    else
                    {
                        return 0.9;
                    }
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    if (labelFontSize < 20)
                    {
                        return 1;
                    }
                    else if (labelFontSize < 22)
                    {
                        return 0.95;
                    }
                    else
                    {
                        return 0.9;
                    }
                }

                return 1;
            }
        }

        /// <summary>
        /// Gets the font size tab.
        /// </summary>
        /// <value>The font size tab.</value>
        public double FontSize_Tab
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Tab");
            }
        }

        /// <summary>
        /// Gets the font size tab fixed.
        /// </summary>
        /// <value>The font size fixed tab.</value>
        public double FFontSize_Tab
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Tab", true);
            }
        }

        /// <summary>
        /// Gets the font size micro.
        /// </summary>
        /// <value>The font size micro.</value>
        public double FontSize_Micro
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Micro");
            }
        }

        /// <summary>
        /// Gets the font size micro fixed.
        /// </summary>
        /// <value>The font size fixed micro.</value>
        public double FFontSize_Micro
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Micro", true);
            }
        }

        /// <summary>
        /// Gets the font size small.
        /// </summary>
        /// <value>The font size small.</value>
        public double FontSize_Small
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Small");
            }
        }

        /// <summary>
        /// Gets the font size small fixed.
        /// </summary>
        /// <value>The font size small fixed.</value>
        public double FFontSize_Small
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Small", true);
            }
        }

        /// <summary>
        /// Gets the font size normal.
        /// </summary>
        /// <value>The font size normal.</value>
        public double FontSize_Normal
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Normal");
            }
        }

        /// <summary>
        /// Gets the font size normal fixed.
        /// </summary>
        /// <value>The font size normal fixed.</value>
        public double FFontSize_Normal
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Normal", true);
            }
        }

        /// <summary>
        /// Gets the font size medium.
        /// </summary>
        /// <value>The font size medium.</value>
        public double FontSize_Medium
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Medium");
            }
        }

        /// <summary>
        /// Gets the font size medium fixed.
        /// </summary>
        /// <value>The font size medium fixed.</value>
        public double FFontSize_Medium
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Medium", true);
            }
        }

        /// <summary>
        /// Gets the font size large.
        /// </summary>
        /// <value>The font size large.</value>
        public double FontSize_Large
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Large");
            }
        }

        /// <summary>
        /// Gets the font size large fixed.
        /// </summary>
        /// <value>The font size large fixed.</value>
        public double FFontSize_Large
        {
            get
            {
                return GetFontSizeFromResource("FontSize_Large", true);
            }
        }

        /// <summary>
        /// Gets the font size extra large.
        /// </summary>
        /// <value>The font size extra large.</value>
        public double FontSize_XL
        {
            get
            {
                return GetFontSizeFromResource("FontSize_XL");
            }
        }

        /// <summary>
        /// Gets the font size extra large fixed.
        /// </summary>
        /// <value>The font size extra large fixed.</value>
        public double FFontSize_XL
        {
            get
            {
                return GetFontSizeFromResource("FontSize_XL", true);
            }
        }

        /// <summary>
        /// Gets the font size navigation icon.
        /// </summary>
        /// <value>The font size navigation icon.</value>
        public double FontSize_NavigationIcon
        {
            get
            {
                return GetFontSizeFromResource("FontSize_NavigationIcon");
            }
        }

        /// <summary>
        /// Gets the font size navigation normal fixed.
        /// </summary>
        /// <value>The font size navigation normal fixed.</value>
        public double FFontSize_NavigationIcon
        {
            get
            {
                return GetFontSizeFromResource("FontSize_NavigationIcon", true);
            }
        }

        /// <summary>
        /// The string format
        /// </summary>
        public static string CaptionStringFormat
        {
            get
            {
                if (!Current.AddStarToRequiredFields)
                {
                    // A star is appended only after Initialize has turned AddStarToRequiredFields
                    // on.
                    return "{0}";
                }

                return "{0}*";
            }
        }

        /// <summary>
        /// The regex int
        /// </summary>
        public static string Regex_Int
        {
            get
            {
                // Also matches the empty string, since the digit count may be zero.
                return "^[0-9]*$";
            }
        }

        /// <summary>
        /// The regex double
        /// </summary>
        public static string Regex_Double
        {
            get
            {
                return @"^[0-9]+(\.[0-9]{0,1}[0,5]{0,1})?$";
            }
        }

        /// <summary>
        /// The regex percent
        /// </summary>
        public static string Regex_Prozent
        {
            get
            {
                // Accepts 0 to 99 with up to two decimals, such as "99.95", or 100 with zero
                // decimals only, such as "100.00"; "100.5" fails.
                return @"(^[0-9]{1,2}(\.[0-9]{0,2})?$)|(^100(\.[0]{0,2})?$)";
            }
        }

        /// <summary>
        /// Gets the empty html code.
        /// </summary>
        /// <value>The empty HTML code.</value>
        public static HtmlWebViewSource EmptyHtmlCode
        {
            get
            {
                return new HtmlWebViewSource { Html = "<Html></Html>" };
            }
        }

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        /// <value>The resource manager.</value>
        private static ResourceManager _resourceManager
        {
            get
            {
                if (rsMgr == null)
                {
                    // Reads the embedded "WelsaNia.Resources.Configuration" resource from the
                    // assembly holding App. It is created once and kept, even across
                    // ClearDeveloperConfiguration.
                    rsMgr = new ResourceManager("WelsaNia.Resources.Configuration", typeof(App).Assembly);
                }

                return rsMgr;
            }
        }

        /// <summary>
        /// Gets the resource.
        /// </summary>
        /// <typeparam name="T">the resource type</typeparam>
        /// <param name="name">the name</param>
        /// <returns>the resource</returns>
        private static T GetResource<T>(string name)
        {
            // Convert.ChangeType cannot turn a null string into bool and cannot parse an empty
            // one, so every bool lookup in this class first checks the string form with
            // IsNullOrEmpty. The lookup uses the invariant culture, so only the neutral resource
            // values are read.
            return (T)Convert.ChangeType(_resourceManager.GetString(name, CultureInfo.InvariantCulture), typeof(T));
        }

        /// <summary>
        /// Gets an item from the resource.
        /// </summary>
        /// <typeparam name="T">the type</typeparam>
        /// <param name="key">the key</param>
        /// <returns>the item</returns>
        public static T GetItemFromResource<T>(string key)
        {
            // Returns default(T) both when the key is missing and when the stored value has
            // another type. Boxed values are not converted, so an int resource read as short gives
            // 0.
            if (App.Current.Resources.TryGetValue(key, out var obj) && obj is T)
            {
                return (T)obj;
            }

            return default(T);
        }

        /// <summary>
        /// Gets a color from the resource.
        /// </summary>
        /// <param name="key">the key</param>
        /// <returns>the color</returns>
        public static Color GetColorFromResource(string key)
        {
            if (App.Current.Resources.TryGetValue(key, out var obj) && obj is Color)
            {
                return (Color)obj;
            }

            return default(Color);
        }

        /// <summary>
        /// Gets a font size from the resource.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="fixedFontSize">if set to <c>true</c> [fixed font size].</param>
        /// <returns>the font size</returns>
        public static double GetFontSizeFromResource(string key, bool fixedFontSize = false)
        {
            double mpl = 1;
            double add = 0;
            double size = 0;

            // The multiplier and the addition are keyed by device idiom, e.g.
            // "FontSize_Multiplier_Tablet". A value stored as int under such a key is ignored,
            // leaving 1 and 0.
            if (App.Current.Resources.TryGetValue($"FontSize_Multiplier_{Device.Idiom}", out var resultMpl) && resultMpl is double)
            {
                mpl = (double)resultMpl;
            }

            if (App.Current.Resources.TryGetValue($"FontSize_Additional_{Device.Idiom}", out var resultAdd) && resultAdd is double)
            {
                add = (double)resultAdd;
            }

            var opKey = key + "_" + Device.RuntimePlatform;

            // A platform-specific key such as "FontSize_Small_iOS" wins over the plain key, and
            // the plain key wins over the built-in defaults. Only values stored as double count.
            if (App.Current.Resources.TryGetValue(opKey, out var resultOp) && resultOp is double)
            {
                size = (double)resultOp;
            }
            else if (App.Current.Resources.TryGetValue(key, out var result) && result is double)
            {
                size = (double)result;
            }
            else
            {
                size = GetDefaultFontSize(key);
            }

            // Fixed sizes skip the idiom multiplier, the addition and the OS scaling, and are only
            // divided by FontDensity. With density 2, a size of 14 gives 7.
            if (fixedFontSize)
            {
                return size / Current.FontDensity;
            }

            // Example: size 12, addition 2, multiplier 1.5 and scaling 0.95 give (12 + 2) * 1.5 *
            // 0.95 = 19.95.
            return (size + add) * mpl * Current.FontSizeCalculateValue;
        }

        /// <summary>
        /// Gets the default font size.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>System.Double.</returns>
        private static double GetDefaultFontSize(string key)
        {
            double result = 0;

            // Keys without a case here, such as FontSize_Tab and FontSize_NavigationIcon, give 0
            // when no resource defines them.
            switch (key)
            {
                case "FontSize_Micro":
                    result = (Device.RuntimePlatform == Device.iOS) ? 10 : 10;
                    break;
                case "FontSize_Small":
                    result = (Device.RuntimePlatform == Device.iOS) ? 12 : 11;
                    break;
                case "FontSize_Normal":
                    result = (Device.RuntimePlatform == Device.iOS) ? 13 : 12;
                    break;
                case "FontSize_Medium":
                    result = (Device.RuntimePlatform == Device.iOS) ? 15 : 13;
                    break;
                case "FontSize_Large":
                    result = (Device.RuntimePlatform == Device.iOS) ? 18 : 14;
                    break;
                case "FontSize_XL":
                    result = (Device.RuntimePlatform == Device.iOS) ? 20 : 17;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when the property value changed.
        /// </summary>
        /// <param name="name">The name of the property</param>
        public void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

            // Setting StatusBarColor or StatusBarLightText also pushes the value to the platform
            // status bar service, if one is registered.
            if (name == "StatusBarColor")
            {
                // the status bar color
                DependencyService.Get<IStatusBarService>()?.SetStatusBarColor(Color.FromHex(this.StatusBarColor));
            }

            if (name == "StatusBarLightText")
            {
                // color the status bar text light
                DependencyService.Get<IStatusBarService>()?.SetStatusBarTextStyle(this.StatusBarLightText);
            }

            // A platform-specific name such as "FontSize_Small_Android" also raises
            // "FontSize_Small". That way, bindings to the computed property refresh when a theme
            // replaces the resource. The recursive call carries a two-part name, so it stops
            // there.
            if(name.StartsWith("FontSize_"))
            {
                var parts = name.Split('_');
                if(parts.Length == 3)
                {
                    OnPropertyChanged(parts[0] + "_" + parts[1]);
                }
            }
        }

        /// <summary>
        /// Gets the application setting.
        /// </summary>
        /// <value>The settings.</value>
        public IDictionary<string, object> AppSettings { get; private set; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public IDictionary<string, object> Settings { get; private set; }

        /// <summary>
        /// Gets the layout settings.
        /// </summary>
        /// <value>The layout settings.</value>
        public LayoutDescriptor LayoutDescriptor { get; private set; }

        /// <summary>
        /// Gets the current theme.
        /// </summary>
        /// <value>The current theme.</value>
        public WebTheme CurrentTheme { get; private set; }

        /// <summary>
        /// The maintenance window
        /// </summary>
        public MaintenanceWindow MaintenanceWindow
        {
            get
            {
                return this.maintenanceWindow;
            }

            set
            {
                this.maintenanceWindow = value;
                this.OnPropertyChanged("MaintenanceWindow");
            }
        }

        /// <summary>
        /// The news
        /// </summary>
        public ObservableCollection<NorbeRio.News.StartPageNews> News
        {
            get
            {
                return this.news;
            }

            set
            {
                this.news = value;
                this.OnPropertyChanged("News");
                // BannerNews and PopupNews are computed from the news list, so they are raised as
                // well.
                this.OnPropertyChanged("BannerNews");
                this.OnPropertyChanged("PopupNews");
            }
        }

        /// <summary>
        /// Gets the banner news.
        /// </summary>
        /// <value>The banner news.</value>
        public ObservableCollection<NorbeRio.News.StartPageNews> BannerNews
        {
            get
            {
                if (this.news == null)
                {
                    return null;
                }

                // Returns null, not an empty collection, until news have been loaded. Each access
                // builds a new collection.
                return new ObservableCollection<NorbeRio.News.StartPageNews>(this.news.Where(x => x.Banner == true));
            }
        }

        /// <summary>
        /// Gets the popup news.
        /// </summary>
        /// <value>The popup news.</value>
        public ObservableCollection<NorbeRio.News.StartPageNews> PopupNews
        {
            get
            {
                if (this.news == null)
                {
                    return null;
                }

                // Ids added to PopupNewsShowed take effect on the next read, since adding to that
                // list raises no change.
                return new ObservableCollection<NorbeRio.News.StartPageNews>(this.news.Where(x => x.Popup == true && !this.PopupNewsShowed.Contains(x.Id)));
            }
        }

        /// <summary>
        /// Loads the news.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadNews()
        {
            // load the maintenance windows
            var maintenanceWindow = await WebClient.Current.MobileService.GetMaintenanceWindow();
            this.MaintenanceWindow = maintenanceWindow;

            // load the banner news
            var news = await WebClient.Current.NewsService.GetStartPageNews();
            this.News = new ObservableCollection<NorbeRio.News.StartPageNews>(news.ToList());
        }

        /// <summary>
        /// Loads the developer configuration.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadDeveloperConfiguration()
        {
            // get type
            Type constantsType = typeof(Constants);
            string sSetting;

            // properties list
            string[] settingList = new string[]
            {
                "AppName",
                "AppLogo",
                "AppIcon",
                "BaseUrl",
                "CustomUserAgent",
                "PrimaryColor",
                "SecondaryColor",
                "TertiaryColor",
                "SuccessColor",
                "WarningColor",
                "ErrorColor",
                "InfoColor",
                "BackgroundColor",
                "DarkColor",
                "LightColor",
                "DarkSeparatorColor",
                "LightSeparatorColor",
                "TextColorDark",
                "TextColorLight",
                "PlaceholderColor"
            };

            // reload all string settings
            foreach (string setting in settingList)
            {
                // Each name is looked up by reflection on Constants and must match a public
                // property whose setter takes a string. If a property is renamed or removed,
                // GetProperty returns null and the SetValue call throws. Keep this list in step
                // with the one in ClearDeveloperConfiguration.
                sSetting = setting;
                var result = await SecureStorage.GetAsync<string>("Developer." + sSetting);
                // Empty stored values are skipped, so an override can never blank a setting. The
                // value is applied to Constants.Current, which is not necessarily this instance.
                if (!string.IsNullOrEmpty(result))
                    constantsType.GetProperty(sSetting).SetValue(Constants.Current, result);
            }

            // properties list
            string[] settingListBoolNullable = new string[]
            {
                "AppIconIsVisible",
                "CustomLogin"
            };

            // reload all bool? setting
            foreach (string setting in settingListBoolNullable)
            {
                bool? result;
                // The same rule applies as for the strings: each name must be a public property
                // with a bool setter, and a missing stored value leaves the property unchanged.
                sSetting = setting;
                result = await SecureStorage.GetAsync<bool?>("Developer." + sSetting);
                if (result.HasValue)
                    constantsType.GetProperty(sSetting).SetValue(Constants.Current, result.Value);
            }

            // SimulateIsNewerSP6Version (the key BaseUrlView saves and AppVersion reads)
            bool? resultB;
            resultB = await SecureStorage.GetAsync<bool?>("Developer.SimulateIsNewerSP6Version");
            if (resultB.HasValue)
                AppVersion.SimulateIsNewerSP6Version = resultB.Value;

            // custom cookie list
            var resultS = await SecureStorage.GetAsync<string>("Developer.CustomCookies");
            // Unlike WhitelistUrls, empty entries are kept here: "a;;b" gives three cookies, the
            // middle one empty.
            if (!string.IsNullOrEmpty(resultS))
                Constants.Current.CustomCookies = resultS.Split(';').ToList();
        }

        /// <summary>
        /// Clears the developer configuration.
        /// </summary>
        public void ClearDeveloperConfiguration()
        {
            string[] settingList = new string[]
            {
                "AppName",
                "AppLogo",
                "AppIcon",
                "BaseUrl",
                "CustomUserAgent",
                "PrimaryColor",
                "SecondaryColor",
                "TertiaryColor",
                "SuccessColor",
                "WarningColor",
                "ErrorColor",
                "InfoColor",
                "BackgroundColor",
                "DarkColor",
                "LightColor",
                "DarkSeparatorColor",
                "LightSeparatorColor",
                "TextColorDark",
                "TextColorLight",
                "PlaceholderColor",
                "AppIconIsVisible",
                "CustomLogin",
                "CustomCookies",
                "SimulateIsNewerSP6Version"
            };

            // remove all developer settings
            foreach (string setting in settingList)
            {
                // These names must match the ones LoadDeveloperConfiguration reads, with the same
                // "Developer." prefix. After the loop the singleton is dropped, so the next
                // Current access builds a new instance from the configuration resource. Values
                // already written into App.Current.Resources, such as colors, are not undone and
                // stay until set again.
                SecureStorage.Remove("Developer." + setting);
            }

            // reset the constants class
            current = null;
        }

        /// <summary>
        /// Initializes the default values.
        /// </summary>
        public void InitializeDefaultValues()
        {
            // Resets the first three theme colors on Current from the configuration resource.
            Current.PrimaryColor = GetResource<string>("PrimaryColor");
            Current.SecondaryColor = GetResource<string>("SecondaryColor");
            Current.TertiaryColor = GetResource<string>("TertiaryColor");
        }

        /// <summary>
        /// Gets the custom cookies.
        /// </summary>
        /// <value>The custom cookies.</value>
        public List<string> CustomCookies
        {
            get
            {
                if (customCookies == null)
                {
                    // The configuration resource is read only on the first access. After that, the
                    // cached list, or any list set through the setter, is used.
                    string cookies = GetResource<string>("CustomCookies");
                    if (!string.IsNullOrEmpty(cookies))
                        customCookies = cookies.Split(';').ToList();
                    else
                        customCookies = new List<string>();
                }

                // Returns null rather than an empty list when no cookies are configured, so
                // callers must check for null. Assigning an empty list through the setter also
                // yields null here.
                return customCookies.Count > 0 ? customCookies : null;
            }
            set
            {
                customCookies = value;
            }
        }

        /// <summary>
        /// Loads the application settings.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task LoadAppSettings()
        {
            this.AppSettings = await WebClient.Current.MobileService.GetAppSettings();

            if (this.AppSettings != null)
            {
                // The cast throws InvalidCastException if MaintenanceMode is present but not a
                // boolean. Maintenance mode ends loading with a CustomTextException carrying the
                // server's title, text and button label, with missing ones passed as null. In that
                // case BaseUrl is not applied, and callers must handle the exception.
                if (this.AppSettings.ContainsKey("MaintenanceMode") && (bool)this.AppSettings["MaintenanceMode"] == true)
                {
                    var title = this.AppSettings.ContainsKey("MaintenanceModeTitel") ? (string)this.AppSettings["MaintenanceModeTitel"] : null;
                    var body = this.AppSettings.ContainsKey("MaintenanceModeText") ? (string)this.AppSettings["MaintenanceModeText"] : null;
                    var button = this.AppSettings.ContainsKey("MaintenanceModeButton") ? (string)this.AppSettings["MaintenanceModeButton"] : null;
                    throw new CustomExceptions.CustomTextException(title, body, button, IconFontCode.Settings);
                }
                else if (this.AppSettings.ContainsKey("BaseUrl") && !string.IsNullOrEmpty(string.Format("{0}", this.AppSettings["BaseUrl"])))
                {
                    // string.Format turns a non-string value into text and a null into an empty
                    // string; the check above skips the empty case.
                    Current.BaseUrl = string.Format("{0}", this.AppSettings["BaseUrl"]);
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task Initialize()
        {
            // the status bar color
            DependencyService.Get<IStatusBarService>()?.SetStatusBarColor(Color.FromHex(this.StatusBarColor));

            // color the status bar text light
            DependencyService.Get<IStatusBarService>()?.SetStatusBarTextStyle(this.StatusBarLightText);

            // load the settings
            this.Settings = await WebClient.Current.LayoutService.GetSettings();

            // load the layout descriptor
            var layoutDescriptor = await WebClient.Current.LayoutService.GetDescriptor();

            // set the layout descriptor
            this.LayoutDescriptor = layoutDescriptor;

            // A descriptor without languages keeps the previous list.
            if (layoutDescriptor.SupportedLanguages != null)
            {
                this.SupportedLanguages = layoutDescriptor.SupportedLanguages;
            }

            // set default language
            this.DefaultLanguage = layoutDescriptor.DefaultLanguage;

            // load the language
            await App.StringLocatorAccessor.Initialize();

            // raise event for missing Language property
            this.OnPropertyChanged("LanguageText");

            // set the web settings
            this.IsMessageExchangeEnabled = this.Settings.ContainsKey("IsMessageExchangeEnabled") ? (bool)this.Settings["IsMessageExchangeEnabled"] : true;
            // Setting values are cast directly, so a key present with a value of another type
            // throws InvalidCastException.
            this.IsMessageExchangeUploadEnabled = this.Settings.ContainsKey("IsMessageExchangeUploadEnabled") ? (bool)this.Settings["IsMessageExchangeUploadEnabled"] : true;
            this.IsDocumentTransferEnabled = this.Settings.ContainsKey("IsDocumentTransferEnabled") ? (bool)this.Settings["IsDocumentTransferEnabled"] : false;
            // Skribble and the accepted sign qualities are read only when document transfer is
            // enabled. This relies on IsDocumentTransferEnabled having been set on the line
            // before.
            this.IsDocumentTransferSkribbleEnabled = (this.IsDocumentTransferEnabled && this.Settings.ContainsKey("IsDocumentTransferSkribbleEnabled")) ? (bool)this.Settings["IsDocumentTransferSkribbleEnabled"] : false;
            this.DocumentTransferAcceptedSignQualities = (this.IsDocumentTransferEnabled && this.Settings.ContainsKey("DocumentTransferAcceptedSignQualities")) ? (string)this.Settings["DocumentTransferAcceptedSignQualities"] : null;
            // This defaults to true when the setting is missing. Before Initialize runs, the
            // property is false, so CaptionStringFormat gives "{0}".
            this.AddStarToRequiredFields = this.Settings.ContainsKey("AddStarToRequiredFields") ? (bool)this.Settings["AddStarToRequiredFields"] : true;
            this.WarnWhenUserHasNoEmail = this.Settings.ContainsKey("WarnWhenUserHasNoEmail") ? (bool)this.Settings["WarnWhenUserHasNoEmail"] : false;
            this.WarnWhenUserHasNoMobile = this.Settings.ContainsKey("WarnWhenUserHasNoMobile") ? (bool)this.Settings["WarnWhenUserHasNoMobile"] : false;
            // Without a server setting, pausing is enabled only when AppVersion.IsNewerSP6Version
            // reports false for SP6_6_2_14705.
            this.IsPausingBusinessCasesEnabled = this.Settings.ContainsKey("IsPausingBusinessCasesEnabled") ? (bool)this.Settings["IsPausingBusinessCasesEnabled"] : !AppVersion.IsNewerSP6Version(AppVersion.SP6Versions.SP6_6_2_14705);
            this.OnlyWebBusinessCasesVisible = this.Settings.ContainsKey("OnlyWebBusinessCasesVisible") ? (bool)this.Settings["OnlyWebBusinessCasesVisible"] : true;

            // the theme //
            this.SetTheme();

            // set the constans initialize flag
            this.Initialized = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Constants"/> is initialized.
        /// </summary>
        /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
        public bool Initialized { get; set; }

        /// <summary>
        /// Sets the theme.
        /// </summary>
        /// <param name="stid">The stid.</param>
        public void SetTheme(int stid = 0)
        {
            if (this.LayoutDescriptor != null)
            {
                // If the requested STID is missing, the theme with STID 0 is used. If that is
                // missing too, CurrentTheme stays null and the current colors are kept.
                this.CurrentTheme = this.LayoutDescriptor.Themes?.FirstOrDefault(x => x.STID == stid);

                if (this.CurrentTheme == null && stid != 0)
                {
                    this.CurrentTheme = this.LayoutDescriptor.Themes?.FirstOrDefault(x => x.STID == 0);
                }

                if (this.CurrentTheme != null)
                {
                    this.PrimaryColor = this.CurrentTheme.PrimaryColor;
                    this.SecondaryColor = this.CurrentTheme.SecondaryColor;
                    this.TertiaryColor = this.CurrentTheme.TertiaryColor;
                    this.SuccessColor = this.CurrentTheme.SuccessColor;
                    this.InfoColor = this.CurrentTheme.InfoColor;
                    this.WarningColor = this.CurrentTheme.WarningColor;
                    this.ErrorColor = this.CurrentTheme.ErrorColor;

                    // header/footer
                    if (AppVersion.IsNewerSP6Version(AppVersion.SP6Versions.SP6_6_2_14580))
                    {
                        // Name, logo, icon and mobile styles change only on newer SP6 versions,
                        // and only when the theme has a MobileName.
                        if (!string.IsNullOrEmpty(this.CurrentTheme.MobileName))
                        {
                            this.AppName = this.CurrentTheme.MobileName;

                            // Language comes from StringLocator, so the logo choice relies on the
                            // language being loaded before SetTheme runs, as Initialize does. An
                            // unknown language or an empty localized URI falls back to LogoUri.
                            if (this.Language == "D" && !string.IsNullOrEmpty(this.CurrentTheme.LogoUriD))
                            {
                                this.AppLogo = this.CurrentTheme.LogoUriD;
                            }
                            else if (this.Language == "F" && !string.IsNullOrEmpty(this.CurrentTheme.LogoUriF))
                            {
                                this.AppLogo = this.CurrentTheme.LogoUriF;
                            }
                            else if (this.Language == "I" && !string.IsNullOrEmpty(this.CurrentTheme.LogoUriI))
                            {
                                this.AppLogo = this.CurrentTheme.LogoUriI;
                            }
                            else if (this.Language == "E" && !string.IsNullOrEmpty(this.CurrentTheme.LogoUriE))
                            {
                                this.AppLogo = this.CurrentTheme.LogoUriE;
                            }
                            else
                            {
                                this.AppLogo = this.CurrentTheme.LogoUri;
                            }

                            // A null IconUri keeps the current icon, whereas MobileIconVisible is
                            // always applied.
                            this.AppIcon = this.CurrentTheme.IconUri ?? this.AppIcon;
                            this.AppIconIsVisible = this.CurrentTheme.MobileIconVisible;

                            if (!string.IsNullOrEmpty(this.CurrentTheme.MobileStyles))
                            {
                                // Errors from parsing or applying the theme XAML are swallowed.
                                // Keys replaced before a failure stay replaced.
                                try
                                {
                                    var mobileTheme = (new ResourceDictionary()).LoadFromXaml<ResourceDictionary>(this.CurrentTheme.MobileStyles);

                                    // Only keys that already exist in the app resources are
                                    // replaced; new keys in the theme XAML are ignored. Each
                                    // replaced key is raised as a property name, so matching
                                    // properties update and FontSize_ names are forwarded.
                                    foreach (var k in mobileTheme.Keys)
                                    {
                                        if (App.Current.Resources.TryGetValue(k, out var _))
                                        {
                                            App.Current.Resources[k] = mobileTheme[k];
                                            this.OnPropertyChanged(k);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The business case mode.
        /// </summary>
        public int BusinessCaseMode
        {
            get
            {
                // The resource must be stored as a short; any other type, or a missing key, reads
                // as 0.
                return GetItemFromResource<short>("BusinessCaseMode");
            }
        }

        /// <summary>
        /// The grid scrollable mode.
        /// </summary>
        public int GridScrollableMode
        {
            get
            {
                return GetItemFromResource<short>("GridScrollableMode");
            }
        }

        /// <summary>
        /// The grid allow alignment.
        /// </summary>
        public bool GridAllowAlignment
        {
            get
            {
                return GetItemFromResource<bool>("GridAllowAlignment");
            }
        }

        /// <summary>
        /// The primary color
        /// </summary>
        public string PrimaryColor
        {
            get
            {
                // A missing key, or a resource that is not a Color, gives the hex form of
                // default(Color) instead of throwing.
                return GetColorFromResource("PrimaryColor").ToHex();
            }

            set
            {
                // Colors live in App.Current.Resources, so DynamicResource references update along
                // with the property change. The value must be a hex string that Color.FromHex
                // accepts. The getter converts back with ToHex, so it may not return the same text
                // that was set.
                App.Current.Resources["PrimaryColor"] = Color.FromHex(value);
                this.OnPropertyChanged("PrimaryColor");
            }
        }

        /// <summary>
        /// The secondary color
        /// </summary>
        public string SecondaryColor
        {
            get
            {
                return GetColorFromResource("SecondaryColor").ToHex();
            }

            set
            {
                App.Current.Resources["SecondaryColor"] = Color.FromHex(value);
                this.OnPropertyChanged("SecondaryColor");
            }
        }

        /// <summary>
        /// The tertiary color
        /// </summary>
        public string TertiaryColor
        {
            get
            {
                return GetColorFromResource("TertiaryColor").ToHex();
            }

            set
            {
                App.Current.Resources["TertiaryColor"] = Color.FromHex(value);
                this.OnPropertyChanged("TertiaryColor");
            }
        }

        /// <summary>
        /// The success color
        /// </summary>
        public string SuccessColor
        {
            get
            {
                return GetColorFromResource("SuccessColor").ToHex();
            }

            set
            {
                App.Current.Resources["SuccessColor"] = Color.FromHex(value);
                this.OnPropertyChanged("SuccessColor");
            }
        }

        /// <summary>
        /// The warning color
        /// </summary>
        public string WarningColor
        {
            get
            {
                return GetColorFromResource("WarningColor").ToHex();
            }

            set
            {
                App.Current.Resources["WarningColor"] = Color.FromHex(value);
                this.OnPropertyChanged("WarningColor");
            }
        }

        /// <summary>
        /// The error color
        /// </summary>
        public string ErrorColor
        {
            get
            {
                return GetColorFromResource("ErrorColor").ToHex();
            }

            set
            {
                App.Current.Resources["ErrorColor"] = Color.FromHex(value);
                this.OnPropertyChanged("ErrorColor");
            }
        }

        /// <summary>
        /// The information color
        /// </summary>
        public string InfoColor
        {
            get
            {
                return GetColorFromResource("InfoColor").ToHex();
            }

            set
            {
                App.Current.Resources["InfoColor"] = Color.FromHex(value);
                this.OnPropertyChanged("InfoColor");
            }
        }

        /// <summary>
        /// The status bar color
        /// </summary>
        public string StatusBarColor
        {
            get
            {
                return GetColorFromResource("StatusBarColor").ToHex();
            }

            set
            {
                App.Current.Resources["StatusBarColor"] = Color.FromHex(value);
                this.OnPropertyChanged("StatusBarColor");
            }
        }

        /// <summary>
        /// The status bar text light
        /// </summary>
        public bool StatusBarLightText
        {
            get
            {
                if (App.Current.Resources.TryGetValue("StatusBarLightText", out var obj) && obj is bool)
                {
                    return (bool)obj;
                }

                // Light text is assumed when no bool resource is set.
                return true;
            }

            set
            {
                App.Current.Resources["StatusBarLightText"] = value;
                this.OnPropertyChanged("StatusBarLightText");
            }
        }

        /// <summary>
        /// The background color
        /// </summary>
        public string BackgroundColor
        {
            get
            {
                return GetColorFromResource("BackgroundColor").ToHex();
            }

            set
            {
                App.Current.Resources["BackgroundColor"] = Color.FromHex(value);
                this.OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// The dark color
        /// </summary>
        public string DarkColor
        {
            get
            {
                return GetColorFromResource("DarkColor").ToHex();
            }

            set
            {
                App.Current.Resources["DarkColor"] = Color.FromHex(value);
                this.OnPropertyChanged("DarkColor");
            }
        }

        /// <summary>
        /// The light color
        /// </summary>
        public string LightColor
        {
            get
            {
                return GetColorFromResource("LightColor").ToHex();
            }

            set
            {
                App.Current.Resources["LightColor"] = Color.FromHex(value);
                this.OnPropertyChanged("LightColor");
            }
        }

        /// <summary>
        /// The text color dark
        /// </summary>
        public string TextColorDark
        {
            get
            {
                return GetColorFromResource("TextColorDark").ToHex();
            }

            set
            {
                App.Current.Resources["TextColorDark"] = Color.FromHex(value);
                this.OnPropertyChanged("TextColorDark");
            }
        }

        /// <summary>
        /// The text color light
        /// </summary>
        public string TextColorLight
        {
            get
            {
                return GetColorFromResource("TextColorLight").ToHex();
            }

            set
            {
                App.Current.Resources["TextColorLight"] = Color.FromHex(value);
                this.OnPropertyChanged("TextColorLight");
            }
        }

        /// <summary>
        /// The dark separator color
        /// </summary>
        public string DarkSeparatorColor
        {
            get
            {
                return GetColorFromResource("DarkSeparatorColor").ToHex();
            }

            set
            {
                App.Current.Resources["DarkSeparatorColor"] = Color.FromHex(value);
                this.OnPropertyChanged("DarkSeparatorColor");
            }
        }

        /// <summary>
        /// The light separator color
        /// </summary>
        public string LightSeparatorColor
        {
            get
            {
                return GetColorFromResource("LightSeparatorColor").ToHex();
            }

            set
            {
                App.Current.Resources["LightSeparatorColor"] = Color.FromHex(value);
                this.OnPropertyChanged("LightSeparatorColor");
            }
        }

        /// <summary>
        /// The placeholder color
        /// </summary>
        public string PlaceholderColor
        {
            get
            {
                return GetColorFromResource("PlaceholderColor").ToHex();
            }

            set
            {
                App.Current.Resources["PlaceholderColor"] = Color.FromHex(value);
                this.OnPropertyChanged("PlaceholderColor");
            }
        }

        /// <summary>
        /// The custom notification hub connection string
        /// </summary>
        public string Notification_ConnectionString { get; private set; } = GetResource<string>("Notification.ConnectionString");

        /// <summary>
        /// The custom notification hub name
        /// </summary>
        public string Notification_HubName { get; private set; } = GetResource<string>("Notification.HubName");
    }
}
