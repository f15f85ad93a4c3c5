/*
 * Reports the dashboard's Anstellung STID, or 0 when any step is null.
 */
using NorbeRio.Locales;
using WelsaNia.ViewModel;

namespace WelsaNia.Locales
{
	public class StidAccessor : IStidAccessor
	{
		public int STID => ViewModelLocator.Current?.DashboardView?.Anstellung?.STID ?? 0;
	}
}
