namespace WelsaNia.Locales
{
    /// <summary>
    /// Locale keys of the app's own texts, for StringLocator.T.
    /// </summary>
    public static class StringId
    {
        public const string Dashboard_Activity = "Andere.Mobile.Dashboard.Activity";
        public const string Filter = "Andere.Mobile.Filter";
        public const string DataGrid_Show_All = "Andere.Mobile.DataGrid.Show_All";
        public const string DataGrid_Show_Opens = "Andere.Mobile.DataGrid.Show_Opens";
        // Shown for an activity that opens only in the web portal, as on the dashboard.
        public const string MessageBox_NotSupported = "Andere.Mobile.Activity.OnlyWeb";
    }
}
