/*
 * Flags for where news popups appear. Bits combine, so StartPage | FirstLogin is 5.
 */
using System;

namespace NorbeRio.News
{
    [Flags]
    public enum NewsPopupMode
    {
        None = 0x00,
        StartPage = 0x01,
        Dashboard = 0x02,
        FirstLogin = 0x04
    }
}
