/*
 * Describes how one form field should look and behave after a VBScript run. It carries the value
 * and display text, visibility, enablement, whether the field is required, label, help text,
 * color, numeric limits, data source, validation messages, a parse error flag and an optional
 * chart.
 */
using System.Collections.Generic;

namespace NorbeRio.VBScript
{
    public class VBScriptDataFieldResult
    {
        public string Name { get; set; }
        public string LabelName { get; set; }
        public object? Value { get; set; }
        public string DisplayValue { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool Required { get; set; } = false;
        public string? Label { get; set; }
        public string? HelpText { get; set; }
        public string? BackgroundColor { get; set; }
        public double? MinVal { get; set; }
        public double? MaxVal { get; set; }
        public double? SliderStep { get; set; }
        public IList<DataSourceItem>? DataSource { get; set; }
        /// <summary>
        /// ValidationErrors decides VBScriptOnChangedResult.IsValidForm, where any entry in any
        /// field makes the form invalid.
        /// </summary>
        public IList<string> ValidationErrors { get; set; } = new List<string>();
        public IList<string> ValidationWarnings { get; set; } = new List<string>();
        public bool HasParseError { get; set; }
        public Chart? Chart { get; set; }


        /// <summary>
        /// This is one shared instance whose lists are mutable, so adding to them changes Empty for
        /// every reader.
        /// </summary>
        public static readonly VBScriptDataFieldResult Empty = new VBScriptDataFieldResult();


    }
}
