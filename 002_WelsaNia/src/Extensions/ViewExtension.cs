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
    }
}
