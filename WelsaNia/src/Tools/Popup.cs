/*
 * Queues popup requests in one static list and shows them one at a time in the SfPopupLayout that
 * is the content of the current page. Each public Show method builds a PopupItem, appends it and
 * calls Show only when no popup is open. Show takes the head of the queue, applies its options,
 * sizes and positions its view, opens the layout and then removes the item. The Closing handler,
 * attached on first access to PopupLayout, cancels the close and calls Show again while items
 * remain and the queue is not suspended, so queued popups follow each other in the same layout.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Syncfusion.XForms.PopupLayout;
using Microsoft.AppCenter.Crashes;
using WelsaNia.Views.Popup;
using Xamarin.Essentials;
using System.IO;
using WelsaNia.Controls;
using Xamarin.Forms.Xaml;
using NorbeRio.News;
using WelsaNia.ViewModel;
using WelsaNia.Resources;

namespace WelsaNia.Tools
{
    /// <summary>
    /// All popup state is static: the queue, the current item and the suspend flag are shared
    /// across every page, while the layout is looked up again from the current page on each access.
    /// </summary>
    public static class Popup
    {
        /// <summary>
        /// Returns the current page if its content is a PopupLayout
        /// </summary>
        public static Views.BaseContentPage PopupPage {
            get {
                // Only pages whose root content is an SfPopupLayout can host popups; on any other
                // page this is null, so Show opens nothing and queued items wait.
                if (App.Current.CurrentPage is Views.BaseContentPage page && page.Content is SfPopupLayout)
                    return page;

                return null;
            }
        }

        /// <summary>
        /// Returns the PopupLayout of the current page
        /// </summary>
        public static SfPopupLayout PopupLayout {
            get {
                if (PopupPage != null && PopupPage.Content is SfPopupLayout layout) {
                    // The flag lives on the page, so the Closing handler is attached once per
                    // page; without it each read of this property would attach another handler.
                    if (!PopupPage.PopupEventsSubscribed) {
                        PopupPage.PopupEventsSubscribed = true;
                        layout.Closing += (o, e) => {

                            // A PDF popup owns the viewer and the MemoryStream that Show created
                            // for it, so both are unloaded and disposed as it closes, before the
                            // next item can take its place.
                            if (CurrentPopupItem?.Type == PopupType.PDF && CurrentPopupItem.View is PdfViewer pdfView) {
                                if (pdfView?.PdfViewerControl != null) {
                                    pdfView.PdfViewerControl.Unload();
                                    if (pdfView.InputFileStream != null) {
                                        pdfView.InputFileStream.Dispose();
                                    }
                                }
                            }

                            // While items remain queued and popups are not suspended, the close
                            // is cancelled and the next item is shown in the same layout. The
                            // popup only really closes once the queue is empty or suspended.
                            if (Popups.Count > 0 && !isSuspended) {
                                // Cleared before Show so that a Show that does nothing (no layout)
                                // leaves no stale current item.
                                CurrentPopupItem = null;
                                Show();
                                // Cancelling keeps the layout open, so IsPopupOpen stays true and
                                // later requests only join the queue.
                                e.Cancel = true;
                            }

                        };
                    }

                    return layout;
                }

                return null;
            }
        }


        /// <summary>
        /// FIFO queue of pending popups; index 0 is the next one to show.
        /// </summary>
        static List<PopupItem> Popups = new List<PopupItem>();


        /// <summary>
        /// Set by Show and read by the Closing handler; it is not cleared when the last popup
        /// closes, only replaced by the next Show.
        /// </summary>
        public static PopupItem CurrentPopupItem { get; private set; }
        /// <summary>
        /// PopupType picks both the sizing branch and the layout show call in Show; numbering
        /// starts at 1, so an unset Type of 0 falls to the default branches.
        /// </summary>
        public enum PopupType { PopupMode = 1, Relative, Absolute, PDF }
        /// <summary>
        /// Only FullScreen changes behaviour: Show keeps the full display size and passes true to
        /// PopupLayout.Show; Center and null both measure the view.
        /// </summary>
        public enum PopupMode { Center = 1, FullScreen }
        public enum DialogResult { Yes = 1, No = 2, Cancel = 3 }


        /// <summary>
        /// Reads PopupLayout, so checking this also attaches the Closing handler on a popup page
        /// that has not been touched yet.
        /// </summary>
        public static bool IsPopupOpen { get { return PopupLayout != null && PopupLayout.IsOpen; } }


        /// <summary>
        /// Set by Suspend and cleared by Resume; while true, Show opens nothing and the Closing
        /// handler lets the popup close even if items remain queued.
        /// </summary>
        private static bool isSuspended = false;

        /// <summary>
        /// Opens the head of the queue: it applies the item's options, works out the popup size by
        /// type, fills the ContentTemplate, calls the matching show method and then removes the
        /// item. It does nothing when suspended, off a popup page or with an empty queue.
        /// </summary>
        private static void Show() {
            try {
                if (!isSuspended && (PopupLayout != null && Popups.Count > 0)) {
                    CurrentPopupItem = Popups[0];

                    PopupLayout.PopupView.ShowHeader = false;
                    PopupLayout.PopupView.ShowFooter = false;
                    PopupLayout.PopupView.ShowCloseButton = false;

                    // Items queued without options, such as absolute and PDF items, get a
                    // PopupOptions whose bool, int and double members are at their defaults:
                    // StaysOpen false, no shadow, zero border and zero overlay opacity.
                    var options = CurrentPopupItem.Options != null ? CurrentPopupItem.Options : new PopupOptions();

                    PopupLayout.StaysOpen = options.StaysOpen;
                    PopupLayout.ShowOverlayAlways = true;

                    PopupLayout.PopupView.AnimationMode = options.AnimationMode;
                    PopupLayout.PopupView.AnimationDuration = options.AnimationDuration;
                    PopupLayout.PopupView.AnimationEasing = options.AnimationEasing;

                    PopupLayout.PopupView.BackgroundColor = options.BackgroundColor;
                    PopupLayout.PopupView.PopupStyle.BorderThickness = options.BorderThickness;
                    PopupLayout.PopupView.PopupStyle.BorderColor = options.BorderColor;
                    PopupLayout.PopupView.PopupStyle.CornerRadius = options.CornerRadius;
                    PopupLayout.PopupView.PopupStyle.OverlayColor = options.OverlayColor;
                    // ShowOverlay only gates the opacity; when it is false, OverlayOpacity is
                    // ignored.
                    PopupLayout.PopupView.PopupStyle.OverlayOpacity = options.ShowOverlay ? options.OverlayOpacity : 0;
                    PopupLayout.PopupView.PopupStyle.HasShadow = options.HasShadow;

                    // Starting size is the whole display; FullScreen items keep it, other view
                    // items narrow it below and PDF items replace it.
                    double maxHeight = DeviceDisplayInfo.Current.Height;
                    double maxWidth = DeviceDisplayInfo.Current.Width;

                    bool show = false;
                    View popupView = null;

                    switch (CurrentPopupItem.Type) {
                        case PopupType.PopupMode:
                        case PopupType.Relative:
                        case PopupType.Absolute:
                            popupView = CurrentPopupItem.View;
                            PopupPage.SPContentInvisible = popupView;

                            // The result becomes the argument of PopupLayout.Show for PopupMode
                            // items; the Relative and Absolute branches do not use it.
                            show = CurrentPopupItem.Mode.HasValue && CurrentPopupItem.Mode.Value == PopupMode.FullScreen;
                            if (show) {
                                // Old Size (maxHeight/maxWidth) ist enough
                            }
                            else {
                                var requestView = popupView.Measure(PopupPage.Width, PopupPage.Height, MeasureFlags.IncludeMargins).Request;
                                // The display width minus 40 is the widest a popup may be; the
                                // same value is the clamp at the end of this branch and the
                                // full-width test for Relative items.
                                var maxViewWidth = DeviceDisplayInfo.Current.Width - 40; // Maximum width of SPPopup

                                // The view's request plus 4 on each axis; for example a 200 by 120
                                // request gives a 204 by 124 popup.
                                maxHeight = requestView.Height + 4;
                                maxWidth = requestView.Width + 4;

                                // If width is to big set width request and measure again
                                if (maxWidth > maxViewWidth) {
                                    // Remove other paddings to calculate new width
                                    var totalPaddingX = 0;
                                    // Horizontal padding is read only from ContentView,
                                    // StackLayout and Grid roots, and any other view counts as 0;
                                    // each side is rounded to the nearest int before adding.
                                    if (popupView is ContentView contentView) {
                                        totalPaddingX = System.Convert.ToInt32(contentView.Padding.Left) + System.Convert.ToInt32(contentView.Padding.Right);
                                    }
                                    else if (popupView is StackLayout stackLayout) {
                                        totalPaddingX = System.Convert.ToInt32(stackLayout.Padding.Left) + System.Convert.ToInt32(stackLayout.Padding.Right);
                                    }
                                    else if (popupView is Grid grid) {
                                        totalPaddingX = System.Convert.ToInt32(grid.Padding.Left) + System.Convert.ToInt32(grid.Padding.Right);
                                    }

                                    // Example: on a 400-wide display with border 2 and padding 10
                                    // plus 10, WidthRequest becomes 360 - 2 - 20 = 338, and the
                                    // view is measured again so its height follows the wrapping at
                                    // that width.
                                    popupView.WidthRequest = maxViewWidth - options.BorderThickness - totalPaddingX;
                                    PopupPage.SPContentInvisible = popupView;

                                    requestView = popupView.Measure(PopupPage.Width, PopupPage.Height, MeasureFlags.IncludeMargins).Request;

                                    maxHeight = requestView.Height + 4;
                                    maxWidth = requestView.Width + 4;
                                }

                                // Set maxHeight and maxWidth if are too big
                                maxHeight = Math.Min(maxHeight, DeviceDisplayInfo.Current.Height * 0.6);
                                // Together with the height cap at 60 percent of the display
                                // height, this bounds centred and relative popups; for example a
                                // 700-high view ends 480 high on an 800-high display.
                                maxWidth = Math.Min(maxWidth, DeviceDisplayInfo.Current.Width - 40);
                            }

                            break;

                        case PopupType.PDF:
                            // PDF items carry only bytes and a file name, so the viewer is built
                            // here over a new MemoryStream of those bytes, as wide as the display
                            // and 80 less than its height.
                            popupView = new PdfViewer {
                                InputFileStream = new MemoryStream(CurrentPopupItem.Contents),
                                FileName = Path.GetFileName(CurrentPopupItem.FileName),
                                HeightRequest = DeviceDisplayInfo.Current.Height - 80,
                                WidthRequest = DeviceDisplayInfo.Current.Width
                            };

                            // Stored back on the item so the Closing handler can find the viewer
                            // and release its stream.
                            CurrentPopupItem.View = popupView;

                            // PDF popups override the item options here: they stay open, have no
                            // corners or shadow, sit on an almost opaque black overlay and open at
                            // 0,0 at the viewer's own size.
                            PopupLayout.StaysOpen = true;
                            PopupLayout.PopupView.PopupStyle.CornerRadius = 0;
                            PopupLayout.PopupView.PopupStyle.HasShadow = false;
                            PopupLayout.PopupView.PopupStyle.OverlayColor = Color.Black;
                            PopupLayout.PopupView.PopupStyle.OverlayOpacity = 0.99;

                            // Position set for PDF fullscreen
                            CurrentPopupItem.AbsoluteX = 0;
                            CurrentPopupItem.AbsoluteY = 0;
                            maxHeight = popupView.HeightRequest;
                            maxWidth = popupView.WidthRequest;
                            show = false;
                            break;

                        default:
                            break;
                    }

                    // The template returns the same view instance every time it runs, so the
                    // item's view is shown as it is rather than rebuilt.
                    PopupLayout.PopupView.ContentTemplate = new DataTemplate(() => { return popupView; });
                    PopupLayout.PopupView.HeightRequest = maxHeight;
                    PopupLayout.PopupView.WidthRequest = maxWidth;

                    switch (CurrentPopupItem.Type) {
                        case PopupType.PopupMode:
                            PopupLayout.Show(show);
                            break;

                        case PopupType.Relative:

                            // Check if PopupView is fullscreen width and show beneath or above view
                            if (maxWidth == DeviceDisplayInfo.Current.Width - 40) {
                                // Item2 is the anchor's top screen coordinate. A full-width popup
                                // opens 15 from the left, below the anchor when placing it above
                                // would reach the top edge, otherwise above it. Example: anchor
                                // top 100 and popup height 150 gives 100 - 150 <= 0, so it opens
                                // at y = 100 plus the anchor height. Narrower popups go to
                                // ShowRelativeToView with the item's position and offsets.
                                double topCoord = DeviceDisplayInfo.Current.GetScreenCoordinates(CurrentPopupItem.RelativeView).Item2;
                                if (topCoord - maxHeight <= 0)
                                    PopupLayout.Show(15, topCoord + CurrentPopupItem.RelativeView.Height);
                                else
                                    PopupLayout.Show(15, topCoord - maxHeight);
                            }
                            else
                                PopupLayout.ShowRelativeToView(CurrentPopupItem.RelativeView, CurrentPopupItem.Position, CurrentPopupItem.AbsoluteX, CurrentPopupItem.AbsoluteY);

                            break;

                        case PopupType.Absolute:
                        case PopupType.PDF:
                            // Absolute and PDF items open at their stored coordinates, which for
                            // PDF were set to 0,0 above.
                            PopupLayout.Show(CurrentPopupItem.AbsoluteX, CurrentPopupItem.AbsoluteY);
                            break;

                        default:
                            break;
                    }

                    // The item leaves the queue only after its popup was opened, so an exception
                    // above keeps it at the head for the retry.
                    Popups.Remove(CurrentPopupItem);
                }
            }
            catch (Exception ex) {
                // Log
                Crashes.TrackError(ex);

                // Try again after failure
                Device.BeginInvokeOnMainThread(async () => {
                    // The retry runs on the main thread 200 ms later; if it fails again it logs
                    // and schedules another.
                    await Task.Delay(200);
                    Show();
                });
            }
        }

        /// <summary>
        /// Stops new popups from opening and lets the current one close without advancing the
        /// queue; queued items stay where they are.
        /// </summary>
        public static void Suspend() {
            isSuspended = true;
        }

        /// <summary>
        /// Calls Show at once, and Show does not check whether a popup is already open.
        /// </summary>
        public static void Resume() {
            isSuspended = false;
            Show();
        }

        /// <summary>
        /// Queues a centred DialogPopup with the given buttons. Unless addIfPopupsInQueue is true,
        /// the call is dropped when anything is queued or open. The dialog's minimum width is the
        /// smaller of 300 and the display width minus 50, so a 320-wide display gives 270.
        /// </summary>
        public static void ShowAlert(string title, string message, ActionPopupItem yes = null, ActionPopupItem no = null, ActionPopupItem cancel = null, bool staysOpen = true, bool addIfPopupsInQueue = false, PopupDialogOptions options = null) {

            if (!addIfPopupsInQueue) {
                if (Popups.Count > 0 || IsPopupOpen) return;
            }

            if (options == null)
                options = new PopupDialogOptions();

            var item = new PopupItem() {
                Type = PopupType.PopupMode,
                View =
                    new DialogPopup(title, message, yes, no, cancel) {
                        MinimumWidthRequest = Math.Min(300, DeviceDisplayInfo.Current.Width - 50),
                        HeaderBackgroundColor = options.HeaderBackgroundColor,
                        HeaderTextColor = options.HeaderTextColor,
                        ContentBackgroundColor = options.ContentBackgroundColor,
                        ContentTextColor = options.ContentTextColor
                    },
                Mode = PopupMode.Center,
                Options = new PopupOptions() {
                    StaysOpen = staysOpen
                }
            };

            Popups.Add(item);

            // Show is called only when nothing is open; otherwise the Closing handler reaches this
            // item when the current popup closes.
            if (!IsPopupOpen)
                Show();
        }

        /// <summary>
        /// Same queuing rules as ShowAlert, but nothing is queued when items is null or empty, and
        /// the popup always stays open.
        /// </summary>
        public static void ShowAction(string title, string description = null, bool showCloseButton = true, ObservableCollection<ActionPopupItem> items = null, bool addIfPopupsInQueue = false) {

            if (!addIfPopupsInQueue) {
                if (Popups.Count > 0 || IsPopupOpen) return;
            }

            if (items != null && items.Count > 0) {
                var item = new PopupItem() {
                    Type = PopupType.PopupMode,
                    View =
                        new ActionPopup(title, description, showCloseButton, items) {
                            MinimumWidthRequest = Math.Min(300, DeviceDisplayInfo.Current.Width - 50),
                        },
                    Mode = PopupMode.Center,
                    Options = new PopupOptions() {
                        StaysOpen = true
                    }
                };

                Popups.Add(item);

                if (!IsPopupOpen)
                    Show();
            }
        }

        /// <summary>
        /// Queues any view centred or full screen; null options fall back to a default PopupOptions
        /// in Show.
        /// </summary>
        public static void ShowPopup(View view, PopupMode mode, PopupOptions options = null, bool addIfPopupsInQueue = false) {

            if (!addIfPopupsInQueue) {
                if (Popups.Count > 0 || IsPopupOpen) return;
            }

            Popups.Add(new PopupItem() { Type = PopupType.PopupMode, View = view, Mode = mode, Options = options });

            if (!IsPopupOpen)
                Show();
        }

        // Help popups that name no position open below the tapped view, like the ones that pass
        // AlignBottom.
        public static void ShowPopup(View view, View relativeView, RelativePosition position = RelativePosition.AlignBottom, PopupOptions options = null, bool addIfPopupsInQueue = false) {

            if (!addIfPopupsInQueue) {
                if (Popups.Count > 0 || IsPopupOpen) return;
            }

            // Relative items keep the anchor view; Show either places the popup against it or, at
            // full width, above or below it.
            Popups.Add(new PopupItem() { Type = PopupType.Relative, View = view, RelativeView = relativeView, Position = position, Options = options });

            if (!IsPopupOpen)
                Show();
        }

        /// <summary>
        /// Absolute items carry no options, so Show applies a default PopupOptions and places the
        /// view at the given coordinates.
        /// </summary>
        public static void ShowPopup(View view, double absoluteX, double absoluteY, bool addIfPopupsInQueue = false) {

            if (!addIfPopupsInQueue) {
                if (Popups.Count > 0 || IsPopupOpen) return;
            }

            Popups.Add(new PopupItem() { Type = PopupType.Absolute, View = view, AbsoluteX = absoluteX, AbsoluteY = absoluteY });

            if (!IsPopupOpen)
                Show();
        }

        /// <summary>
        /// The bytes stay in the queue until Show wraps them in a viewer; nothing is read here.
        /// </summary>
        public static void ShowPDF(byte[] contents, string fileName, bool addIfPopupsInQueue = false) {

            if (!addIfPopupsInQueue) {
                if (Popups.Count > 0 || IsPopupOpen) return;
            }

            Popups.Add(new PopupItem() { Type = PopupType.PDF, Contents = contents, FileName = fileName });

            if (!IsPopupOpen)
                Show();
        }

        /// <summary>
        /// Queues one alert per entry with staysOpen false, bypassing the queue check, and records
        /// each id in the dashboard's shown list before queuing. The list is walked in reverse, so
        /// the last entry is queued and shown first.
        /// </summary>
        public static void ShowSecureNewsPopups(ObservableCollection<SecureAreaNews> secureAreanews) {

            if (secureAreanews != null && secureAreanews.Count > 0) {

                foreach (var popup in secureAreanews.Reverse()) {

                    ViewModelLocator.Current.DashboardView.SecurePopupNewsShowed.Add(popup.Id);

                    ShowAlert(popup.Title, popup.Message, null, null, null, false, true);
                }
            }
        }

        /// <summary>
        /// Same as ShowSecureNewsPopups, but the ids go into Constants.Current.PopupNewsShowed.
        /// </summary>
        public static void ShowStartPageNewsPopup(ObservableCollection<StartPageNews> startPageNews) {

            if (startPageNews != null && startPageNews.Count > 0) {

                foreach (var popup in startPageNews.Reverse()) {

                    Constants.Current.PopupNewsShowed.Add(popup.Id);

                    ShowAlert(popup.Title, popup.Message, null, null, null, false, true);
                }
            }
        }

        /// <summary>
        /// Same reverse-order queuing, with info-coloured header and body and light text; no id is
        /// recorded.
        /// </summary>
        public static void ShowBannerStartPageNewsPopup(ObservableCollection<StartPageNews> bannerStartPageNews) {

            if (bannerStartPageNews != null && bannerStartPageNews.Count > 0) {

                PopupDialogOptions options = new PopupDialogOptions() {
                    HeaderBackgroundColor = Color.FromHex(Constants.Current.InfoColor),
                    HeaderTextColor = Color.FromHex(Constants.Current.TextColorLight),
                    ContentBackgroundColor = Color.FromHex(Constants.Current.InfoColor),
                    ContentTextColor = Color.FromHex(Constants.Current.TextColorLight)
                };

                foreach (var popup in bannerStartPageNews.Reverse()) {
                    ShowAlert(popup.Title, popup.Message, null, null, null, false, true, options);
                }
            }
        }

        public static void Dismiss() {
            // Does nothing off a popup page.
            if (PopupLayout != null)
                PopupLayout.Dismiss();
        }
    }

    public partial class PopupOptions
    {
        /// <summary>
        /// Copied to SfPopupLayout.StaysOpen by Show; ShowAlert sets it from its argument,
        /// ShowAction always sets it and PDF items force it.
        /// </summary>
        public bool StaysOpen{ get; set; }
        /// <summary>
        /// Only gates OverlayOpacity; when false Show sets the overlay opacity to 0.
        /// </summary>
        public bool ShowOverlay { get; set; }
        /// <summary>
        /// Applied as the border thickness and also subtracted from the width request when a
        /// too-wide view is measured again.
        /// </summary>
        public int BorderThickness { get; set; }
        public int CornerRadius { get; set; }
        public double OverlayOpacity { get; set; }
        public bool HasShadow { get; set; }
        public AnimationMode AnimationMode { get; set; }
        public double AnimationDuration { get; set; }
        public AnimationEasing AnimationEasing { get; set; }
    }

    /// <summary>
    /// One queued popup request. Which members matter depends on Type: View and Mode for PopupMode,
    /// View, RelativeView and Position for Relative, the coordinates for Absolute, and Contents and
    /// FileName for PDF, where Show also fills View and zeroes the coordinates.
    /// </summary>
    public class PopupItem
    {
        public Popup.PopupType Type { get; set; }
        public View View { get; set; }
        public View RelativeView { get; set; }
        public RelativePosition Position { get; set; }
        public double AbsoluteX { get; set; }
        public double AbsoluteY { get; set; }
        /// <summary>
        /// Nullable; only FullScreen is treated specially, so null behaves like Center.
        /// </summary>
        public Popup.PopupMode? Mode { get; set; }
        public PopupOptions Options { get; set; }
        public byte[] Contents { get; set; }
        public string FileName { get; set; }
    }

    public class ActionPopupItem
    {
        /// <summary>
        /// One button of a dialog or action popup: its text, an optional action and whether
        /// pressing it should close the popup.
        /// </summary>
        public ActionPopupItem(string text, Action action = null, bool closePopup = true) {
            Text = text;
            Action = action;
            ClosePopup = closePopup;
        }

        public string Text { get; set; }
        public Action Action { get; set; }

        /// <summary>
        /// The initializer is overwritten by the constructor, whose parameter also defaults to
        /// true.
        /// </summary>
        public bool ClosePopup { get; set; } = true;
    }

    public class PromptDialog
    {
        /// <summary>
        /// Shows a text prompt through Acr.UserDialogs and returns the entered value on OK, or null
        /// on cancel; missing button labels fall back to "OK" and a fixed cancel label.
        /// </summary>
        public async static Task<string> ShowPrompt(string title, string message = null, string text = null, string placeholder = null, string ok = null, string cancel = null) {

            var promptResult = await UserDialogs.Instance.PromptAsync(new PromptConfig() {
                Title = title,
                Message = message,
                Text = text,
                Placeholder = placeholder,
                OkText = ok ?? "OK",
                CancelText = cancel ?? "Abbrechen",
                InputType = InputType.Default,
                AutoCorrectionConfig = AutoCorrectionConfig.Yes
            });

            if (promptResult.Ok)
                return promptResult.Value;

            return null;
        }
    }
}
