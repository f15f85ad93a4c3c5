/*
 * Launcher activity shown with the splash theme. It forwards straight to MainActivity and copies
 * any intent extras, so MainActivity receives whatever the splash was launched with.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;

namespace WelsaNia.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack, so pressing back from MainActivity does
    /// not return to it.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Icon = "@mipmap/icon", Theme = "@style/splashscreen", ResizeableActivity = false)]
    public class SplashActivity : AppCompatActivity
    {
        public override void OnCreate(Android.OS.Bundle savedInstanceState, Android.OS.PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
        }

        protected override void OnResume()
        {
            base.OnResume();

            Intent mainActivity = new Intent(this, typeof(MainActivity));

            // Extras are copied only when present; a plain launch starts MainActivity with none.
            if (this.Intent.Extras != null)
            {
                mainActivity.PutExtras(this.Intent.Extras);
            }

            StartActivity(mainActivity);
        }
    }
}
