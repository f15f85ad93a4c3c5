/*
 * Backs a popup for picking one item from a list, with Caption, DataSource, DisplayMember and
 * SelectedItem stored as bindable properties. Tapping a row's Grid closes the popup if that row is
 * already selected, or otherwise moves SelectedItem to the row's binding context. A ListView item
 * tap raises SelectedItemChanged with the current SelectedItem and then closes the popup.
 * SelectItem lets calling code set the selection and optionally scroll to it.
 */
using System;

using WelsaNia.Resources;
using WelsaNia.Tools;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.EditorControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComboBoxPopupView : ContentView
    {
        #region Fields

        private bool ignoreSelectionChangedEvent;

        #endregion

        #region Bindable-Properties

        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create(
                "Caption",
                typeof(string),
                typeof(ComboBoxPopupView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// TwoWay by default, so a bound source also receives values assigned here.
        /// </summary>
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(
                "DataSource",
                typeof(object),
                typeof(ComboBoxPopupView),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay);

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public static readonly BindableProperty DisplayMemberProperty =
            BindableProperty.Create(
                "DisplayMember",
                typeof(string),
                typeof(ComboBoxPopupView),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: DisplayMember_PropertyChanged);

        /// <summary>
        /// Raising a change notice for DataSource makes bindings on it re-read the value, so a new
        /// DisplayMember takes effect without replacing the data source.
        /// </summary>
        private static void DisplayMember_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ComboBoxPopupView view)
            {
                view.OnPropertyChanged("DataSource");
            }
        }

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public delegate void SelectedItemChanged_EventHandler(object item);

        public event SelectedItemChanged_EventHandler SelectedItemChanged;

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(
                "SelectedItem",
                typeof(object),
                typeof(ComboBoxPopupView),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay);

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion

        #region Constructors

        public ComboBoxPopupView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Keeps the ignoreSelectionChangedEvent argument in the field only while the assignment
        /// and scroll run, then resets it to false, so it does not affect later changes.
        /// </summary>
        public void SelectItem(object item, bool ignoreSelectionChangedEvent, bool scrollTo)
        {
            this.ignoreSelectionChangedEvent = ignoreSelectionChangedEvent;

            SelectedItem = item;
            // Scrolls to SelectedItem as it stands after the assignment, placing the row at the
            // top without animation.
            if (scrollTo) ComboBoxListView.ScrollTo(SelectedItem, ScrollToPosition.Start, false);

            this.ignoreSelectionChangedEvent = false;
        }

        private void ItemSelected()
        {
            // Subscribers are notified before Tools.Popup.Dismiss is called.
            SelectedItemChanged?.Invoke(SelectedItem);

            Tools.Popup.Dismiss();
        }

        #endregion

        #region Event Handlers

        private void Item_Clicked(object sender, EventArgs e)
        {
            if (sender is Grid grid && grid != null)
            {
                // Both sides are typed object, so == compares references; an equal but distinct
                // copy counts as a different row. Tapping the current row closes the popup and
                // leaves the selection as it is.
                if (SelectedItem == grid.BindingContext)
                {
                    Tools.Popup.Dismiss();
                    return;
                }

                // This path only changes SelectedItem; it neither raises SelectedItemChanged nor
                // closes the popup.
                SelectedItem = grid.BindingContext;
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            Tools.Popup.Dismiss();
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Reports whatever SelectedItem holds at this moment, not e.Item.
            ItemSelected();
        }

        #endregion
    }
}
