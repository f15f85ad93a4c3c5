/*
 * Styles one entry of the message-subject list by the string parameter. Subjects with a
 * notification are shown in bold. Each subject except the first gets a top margin of -1, so
 * neighbouring rows overlap by one unit. The first-item check reads the PostBox subject list from
 * the shared view-model locator, which must be populated. Unknown parameters return the target
 * type's default value, or null.
 */
using System;
using System.Globalization;
using NorbeRio.MessageExchange;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class MessageSubjectStyleConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var messageExchangeDetail = value as MessageExchangeDisplay;
            if (parameter is string valueName)
            {
                switch (valueName)
                {
                    case "FontAttributes":
                        // A null or non-subject value is treated as having no notification and
                        // gets normal weight.
                        if (messageExchangeDetail != null && messageExchangeDetail.HasNotification) return FontAttributes.Bold;
                        return FontAttributes.None;
                    case "Margin":
                        if (messageExchangeDetail != null && ViewModel.ViewModelLocator.Current.MessagesContent.PostBox.MessageSubjects.IndexOf(messageExchangeDetail) == 0) return new Thickness(0);
                        // Null values, items not in the list (IndexOf -1) and every later item all
                        // get the -1 top offset.
                        return new Thickness(0, -1, 0, 0);
                }
            }

            if (targetType.IsValueType) return Activator.CreateInstance(targetType);
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
