/*
 * Supports contact search in this view: pressing search picks the view model's first temporary
 * result when nothing is selected, then starts its Next method on a background task. Editing the
 * search text enables or disables the search button, and a static factory builds label templates
 * for displaying items.
 */
using SPiModel.Models.Base;
using SPMobile.Cards;
using WelsaNia.Controls;
using WelsaNia.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact
{
    #region xaml.cs
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        #region Init
        #region xaml
        #region xaml.cs
        public ContactView()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Each label shows the item's Display value, but its font size binds to FontSize_Micro on
        /// Constants.Current, not on the item.
        /// </summary>
        private static DataTemplate CreateDisplayLabelTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new SPMLabel();
                label.SetBinding(SPMLabel.TextProperty, new Binding("Display"));
                label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
                return label;
            });
        }
        #endregion
        #endregion

        #region Events
        void SearchBar_SearchButtonPressed(System.Object sender, System.EventArgs e)
        {
            try
            {
                // An empty TmpResults or a first entry that is not MCari throws here, and the
                // error is shown in red.
                if (((ContactVm)BindingContext).SelectedTmpResult == null)
                    ((ContactVm)BindingContext).SelectedTmpResult = (MCari)((ContactVm)BindingContext).TmpResults[0];
                Task.Run(((ContactVm)BindingContext).Next);
            }
            catch (Exception ex)
            {
                Tools.ShowMessage(ex.Message, Constants.RED);
            }
        }

        void EntrySearch_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Any non-empty text enables the button, including text made only of spaces.
            SearchBtn.IsEnabled = !(e.NewTextValue == "");
        }
        #endregion
    }
    #endregion
}
