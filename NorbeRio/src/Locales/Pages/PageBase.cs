/*
 * Base for pages that carry a required, non-null name visible only inside the assembly.
 */
using System;

namespace NorbeRio.Locales.Pages
{
    public abstract class PageBase
    {
        internal PageBase(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        internal string Name { get; }
    }
}
