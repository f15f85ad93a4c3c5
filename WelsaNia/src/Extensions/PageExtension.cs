using System.Linq;
using WelsaNia.Views;
using Xamarin.Forms;

namespace WelsaNia.Extensions
{
    public static class PageExtension
    {
        /// <summary>
        /// Returns true when the page is what the app's main page shows: the main page itself, or
        /// the current page of a main NavigationPage.
        /// </summary>
        public static bool IsMainPage(this Page page)
        {
            // An exact NavigationPage is compared with the main page itself, not with its current
            // page.
            if (page.GetType() == typeof(NavigationPage))
            {
                return App.Current.MainPage is NavigationPage && ((NavigationPage)App.Current.MainPage).Equals(page);
            }
            if (App.Current.MainPage is NavigationPage)
            {
                return ((NavigationPage)App.Current.MainPage).CurrentPage.Equals(page);
            }
            return App.Current.MainPage.Equals(page);
        }

        /// <summary>
        /// True when the page sits on either the modal stack or the navigation stack of its own
        /// Navigation.
        /// </summary>
        public static bool IsModalOrNavigated(this Page page)
        {
            return page.IsModal() || page.IsNavigated();
        }

        public static bool IsModal(this Page page)
        {
            if (page.GetType() == typeof(NavigationPage))
            {
                // Only modal entries that are NavigationPages are checked here; a modal page of any
                // other type does not match.
                return page.Navigation.ModalStack.Any(p => p is NavigationPage np && np.CurrentPage.Equals(page));
            }
            return page.Navigation.ModalStack.Any(p => p.Equals(page));
        }

        public static bool IsNavigated(this Page page)
        {
            if (page.GetType() == typeof(NavigationPage))
            {
                // Only stack entries that are NavigationPages are checked here; any other page type
                // on the stack does not match.
                return page.Navigation.NavigationStack.Any(p => p is NavigationPage np && np.CurrentPage.Equals(page));
            }
            return page.Navigation.NavigationStack.Any(p => p.Equals(page));
        }
    }
}
