/*
 * Models one input or display field of a form or a grid column: layout position, label, type and
 * value settings, validation lists, and chart, file, table and grid payloads. The value is kept
 * twice. AttemptedValue holds whatever was assigned, and the private store holds that input
 * converted by ValueConverter for DataType and Format. IsEmptyValue and HasParseError judge the
 * raw AttemptedValue, while Value and DisplayValue read the converted store. DisplayValue prefers
 * a file name or a DataSource lookup over plain formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeRio.Converters;

namespace NorbeRio
{
    public class DataField
    {
        /// <summary>
        /// Members after an explicit number count on from it, so ComboTextBox is 21, TextBox_File
        /// is 1001 and label is 1009. Stored numbers shift if a member is inserted inside such a
        /// run.
        /// </summary>
        public enum FieldType
        {
            TextBox, String = TextBox, str = TextBox,
            TextBox_Password, Password = TextBox_Password, PasswordTextbox = TextBox_Password,
            ComboBox = 20, Dropdown = ComboBox,
            ComboTextBox,
            CheckBox = 30, Check = CheckBox, Boolean = CheckBox,
            CheckListBox = 40, Multiselect = CheckListBox,
            DataTable = 50,
            PictureBox = 60, Picturebox = PictureBox, Caption = PictureBox,
            TextArea = 1000, TextEdit = TextArea, LongText = TextArea,
            TextBox_File, File = TextBox_File, FileUpload = TextBox_File, FilePick = TextBox_File,
            ToggleButton, ToggleButtons = ToggleButton,
            QRCode, Button = QRCode,
            Chart,
            CheckedDataGrid, MultiCheckBox = CheckedDataGrid,
            TextBox_Slider,
            RadioButtons, Flag, label
        }

        public enum ValueType
        {
            Text = 0, String = Text,
            Datum = 1, Date = Datum, DateTime = Datum,
            Integer = 2, Number = Integer,
            Double = 3, Decimal = Double, Amount = Double,
            Prozent = 4, Percent = Prozent
        }

        /// <summary>
        /// Keine is 0 and is the default of Aggregate. DataGridDisplay builds a result row only
        /// when some column has another value here.
        /// </summary>
        public enum AggregateType
        {
            Keine,
            Anzahl,
            Summe,
            Durchschnitt,
            Min,
            Max
        }

        public enum CaptionStyle
        {
            Primär, Primary = Primär,
            Sekundär, Secondary = Sekundär,
            Tertiär, Tertiary = Tertiär,
            Information, Info = Information,
            Warnung, Warning = Warnung,
            Erfolg, Success = Erfolg,
            Fehler, Error = Fehler,
            Schwarz, TextColorDark = Schwarz, NormalDark = Schwarz,
            Weiss, TextColorLight = Weiss,
            Bold, All, OnlyQuestionValue
        }

        public enum FieldAlignment
        {
            Links, Left = Links,
            Rechts, Right = Rechts,
            Mitte, Center = Mitte
        }

        public enum FieldSize
        {
            SehrKlein, Micro = SehrKlein,
            Klein, Small = Klein,
            Mittel, Medium = Mittel,
            Gross, Large = Gross,
            XL, Black1
        }

        public int Col { get; set; }

        public int Row { get; set; }

        public int Pos { get; set; }

        public string Name { get; set; }

        public string LabelName { get; set; }

        public string Label { get; set; }
        public string HelpText { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public FieldType Type { get; set; }

        public ValueType DataType { get; set; }

        public string DefaultValue { get; set; }

        public double? MinVal { get; set; }

        public double? MaxVal { get; set; }

        public double? SliderStep { get; set; }

        public DateTime? MinDat { get; set; }

        public DateTime? MaxDat { get; set; }

        public object AttemptedValue { get; set; }

        /// <summary>
        /// Set DataType and Format before assigning Value. The setter converts with the settings
        /// current at that moment, and the getter converts the stored result again with whatever
        /// settings are current when it is read.
        /// </summary>
        public object Value {
            get => ValueConverter.ToTypeValue(DataType, _value, Format);
            set
            {
                AttemptedValue = value;
                _value = ValueConverter.ToTypeValue(DataType, value, Format);
            }
        }
        private object _value;

        public string DisplayValue
        {
            get
            {
                if (Type == FieldType.TextBox_File)
                {
                    return File?.Name;
                }
                else if (DataSource != null)
                {
                    // Matches by rendering both sides with string.Format under the current
                    // culture, so an item Value of the int 2 matches a field Value of the string
                    // "2". The first match wins, and no match gives null. A non-null but empty
                    // DataSource therefore also yields null rather than a formatted value.
                    var ds = DataSource.FirstOrDefault(d => string.Format("{0}", d.Value) == string.Format("{0}", Value));
                    return ds == null ? null : ds.DisplayText;
                }
                else
                {
                    return ValueConverter.ToDisplayValue(DataType, _value, Format);
                }
            }
        }

        public object Tag { get; set; }
        public bool Required { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        public bool OnVisibilityChanged { get; set; }
        public string Format { get; set; }
        public string Mask { get; set; }
        public bool Collapsed { get; set; }

        public System.Collections.Generic.IList<NorbeRio.DataSourceItem> DataSource { get; set; }

        public string Tab { get; set; }
        public string GFData { get; set; }
        public string ControlGroup { get; set; }
        public string ControlGroupLabel { get; set; }

        /// <summary>
        /// These lists start empty rather than null, so callers can add messages without a null
        /// check.
        /// </summary>
        public IList<string> ValidationErrors { get; set; } = new List<string>();
        public IList<string> ValidationWarnings { get; set; } = new List<string>();

        /// <summary>
        /// For file fields, a stored file id, or a non-empty name with a positive Length, counts as
        /// content, and a missing File counts as empty. Other types test the raw AttemptedValue:
        /// null and "" are empty, a single space is not, and input that failed conversion still
        /// counts as entered.
        /// </summary>
        public bool IsEmptyValue()
        {
            if (Type == FieldType.TextBox_File)
            {
                if (File != null)
                {
                    return !(File.StorageFileId.HasValue || (!string.IsNullOrEmpty(File.Name) && File.Length > 0));
                }

                return true;
            }
            else
            {
                return string.IsNullOrEmpty(string.Format("{0}", AttemptedValue));
            }
        }

        /// <summary>
        /// File fields are never reported as unparsable. Other fields ask ValueConverter whether
        /// the raw AttemptedValue parses for DataType and Format, so a field that was never
        /// assigned is judged on null.
        /// </summary>
        public bool HasParseError()
        {
            if (Type == FieldType.TextBox_File)
            {
                return false;
            }

            return !ValueConverter.CanParseValue(DataType, AttemptedValue, Format);
        }

        /// <summary>
        /// Starts at Mittel, unlike Chart.ChartSize.Default, which is Klein.
        /// </summary>
        public NorbeRio.Chart.ChartSize ChartSize { get; set; } = NorbeRio.Chart.ChartSize.Mittel;

        public AggregateType Aggregate { get; set; }

        public FieldAlignment Alignment { get; set; }

        public bool Book { get; set; }

        public FieldSize Size { get; set; }

        public FieldSize CaptionSize { get; set; }

        public CaptionStyle Style { get; set; }

        public string BackgroundColor { get; set; }

        public bool Bold { get; set; }

        public Chart.ChartType ChartType { get; set; }

        public Chart.ChartLegend ChartLegend { get; set; }

        public string ChartAxisX { get; set; }

        public string ChartAxisY { get; set; }

        public string ChartQuery { get; set; }

        public string[] ChartColors { get; set; }

        public Chart Chart { get; set; }

        public DataFieldFile File { get; set; }

        public CheckedDataGrid CheckedDataGrid { get; set; }

        public DataFieldTable Table { get; set; }

        public short MaxLength { get; set; }
    }

    public class DataFieldFile
    {
        public int? StorageFileId { get; set; }

        public string Name { get; set; }

        public int Length { get; set; }
        public string ContentType { get; set; }

        public IList<byte[]> ContentChunks { get; set; }

        /// <summary>
        /// The getter joins all chunks into a new array on each read and returns null when
        /// ContentChunks is null; for example, chunks {1,2} and {3} give {1,2,3}. The setter keeps
        /// Length in step, but assigning ContentChunks directly leaves Length unchanged.
        /// </summary>
        public byte[] Content
        {
            get
            {
                return ContentChunks == null ? null : ContentChunks.SelectMany(chunk => chunk).ToArray();
            }
            set
            {
                if (value == null)
                {
                    Length = 0;
                    ContentChunks = null;
                }
                else
                {
                    Length = value.Length;
                    ContentChunks = new List<byte[]>() { value };
                }
            }
        }

        public byte[] ContentProbe { get; set; }
    }

    public class DataFieldTable
    {
        public string GruppeForm { get; set; }
        public string GroupBy { get; set; }
        public bool Sortable { get; set; }
        public bool Searchable { get; set; }
        public bool Exportable { get; set; }
        public bool ExpandAll { get; set; }
        public bool CollapseAll { get; set; }
        public DataGridDisplay DataGridDisplay { get; set; }
    }
}
