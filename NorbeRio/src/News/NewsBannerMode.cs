/*
 * Flags for where news banners appear. Bits combine, so StartPage | Dashboard is 3.
 */
using System;

namespace NorbeRio.News
{
    [Flags]
    public enum NewsBannerMode
    {
        None = 0x00,
        StartPage = 0x01,
        Dashboard = 0x02,
        FirstLogin = 0x04
    }
}
