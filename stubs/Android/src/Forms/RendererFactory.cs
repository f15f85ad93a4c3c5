// Stand-in for the part of Xamarin.Forms.Platform.Android that gives each shown element its
// renderer: the renderer registered for the element's type (Registrar) is made once per element
// with the activity as context, given the element (so OnElementChanged runs), and put into the
// activity's content view, which attaches it to the window. The device stand-in gets the
// renderer's native control (or the renderer itself when it has none) through Renderers.Create.
using System.Runtime.CompilerServices;
using Android.App;
using Android.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    using AView = global::Android.Views.View;

    internal interface INativeControlHolder
    {
        AView NativeControl { get; }
    }

    internal static class RendererFactory
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static object Create(VisualElement element)
        {
            if (element == null)
            {
                return null;
            }

            if (!renderers.TryGetValue(element, out var renderer))
            {
                renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, Forms.Context);
                if (renderer == null)
                {
                    return null;
                }

                renderers.Add(element, renderer);
                renderer.SetElement(element);

                if (Forms.Context is Activity activity && renderer.View.Parent == null
                    && activity.Window.FindViewById(global::Android.Resource.Id.Content) is ViewGroup content)
                {
                    content.AddView(renderer.View);
                }
            }

            return (renderer as INativeControlHolder)?.NativeControl ?? renderer.View;
        }
    }
}
