using WelsaNia.Controls;

using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class ToggleButton : StackLayout, IEditorControl
    {
        /// <summary>
        /// Each generated button finds its ToggleButton through FindAncestor bindings, so they
        /// resolve only once the button sits inside this control's visual tree.
        /// </summary>
        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemButton = new SPButton();
                itemButton.SetValue(Layout.PaddingProperty, new Thickness(0.0));
                itemButton.SetBinding(SPButton.TextProperty, "DisplayText");
                // Every button shares one click handler, which tells them apart by the tapped
                // button.
                itemButton.Clicked += ToggleItem_Clicked;

                var enabledBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindTemplateResource("AllTrueConverter")
                };
                // A button is enabled only when both Enabled is true and ReadOnly, inverted, is
                // true, so the control must be enabled and editable.
                enabledBinding.Bindings.Add(new Binding("Enabled",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                enabledBinding.Bindings.Add(new Binding("ReadOnly",
                    converter: (IValueConverter)FindTemplateResource("InverseBooleanConverter"),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                itemButton.SetBinding(SPButton.IsEnabledProperty, enabledBinding);

                var colorBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindTemplateResource("ToggleButtonConverter"),
                    ConverterParameter = "BackgroundColor"
                };
                // The button's own BindingContext is the choice it shows; the converter compares
                // it with the control's SelectedItem to pick the colour for the chosen or unchosen
                // state.
                colorBinding.Bindings.Add(new Binding("BindingContext", source: RelativeBindingSource.Self));
                colorBinding.Bindings.Add(new Binding("SelectedItem",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                itemButton.SetBinding(SPButton.ColorProperty, colorBinding);

                var textColorBinding = new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindTemplateResource("ToggleButtonConverter"),
                    ConverterParameter = "TextColor"
                };
                textColorBinding.Bindings.Add(new Binding("BindingContext", source: RelativeBindingSource.Self));
                textColorBinding.Bindings.Add(new Binding("SelectedItem",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ToggleButton))));
                itemButton.SetBinding(SPButton.TextColorProperty, textColorBinding);

                return itemButton;
            });
        }

        /// <summary>
        /// Looks in this control's own resources first and then in the application's, returning
        /// null when neither has the key, so a missing converter would then be set to null.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
