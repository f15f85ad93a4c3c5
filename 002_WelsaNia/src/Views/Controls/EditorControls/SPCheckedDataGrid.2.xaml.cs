using WelsaNia.Controls;
using WelsaNia.Resources;
using Xamarin.Forms;

namespace WelsaNia.Views.Controls.EditorControls
{
    public partial class SPCheckedDataGrid
    {
        #region Templates

        /// <summary>
        /// One shared template builds a fresh label per cell; each label reads its text, grid row
        /// and column from the bound cell's DisplayValue, RowIndex and ColumnIndex.
        /// </summary>
        private static readonly DataTemplate CellTemplate = new DataTemplate(() =>
        {
            var label = new SPMLabel
            {
                Padding = new Thickness(0, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            label.SetBinding(Grid.ColumnProperty, "ColumnIndex");
            label.SetBinding(Grid.RowProperty, "RowIndex");
            label.SetBinding(SPMLabel.TextProperty, "DisplayValue");
            // Dynamic resource, so the colour follows later changes to TextColorDark.
            label.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            // Font size binds to Constants.Current rather than the cell, so it ignores the cell's
            // binding context.
            label.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
            return label;
        });

        #endregion
    }
}
