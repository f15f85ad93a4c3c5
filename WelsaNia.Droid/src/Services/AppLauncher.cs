/*
 * Opens a URI in whichever app handles it, by starting a VIEW intent from the application context.
 * The string overload parses first, so an invalid URL throws UriFormatException.
 */
using Android.Content;
using WelsaNia.Services;
using Xamarin.Essentials;

namespace WelsaNia.Droid.Services
{
    public class AppLauncher : IAppLauncher
    {
        public void Launch(System.Uri uri)
        {
            Intent newIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));
            // NewTask is required because the activity is started from the application context
            // instead of an activity.
            newIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            Platform.AppContext.StartActivity(newIntent);
        }

        public void Launch(string url)
        {
            Launch(new System.Uri(url));
        }
    }
}
