/*
 * Keeps the combo box's selection in step with a value and checks it. SetValue picks the
 * DataSource item that matches the value. Validate fills ValidationErrors when a required, visible
 * box has no value. The tap handler opens a popup whose choice comes back through SetValue and
 * then Validate. The suspendValidate flag is shared state: while it is set, Validate only clears
 * its lists and returns.
 */
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ComboBox : StackLayout, IEditorControl
    {
        public void SetValue(object value)
        {
            // The flag is raised while SelectedItem is assigned, so any Validate call in that time
            // returns early without errors.
            suspendValidate = true;
            if (value != null)
            {
                // A failure for the whole list, such as DataSource not being enumerable, is
                // swallowed and leaves SelectedItem unchanged.
                try
                {
                    var list = DataSource as IEnumerable;
                    foreach (dynamic obj1 in list)
                    {
                        try
                        {
                            // An item of the same type matches by equality; otherwise the item's
                            // ValueMember property is compared as text. With ValueMember "Id" and
                            // value 5, an item whose Id formats as "5" is selected.
                            if (obj1?.GetType() == value.GetType() && object.Equals(obj1, value))
                            {
                                SelectedItem = (dynamic)obj1;
                                break;
                            }
                            else if (obj1?.GetType() != value.GetType() && String.Format("{0}", obj1?.GetType().GetProperty(ValueMember).GetValue(obj1, null)) == String.Format("{0}", value))
                            {
                                SelectedItem = (dynamic)obj1;
                                break;
                            }
                        }
                        catch { }
                    }
                }
                catch { }
            }
            else
            {
                SelectedItem = null;
            }
            // Both catches swallow errors, so the flag is always cleared before SetValue returns.
            suspendValidate = false;
        }

        public void Validate(bool invokeEvent = true)
        {
            // Earlier results are cleared even when validation is suspended.
            ValidationErrors = null;
            ValidationWarnings = null;
            if (suspendValidate)
                return;
            // A missing required value sets the error and skips the Validating event.
            if (Required && Visible && Value == null)
            {
                ValidationErrors = new List<string> { StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
                return;
            }
            if (invokeEvent)
                Validating?.Invoke(this, Value);
        }
        private void Combobox_Click(object sender, EventArgs e)
        {
            if (!Enabled || ReadOnly) return;

            // The popup is as wide as the smallest of 80% of the screen, 600, and the screen width
            // minus 40. For a width of 400 that gives min(320, 360) = 320. A trailing "*" is cut
            // from the caption.
            var popup = new ComboBoxPopupView()
            {
                WidthRequest = Math.Min(DeviceDisplayInfo.Current.Width * 0.8, Math.Min(600, DeviceDisplayInfo.Current.Width - 40)),
                HeightRequest = Math.Min(DeviceDisplayInfo.Current.Height * 0.3, Math.Min(800, DeviceDisplayInfo.Current.Height - 120)),
                Caption = !String.IsNullOrEmpty(Caption) && Caption.EndsWith("*") ? Caption.Substring(0, Caption.Length - 1) : Caption
            };
            // A choice in the popup is applied and then validated with the event raised.
            popup.SelectedItemChanged += (item) =>
            {
                SetValue(item);
                Validate(true);
            };
            PopupOptions options = new PopupOptions
            {
                StaysOpen = true
            };
            Tools.Popup.ShowPopup(popup, Tools.Popup.PopupMode.Center, options);
            popup.DisplayMember = DisplayMember;
            popup.DataSource = DataSource;
            popup.SelectItem(SelectedItem, true, true);
        }
        private void Clear_Clicked(object sender, EventArgs e)
        {
            if (!Enabled || ReadOnly) return;
            SelectedItem = null;
            Validate();
        }

        private void Info_Click(object sender, EventArgs e)
        {
            // Nothing is shown without help text; otherwise it appears in a popup aligned below
            // the tapped view.
            if (String.IsNullOrEmpty(HelpText)) return;
            ContentView content = new ContentView();
            content.Padding = 4;
            content.Content = new SPMLabel
            {
                Text = HelpText,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(Constants.Current.TextColorDark),
                FontSize = Constants.Current.FontSize_Normal
            };
            Tools.Popup.ShowPopup(content, sender as View, RelativePosition.AlignBottom);
        }
    }
}
