/*
 * A popup view that shows a title, an optional description and a list of items, each with a
 * switch. Flipping a switch copies its state onto the bound item and raises ItemToggled with the
 * item and the current toggled and untoggled lists. Pressing close raises TogglePopup_Closed with
 * the same two lists and then dismisses the popup. Both lists are worked out from DataSource each
 * time they are read, so they always match the items' IsToggled values at that moment.
 */
using WelsaNia.Views.Controls.EditorControls;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TogglePopup : ContentView
    {
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public ObservableCollection<TogglePopupItem> DataSource
        {
            get { return (ObservableCollection<TogglePopupItem>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Built afresh on every read by filtering DataSource on IsToggled. A null DataSource gives
        /// an empty collection. Adding to or removing from the result leaves DataSource unchanged.
        /// </summary>
        public ObservableCollection<TogglePopupItem> SelectedItems { get => new ObservableCollection<TogglePopupItem>((DataSource ?? new ObservableCollection<TogglePopupItem>()).Where(x => x.IsToggled)); }
        public ObservableCollection<TogglePopupItem> UnSelectedItems { get => new ObservableCollection<TogglePopupItem>((DataSource ?? new ObservableCollection<TogglePopupItem>()).Where(x => !x.IsToggled)); }

        /// <summary>
        /// Handlers receive the changed item plus both lists, computed at the moment the event is
        /// raised.
        /// </summary>
        public delegate void ItemToggled_EventHandler(TogglePopupItem item, ObservableCollection<TogglePopupItem> toggledItems, ObservableCollection<TogglePopupItem> untoggledItems);
        public event ItemToggled_EventHandler ItemToggled;

        public delegate void TogglePopup_Closed_EventHandler(ObservableCollection<TogglePopupItem> toggledItems, ObservableCollection<TogglePopupItem> untoggledItems);
        public event TogglePopup_Closed_EventHandler TogglePopup_Closed;


        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TogglePopup), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(TogglePopup), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(ObservableCollection<TogglePopupItem>), typeof(TogglePopup), defaultValue: null,defaultBindingMode: BindingMode.OneWay);
        /// <summary>
        /// InitializeComponent runs before the properties are set, so the XAML bindings exist when
        /// the values arrive.
        /// </summary>
        public TogglePopup(string title, string description = null, ObservableCollection<TogglePopupItem> items = null)
        {
            InitializeComponent();
            Title = title;
            Description = description;
            DataSource = items;
        }

        void Close_Clicked(object sender, System.EventArgs e)
        {
            // The event fires before the dismiss call, so handlers see the final lists while the
            // popup is still shown.
            TogglePopup_Closed?.Invoke(SelectedItems, UnSelectedItems);
            Tools.Popup.Dismiss();
        }

        void SwitchButton_Validating(IEditorControl sender, object value)
        {
            // Other senders, or a switch whose BindingContext is not a TogglePopupItem, are
            // ignored and raise no event.
            if (sender is SwitchButton swc && swc.BindingContext is TogglePopupItem Item)
            {
                // IsToggled is bound one way, so the item learns the switch's new state here.
                Item.IsToggled = swc.IsToggled;
                // Raised after IsToggled is updated, so the item already sits in the right list.
                // For example, turning on one of three unset items gives lists of one and two.
                ItemToggled?.Invoke(Item, SelectedItems, UnSelectedItems);
            }
        }
    }
}
