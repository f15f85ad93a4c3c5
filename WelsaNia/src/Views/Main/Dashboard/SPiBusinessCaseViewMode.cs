namespace WelsaNia.Views.Main.Dashboard
{
    /// <summary>
    /// Values of Constants.BusinessCaseMode: 0 shows the business cases as a carousel, List (1)
    /// as a list, and 2 starts with the carousel and switches on a tap of the header.
    /// </summary>
    public enum SPiBusinessCaseViewMode
    {
        List = 1
    }
}
