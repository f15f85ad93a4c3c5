// Stand-in for Android.Widget (Mono.Android): TextView, EditText and Button, the native controls
// behind Forms' Entry, Editor and Button renderers. They keep their text, hint and sizes.
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public string Hint { get; set; }

        public Color HintTextColor { get; private set; }

        public int MinHeight { get; private set; }

        public int MinWidth { get; private set; }

        public void SetHintTextColor(Color color) => HintTextColor = color;

        public void SetMinHeight(int minPixels) => MinHeight = minPixels;

        public void SetMinWidth(int minPixels) => MinWidth = minPixels;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }
}
