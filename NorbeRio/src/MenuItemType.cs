/*
 * Enumerates the menu item kinds Main, Footer and Other as 0 to 2.
 */
namespace NorbeRio
{
    public enum MenuItemType
    {
        Main = 0,
        Footer = 1,
        Other = 2
    }
}
