/*
 * Groups the data for one Arbeitgeber record: STID and AGID keys, icon, title texts, and sequences
 * of dashboard forms, business cases, business case bundles, report forms, Versicherte and
 * activities. The sequences have no initializers and are null until assigned.
 */
using System.Collections.Generic;
using NorbeRio.BusinessCase;
using NorbeRio.BusinessCaseBundle;

namespace NorbeRio
{
    public class Arbeitgeber
    {
        public int STID { get; set; }
        public int AGID { get; set; }
        public string Icon { get; set; }
        public string Titel { get; set; }
        public string Subtitel { get; set; }
        public IEnumerable<DashboardForm> DashboardForms { get; set; }
        public IEnumerable<BusinessCaseDisplay> BusinessCases { get; set; }
        public IEnumerable<BusinessCaseBundleDisplay> BusinessCaseBundles { get; set; }
        public IEnumerable<ReportForm> ReportForms { get; set; }
        public IEnumerable<Versicherte> Versicherte { get; set; }
        public IEnumerable<Activity> Activities { get; set; }
    }
}
