/*
 * Reacts to a change of the bound selected item. It finds that item's position in the data source
 * and stores it as the selected index. It then scrolls the horizontal strip so the matching child
 * is visible, raises a Value change and re-validates.
 */
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ToggleButton : StackLayout, IEditorControl
    {
        #region Overrides

        private async static void SelectedItem_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ToggleButton control)
            {
                // index trails the loop by one, so index + 1 is the current item's position: a
                // first-item match gives 0 and a third-item match gives 2. If nothing matches,
                // SelectedIndex keeps its old value.
                var index = -1;
                dynamic parentValues = control.DataSource;
                if (parentValues == null)
                    return;

                // dynamic lets any enumerable source be walked, and == is resolved at run time on
                // the actual item types.
                foreach (var pv in parentValues)
                    if (pv == newValue)
                    {
                        control.SelectedIndex = index + 1;
                        break;
                    }

                    else
                        index++;

                if (control.SelectedItem != null)
                    if (control.ToggleScrollView.Content is StackLayout stackLayout && control.SelectedIndex >= 0 && stackLayout.Children.Count >= control.SelectedIndex + 1)
                        if (stackLayout.Children[control.SelectedIndex] is View FocusedView)
                        {
                            // Waits 50 ms before reading the scroll and layout positions.
                            await Task.Delay(50);
                            var xOffset = control.ToggleScrollView.ScrollX;
                            var focusedWidth = FocusedView.Measure(control.ToggleScrollView.Width, control.ToggleScrollView.Height, MeasureFlags.IncludeMargins).Request.Width;
                            var focusedX = FocusedView.X;
                            // A child starting left of the visible area is aligned to the start.
                            // One whose right edge passes the visible width is aligned to the end.
                            // Otherwise nothing scrolls.
                            if (xOffset > focusedX)
                                await control.ToggleScrollView.ScrollToAsync(FocusedView, ScrollToPosition.Start, false);
                            else if (xOffset + control.ShimmerView.Width < focusedX + focusedWidth)
                                await control.ToggleScrollView.ScrollToAsync(FocusedView, ScrollToPosition.End, false);
                        }

                control.OnPropertyChanged("Value");
                control.Validate(true);
            }
        }

        #endregion
    }
}
