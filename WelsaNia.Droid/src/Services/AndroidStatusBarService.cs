/*
 * Sets the status bar colour and the icon contrast of MainActivity's window. On API 30 and later
 * it uses the insets controller; below that it uses the older system UI visibility flags.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Plugin.CurrentActivity;
using WelsaNia.Services;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Services
{
    public class AndroidStatusBarService : IStatusBarService
    {
        public void SetStatusBarColor(Xamarin.Forms.Color color)
        {
            MainActivity.Instance?.Window?.SetStatusBarColor(color.ToAndroid());
        }

        /// <summary>
        /// light true clears the light-status-bar appearance so the bar's content draws light.
        /// false sets it so icons draw dark.
        /// </summary>
        public void SetStatusBarTextStyle(bool light)
        {
            int LIGHT_STATUS_BAR = (int)SystemUiFlags.LightStatusBar;
            // Passed as both the appearance value and the mask, so only this one appearance bit
            // changes.
            int LIGHT_STATUS_BARS_APPEARANCE = 8;

            if (light)
            {
                if ((int)Build.VERSION.SdkInt >= 30)
                {
                    MainActivity.Instance.Window.InsetsController.SetSystemBarsAppearance(0, LIGHT_STATUS_BARS_APPEARANCE);
                }
                else
                {
                    // Assigning Visible replaces the whole flag set, which clears the
                    // light-status-bar flag along with any others.
                    MainActivity.Instance.Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                }


            }
            else
            {
                if ((int)Build.VERSION.SdkInt >= 30)
                {
                    MainActivity.Instance.Window.InsetsController.SetSystemBarsAppearance(LIGHT_STATUS_BARS_APPEARANCE, LIGHT_STATUS_BARS_APPEARANCE);
                }
                else
                {
                    var systemUiVisibilityFlags = (StatusBarVisibility)LIGHT_STATUS_BAR;
                    var systemUiVisibilityFlags2 = (StatusBarVisibility)SystemUiFlags.LightNavigationBar;
                    // From API 26 the navigation bar also switches to dark icons; below that, only
                    // the status bar flag is applied.
                    if ((int)Build.VERSION.SdkInt >= 26)
                    {
                        MainActivity.Instance.Window.DecorView.SystemUiVisibility = systemUiVisibilityFlags | systemUiVisibilityFlags2;
                    }
                    else
                    {
                        MainActivity.Instance.Window.DecorView.SystemUiVisibility = systemUiVisibilityFlags;
                    }

                }
            }
        }
    }
}
