/*
 * Entry that follows theme colors and, when IsPassword toggles, restores the cursor that jumps
 * back to zero, using one field shared by two branches of its property-change handler.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Controls.BaseControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseEntry : Entry
    {
        /// <summary>
        /// Cursor position saved when IsPassword changes; null means nothing is waiting to be
        /// restored.
        /// </summary>
        private int? cursorPositionBeforePasswordChanged = null;

        public BaseEntry()
        {
            InitializeComponent();

            this.SetDynamicResource(TextColorProperty, "TextColorDark");
            this.SetDynamicResource(PlaceholderColorProperty, "PlaceholderColor");

            /// <note>
            /// Cursor position was being reset to the start of the text when IsPassword property was changed.
            /// Solution:
            ///  - Restore old position. Use thread to return control to Xamarin Forms.
            /// </note>
            base.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                // A position of 0 is not saved, since there would be nothing to restore.
                if (e.PropertyName == "IsPassword" && CursorPosition > 0)
                    cursorPositionBeforePasswordChanged = CursorPosition;

                // Example: cursor at 5, IsPassword flips, cursor drops to 0; this branch restores
                // 5 and clears the field so the restore runs only once.
                if (e.PropertyName == "CursorPosition" && CursorPosition == 0 && cursorPositionBeforePasswordChanged != null && cursorPositionBeforePasswordChanged > 0)
                {
                    int newCursorPosition = cursorPositionBeforePasswordChanged.Value;
                    cursorPositionBeforePasswordChanged = null;
                    Task.Factory.StartNew(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            CursorPosition = newCursorPosition;
                        });
                    });
                }
            };
        }
    }
}
