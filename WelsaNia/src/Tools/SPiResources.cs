/*
 * Fetches a resource by id and language, then acts on its type: a file's bytes are loaded and
 * opened through FileManager, while a link, mail address or phone number is handed to the
 * IAppLauncher from DependencyService. LoadResourceFile opens a file directly by its Guid. Both
 * methods are async void, so their failures are caught and reported to App Center Crashes instead
 * of reaching the caller.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using NorbeRio.Resource;
using WelsaNia.Web;
using NorbeRio;
using Microsoft.AppCenter.Crashes;
using WelsaNia.Services;
using WelsaNia.Locales;

namespace WelsaNia.Tools
{
    public static class SPiResources
    {
        /***************************************
        * Load Resource of Type 
        * 
        * 0 - Datei
        * 1 - Hyperlink
        * 2 - Email
        * 3 - Telefon
        * 
        ***************************************/
        public static async void LoadResource(int id, string lang) {
            // The loading overlay is hidden at the end even when an exception is caught.
            UserDialogs.Instance.ShowLoading(StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), MaskType.Black);
            try {

                // A null resource, or a type that matches none of the branches below, does nothing
                // except show and hide the loading overlay.
                ResourceContent resource = await WebClient.Current.ResourceService.GetResourceContent(id, lang);
                if (resource != null) {

                    // Datei
                    if (resource.Type == ResourceType.Datei) {
                        FileContent file = resource.File;
                        // The file bytes are fetched separately from the resource metadata.
                        file.Contents = await WebClient.Current.ResourceService.GetResourceFile(resource.File.Id);
                        await FileManager.OpenFile(resource.File.Contents, resource.File.FileName);
                    }
                    // Hyperlink
                    else if (resource.Type == ResourceType.Link) {
                        // The launcher is resolved from DependencyService on each call. When no
                        // implementation is registered, the link is silently not opened.
                        IAppLauncher appLauncher = DependencyService.Get<IAppLauncher>();
                        if (appLauncher != null)
                            appLauncher.Launch(resource.Url);
                    }
                    // Mail
                    else if (resource.Type == ResourceType.Mail) {
                        // The prefixes turn the address into a mailto: URI and the number into a
                        // tel: URI, which are the standard schemes for mail and phone.
                        IAppLauncher appLauncher = DependencyService.Get<IAppLauncher>();
                        if (appLauncher != null)
                            appLauncher.Launch($"mailto:{resource.Mail}");
                    }
                    // Telefon
                    else if (resource.Type == ResourceType.Telefon) {
                        IAppLauncher appLauncher = DependencyService.Get<IAppLauncher>();
                        if (appLauncher != null)
                            appLauncher.Launch($"tel:{resource.Tel}");
                    }
                }
            }
            catch (Exception ex) {
                Crashes.TrackError(ex);
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// async void: an exception here is not observed by the caller, so it is caught and tracked here.
        /// </summary>
        public static async void LoadResourceFile(Guid fileId) {
            try {
                // Unlike LoadResource, this method shows no loading overlay. A null result throws
                // on the next line and is handled by the catch below.
                FileContent file = await WebClient.Current.ResourceService.GetResourceFileContent(fileId);
                await FileManager.OpenFile(file.Contents, file.FileName);
            }
            catch (Exception ex) {
                Crashes.TrackError(ex);
            }
        }
    }
}
