/*
 * Maps one document-transfer display item to a value chosen by the string binding parameter. The
 * parameter can be its status icon, its title line, its localized status text, its status color or
 * whether it may be deleted. The item's Status drives the icon, the color and the delete flag
 * through parallel switches, so a new status value must be added to each of them. Any other value
 * or parameter type, or an unrecognised parameter name, yields null, and the binding is one-way
 * only.
 */
using System;
using System.Globalization;
using NorbeRio.DocumentTransfer;
using Xamarin.Forms;

namespace WelsaNia.Converter
{
    public class DocumentTransferStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DocumentTransferDisplay documentTransfer && parameter is string valueName)
            {
                // The parameter name is matched exactly and is case-sensitive, so "icon" or a
                // misspelled key falls out of the switch and reaches the final return null.
                switch (valueName)
                {
                    case "Icon":
                        // Overdue and Unknown share one icon. A status outside these cases makes
                        // the icon null, so the image shows nothing.
                        switch (documentTransfer?.Status)
                        {
                            case DocumentTransferStatus.Open:
                                return Tools.ImageSourceManager.Current.FromIconName("Rechnungnormal.svg");
                            case DocumentTransferStatus.Pending:
                                return Tools.ImageSourceManager.Current.FromIconName("Pendenzen.svg");
                            case DocumentTransferStatus.Paid:
                                return Tools.ImageSourceManager.Current.FromIconName("Rechnungbezahlt.svg");
                            case DocumentTransferStatus.Overdue:
                            case DocumentTransferStatus.Unknown:
                                return Tools.ImageSourceManager.Current.FromIconName("Rechnungfällig.svg");
                        }
                        return null;
                    case "Title":
                        // Missing parts become empty strings, so a null subject and name still
                        // give " - ".
                        return $"{documentTransfer?.SubjectText} - {documentTransfer?.Name}";
                    case "StatusText":
                        // The signature part is appended only when the Skribble feature flag is
                        // on. It shows the localized "yes" or "no" from Sign, for example "Status:
                        // Paid | Signature: Yes".
                        if (Resources.Constants.Current.IsDocumentTransferSkribbleEnabled)
                        {
                            return $"{Locales.StringLocator.Current.T("Andere.DocumentTransfer.Status")}: {documentTransfer?.StatusText} | {Locales.StringLocator.Current.T("Andere.DocumentTransfer.Signatur")}: {(documentTransfer != null && documentTransfer.Sign ? Locales.StringLocator.Current.T("Andere.Button.Ja") : Locales.StringLocator.Current.T("Andere.Button.Nein"))}";
                        }
                        return $"{Locales.StringLocator.Current.T("Andere.DocumentTransfer.Status")}: {documentTransfer?.StatusText}";
                    case "StatusColor":
                        switch (documentTransfer?.Status)
                        {
                            case DocumentTransferStatus.Open:
                                return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.WarningColor);
                            case DocumentTransferStatus.Pending:
                                return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.InfoColor);
                            case DocumentTransferStatus.Paid:
                                return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.SuccessColor);
                            case DocumentTransferStatus.Overdue:
                            case DocumentTransferStatus.Unknown:
                                return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.ErrorColor);
                        }
                        // A status not listed above falls back to the dark text color instead of
                        // null, so the label always gets a Color.
                        return Xamarin.Forms.Color.FromHex(Resources.Constants.Current.TextColorDark);
                    case "CanDelete":
                        // Only Open and Pending items report true, so Paid, Overdue, Unknown and
                        // any other status are not deletable.
                        switch (documentTransfer?.Status)
                        {
                            case DocumentTransferStatus.Open:
                            case DocumentTransferStatus.Pending:
                                return true;
                        }
                        return false;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
