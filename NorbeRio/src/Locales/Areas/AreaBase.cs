/*
 * Base for named areas; the name, required non-null, prefixes the resource keys of the types in
 * that area.
 */
using System;

namespace NorbeRio.Locales.Areas
{
    public abstract class AreaBase : IArea
    {
        internal AreaBase(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }
    }
}
