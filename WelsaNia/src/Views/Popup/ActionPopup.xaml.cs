/*
 * Defines a popup view with a title, an optional description, an optional close button and a list
 * of action items, all held as bindable properties the markup can bind to. Items come from the
 * constructor or from Add, which creates the collection on first use. Item clicks run the item's
 * action and then call Tools.Popup.Dismiss unless the item's ClosePopup is false.
 */
using WelsaNia.Controls;
using WelsaNia.Tools;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Popup
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionPopup : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ActionPopup), null, BindingMode.TwoWay);
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(ActionPopup), null, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to true, so the close button shows unless a caller sets it false.
        /// </summary>
        public static readonly BindableProperty CloseButtonIsVisibleProperty = BindableProperty.Create(nameof(CloseButtonIsVisible), typeof(bool), typeof(ActionPopup), true, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to null and binds one way only; Add fills it in when it is still null.
        /// </summary>
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(ObservableCollection<ActionPopupItem>), typeof(ActionPopup), null, BindingMode.OneWay);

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

        public bool CloseButtonIsVisible
        {
            get { return (bool)GetValue(CloseButtonIsVisibleProperty); }
            set { SetValue(CloseButtonIsVisibleProperty, value); }
        }

        public ObservableCollection<ActionPopupItem> DataSource
        {
            get { return (ObservableCollection<ActionPopupItem>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public ActionPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passing no items leaves DataSource null until the first Add call.
        /// </summary>
        public ActionPopup(string title, string description= null, bool closeButtonIsVisible= true, ObservableCollection<ActionPopupItem> items = null)
        {
            InitializeComponent();

            Title = title;
            Description = description;
            CloseButtonIsVisible = closeButtonIsVisible;
            DataSource = items;
        }

        public void Add(string text, Action action)
        {
            // Assigning through the property rather than adding to a local list means bindings see
            // the new collection.
            if (DataSource == null) DataSource = new ObservableCollection<ActionPopupItem>();
            DataSource.Add(new ActionPopupItem(text, action, true));
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            Tools.Popup.Dismiss();
        }

        private void Item_Clicked(object sender, EventArgs e)
        {
            // Any sender or binding context of an unexpected type falls through to a plain
            // dismiss.
            if (sender is SPButton b)
            {
                if (b.BindingContext is ActionPopupItem item)
                {
                    // A null action is skipped, so such an item only closes the popup.
                    item.Action?.Invoke();
                    // When ClosePopup is false, the popup stays open after the action runs.
                    if (item.ClosePopup)
                        Tools.Popup.Dismiss();
                }
                else
                    Tools.Popup.Dismiss();
            }
            else
                Tools.Popup.Dismiss();
        }
    }
}
