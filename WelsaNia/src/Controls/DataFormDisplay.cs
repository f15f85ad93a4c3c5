using NorbeRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelsaNia.Controls
{
	/// <summary>
	/// Takes a DataForm, lays out its visible fields and collapsible groups, and fills in the DisplayFields Observable collection
	/// </summary>
	public class DataFormDisplay
	{
        /// <summary>
        /// Rebuilt from scratch by every ProcessDisplayForm call, so any items added from outside
        /// are lost on the next run.
        /// </summary>
        public ObservableCollection<DataFieldDisplay> DisplayFields { get; private set; } = new ObservableCollection<DataFieldDisplay>();

        private readonly Dictionary<DataField, int> shiftedRows = new Dictionary<DataField, int>();

		public DataFormDisplay(DataForm dataForm)
		{
            DataForm = dataForm;

            // Any Constants property whose name contains "color" (case ignored) makes every entry
            // re-read both colours, so a theme change shows without running the layout again.
            Resources.Constants.Current.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName.ToLower().Contains("color"))
                {
                    foreach (DataFieldDisplay dfd in DisplayFields)
                    {
                        dfd.OnPropertyChanged("CaptionColor");
                        dfd.OnPropertyChanged("ValueColor");
                    }
                }
            };
		}

        public DataForm DataForm { get; private set; } = null;
        /// <summary>
        /// Pass -1 for maxCol to use the widest extent of any field, e.g. Col 2 with Width 3 gives
        /// 5. A null valueColor leaves each entry on its theme default.
        /// </summary>
        public void ProcessDisplayForm(int maxCol, Xamarin.Forms.Color? valueColor = null)
        {
            DisplayFields.Clear();
            foreach (var kv in shiftedRows) { kv.Key.Row -= kv.Value; }
            shiftedRows.Clear();

            // A null form or one with no fields leaves DisplayFields empty.
            if (DataForm == null || DataForm.Fields.Count <= 0) { return; }

            //get the max column, if it isn't set, set it.
            if (maxCol == -1)
            {
                maxCol = DataForm.Fields.Max(f => f.Col + f.Width);
            }

            //first pass - process groups
            int displayRow = 0;
            int currRow = 0;
            //get a list of groupnames
            foreach (var g in DataForm.Fields.Where(x => x.Visible == true).Where(x => !String.IsNullOrEmpty(x.ControlGroup)).OrderBy(f => f.Row).ThenBy(f => f.Col).GroupBy(x => x.ControlGroup).ToList())
            {
                // The header spans from the group's lowest Col to its highest Col + Width. That
                // end value minus the starting column is used as the span.
                int groupColumn = g.Min(x => x.Col);
                int groupColumnSpan = g.Max(x => x.Col + x.Width) - groupColumn;
                int groupRow = g.Min(x => x.Row);
                int groupRowSpan = 1;  //we will always treat this as one row
                //every visible field that follows this group needs to move down one (that way we can expand and collapse groups leaving space for the fields below)
                DataForm.Fields.Where(x => x.Visible == true && x.Row >= groupRow && x.Col >= groupColumn && x.Col < (groupColumn + groupColumnSpan)).ToList().ForEach(x => { x.Row++; shiftedRows[x] = (shiftedRows.TryGetValue(x, out int s) ? s : 0) + 1; });
                //add the groups set as IsGroup = true, and group caption attributes
                DataFieldDisplay groupDisplayField = new DataFieldDisplay { IsGroup = true, IsGroupExpandable = g.Any(x => x.Collapsed), Field = new DataField { Type = DataField.FieldType.label, DataType = DataField.ValueType.Text, Label = g.First().ControlGroupLabel, Style = DataField.CaptionStyle.Bold, CaptionSize = DataField.FieldSize.XL, ControlGroup = g.First().ControlGroup, ControlGroupLabel = g.First().ControlGroupLabel}, DisplayCol = groupColumn, DisplayColSpan = groupColumnSpan, DisplayRow = groupRow, DisplayRowSpan = groupRowSpan, ValueColor = valueColor, CaptionColor=valueColor };
                DisplayFields.Add(groupDisplayField);
            }

            //second pass - process the visible fields
            int currCol = 0;
            // currRow is not reset here, so the second pass starts from row 0.
            displayRow = 0;

            //get the list of visible fields 
            foreach (DataField df in DataForm.Fields.Where(x => x.Visible == true).OrderBy(f => f.Row).ThenBy(f => f.Col).ToList())
            {
                //check for a new row
                if (currCol >= maxCol || currRow != df.Row)
                {
                    //if the row is skipped, then add the total of skipped rows to the dislay row value
                    if (df.Row > currRow)
                    {
                        int blankRows = 0;
                        for (int i = currRow; i < df.Row; i++)
                        {
                            // Rows that exist on the form but hold only hidden fields do not take
                            // up display space. Row numbers that no field uses still count as
                            // gaps.
                            if (DataForm.Fields.Any(x => x.Row == i) && DataForm.Fields.Where(x => x.Row == i && x.Visible == true).Count() == 0)
                            {
                                blankRows++;
                            }
                        }

                        // For example, going from row 1 to row 4 with row 2 all hidden gives 4 - 1
                        // - 1 = 2 extra display rows.
                        displayRow += (df.Row - currRow - blankRows);
                    }
                    //otherwise add one to the display row
                    else
                    {
                        // Reached when a row is full (currCol >= maxCol) or the row number goes
                        // back, so the field wraps onto the next display row.
                        displayRow++;
                    }
                    currRow = df.Row;
                }
                //reset the current column to the number defined within this field, but not more than the maxmium column count
                currCol = Math.Min(df.Col, maxCol);

                //build the display field object (this will be used by the list view to display the gui controls)
                int colSpan = Math.Min(maxCol, df.Width);
                int rowSpan = df.Height;
                DisplayFields.Add(new DataFieldDisplay { ValueColor = valueColor, Field = df, DisplayCol = currCol, DisplayColSpan = colSpan, DisplayRow = displayRow, DisplayRowSpan = rowSpan });

                if (df.Width > 1)
                {
                    currCol += Math.Min(maxCol, df.Width);
                }
                else
                {
                    currCol++;
                }
            }
        }
    }
}
