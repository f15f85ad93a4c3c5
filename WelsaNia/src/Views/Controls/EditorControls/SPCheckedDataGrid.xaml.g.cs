using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelsaNia.Views.Controls.EditorControls {
    public partial class SPCheckedDataGrid : StackLayout, IEditorControl {
        private sealed partial class CheckBoxTemplate {
            // The chain of ancestors, nearest first, searched for static resources.
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                var checkBox = new SfCheckBox();
                checkBox.SetBinding(Grid.ColumnProperty, "ColumnIndex");
                checkBox.SetBinding(Grid.RowProperty, "RowIndex");
                checkBox.SetBinding(Grid.RowSpanProperty, "CheckBoxRowSpan");
                checkBox.SetDynamicResource(Syncfusion.XForms.Buttons.ToggleButton.CheckedColorProperty, "PrimaryColor");
                checkBox.SetDynamicResource(Syncfusion.XForms.Buttons.ToggleButton.UncheckedColorProperty, "DarkSeparatorColor");
                checkBox.SetValue(VisualElement.InputTransparentProperty, true);
                checkBox.SetValue(SfCheckBox.CornerRadiusProperty, 2d);
                checkBox.SetValue(VisualElement.HeightRequestProperty, 40d);
                checkBox.SetValue(VisualElement.WidthRequestProperty, 40d);
                checkBox.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                checkBox.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
                checkBox.SetBinding(Syncfusion.XForms.Buttons.ToggleButton.IsCheckedProperty, new Binding("Row.IsChecked", BindingMode.TwoWay));

                var disabledStyleTrigger = new DataTrigger(typeof(SfCheckBox)) {
                    Value = "True",
                    Binding = new MultiBinding {
                        Converter = (IMultiValueConverter)FindStaticResource("AllTrueConverter"),
                        Bindings = {
                            new Binding("DisabledStyle", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))),
                            new Binding("IsChecked", converter: (IValueConverter)FindStaticResource("InverseBooleanConverter"), source: RelativeBindingSource.Self)
                        }
                    },
                    Setters = {
                        new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.CheckedColorProperty, Value = new DynamicResource("LightSeparatorColor") },
                        new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.UncheckedColorProperty, Value = new DynamicResource("LightSeparatorColor") }
                    }
                };
                checkBox.Triggers.Add(disabledStyleTrigger);

                var notEditableTrigger = new DataTrigger(typeof(SfCheckBox)) {
                    Value = "True",
                    Binding = new MultiBinding {
                        Converter = (IMultiValueConverter)FindStaticResource("AnyTrueConverter"),
                        Bindings = {
                            new Binding("Enabled", converter: (IValueConverter)FindStaticResource("InverseBooleanConverter"), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid))),
                            new Binding("ReadOnly", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(SPCheckedDataGrid)))
                        }
                    },
                    Setters = {
                        new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.CheckedColorProperty, Value = new DynamicResource("LightSeparatorColor") },
                        new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.UncheckedColorProperty, Value = new DynamicResource("LightSeparatorColor") }
                    }
                };
                checkBox.Triggers.Add(notEditableTrigger);

                return checkBox;
            }

            private object FindStaticResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                object applicationValue = null;
                Application.Current?.Resources?.TryGetValue(key, out applicationValue);
                return applicationValue;
            }
        }
    }
}
