// Stand-in for the link between a Xamarin.Forms element and its Android renderer, for the one kind
// of element whose renderer matters here: a web view. The Android stand-in's Forms.Init sets
// Renderers.Create; it creates the app's registered renderer and returns its native view, which
// shows a WebPage and implements IWebPageHost.
using System;
using Xamarin.Forms;

namespace DeviceStandIn
{
    /// <summary>What the text screen needs from a native web view.</summary>
    public interface IWebPageHost
    {
        /// <summary>The page shown now; null while nothing is loaded.</summary>
        WebPage Page { get; }

        /// <summary>Submits the page's form with this index (as a click on its submit button would).</summary>
        void Submit(int formIndex);

        /// <summary>Clicks the page's link: its calls run (the task ends when they have), then its address loads.</summary>
        System.Threading.Tasks.Task Open(WebLink link);
    }

    public static class Renderers
    {
        /// <summary>Creates the renderer for the element and returns its native view (asked once per element).</summary>
        public static Func<VisualElement, object> Create;
    }
}
