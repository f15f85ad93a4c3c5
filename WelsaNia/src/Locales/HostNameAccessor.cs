/*
 * Implements IHostNameAccessor and always reports an empty host name.
 */
using NorbeRio.Locales;

namespace WelsaNia.Locales
{
	public class HostNameAccessor : IHostNameAccessor
	{
		public string HostName => string.Empty;
	}
}
