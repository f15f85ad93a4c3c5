/*
 * Wraps one DataField with its grid placement and the presentation values a bound view reads:
 * visibility flags, alignment, font attributes, sizes and colors. Nearly every getter reads Field
 * on each access, so Field has to be assigned before any of them is read. Only the ValueColor and
 * CaptionColor setters raise PropertyChanged. OnPropertyChanged is public so outside code can make
 * bindings re-read a property. Group header rows set IsGroup, which keeps them from being shown as
 * expandable.
 */
using WelsaNia.Extensions;
using NorbeRio;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace WelsaNia.Controls
{
	public class DataFieldDisplay : INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        public DataField Field { get; set; }

        public bool IsGroup { get; set; }
        public bool IsGroupExpandable { get; set; }

        public int DisplayCol { get; set; }
        public int DisplayRow { get; set; }
        public int DisplayColSpan { get; set; }
        public int DisplayRowSpan { get; set; }

        /// <summary>
        /// Expanded is always the negation of Expandable: only a non-group field whose Collapsed
        /// flag is set counts as expandable, and a null Field reads as expanded.
        /// </summary>
        public bool Expandable { get { return (Field != null && Field.Collapsed && !IsGroup); } }
        public bool Expanded { get { return (Field == null || !Field.Collapsed || IsGroup); } }

        public bool IsChart { get { return Field.Type == DataField.FieldType.Chart; } }
        public bool IsNotChart { get { return Field.Type != DataField.FieldType.Chart; } }
        public string DisplayValue
        {
            // A null or empty display value is shown as "-", so the cell is never blank.
            get { return (!String.IsNullOrEmpty(Field.DisplayValue)) ? Field.DisplayValue : "-"; }
        }

        public bool ValueIsVisible
        {
            get { return !string.IsNullOrEmpty(Field.Name); }
        }

        public bool LabelIsVisible
        {
            get { return !string.IsNullOrEmpty(Field.Label); }
        }

        /// <summary>
        /// The AndExpand options let the control also take the spare width of its cell. Any
        /// alignment outside the three listed cases falls back to start, as TextAlignment below
        /// also does.
        /// </summary>
        public LayoutOptions Alignment
        {
            get
            {
                switch (Field.Alignment)
                {
                    case DataField.FieldAlignment.Left:
                        return LayoutOptions.StartAndExpand;
                    case DataField.FieldAlignment.Right:
                        return LayoutOptions.EndAndExpand;
                    case DataField.FieldAlignment.Center:
                        return LayoutOptions.CenterAndExpand;
                    default:    //left
                        return LayoutOptions.StartAndExpand;
                }
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                switch (Field.Alignment)
                {
                    case DataField.FieldAlignment.Left:
                        return TextAlignment.Start;
                    case DataField.FieldAlignment.Right:
                        return TextAlignment.End;
                    case DataField.FieldAlignment.Center:
                        return TextAlignment.Center;
                    default:    //left
                        return TextAlignment.Start;
                }
            }
        }

        public FontAttributes ValueFontAttributes { get { return Field.Bold ? FontAttributes.Bold : FontAttributes.None; } }
        /// <summary>
        /// The caption is bold only when the value is hidden because Field.Name is empty, so the
        /// caption takes the field's bold style only when it stands alone.
        /// </summary>
        public FontAttributes CaptionFontAttributes { get { return (!ValueIsVisible && Field.Bold) ? FontAttributes.Bold : FontAttributes.None; } }

        public double ValueSize { get { return GetFontSize(Field.Size, DataField.FieldSize.Large); } }
        /// <summary>
        /// The info widths are the font size plus 2, so a font size of 14 gives a width of 16.
        /// </summary>
        public double ValueInfoWidth { get { return ValueSize + 2; } }
        public double CaptionSize { get { return GetFontSize(Field.CaptionSize, DataField.FieldSize.Small); } }
        public double CaptionInfoWidth { get { return CaptionSize + 2; } }

        Color? _valueColor;
        public Color? ValueColor
        {
            get
            {
                // With no override assigned, or after null is assigned, the theme's dark text
                // color is looked up on every read. Raising PropertyChanged("ValueColor")
                // therefore makes bindings pick up a changed theme color.
                if (_valueColor != null)
                    return _valueColor;
                else
                    return Color.FromHex(Resources.Constants.Current.TextColorDark);
            }
            set
            {
                _valueColor = value;
                OnPropertyChanged("ValueColor");
            }
        }

        Color? _captionColor;
        public Color? CaptionColor
        {
            get
            {
                if (_captionColor != null)
                    return _captionColor;
                else
                    return Field.GetCaptionColor();
            }
            set
            {
                _captionColor = value;
                OnPropertyChanged("CaptionColor");
            }
        }

        /// <summary>
        /// Touches pass through the control only when the field has no help text, is not a chart,
        /// is not a group header, and its label has no action text.
        /// </summary>
        public bool IsInputTransparent { get { return String.IsNullOrEmpty(Field.HelpText) && Field.Type != DataField.FieldType.Chart && !IsGroup && !SPMLabel.HasActionText(Field.Label); } }

        /// <summary>
        /// The value-side info marker appears only when there is no label; otherwise
        /// CaptionInfoIsVisible places the help marker with the caption.
        /// </summary>
        public bool ValueInfoIsVisible { get { return !LabelIsVisible && !string.IsNullOrEmpty(Field.HelpText); } }
        public bool CaptionInfoIsVisible { get { return !string.IsNullOrEmpty(Field.HelpText); } }

        /// <summary>
        /// Any size outside the four listed cases is retried with the default. The recursion ends
        /// because the callers pass Large or Small, which are handled cases; an unknown value size
        /// gives FontSize_Large.
        /// </summary>
        private double GetFontSize(DataField.FieldSize fieldSize, DataField.FieldSize defaultValue)
        {
            switch (fieldSize)
            {
                case DataField.FieldSize.Small:
                    return Resources.Constants.Current.FontSize_Small;
                case DataField.FieldSize.Medium:
                    return Resources.Constants.Current.FontSize_Medium;
                case DataField.FieldSize.Large:
                    return Resources.Constants.Current.FontSize_Large;
                case DataField.FieldSize.XL:
                    return Resources.Constants.Current.FontSize_XL;
                default:
                    return GetFontSize(defaultValue, defaultValue);
            }
        }
    }
}
