using System.Collections.Generic;
using System.Linq;

using WelsaNia.Tools.ImagingLibrary.Entities;
using WelsaNia.Tools.ImagingLibrary.Filters;

using Xamarin.Forms;

namespace WelsaNia.Tools.ImagingLibrary
{
    using WelsaNia.Services;

    /// <summary>
    /// Manages the processing of filters to a source image.
    /// </summary>
    public class ImagingManager
    {
        /// <summary>
        /// Decodes the bytes through the platform IPixelMapHelper registered with
        /// DependencyService.
        /// </summary>
        public ImagingManager(byte[] source)
        {
            Filters = new List<FilterBase>();
            Original = DependencyService.Get<IPixelMapHelper>().GetPixelMap(new System.IO.MemoryStream(source));
        }

        public ImagingManager(PixelMap source)
        {
            Filters = new List<FilterBase>();
            Original = source;
        }

        /// <summary>
        /// Filters applied to the Image.
        /// </summary>
        public List<FilterBase> Filters { get; set; }

        /// <summary>
        /// Image provided as a source.
        /// </summary>
        internal PixelMap Input
        {
            get
            {
                var firstFilter = Filters.FirstOrDefault();

                // Every filter shares the first filter's Source. With no filters, a new PixelMap
                // is built from Original.
                return firstFilter != null ? firstFilter.Source : new PixelMap(this.Original);
            }
        }

        /// <summary>
        /// Result of Image after being processed.
        /// </summary>
        public PixelMap Output
        {
            get
            {
                // AddFilter gives all filters the same map, so this is the map every rendered
                // filter worked on. With no filters it is Original itself.
                return this.Filters.Count != 0 ? Filters.Last().Source : this.Original;
            }
        }
        
        /// <summary>
        /// Original Image without filters.
        /// </summary>
        public PixelMap Original { get; }

        /// <summary>
        /// Destroys a <see cref="ImagingManager"/> instance.
        /// </summary>
        public void Dispose()
        {
            // After this, Filters is null and every member that reads it throws. A second call
            // does nothing.
            if (Filters != null)
            {
                this.UndoAll();

                this.Filters = null;
            }
        }

        /// <summary>
        /// Add a <see cref="FilterBase"/> to the list of available filters.
        /// </summary>
        /// <param name="filter"><see cref="FilterBase"/> to be added.</param>
        public void AddFilter(FilterBase filter)
        {
            // Source must be set before Add. Input reads the first filter, so only the first
            // filter gets a new map and later filters share it.
            filter.Source = this.Input;

            Filters.Add(filter);
        }

        /// <summary>
        /// Process all available filters for the image.
        /// </summary>
        public void Render()
        {
            foreach (var filter in this.Filters)
            {
                // Only filters not yet applied run, in list order, so calling Render again does
                // not reapply them.
                if (!filter.IsApplied)
                {
                    filter.IsApplied = true;
                    filter.OnProcess();
                }
            }
        }

        /// <summary>
        /// Checks if can undo.
        /// </summary>
        /// <returns><c>True</c> if can undo, <c>False</c> otherwise.</returns>
        public bool CanUndo()
        {
            return this.Filters.Count > 0;
        }

        /// <summary>
        /// Undoes the changes in the image.
        /// </summary>
        public void Undo()
        {
            if (this.Filters.Count > 0)
            {
                // After the last filter is dropped, the rest are reset and pointed at a fresh map
                // from Original. Output shows them again only after the next Render.
                this.Filters.RemoveAt(this.Filters.Count - 1);

                var aux = new PixelMap(Original);

                foreach (var filter in this.Filters)
                {
                    filter.IsApplied = false;
                    filter.Source = aux;
                }
            }
        }

        /// <summary>
        /// Undoes all changes.
        /// </summary>
        public void UndoAll()
        {
            // With the list empty, Output falls back to Original.
            this.Filters.Clear();
        }
    }
}
