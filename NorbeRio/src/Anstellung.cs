/*
 * Groups the data for one Anstellung record: STID and AnstID keys, AnstStatus, title texts and
 * icon, a ProfileInfo dictionary and sequences of dashboard forms, business cases, report forms
 * and activities. None of these sequences is created here, so each stays null until a caller sets
 * it.
 */
using System.Collections.Generic;
using NorbeRio.BusinessCase;
using NorbeRio.BusinessCaseBundle;

namespace NorbeRio
{
    public class Anstellung
    {
        public int STID { get; set; }
        public int AnstID { get; set; }
        public string AnstStatus { get; set; }
        public string Titel { get; set; }
        public string Subtitel { get; set; }
        public string Icon { get; set; }
        public Dictionary<string, object> ProfileInfo { get; set; }
        public IEnumerable<DashboardForm> DashboardForms { get; set; }
        public IEnumerable<DashboardForm> DashboardBoxForms { get; set; }
        public IEnumerable<BusinessCaseDisplay> BusinessCases { get; set; }
        public IEnumerable<ReportForm> ReportForms { get; set; }
        public IEnumerable<Activity> Activities { get; set; }
    }
}
