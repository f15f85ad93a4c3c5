// Stand-in for Xamarin.Forms.Forms and Xamarin.Forms.ExportRendererAttribute (the Android
// platform assembly Xamarin.Forms.Platform.Android). Init sets Forms up headless through the device
// stand-in, registers the platform's default renderers and then the export attributes of the
// loaded assemblies (renderers, effects, fonts, [Dependency] implementations), and lets the
// device stand-in create renderers for elements (Renderers.Create).
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using DeviceStandIn;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals)
        {
        }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }

            HeadlessForms.Init();

            // The platform's own renderers first; the app's exports below take their place.
            Registrar.Registered.Register(typeof(Entry), typeof(EntryRenderer));
            Registrar.Registered.Register(typeof(Editor), typeof(EditorRenderer));
            Registrar.Registered.Register(typeof(Button), typeof(ButtonRenderer));
            Registrar.Registered.Register(typeof(CheckBox), typeof(CheckBoxRenderer));
            Registrar.Registered.Register(typeof(CarouselView), typeof(CarouselViewRenderer));
            Registrar.Registered.Register(typeof(Page), typeof(PageRenderer));
            Registrar.Registered.Register(typeof(ScrollView), typeof(ScrollViewRenderer));
            Registrar.Registered.Register(typeof(WebView), typeof(WebViewRenderer));

            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportFontAttribute) });
            RegisterDependencies();

            Renderers.Create = RendererFactory.Create;
            IsInitialized = true;
        }

        /// <summary>
        /// Registers the [assembly: Dependency] implementations of the loaded assemblies. DependencyService
        /// looks for them itself only once, at its first use; in a process where Forms was used before
        /// Init (tests), the app's assemblies may not have been loaded then.
        /// </summary>
        static void RegisterDependencies()
        {
            var register = typeof(DependencyService).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                foreach (var attribute in assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(DependencyAttribute)))
                {
                    if (attribute.ConstructorArguments.Count == 1 && attribute.ConstructorArguments[0].Value is Type implementor)
                    {
                        register.MakeGenericMethod(implementor).Invoke(null, null);
                    }
                }
            }
        }
    }
}
