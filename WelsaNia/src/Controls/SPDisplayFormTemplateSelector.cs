/*
 * Picks the view template for each DataFieldDisplay by its field's type. Chart fields get
 * ChartTemplate, picture-box fields get PictureBoxTemplate, and every other type gets
 * LabelValueTemplate.
 */
using System;
using Xamarin.Forms;
using NorbeRio;


namespace WelsaNia.Controls
{
    public class SPDisplayFormTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LabelValueTemplate { get; set; }
        public DataTemplate ChartTemplate { get; set; }
        public DataTemplate PictureBoxTemplate { get; set; }


        /// <summary>
        /// The templates are returned exactly as they were assigned, so a template left unset comes
        /// back as null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            DataFieldDisplay field = item as DataFieldDisplay;

            if (field.Field.Type == DataField.FieldType.Chart)
            {
                return ChartTemplate;
            }
            else if (field.Field.Type == DataField.FieldType.Picturebox)
            {
                return PictureBoxTemplate;
            }
            else
                return LabelValueTemplate;
        }
    }
}
