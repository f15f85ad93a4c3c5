// Stand-in for Syncfusion.XForms.Pickers.SfDatePicker (assembly Syncfusion.SfPicker.XForms): a
// view that keeps its date, its open state and its header and footer views. It draws no wheel;
// the device stand-in's text screen shows HeaderView and FooterView while IsOpen is true.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public class SfDatePicker : View
    {
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), DateTime.Today);

        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfDatePicker), false);

        public static readonly BindableProperty PickerWidthProperty =
            BindableProperty.Create(nameof(PickerWidth), typeof(double), typeof(SfDatePicker), -1d);

        public static readonly BindableProperty YearHeaderTextProperty =
            BindableProperty.Create(nameof(YearHeaderText), typeof(string), typeof(SfDatePicker), null);

        public static readonly BindableProperty MonthHeaderTextProperty =
            BindableProperty.Create(nameof(MonthHeaderText), typeof(string), typeof(SfDatePicker), null);

        public static readonly BindableProperty DayHeaderTextProperty =
            BindableProperty.Create(nameof(DayHeaderText), typeof(string), typeof(SfDatePicker), null);

        public static readonly BindableProperty SelectedItemTextColorProperty =
            BindableProperty.Create(nameof(SelectedItemTextColor), typeof(Color), typeof(SfDatePicker), Color.Default);

        View headerView, footerView;

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public double PickerWidth
        {
            get => (double)GetValue(PickerWidthProperty);
            set => SetValue(PickerWidthProperty, value);
        }

        public string YearHeaderText
        {
            get => (string)GetValue(YearHeaderTextProperty);
            set => SetValue(YearHeaderTextProperty, value);
        }

        public string MonthHeaderText
        {
            get => (string)GetValue(MonthHeaderTextProperty);
            set => SetValue(MonthHeaderTextProperty, value);
        }

        public string DayHeaderText
        {
            get => (string)GetValue(DayHeaderTextProperty);
            set => SetValue(DayHeaderTextProperty, value);
        }

        public Color SelectedItemTextColor
        {
            get => (Color)GetValue(SelectedItemTextColorProperty);
            set => SetValue(SelectedItemTextColorProperty, value);
        }

        public PickerMode PickerMode { get; set; }
        public DateFormat Format { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public double HeaderHeight { get; set; }
        public double FooterHeight { get; set; }
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }

        public View HeaderView
        {
            get => headerView;
            set => headerView = Adopt(headerView, value);
        }

        public View FooterView
        {
            get => footerView;
            set => footerView = Adopt(footerView, value);
        }

        View Adopt(View old, View value)
        {
            if (old != null)
                old.Parent = null;
            if (value != null)
                value.Parent = this;
            return value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (headerView != null)
                SetInheritedBindingContext(headerView, BindingContext);
            if (footerView != null)
                SetInheritedBindingContext(footerView, BindingContext);
        }
    }

    public enum PickerMode { Default, Dialog }

    public enum DateFormat { MM_yyyy }
}
