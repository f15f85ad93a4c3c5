/*
 * Groups the ids STID, AGID, AbtID and AnstID of one record with its AnstStatus, Austritt date,
 * AbtName, title texts and icon. It also holds optional profile info and collections of dashboard
 * forms, business cases, report forms and activities.
 */
using System;
using System.Collections.Generic;
using NorbeRio.BusinessCase;

namespace NorbeRio
{
    public class Versicherte
    {
        public int STID { get; set; }
        public int AGID { get; set; }
        public int AbtID { get; set; }
        public int AnstID { get; set; }
        public string? AnstStatus { get; set; }
        public DateTime? Austritt { get; set; }
        public string AbtName { get; set; }
        public string? Titel { get; set; }
        public string? Subtitel { get; set; }
        public string? SubtitelKurz { get; set; }
        public string? Icon { get; set; }
        /// <summary>
        /// ProfileInfo and the collections below are nullable, so readers must handle null as well
        /// as empty.
        /// </summary>
        public Dictionary<string, object>? ProfileInfo { get; set; }
        public IEnumerable<DashboardForm>? DashboardForms { get; set; }
        public IEnumerable<BusinessCase.BusinessCaseDisplay>? BusinessCases { get; set; }
        public IEnumerable<ReportForm>? ReportForms { get; set; }
        public IEnumerable<Activity>? Activities { get; set; }
    }
}
