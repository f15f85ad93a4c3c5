/*
 * Declares the tab pages of the main page as an enum nested in the partial MainPage class.
 */
using WelsaNia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;

namespace WelsaNia.Views.Main
{
    public partial class MainPage : BaseContentPage
    {
        /// <summary>
        /// Values follow declaration order, Übersicht 0 to Kontakt 6, so reordering members changes
        /// their numbers.
        /// </summary>
        public enum TabPages
        {
            Übersicht,
            Dokumente,
            Services,
            Nachrichten,
            DokumentenTransfer,
            Profil,
            Kontakt
        }
    }
}
