/*
 * Styles one chat message by the string parameter: its alignment and text color depend on whether
 * an admin sent it. It can also report whether the message is first or last in the currently
 * selected subject's message list. The position checks read the shared view-model locator on every
 * call, so MessagesContent and its SelectedSubject must be set before these bindings are
 * evaluated. Unmatched cases return the default of the target type, such as false for bool.
 */
using System;
using System.Globalization;
using NorbeRio.MessageExchange;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class MessageStyleConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MessageExchangeDetailDisplay messageExchangeDetail && parameter is string valueName)
            {
                switch (valueName)
                {
                    case "HorizontalOptions":
                        // Admin messages are aligned to the start, and the user's own messages are
                        // aligned to the end.
                        if (messageExchangeDetail.IsFromAdmin) return LayoutOptions.Start;
                        return LayoutOptions.End;
                    case "TextColor":
                        if (messageExchangeDetail.IsFromAdmin) return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.PrimaryColor);
                        return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.TextColorDark);
                    case "IsFirstItem":
                        // IndexOf returns -1 for a message not in the list, so such a message is
                        // never first and is reported as not first.
                        if (ViewModel.ViewModelLocator.Current.MessagesContent.SelectedSubject.Messages.IndexOf(messageExchangeDetail) == 0) return true;
                        return false;
                    case "IsNotFirstItem":
                        if (ViewModel.ViewModelLocator.Current.MessagesContent.SelectedSubject.Messages.IndexOf(messageExchangeDetail) != 0) return true;
                        return false;
                    case "IsLastItem":
                        // Example: 5 messages put the last at index 4 = 5 - 1, which is true. In
                        // an empty list, IndexOf gives -1 and Count - 1 is also -1, so the result
                        // is true.
                        if ((ViewModel.ViewModelLocator.Current.MessagesContent.SelectedSubject.Messages.Count - 1) == ViewModel.ViewModelLocator.Current.MessagesContent.SelectedSubject.Messages.IndexOf(messageExchangeDetail)) return true;
                        return false;
                    case "IsNotLastItem":
                        if ((ViewModel.ViewModelLocator.Current.MessagesContent.SelectedSubject.Messages.Count - 1) != ViewModel.ViewModelLocator.Current.MessagesContent.SelectedSubject.Messages.IndexOf(messageExchangeDetail)) return true;
                        return false;
                }
            }

            // Returning default(T) for value types such as bool, LayoutOptions or Color keeps the
            // binding from receiving null for a struct property.
            if (targetType.IsValueType) return Activator.CreateInstance(targetType);
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
