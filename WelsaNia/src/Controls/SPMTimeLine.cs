/*
 * Builds a horizontally scrolling timeline. It has one column per month that has entries and a
 * single wide column for each year without any, and it opens a popup with a display form when an
 * entry is tapped. The constructor walks the items year by year and month by month and hands each
 * one to AddItem. AddItem either opens a new column or stacks the entry into the last column when
 * both share the same year and month. That grouping depends on the shared fields
 * _lastTimeLineYearMonth, _lastGridItem and _rowIndex, so entries must arrive ordered by month.
 * GetItemLayout builds each tappable entry and TimeLinePopup shows its details.
 */
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeRio;
using WelsaNia.Resources;
using Xamarin.Forms;
using WelsaNia.Tools;
using WelsaNia.Locales;
using System.Globalization;
using Xamarin.Essentials;
using WelsaNia.Extensions;
using FFImageLoading.Svg.Forms;

namespace WelsaNia.Controls
{
    public class SPMTimeLine : ContentView
    {
        private SPScrollView _scrollView;
        private StackLayout _stackLayout;

        /// <summary>
        /// Holds the one popup created last; TimeLinePopup dismisses and disposes it before
        /// building the next.
        /// </summary>
        private SfPopupLayout _popupLayout;
        /// <summary>
        /// Column created most recently, paired with its year-month key in the next field; AddItem
        /// stacks an entry into this column instead of opening a new one when the keys match.
        /// </summary>
        private Grid _lastGridItem;
        private int _lastTimeLineYearMonth;

        //Definiert wie viele Zeilen erstellt werden
        private int _rowIndex;
        /// <summary>
        /// Number of 50-unit entry rows in every column. The constructor replaces this default with
        /// the largest per-month entry count, never below 2. The unnumbered _rowIndex is the row
        /// the next entry goes into; it cycles from 0 to _maxRow - 1 and is not reset when a new
        /// column starts.
        /// </summary>
        private int _maxRow = 2;

        public SPMTimeLine(string title, IEnumerable<TimelineItem> timeLineItems)
        {
            Padding = new Thickness(0);

            _scrollView = new SPScrollView();
            Content = _scrollView;

            _scrollView.InnerScrollView = true;
            _scrollView.Orientation = ScrollOrientation.Horizontal;
            _scrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            _stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            _stackLayout.Padding = new Thickness(0,0,0,5);
            _scrollView.Content = _stackLayout;

            //Zeilenanzahl ermitteln
            _maxRow = timeLineItems.Select(x => new { x.Date.Year, x.Date.Month })
                .GroupBy(x => new { x.Year, x.Month })
                .Max(x => x.Count());
            // Example: if March has three entries and every other month one, _maxRow becomes 3;
            // with at most one entry per month it is raised to 2.
            _maxRow = Math.Max(_maxRow, 2);

            var minDate = timeLineItems.Min(x => x.Date);
            var maxDate = timeLineItems.Max(x => x.Date);

            for (int year = minDate.Year; year <= maxDate.Year; year++)
            {
                // Last month to walk is maxDate's month in the final year, otherwise December; the
                // start month is likewise minDate's month in the first year and January after
                // that.
                int to = year == maxDate.Year ? maxDate.Month : 12;

                var yearItems = timeLineItems.Where(x => x.Date.Year == year).ToList();

                //Wenn kein Eintrag im Jahr besteht ein leeres Jahr einfügen
                if (yearItems.Count == 0)
                {
                    // The placeholder item has no icon, so its column shows only the January -
                    // December label and the year, and it is wider than a month column.
                    AddItem(new TimelineItem { Date = new DateTime(year, 1, 1) }, emptyYear: true);
                }
                else
                {
                    // Stays true until the first entry of this year is added, so that entry's
                    // column shows the year label even when its month is not January.
                    bool emptyYear = true;

                    for (int month = year == minDate.Year ? minDate.Month : 1; month <= to; month++)
                    {
                        var monthItems = yearItems.Where(x => x.Date.Month == month).ToList();
                        // Months without entries are skipped, so gaps inside a year produce no
                        // column at all.
                        if (monthItems.Count > 0)
                        {
                            foreach (var item in monthItems)
                            {
                                AddItem(item, displayYearAnyway: emptyYear, emptyYear: false);
                                emptyYear = false;
                            }
                        }
                    }
                }
            }

            //An die letze Stelle Scrollen
            var width = _stackLayout.Children.Count * 81;
            // Each column is counted as 81 units, matching the 80-unit item column plus the 1-unit
            // stripe used off iOS. The animation runs from the current ScrollX toward that width
            // over 1000 ms in 16 ms ticks. On every tick it asks the scroll view to scroll to the
            // end of the stack.
            var anim = new Xamarin.Forms.Animation(x => _scrollView.ScrollToAsync(_stackLayout, ScrollToPosition.End, true), _scrollView.ScrollX, width);
            anim.Commit(_scrollView, "Scroll", 16, 1000, Easing.SpringIn);
        }

        /// <summary>
        /// Adds one entry, either into the last column or into a new one. The first path needs a
        /// matching key and an existing column. The key is the year and month joined as text, so
        /// 2021 and 3 give 20213. Public callers must add entries in month order; otherwise a month
        /// already shown gets a second column.
        /// </summary>
        public void AddItem(TimelineItem item, bool displayYearAnyway = false, bool emptyYear = false)
        {
            if (_lastTimeLineYearMonth == int.Parse(string.Format("{0}{1}", item.Date.Year, item.Date.Month)) && _lastGridItem != null)
            {
                // An icon-less entry adds nothing to an existing column; only as the first entry
                // of a month does it create a column, which then holds just the labels.
                if (string.IsNullOrEmpty(item.Icon))
                {
                    return;
                }

                //Wenn ein Item vorhanden ist können bis zu zwei Item übereinander eingefügt werden
                if (_lastGridItem.Children.Where(x => x.ClassId == "ItemLayout").Count() <= 1 &&
                    _rowIndex != 1)
                {
                    // When the column holds at most one entry and the next row is not 1, the
                    // existing entry is re-added at row 0 and the new one goes to row 1, so a pair
                    // stacks from the top. Example with _maxRow 2: a month whose first entry
                    // landed in row 1 leaves _rowIndex at 0. The second entry then moves the first
                    // to row 0 and takes row 1.
                    var gridItem = _lastGridItem.Children.Where(x => x.ClassId == "ItemLayout").FirstOrDefault();
                    if (gridItem != null)
                        _lastGridItem.Children.Add(gridItem, 0, 0);
                    _rowIndex = 1;
                }
                var itemLayout = GetItemLayout(item);
                _lastGridItem.Children.Add(itemLayout, 0, _rowIndex);
                // Advances to the next entry row and wraps after the last one; with _maxRow 3 the
                // rows go 0, 1, 2, 0.
                if (_rowIndex == _maxRow - 1)
                {
                    _rowIndex = 0;
                }
                else
                {
                    _rowIndex = _rowIndex + 1;
                }
            }
            else
            {
                Grid layout = new Grid();
                layout.Padding = new Thickness(0);
                // Column 0 holds entries and labels and is 100 units wide for an empty year and 80
                // otherwise, widened on iOS to 120 and 102. Column 1 is the 1-unit stripe.
                int width = emptyYear ? Device.RuntimePlatform == "iOS" ? 120 : 100 : Device.RuntimePlatform == "iOS" ? 102 : 80;
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Absolute) });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });

                // _maxRow entry rows come first; the extra 30-unit row at index _maxRow carries
                // the month and year labels and the stripe.
                for (int i = 0; i < _maxRow; i++)
                {
                    layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
                }

                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });

                //Timelin Item einfügen
                if (!string.IsNullOrEmpty(item.Icon))
                {
                    // The first entry of a column goes into whatever _rowIndex the previous column
                    // left behind, not necessarily row 0.
                    var itemLayout = GetItemLayout(item);
                    layout.Children.Add(itemLayout, 0, _rowIndex);
                    if (_rowIndex == _maxRow - 1)
                    {
                        _rowIndex = 0;
                    }
                    else
                    {
                        _rowIndex = _rowIndex + 1;
                    }
                }


                //Timelin Info einfügen
                StackLayout infoText = new StackLayout();
                infoText.Padding = new Thickness();
                infoText.Spacing = 0;

                // Month names always come from the de-CH culture, whatever the device language.
                // For an empty year the label joins the first and last month names with a dash.
                var culture = new CultureInfo("de-CH");
                var monthName = culture.DateTimeFormat.GetMonthName(item.Date.Month);
                if (emptyYear)
                {
                    monthName = string.Format("{0} - {1}", culture.DateTimeFormat.GetMonthName(1), culture.DateTimeFormat.GetMonthName(12));
                }

                //Monat einfügen
                SPMLabel lblMonth = new SPMLabel { Text = monthName ?? "", FontSize = Constants.Current.FontSize_Small, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap } ;
                infoText.Children.Add(lblMonth);

                //Jahr einfügen
                if (item.Date.Month == 1 || displayYearAnyway)
                {
                    SPMLabel lblYear = new SPMLabel { FontAttributes = FontAttributes.Bold, Text = item.Date.Year.ToString(), FontSize = Constants.Current.FontSize_Small };
                    infoText.Children.Add(lblYear);
                }

                layout.Children.Add(infoText, 0, _maxRow);

                //Timeline Stripe einfügen
                BoxView stripe = new BoxView { HeightRequest = 30, WidthRequest = 1, BackgroundColor = Color.FromHex(Constants.Current.DarkColor) };
                layout.Children.Add(stripe, 1, _maxRow);

                _stackLayout.Children.Add(layout);

                // Recording the key and column lets the next call for the same month stack into
                // this column.
                _lastTimeLineYearMonth = int.Parse(string.Format("{0}{1}", item.Date.Year, item.Date.Month));
                _lastGridItem = layout;
            }
        }

        /// <summary>
        /// Builds the tappable cell for one entry. A button and an input-transparent overlay with
        /// icon, title and date share cell 0,0, so taps pass through the overlay to the button. The
        /// ClassId ItemLayout is what AddItem counts and looks up inside a column.
        /// </summary>
        private Grid GetItemLayout(TimelineItem item)
        {
            Grid itemLayout = new Grid
            {
                ClassId = "ItemLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
            };

            StackLayout stackButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
            };

            itemLayout.Children.Add(stackButton, 0, 0);

            var button = new SPButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            stackButton.Children.Add(button);

            button.Clicked += (object o, EventArgs e) =>
            {
                // Entries without a DataFormItem react to taps with nothing.
                if (item.DataFormItem != null)
                {
                    TimeLinePopup(item, stackButton);
                }
            };

            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 0,
                InputTransparent = true,
            };

            itemLayout.Children.Add(stackLayout, 0, 0);

            //Timeline Icon einfügen
            SvgCachedImage icon = new SvgCachedImage
            {
                InputTransparent = true,
                BitmapOptimizations = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Source = ImageSourceManager.Current.FromIconName(item.Icon),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            //Titel einfügen
            SPMLabel lblTitle = new SPMLabel
            {
                Text = item.Titel,
                FontSize = Constants.Current.FontSize_Micro,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true,
            };

            //Datum Einfügen
            SPMLabel lblDate = new SPMLabel
            {
                Text = item.Date.ToString("dd.MM.yyyy"),
                FontSize = Constants.Current.FontSize_Micro,
                HorizontalTextAlignment = TextAlignment.Center,
                InputTransparent = true,
            };

            // Stacked top to bottom as icon, title, date.
            stackLayout.Children.Add(icon);
            stackLayout.Children.Add(lblTitle);
            stackLayout.Children.Add(lblDate);

            return itemLayout;
        }

        /// <summary>
        /// Öffnet das Popup Fenster
        /// </summary>
        private void TimeLinePopup(TimelineItem item, StackLayout parentView)
        {
            //Bestehendes Popup schliessen
            if (_popupLayout != null)
            {
                // After this the field refers only to the new popup, so at most one popup built
                // here is kept.
                _popupLayout.Dismiss();
                _popupLayout.Dispose();
            }

            // Popup spans the display width and aligns to the bottom. Its view is 20 units
            // narrower, has no header, footer or close button, and fades.
            _popupLayout = new SfPopupLayout
            {
                WidthRequest = DeviceDisplayInfo.Current.Width,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
            };

            _popupLayout.PopupView.ShowHeader = false;
            _popupLayout.PopupView.ShowFooter = false;
            _popupLayout.PopupView.PopupStyle.CornerRadius = 0;
            _popupLayout.PopupView.ShowCloseButton = false;
            _popupLayout.PopupView.WidthRequest = DeviceDisplayInfo.Current.Width - 20;
            _popupLayout.PopupView.AnimationMode = AnimationMode.Fade;
            _popupLayout.PopupView.AutoSizeMode = Syncfusion.XForms.PopupLayout.AutoSizeMode.Width;

            // A fresh SPDisplayForm per tap shows the entry's data form below a large title with
            // the entry's title.
            SPDisplayForm formDisplay = new SPDisplayForm();
            formDisplay.DataForm = item.DataFormItem;
            _popupLayout.PopupView.ContentTemplate = new DataTemplate(() =>
            {
                StackLayout contentView = new StackLayout { Padding = new Thickness(10), HorizontalOptions = LayoutOptions.CenterAndExpand };

                SPMLabel lblTitel = new SPMLabel { Text = item.Titel, FontSize = Constants.Current.FontSize_Large };
                contentView.Children.Add(lblTitel);

                contentView.Children.Add(formDisplay);

                return contentView;
            });

            _popupLayout.PopupView.WidthRequest = DeviceDisplayInfo.Current.Width - 20;
            //Popup Anzeigen
            _popupLayout.Show(animate: false);
        }
    }
}
