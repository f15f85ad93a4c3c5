/*
 * Turns a DataField's style settings into Xamarin.Forms display values: a caption color from the
 * theme constants, bold or normal font attributes, and caption or value font sizes resolved
 * through Device.GetNamedSize. Each method reads one field property and maps its enum cases to a
 * platform value.
 */
using System;
using NorbeRio;
using WelsaNia.Resources;
using Xamarin.Forms;

namespace WelsaNia.Extensions
{
    public static class DataFieldExtension
    {
        /// <summary>
        /// Each caption style picks the matching hex string from Constants.Current, and that string
        /// is parsed again on every call.
        /// </summary>
        public static Color GetCaptionColor(this DataField dataField)
        {
            switch (dataField.Style)
            {
                case DataField.CaptionStyle.Primary:
                    return Color.FromHex(Constants.Current.PrimaryColor);
                case DataField.CaptionStyle.Secondary:
                    return Color.FromHex(Constants.Current.SecondaryColor);
                case DataField.CaptionStyle.Tertiary:
                    return Color.FromHex(Constants.Current.TertiaryColor);
                case DataField.CaptionStyle.Info:
                    return Color.FromHex(Constants.Current.InfoColor);
                case DataField.CaptionStyle.Warning:
                    return Color.FromHex(Constants.Current.WarningColor);
                case DataField.CaptionStyle.Success:
                    return Color.FromHex(Constants.Current.SuccessColor);
                case DataField.CaptionStyle.Error:
                    return Color.FromHex(Constants.Current.ErrorColor);
                case DataField.CaptionStyle.TextColorDark:
                    return Color.FromHex(Constants.Current.TextColorDark);
                case DataField.CaptionStyle.TextColorLight:
                    return Color.FromHex(Constants.Current.TextColorLight);
                // Any style not listed above falls back to the primary color.
                default:
                    return Color.FromHex(Constants.Current.PrimaryColor);
            }
        }

        /// <summary>
        /// The Bold flag gives FontAttributes.Bold and anything else gives None, so italic is never
        /// produced.
        /// </summary>
        public static FontAttributes GetCaptionFontAttributes(this DataField dataField)
        {
            if (dataField.Bold)
            {
                return FontAttributes.Bold;
            }
            else
            {
                return FontAttributes.None;
            }

        }

        /// <summary>
        /// Maps CaptionSize to a NamedSize and asks the platform for its point size for the target
        /// element type.
        /// </summary>
        public static double GetCaptionFontSize(this DataField dataField, NamedSize defaultSize = NamedSize.Caption, Type targetElementType = null)
        {
            // defaultSize is used only when CaptionSize is none of the four handled cases. For
            // example, Medium always yields NamedSize.Small whatever defaultSize is.
            NamedSize size = defaultSize;

            // A null type is replaced with Label, so GetNamedSize always receives a concrete
            // element type.
            if (targetElementType == null)
            {
                targetElementType = typeof(Label);
            }

            switch (dataField.CaptionSize)
            {
                case DataField.FieldSize.Small:
                    size = NamedSize.Caption;
                    break;
                case DataField.FieldSize.Medium:
                    size = NamedSize.Small;
                    break;
                case DataField.FieldSize.Large:
                    size = NamedSize.Default;
                    break;
                case DataField.FieldSize.Micro:
                    size = NamedSize.Large;
                    break;

            }

            return Device.GetNamedSize(size, targetElementType);
        }

        /// <summary>
        /// Uses the same mapping as GetCaptionFontSize but is driven by Size, so caption and value
        /// can be sized independently. Its defaultSize is Default instead of Caption.
        /// </summary>
        public static double GetValueFontSize(this DataField dataField, NamedSize defaultSize = NamedSize.Default, Type targetElementType = null)
        {
            NamedSize size = defaultSize;

            if (targetElementType == null)
            {
                targetElementType = typeof(Label);
            }

            switch (dataField.Size)
            {
                case DataField.FieldSize.Small:
                    size = NamedSize.Caption;
                    break;
                case DataField.FieldSize.Medium:
                    size = NamedSize.Small;
                    break;
                case DataField.FieldSize.Large:
                    size = NamedSize.Default;
                    break;
                case DataField.FieldSize.Micro:
                    size = NamedSize.Large;
                    break;

            }

            return Device.GetNamedSize(size, targetElementType);
        }
    }
}
