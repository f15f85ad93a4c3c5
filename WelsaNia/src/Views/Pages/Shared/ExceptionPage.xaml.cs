using System;
using System.Dynamic;
using System.Threading.Tasks;
using NorbeRio;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.CustomExceptions;
using WelsaNia.Fonts;
using WelsaNia.Resources;
using Newtonsoft.Json;
using WelsaNia.Locales;
using Microsoft.AppCenter.Analytics;
using WelsaNia.Controls;
using WelsaNia.Tools;
using WelsaNia.Web;
using Microsoft.AppCenter.Crashes;
using Plugin.LatestVersion;
using Microsoft.AspNetCore.Http.Connections;
using System.Diagnostics.CodeAnalysis;

namespace WelsaNia.Views.Pages.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExceptionPage : BaseContentPage
    {
        private class MessageResult
        {
            public string Message { get; set; }
        }

        public bool DEBUG
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        private bool errorDetailVisible = false;

        public string FooterImage { get; }

        public ExceptionPage()
        {
            FooterImage = "Paar.svg";
            InitializeComponent();
            SetDynamicResource(ImageColorProperty, "DarkColor");
            BindingContext = this;


        }


        #region Events
        protected override bool OnBackButtonPressed()
        {
            return true;

        }
        private async void Button_SPMClicked(object sender, EventArgs eventArgs)
        {
            var button = sender as SPButton;
            button.IsBusy = true;

            try
            {
                if (Exception is VersionUpdateException)
                {
                    try
                    {
                        await CrossLatestVersion.Current.OpenAppInStore();
                        return;
                    }
                    catch(Exception ex)
                    {
                        Crashes.TrackError(ex);
                        return;
                    }
                }
                if (!await AppVersion.IsLatestVersion())
                {
                    Exception = new VersionUpdateException();
                    return;
                }
                await Constants.Current.LoadAppSettings();
                await WebClient.Current.IdentityService.Ping();
                await App.Current.LoadUserInfo();

                var setMainPage = true;

                if (App.Current.IsAuthenticatedOnDevice && App.Current.IsAuthenticated)
                {
                    setMainPage = false;
                    await App.Current.Pop();
                    if (App.Current.CurrentContentPage != null && App.Current.CurrentContentPage.IsBusy)
                    {
                        App.Current.CurrentContentPage.IsBusy = false;
                    }
                }

                if (setMainPage)
                    await App.Current.SetMainPage();
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
            finally
            {
                button.IsBusy = false;
            }
        }
        private async void SendReport_Clicked(object sender, EventArgs e)
        {
            var button = sender as SPButton;
            button.IsBusy = true;

            var sentErrorReport = false;

            try
            {
                var setMainPage = true;

                try
                {
                    await WebClient.Current.LayoutService.SendErrorReport(ErrorMessage.TraceId);
                    sentErrorReport = true;
                }
                catch
                {
                    //Sollte das fehlschlagen muss man den Fehler ignorieren 
                    // da der Client in den meisten Fällen gerade auf Grund des des Fehlers abgestürzt ist
                }
                await App.Current.LoadUserInfo();

                if (App.Current.IsAuthenticatedOnDevice && App.Current.IsAuthenticated)
                {
                    setMainPage = false;
                    await App.Current.Pop();
                }

                if (setMainPage)
                    await App.Current.SetMainPage();
            }
            catch (Exception ex)
            {
                await App.Current.HandleException(ex);
            }
            finally
            {
                button.IsBusy = false;

                if (sentErrorReport)
                {
                    ToastNotification.ShowToast(StringLocator.Current.T("Andere.Meldung.Unerwarteter_Fehler.Bericht.Gesendet"), ToastNotificationType.Info, 3);
                }
                else
                {
                    ToastNotification.ShowToast(StringLocator.Current.T("Andere.Meldung.Unerwarteter_Fehler.Bericht.NichtGesendet"), ToastNotificationType.Error, 5);
                }

            }
        }
        private void Developer_SPMClicked(object sender, EventArgs eventArgs)
        {
            SPButton button = sender as SPButton;

            if (!errorDetailVisible)
            {
                ErrorText = !string.IsNullOrEmpty(ErrorMessage?.FullDetail)
                    ? string.Format("{0}{1}{2}{3}", ErrorMessage.FullDetail, Environment.NewLine, Environment.NewLine, Exception)
                    : Exception.ToString();

                button.Text = "Meldung anzeigen";
                errorDetailVisible = true;
            }
            else
            {
                Exception temp = Exception;
                Exception = null;
                Exception = temp;

                button.Text = "Fehler anzeigen";
                errorDetailVisible = false;
            }

        }
        private async void ChangeBaseUrl_Click(object sender, EventArgs e)
        {
            IsBusy = true;
            await App.Current.ChangeBaseUrl();
            IsBusy = false;
        }
        #endregion

        #region Properties
        #region BinableProperty
        #region ErrorTitle Property
        public static readonly BindableProperty ErrorTitleProperty = BindableProperty.Create("ErrorTitle",
                                                                              typeof(string), typeof(ExceptionPage), WelsaNia.Locales.StringLocator.Current.LocalT("Error.Default.Titel"), BindingMode.TwoWay, propertyChanged: ErrorTitlePropertyChanged);

        private static void ErrorTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// ErrorTitle
        /// </summary>
        public string ErrorTitle
        {
            get
            {
                return (string)(GetValue(ErrorTitleProperty));
            }
            set
            {
                SetValue(ErrorTitleProperty, value);
            }
        }
        #endregion
        #region ErrorText Property
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create("ErrorText",
                                                                              typeof(string), typeof(ExceptionPage), WelsaNia.Locales.StringLocator.Current.LocalT("Error.Default.Text"), BindingMode.TwoWay, propertyChanged: ErrorTextPropertyChanged);

        private static void ErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// ErrorText
        /// </summary>
        public string ErrorText
        {
            get
            {
                return (string)(GetValue(ErrorTextProperty));
            }
            set
            {
                SetValue(ErrorTextProperty, value);
            }
        }
        #endregion
        #region ErrorMessage Property

        public static readonly BindableProperty ErrorMessageProperty = BindableProperty.Create(nameof(ErrorMessage),
                                                                              typeof(ErrorMessage), typeof(ExceptionPage), null, BindingMode.TwoWay, propertyChanged: ErrorMessage_PropertyChanged);

        private static void ErrorMessage_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ExceptionPage;
            control?.OnPropertyChanged(nameof(TraceId));
        }

        /// <summary>
        /// ErrorMessage
        /// </summary>
        public ErrorMessage ErrorMessage
        {
            get
            {
                return (ErrorMessage)(GetValue(ErrorMessageProperty));
            }
            set
            {
                SetValue(ErrorMessageProperty, value);
            }
        }

        public string TraceId => ErrorMessage?.TraceId;

        #endregion

        #region ButtonVisible Property
        public static readonly BindableProperty ButtonIsVisibleProperty = BindableProperty.Create("ButtonIsVisible",
                                                                          typeof(bool), typeof(ExceptionPage), true, BindingMode.TwoWay);

        /// <summary>
        /// ButtonIsVisible
        /// </summary>
        public bool ButtonIsVisible
        {
            get
            {
                return (bool)(GetValue(ButtonIsVisibleProperty));
            }
            set
            {
                SetValue(ButtonIsVisibleProperty, value);
            }
        }
        #endregion
        #region ButtonText Property

        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create("ButtonText",
                                                                              typeof(string), typeof(ExceptionPage), WelsaNia.Locales.StringLocator.Current.LocalT("Error.Default.Button"), BindingMode.TwoWay);

        /// <summary>
        /// ButtonText
        /// </summary>
        public string ButtonText
        {
            get
            {
                return (string)(GetValue(ButtonTextProperty));
            }
            set
            {
                SetValue(ButtonTextProperty, value);
            }
        }
        #endregion
        #region Icon Property

        public static readonly BindableProperty ImageProperty = BindableProperty.Create("Image",
                                                                              typeof(IconFontCode), typeof(ExceptionPage), IconFontCode.Server, BindingMode.TwoWay, propertyChanged: ImagePropertyChanged);

        private static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
         
        }

        /// <summary>
        /// Image
        /// </summary>
        public IconFontCode Image
        {
            get
            {
                return (IconFontCode)(GetValue(ImageProperty));
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }
        #endregion
        #region Color Property

        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create("Color",
                                                                              typeof(Color), typeof(ExceptionPage), default(Color), BindingMode.TwoWay);

        /// <summary>
        /// Color
        /// </summary>
        public Color ImageColor
        {
            get
            {
                return (Color)(GetValue(ImageColorProperty));
            }
            set
            {
                SetValue(ImageColorProperty, value);
            }
        }
        #endregion

        #region Exeption Property

        public static readonly BindableProperty ExceptionProperty = BindableProperty.Create("Exception",
                                                                              typeof(Exception), typeof(ExceptionPage), null, BindingMode.TwoWay, propertyChanged: ExceptionPropertyChanged);

        private static void ExceptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as ExceptionPage;
            var ex = newValue as Exception;

            var defaultErrorTitle = ErrorTitleProperty.DefaultValue as string;
            var defaultErrorText = ErrorTextProperty.DefaultValue as string;
            var defaultErrorButton = ButtonTextProperty.DefaultValue as string;

            control.ErrorMessage = null;
            control.ButtonIsVisible = true;

            if (ex is CustomHttpRequestException httpEx)
            {

                if (httpEx.Response != null)
                {
                    switch ((int)httpEx.Response.StatusCode)
                    {
                        case 570:
                            control.Image = IconFontCode.Settings;
                            control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                            Task.Factory.StartNew(async () =>
                            {
                                try
                                {
                                    var maintenanceWindow = await WebClient.Current.MobileService.GetMaintenanceWindow();

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        control.ErrorTitle = string.IsNullOrEmpty(maintenanceWindow.Title)
                                            ? StringLocator.Current.T("Andere.Wartungsmodus.Aktuell.Titel", defaultErrorTitle)
                                            : maintenanceWindow.Title;
                                        control.ErrorText = string.IsNullOrEmpty(maintenanceWindow.Text)
                                            ? StringLocator.Current.T("Andere.Wartungsmodus.Aktuell.Text", defaultErrorTitle)
                                            : maintenanceWindow.Text;
                                        control.ButtonText = StringLocator.Current.T("Andere.Mobile.Wartungsmodus.Button", defaultErrorButton);
                                    });
                                }
                                catch
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        control.ErrorTitle = StringLocator.Current.T("Andere.Wartungsmodus.Aktuell.Titel", defaultErrorTitle);
                                        control.ErrorText = StringLocator.Current.T("Andere.Wartungsmodus.Aktuell.Text", defaultErrorText);
                                        control.ButtonText = StringLocator.Current.T("Andere.Mobile.Wartungsmodus.Button", defaultErrorButton);
                                    });
                                }
                            });

                            break;
                        case 580:
                            control.Image = IconFontCode.Settings;
                            control.ImageColor = Color.FromHex(Constants.Current.DarkColor);

                            control.ErrorTitle = StringLocator.Current.T("Andere.Mobile.SessionExpired.Titel", defaultErrorTitle);
                            control.ErrorText = StringLocator.Current.T("Andere.Mobile.SessionExpired.Text", defaultErrorText);
                            control.ButtonText = StringLocator.Current.T("Andere.Button.Ok", defaultErrorButton);
                            break;
                        case 403:
                            if (httpEx.OriginalRequestUrl.EndsWith("ping", true, null))
                            {
                                control.Image = IconFontCode.Settings;
                                control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                                control.ErrorTitle = StringLocator.Current.LocalT("Error.Forbidden.Titel");
                                control.ErrorText = StringLocator.Current.LocalT("Error.Forbidden.Text");
                                control.ButtonText = StringLocator.Current.LocalT("Error.Forbidden.Button");
                            }
                            else
                            {
                                control.Image = IconFontCode.Server;
                                control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                                control.ErrorTitle = defaultErrorTitle;
                                control.ErrorText = defaultErrorText;
                                control.ButtonText = defaultErrorButton;
                            }
                            break;
                        default:
                            control.Image = IconFontCode.Server;
                            control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                            control.ErrorTitle = StringLocator.Current.T("Andere.Mobile.Fehler.Server.Titel", defaultErrorTitle);
                            control.ErrorText = StringLocator.Current.T("Andere.Mobile.Fehler.Server.Text", defaultErrorText);
                            control.ButtonText = StringLocator.Current.T("Andere.Mobile.Fehler.Server.Button", defaultErrorButton);

                            break;
                    }


                    if (!string.IsNullOrEmpty(httpEx.ResponseContentString))
                    {
                        ErrorMessage errorMessage = null;

                        try
                        {
                            errorMessage = JsonConvert.DeserializeObject<ErrorMessage>(httpEx.ResponseContentString);

                        }
                        catch
                        {
                            // Es konnte leider keine ErrorMessage gelesen werden.
                            // Daher wird einfach die ExceptionPage ganz normal angezeigt.
                        }

                        if(errorMessage != null)
                        {
                            var text = !string.IsNullOrEmpty(errorMessage.Message)
                                ? errorMessage.Message
                                : StringLocator.Current.T("Andere.Meldung.Unerwarteter_Fehler") ?? "";

                            if (!string.IsNullOrEmpty(errorMessage.TraceId))
                            {
                                text += Environment.NewLine + Environment.NewLine + StringLocator.Current.T("Andere.Meldung.Unerwarteter_Fehler.Fehlercode") + " " + errorMessage?.TraceId;
                            }

                            control.ErrorTitle = defaultErrorTitle;
                            control.ErrorText = text;
                            control.Image = IconFontCode.Exclamation;
                            control.ImageColor = Color.FromHex(Constants.Current.ErrorColor);

                            control.ErrorMessage = errorMessage;

                            return; // Zeigt eine Exception-Page mit der ErrorMessage, ansonsten geht es einfach weiter.
                        }
                    }
                }
                else
                {
                    control.Image = IconFontCode.Server;
                    control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                    control.ErrorTitle = StringLocator.Current.T("Andere.Mobile.Fehler.Server.Titel", defaultErrorTitle);
                    control.ErrorText = StringLocator.Current.T("Andere.Mobile.Fehler.Server.Text", defaultErrorText);
                    control.ButtonText = StringLocator.Current.T("Andere.Mobile.Fehler.Server.Button", defaultErrorButton);
                }




            }
            else if (ex is CustomTextException customEx)
            {
                control.Image = customEx.Icon;
                control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                control.ErrorTitle = customEx.Titel;
                control.ErrorText = customEx.Text;
                control.ButtonText = customEx.Button;
            }
            else if (ex is VersionUpdateException)
            {
                control.Image = IconFontCode.Settings;
                control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                control.ErrorTitle = StringLocator.Current.LocalT("Error.Update.Titel");
                control.ErrorText = StringLocator.Current.LocalT("Error.Update.Text");
                control.ButtonText = StringLocator.Current.LocalT("Error.Update.Button");
            }
            else if (ex is RootedException)
            {
                string rootInfo = "Root";
                if (Device.RuntimePlatform == Device.iOS) 
                {
                    rootInfo = "Jailbroken";
                }
                control.Image = IconFontCode.Exclamation;
                control.ImageColor = Color.FromHex(Constants.Current.ErrorColor);
                control.ErrorTitle = StringLocator.Current.LocalT("Error." + rootInfo +"Check.Titel");
                control.ErrorText = StringLocator.Current.LocalT("Error." + rootInfo +"Check.Text");
                control.ButtonIsVisible = false;
            }
            else
            {
                control.Image = IconFontCode.Server;
                control.ImageColor = Color.FromHex(Constants.Current.DarkColor);
                control.ErrorTitle = defaultErrorTitle;
                control.ErrorText = defaultErrorText;
                control.ButtonText = defaultErrorButton;
            }
        }

        /// <summary>
        /// Exception
        /// </summary>
        public Exception Exception
        {
            get
            {
                return (Exception)(GetValue(ExceptionProperty));
            }
            set
            {
                SetValue(ExceptionProperty, value);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
