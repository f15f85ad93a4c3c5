/*
 * Adds a settable InnerScrollView flag to ScrollView; the timeline sets it to true.
 */
using Xamarin.Forms;

namespace WelsaNia.Controls
{
    public class SPScrollView : ScrollView
    {
        public bool InnerScrollView { get; set; }
    }
}
