/*
 * Button with a bindable IgnoreFocus flag and press and release events that fire only through the
 * public Raise_OnDown and Raise_OnUp methods.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseButton : Button
    {
        public BaseButton()
        {
            InitializeComponent();
        }

        #region IgnoreFocus
        /// <summary>
        /// Defaults to false and has no change callback, so nothing in this class reacts when it is
        /// set.
        /// </summary>
        public static readonly BindableProperty IgnoreFocusProperty =
          BindableProperty.Create("IgnoreFocus", typeof(bool), typeof(BaseButton),
                                   false, propertyChanged: null);

        public bool IgnoreFocus
        {
            get { return (bool)GetValue(IgnoreFocusProperty); }
            set { SetValue(IgnoreFocusProperty, value); }
        }
        #endregion

        public event EventHandler OnDown;
        public event EventHandler OnUp;

        public void Raise_OnDown()
        {
            // The null-conditional call skips raising when no handler is attached.
            OnDown?.Invoke(this, new EventArgs());
        }
        public void Raise_OnUp()
        {
            OnUp?.Invoke(this, new EventArgs());
        }
    }
}
