/*
 * Shows a NorbeRio.DataForm as a grid and handles taps on its fields. It exposes column and row
 * definitions and a DataFormDisplay, which the XAML binds to. Setting DataForm wraps it in a new
 * DataFormDisplay and lays it out. Setting Column to a new positive value lays it out again.
 * Layout builds equal star columns, lets DataFormDisplay place its fields for that column count
 * and value color, then builds the rows. A tap on a field finds its enclosing SPExpander and
 * either toggles a group or shows that field's help text in a popup.
 */
using Syncfusion.XForms.PopupLayout;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SPDisplayForm : ContentView
	{
		public static readonly BindableProperty DataFormProperty = BindableProperty.Create("DataForm", typeof(NorbeRio.DataForm), typeof(SPDisplayForm), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: DataForm_PropertyChanged);
		public NorbeRio.DataForm DataForm
		{
			get { return (NorbeRio.DataForm)GetValue(DataFormProperty); }
			set { SetValue(DataFormProperty, value); }
		}
		private static void DataForm_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var _this = (SPDisplayForm)bindable;
			// Rows are cleared even when the new value is null, so clearing DataForm empties the
			// rows but keeps the previous DataFormDisplay and columns.
			_this.RowDefinitionCollection.Clear();
			if (newValue != null)
			{
				// Layout runs with the current Column; at the default of -1 no columns are
				// created.
				_this.DataFormDisplay = new DataFormDisplay((NorbeRio.DataForm)newValue);
				_this.ProcessDisplayForm();
			}
		}

		public static readonly BindableProperty EmptyRowHeightProperty = BindableProperty.Create("EmptyRowHeight", typeof(double), typeof(SPDisplayForm), 5.0, defaultBindingMode: BindingMode.OneWay);
		public double EmptyRowHeight
		{
			get { return (double)GetValue(EmptyRowHeightProperty); }
			set { SetValue(EmptyRowHeightProperty, value); }
		}
		public ColumnDefinitionCollection ColumnDefinitionCollection { get; private set; } = new ColumnDefinitionCollection();
		public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(SPDisplayForm), -1, defaultBindingMode: BindingMode.OneWay, propertyChanged: Column_PropertyChanged);
		public int Column
		{
			get { return (int)GetValue(ColumnProperty); }
			set { SetValue(ColumnProperty, value); }
		}
		private static void Column_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var _this = (SPDisplayForm)bindable;
			int column = (int)newValue;
			int oldColumn = 1;
			if (oldValue != null)
				oldColumn = (int)oldValue;

			// Layout runs only for a positive Column that differs from the old one, so setting 0
			// or a negative value never rebuilds the layout.
			if (column > 0 && oldColumn != column)
				_this.ProcessDisplayForm();
		}

		public RowDefinitionCollection RowDefinitionCollection { get; private set; } = new RowDefinitionCollection();
		public DataFormDisplay DataFormDisplay { get; private set; }

		public static readonly BindableProperty ValueColorProperty = BindableProperty.Create("ValueColor", typeof(Color?), typeof(SPDisplayForm), null, defaultBindingMode: BindingMode.OneWay);
		public Color? ValueColor
		{
			get { return (Color?)GetValue(ValueColorProperty); }
			set { SetValue(ValueColorProperty, value); }
		}

		public SPDisplayForm()
		{
			InitializeComponent();
			this.BackgroundColor = Color.Transparent;
		}
		private void ProcessDisplayForm()
		{
			ColumnDefinitionCollection.Clear();
			RowDefinitionCollection.Clear();
			for (int col = 0; col < this.Column; col++)
			{
				ColumnDefinitionCollection.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}
			if (this.DataFormDisplay != null)
			{
				this.DataFormDisplay.ProcessDisplayForm(this.Column, this.ValueColor);

				if (this.DataFormDisplay.DisplayFields.Count > 0)
				{
					// The loop runs up to the last row any field spans. Example: a field at row 0
					// spanning 1 and a field at row 3 spanning 2 give a maximum of 3+2-1=4. Rows
					// 0, 3 and 4 are Auto, while rows 1 and 2 get the fixed EmptyRowHeight.
					for (int row = 0; row <= this.DataFormDisplay.DisplayFields.Max(x => x.DisplayRow + x.DisplayRowSpan - 1); row++)
					{
						if (this.DataFormDisplay.DisplayFields.Any(x => x.DisplayRow <= row && (x.DisplayRow + x.DisplayRowSpan - 1) >= row))
							this.RowDefinitionCollection.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
						else
							this.RowDefinitionCollection.Add(new RowDefinition { Height = new GridLength(this.EmptyRowHeight, GridUnitType.Absolute) });
					}
				}


				// The collections are changed in place rather than replaced, so these
				// notifications make bindings read them again.
				OnPropertyChanged(nameof(ColumnDefinitionCollection));
				OnPropertyChanged(nameof(RowDefinitionCollection));
				OnPropertyChanged(nameof(DataFormDisplay));
			}
		}

		private void InfoText_Tap(SPExpander expander)
		{
			StackLayout layout = expander.Content as StackLayout;
			DataFieldDisplay item = layout?.BindingContext as DataFieldDisplay;
			// The method returns without a popup when the content is not a StackLayout, its
			// binding context is not a DataFieldDisplay, or the field has no help text.
			if (string.IsNullOrEmpty(item?.Field?.HelpText))
				return;

			// The popup, holding the bold label and then the help text, is anchored below the
			// first child of the field's layout.
			View lbl = layout.Children[0];

			StackLayout sl = new StackLayout() { Padding = new Thickness(10), Spacing = 4 };

			sl.Children.Add(new SPMLabel()
			{
				Text = item.Field.Label,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = WelsaNia.Resources.Constants.Current.FontSize_Normal,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark)
			});
			sl.Children.Add(new SPMLabel()
			{
				Text = item.Field.HelpText,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = WelsaNia.Resources.Constants.Current.FontSize_Normal,
				TextColor = Color.FromHex(WelsaNia.Resources.Constants.Current.TextColorDark)
			});
			Tools.Popup.ShowPopup(sl, lbl, RelativePosition.AlignBottom);
		}
		private void Expand_Tap(SPExpander groupExpander, DataFieldDisplay group)
		{
			if (!group.IsGroupExpandable)
				return;

			// The method collects the expanders in the same parent grid whose field shares this
			// group's ControlGroup and is Expandable.
			Grid grid = groupExpander.Parent as Grid;
			var expanders = new System.Collections.Generic.List<SPExpander>();
			foreach (View child in grid.Children)
			{
				if (child is SPExpander && ((DataFieldDisplay)child.BindingContext).Field.ControlGroup == group.Field.ControlGroup && ((DataFieldDisplay)child.BindingContext).Expandable)
					expanders.Add((SPExpander)child);
			}

			if (expanders.Count > 0)
			{
				// The arrow label is reached through a fixed path of children, so this line
				// depends on the structure of the XAML template.
				var label = ((((groupExpander.Content as StackLayout).Children[0] as Grid).Children[1] as StackLayout).Children[1] as SPMLabel);
				// Taps are ignored while the arrow is still rotating.
				if (label.AnimationIsRunning("RotateTo")) return;
				// The new state is the opposite of the first expander's state. Every collected
				// expander is set to it, so mixed states become uniform. The arrow turns to 180
				// degrees when expanded and back to 0 when collapsed, over 400 ms.
				var isExpanded = !expanders.First().Expanded;

				if (isExpanded)
					label.RotateTo(180, 400);
				else
					label.RotateTo(0, 400);

				foreach (var expander in expanders)
				{
					expander.Expanded = isExpanded;
				}
			}
		}
		private void Field_Tap(object sender, EventArgs e)
		{
			Grid grid = (Grid)sender;
			Element parent = grid.Parent;
			// The walk climbs from the tapped grid to its nearest SPExpander ancestor; if none is
			// found, the tap does nothing.
			while (parent.Parent != null)
			{
				if (parent is SPExpander)
					break;
				parent = parent.Parent;
			}
			var groupExpander = parent as SPExpander;
			if (groupExpander != null)
			{
				var item = grid.BindingContext as DataFieldDisplay;
				// Group headers toggle their group; any other field shows its help text.
				if (item.IsGroup)
					Expand_Tap(groupExpander, item);
				else
					InfoText_Tap(groupExpander);
			}
		}
	}
}
