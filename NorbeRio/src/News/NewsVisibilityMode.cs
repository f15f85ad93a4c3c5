/*
 * Flags for news visibility; Dashboard | Archive combines to 3.
 */
using System;

namespace NorbeRio.News
{
    [Flags]
    public enum NewsVisibilityMode
    {
        None = 0x00,
        Dashboard = 0x01,
        Archive = 0x02
    }
}
