/*
 * Editor renderer that paints the native text field with the app's configured background colour
 * and copies the Forms Placeholder and PlaceholderColor onto the native hint. The hint is set when
 * the first element arrives, updated on property changes, and checked again on every layout pass.
 * The _editor field holds that first element and is used by both handlers.
 */
using Android.Content;
using Android.Graphics.Drawables;
using WelsaNia.Droid.Renderer;
using WelsaNia.Resources;
using WelsaNia.Views.Controls.BaseControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelsaNia.Droid.Renderer
{
    public class CustomEditorRenderer : EditorRenderer
    {
        private Editor _editor;
        public CustomEditorRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Any exception during setup is swallowed, so a failure leaves the editor with the
            // default look instead of propagating.
            try
            {
                // Runs only on first attachment, when there is no previous element, so the
                // background and the layout handler are installed once.
                if (e.OldElement == null && Control != null)
                {
                    var shape = new GradientDrawable();
                    shape.SetColor(Xamarin.Forms.Color.FromHex(Constants.Current.BackgroundColor).ToAndroid());
                    Control.SetBackground(shape);

                    // The handler reads _editor, which is assigned further down in this same call
                    // when a new element is present.
                    Control.LayoutChange += (o, args) =>
                    {
                        //http://forums.xamarin.com/discussion/5321/texteditor-placeholder-on-android
                        if (Control.Hint != _editor.Placeholder)
                        {
                            Control.Hint = _editor.Placeholder;
                            Control.SetHintTextColor(_editor.PlaceholderColor.ToAndroid());
                        }
                    };

                }

                // _editor is set only while it is null, so the first element is the one tracked
                // for the renderer's lifetime.
                if (e.NewElement != null && _editor == null)
                {
                    _editor = e.NewElement;

                    //http://forums.xamarin.com/discussion/5321/texteditor-placeholder-on-android
                    Control.Hint = _editor.Placeholder;
                    Control.SetHintTextColor(_editor.PlaceholderColor.ToAndroid());

                    _editor.PropertyChanged += (o, args) =>
                    {
                        //http://forums.xamarin.com/discussion/5321/texteditor-placeholder-on-android
                        if (args.PropertyName == "Placeholder")
                        {
                            Control.Hint = _editor.Placeholder;
                        }
                        else if (args.PropertyName == "PlaceholderColor")
                        {
                            Control.SetHintTextColor(_editor.PlaceholderColor.ToAndroid());
                        }
                    };

                }
            }
            catch
            {

            }
        }

    }
}
