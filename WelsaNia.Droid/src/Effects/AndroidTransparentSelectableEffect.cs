/*
 * Gives the attached Android control the theme's selectable-item background, so touches show the
 * platform's standard press feedback.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using WelsaNia.Droid.Effects;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Effects
{
    public class AndroidTransparentSelectableEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                TypedValue outValue = new TypedValue();
                // The attribute is resolved against the application's theme rather than the
                // control's own context, and any exception from resolving or applying it is
                // swallowed so attaching never throws.
                Android.App.Application.Context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                Control.SetBackgroundResource(outValue.ResourceId);
            }
            catch
            {
                // ignored
            }
        }

        protected override void OnDetached()
        { }
    }
}
