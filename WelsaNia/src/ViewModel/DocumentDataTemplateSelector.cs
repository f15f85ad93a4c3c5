/*
 * Picks the row template for a DocumentItem: a non-empty GroupLabel gives the group header,
 * otherwise a positive StorageFileId gives a document row, and anything else gets the empty
 * template.
 */
using Xamarin.Forms;

namespace WelsaNia.ViewModel
{
    public class DocumentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GroupTemplate { get; set; }
		public DataTemplate DocumentTemplate { get; set; }
		public DataTemplate EmptyTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Any other item type throws InvalidCastException here.
			var rowData = ((DocumentItem)item);

            if (!string.IsNullOrEmpty(rowData.GroupLabel))
            {
                return GroupTemplate;
            }
			else if (rowData.StorageFileId > 0)
			{
				return DocumentTemplate;
			}
			else
			{
				return EmptyTemplate;
			}
		}
    }
}
