using System.Linq;
using System.Threading.Tasks;
using WelsaNia.Services;
using WelsaNia.Views;

using Xamarin.Forms;

namespace WelsaNia.Extensions
{
    public static class ViewExtension
    {
        /// <summary>
        /// Walks up the Parent chain and returns the nearest BaseContentPage ancestor, or null when
        /// the element is null or has none.
        /// </summary>
        public static BaseContentPage GetParentPage(this VisualElement element)
        {
            if (element != null)
            {
                var parent = element.Parent;
                while (parent != null)
                {
                    // The element itself is never tested; the search starts at its parent.
                    if (parent is BaseContentPage)
                    {
                        return parent as BaseContentPage;
                    }

                    parent = parent.Parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Focuses the first visible, enabled text input (Entry or Editor) inside the view, on the
        /// main thread; with keyboardOpen false the soft keyboard is hidden again. A view without
        /// such an input is left as it is.
        /// </summary>
        public static Task EditorFocus(this View view, bool keyboardOpen = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                var input = FirstInput(view);
                if (input == null)
                    return;

                input.Focus();
                if (!keyboardOpen)
                    DependencyService.Get<IKeyboardState>()?.HideSoftKeyboard();
            });
        }

        private static InputView FirstInput(Element element)
        {
            if (element is InputView input && input.IsVisible && input.IsEnabled)
                return input;

            if (element is VisualElement visual && !visual.IsVisible)
                return null;

            return ((IElementController)element).LogicalChildren
                .Select(FirstInput)
                .FirstOrDefault(x => x != null);
        }
    }
}
