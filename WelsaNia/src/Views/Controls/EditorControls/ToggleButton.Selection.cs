/*
 * Handles selection, validation and clicks for an editor control built from a list of toggle
 * items. SetValue finds the DataSource item matching a given value, and Validate checks for a
 * required selection and raises Validating. One click handler selects the tapped item, and the
 * other shows HelpText in a popup. SetValue holds suspendValidate while it works, so any Validate
 * call made in that time clears its results and returns early.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Locales;
using WelsaNia.Controls;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ToggleButton : StackLayout, IEditorControl
    {
        public void SetValue(object value)
        {
            suspendValidate = true;
            try
            {
                // Errors from a non-enumerable DataSource are swallowed by the outer catch. Errors
                // for a single item are swallowed by the inner catch, and a null value fails every
                // check there, so nothing is selected.
                foreach (dynamic item in (dynamic)DataSource)
                {
                    try
                    {
                        // An item of the same type as the value is matched by value equality.
                        if (item?.GetType() == value.GetType() && object.Equals(item, value))
                        {
                            SelectedItem = item;
                            break;
                        }

                        // Items of another type match when the ValueMember property, formatted as
                        // text, equals the value's text; e.g. an item whose property holds 3
                        // matches the int value 3, since "3" == "3".
                        if (item?.GetType() != value.GetType() && $"{item?.GetType().GetProperty(ValueMember).GetValue(item, null)}" == $"{value}")
                        {
                            SelectedItem = item;
                            break;
                        }
                    } 
                    catch { }
                }
            } catch { }
            // This is reached even after an error, because both catches swallow exceptions.
            suspendValidate = false;
        }

        public void Validate(bool invokeEvent = true)
        {

            // Results are cleared before the suspend check, so a suspended call leaves the control
            // with no errors or warnings.
            ValidationErrors = null;
            ValidationWarnings = null;

            if (suspendValidate)
            {
                return;
            }

            // A missing selection only counts as an error when the control is both required and
            // visible, and it returns before Validating is raised.
            if (Required && Visible && SelectedItem == null)
            {
                ValidationErrors = new List<string>() { StringLocator.Current.T("Andere.Validierung.AngabeErforderlich") };
                return;
            }

            if (invokeEvent)
            {
                Validating?.Invoke(this, Value);
            }
        }

        private void Info_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(HelpText))
            {
                return;
            }

            var content = new Xamarin.Forms.ContentView()
            {
                Padding = 4,
                Content = new SPMLabel()
                {
                    Text = HelpText,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex(Constants.Current.TextColorDark),
                    FontSize = Constants.Current.FontSize_Normal
                }
            };

            Tools.Popup.ShowPopup(content, sender as View, Syncfusion.XForms.PopupLayout.RelativePosition.AlignBottom);
        }

        private void ToggleItem_Clicked(object sender, EventArgs e)
        {
            if ((sender as SPButton) is { } btn)
            {
                // The button's BindingContext is the data item it stands for.
                var item = btn.BindingContext;

                if (item != null)
                {
                    SelectedItem = item;
                    // The notice names DataSource rather than SelectedItem, so bindings on the
                    // item list are evaluated again with the new selection.
                    OnPropertyChanged(nameof(DataSource));
                }

            }
        }
    }
}
