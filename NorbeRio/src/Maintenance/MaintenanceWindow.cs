/*
 * Describes a maintenance period and, when built with the four-argument constructor, picks a
 * localized title and message for it. The constructor first stores the switch and the dates. It
 * then reads IsCurrentlyActive and IsPlannedInFuture, which compare those dates with DateTime.Now,
 * to choose between the individual, current and planned message keys. Title and Text are computed
 * only once, at construction, so later changes to Enabled or the dates leave them as they were.
 * The parameterless constructor leaves every property at its default.
 */
using System;
using NorbeRio.Locales;

namespace NorbeRio.Maintenance
{
    public class MaintenanceWindow
    {
        public MaintenanceWindow()
        {
        }

        public MaintenanceWindow(bool enabled, DateTime? fromDate, DateTime? toDate, bool individualText)
        {
            // These are assigned before the checks below because both status properties read these
            // three values.
            Enabled = enabled;
            FromDate = fromDate;
            ToDate = toDate;

            // The individual text takes priority whenever the window is active or upcoming, and
            // string.Format turns a missing date into an empty placeholder. If the window is
            // neither active nor upcoming, for example when Enabled is false, Title and Text stay
            // null.
            if ((IsCurrentlyActive || IsPlannedInFuture) && individualText)
            {
                // Title keeps whatever Locate returns, while each Text lookup falls back to an
                // empty format string when Locate yields null.
                Title = Strings.Locate("Andere.Wartungsmodus.Individuell.Titel");
                Text = string.Format(
                    Strings.Locate("Andere.Wartungsmodus.Individuell.Text") ?? "",
                    FromDate.HasValue ? FromDate.Value : null,
                    ToDate.HasValue ? ToDate.Value : null);
            }
            else if (IsCurrentlyActive)
            {
                Title = Strings.Locate("Andere.Wartungsmodus.Aktuell.Titel");
                // With both dates the from-to text is used and with only an end date the until
                // text. Otherwise the plain text is used, so a window with no end date still gets
                // a message.
                if (FromDate != null && ToDate != null)
                {
                    Text = string.Format(
                        Strings.Locate("Andere.Wartungsmodus.Aktuell.Text.VonBis") ?? "", FromDate.Value, ToDate.Value);
                }
                else if (ToDate != null)
                {
                    Text = string.Format(
                        Strings.Locate("Andere.Wartungsmodus.Aktuell.Text.Bis") ?? "", ToDate.Value);
                }
                else
                    Text = Strings.Locate("Andere.Wartungsmodus.Aktuell.Text") ?? "";
            }
            else if (IsPlannedInFuture)
            {
                // IsPlannedInFuture requires FromDate, so one of the two branches below always
                // sets Text.
                Title = Strings.Locate("Andere.Wartungsmodus.Geplant.Titel");
                if (FromDate != null && ToDate != null)
                {
                    Text = string.Format(
                        Strings.Locate("Andere.Wartungsmodus.Geplant.Text.VonBis") ?? "", FromDate.Value, ToDate.Value);
                }
                else if (FromDate != null)
                {
                    Text = string.Format(
                        Strings.Locate("Andere.Wartungsmodus.Geplant.Text.Von") ?? "", FromDate.Value);
                }
            }

        }

        /// <summary>
        /// Returns true when the window is enabled and has no FromDate, whatever ToDate holds. It
        /// also returns true when enabled and the local time lies between FromDate and ToDate
        /// inclusive, where a missing ToDate means no end. Example: FromDate 10:00 and ToDate 12:00
        /// with the time now 12:00 gives true, and 12:01 gives false.
        /// </summary>
        public bool IsCurrentlyActive
        {
            get
            {
                if (Enabled)
                {
                    if (!FromDate.HasValue)
                    {
                        return true;
                    }
                    else if (DateTime.Now >= FromDate)
                    {
                        if (!ToDate.HasValue || DateTime.Now <= ToDate)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true only when the window is enabled and FromDate lies strictly after
        /// DateTime.Now. Without a FromDate the window is never planned, and when the start equals
        /// the current time the window counts as active instead.
        /// </summary>
        public bool IsPlannedInFuture
        {
            get
            {
                if (Enabled)
                {
                    if (FromDate.HasValue)
                    {
                        return DateTime.Now < FromDate;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// When this is false, both status properties return false.
        /// </summary>
        public bool Enabled { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
