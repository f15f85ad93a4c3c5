/*
 * Answers keyboard questions for shared code: whether the input method is accepting text, whether
 * a permanent menu key exists, how to hide the soft keyboard, and the keyboard height in dp. The
 * InputMethodManager is cached in a field and fetched again when it is null or its native handle
 * is gone. Height comes from comparing the full window or display height with the bottom of the
 * current activity's visible frame.
 */
using Android.Content;
using Android.Views.InputMethods;
using Android.Views;
using Plugin.CurrentActivity;
using WelsaNia.Services;
using System;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace WelsaNia.Droid.Services
{
    public class KeyboardState : IKeyboardState
    {
        InputMethodManager inputMethodManager;

        public KeyboardState()
        {
            GetInputMethodManager();
        }

        public bool IsSoftKeyboardShow()
        {
            try
            {
                // A disposed cached manager throws ObjectDisposedException. The fallback fetches a
                // fresh one and asks again.
                return inputMethodManager.IsAcceptingText;
            }
            catch (ObjectDisposedException)
            {
                return GetInputMethodManager().IsAcceptingText;
            }
        }


        public InputMethodManager GetInputMethodManager()
        {
            // A zero Handle means the Java peer has been released, so the cached wrapper is
            // replaced.
            if (inputMethodManager == null || inputMethodManager.Handle == IntPtr.Zero)
            {
                inputMethodManager = (InputMethodManager)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.InputMethodService);
            }
            return inputMethodManager;
        }

        public bool HasPhysicalButton()
        {
            return global::Android.Views.ViewConfiguration.Get(global::Android.App.Application.Context).HasPermanentMenuKey;
        }

        public void HideSoftKeyboard()
        {
            // Uses the cached manager field as it stands, without the refresh done in
            // GetInputMethodManager.
            inputMethodManager.HideSoftInputFromWindow(MainActivity.Instance.Window.DecorView.WindowToken, HideSoftInputFlags.None);
            MainActivity.Instance.Window.DecorView.ClearFocus();
        }

        public double KeyboardHeight()
        {
            return CalculateKeyboardHeight();
        }

        float CalculateKeyboardHeight()
        {
            Point size = new Point();
            // API 30 and later read the current window bounds. Older versions read the real
            // display size, which includes the system bars.
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                var metrics = CrossCurrentActivity.Current.Activity.WindowManager.CurrentWindowMetrics;
                size.X = metrics.Bounds.Width();
                size.Y = metrics.Bounds.Height();
            }
            else
            {
                CrossCurrentActivity.Current.Activity.WindowManager.DefaultDisplay.GetRealSize(size);
            }

            // size.Y contains screen height including keyboard height
            // get screen visible height using below code
            Rect r = new Rect();
            CrossCurrentActivity.Current.Activity.Window.FindViewById(global::Android.Resource.Id.Content).GetWindowVisibleDisplayFrame(r);

            // Counts the pixels from the visible frame's bottom to the screen's bottom. For
            // example, a 2400 px screen with the visible bottom at 1500 px gives 900 px. Any area
            // below the content, such as a navigation bar, is included.
            int visibleHeight = size.Y - r.Bottom;

            var realKeyboardHeightDp = ConvertPixelsToDp(visibleHeight);

            return realKeyboardHeightDp;
        }
        float ConvertPixelsToDp(int px)
        {
            Android.Content.Res.Resources resources = CrossCurrentActivity.Current.Activity.Resources;
            var displayMetrics = resources.DisplayMetrics;
            // dp = px / (dpi / 160). For example, 900 px at 480 dpi is 900 / 3 = 300 dp.
            float dp = px / ((int)displayMetrics.DensityDpi / 160f);

            return dp;
        }
    }
}
