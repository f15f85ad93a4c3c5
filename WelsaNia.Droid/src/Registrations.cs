using WelsaNia.Controls;
using WelsaNia.Droid.Effects;
using WelsaNia.Droid.Renderer;
using WelsaNia.Droid.Services;
using WelsaNia.Views;
using WelsaNia.Views.Controls.BaseControls;
using WelsaNia.Views.Controls.Buttons;
using Xamarin.Forms;

// Platform services that WelsaNia asks for with DependencyService.Get<T>().
[assembly: Dependency(typeof(AppLauncher))]
[assembly: Dependency(typeof(AndroidCookieManager))]
[assembly: Dependency(typeof(KeyboardState))]
[assembly: Dependency(typeof(NotificationDeviceRegistration))]
[assembly: Dependency(typeof(PixelMapHelper))]
[assembly: Dependency(typeof(AndroidStatusBarService))]

// Renderers, each for the Forms type it renders.
[assembly: ExportRenderer(typeof(BaseEntry), typeof(BaseEntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(CustomEditorRenderer))]
[assembly: ExportRenderer(typeof(BaseButton), typeof(CustomSPButtonRenderer))]
[assembly: ExportRenderer(typeof(CheckBox), typeof(CustomCheckBoxRenderer))]
[assembly: ExportRenderer(typeof(CarouselView), typeof(CustomCarouselViewRenderer))]
[assembly: ExportRenderer(typeof(BaseContentPage), typeof(CustomSPMContentPageRenderer))]
[assembly: ExportRenderer(typeof(SPScrollView), typeof(CustomSPMScrollViewRenderer))]
[assembly: ExportRenderer(typeof(SPWebView), typeof(CustomSPWebViewRenderer))]

// The effect WelsaNia resolves as "SPMobile.TransparentSelectableEffect".
[assembly: ResolutionGroupName("SPMobile")]
[assembly: ExportEffect(typeof(AndroidTransparentSelectableEffect), "TransparentSelectableEffect")]
