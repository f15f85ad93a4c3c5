/*
 * Creates one StringLocator when constructed, forwards Initialize to it, and returns that same
 * instance from the StringLocator property for the app to share.
 */
using System;
using System.Threading.Tasks;
using NorbeRio.Locales;

namespace WelsaNia.Locales
{
	public class StringLocatorAccessor : IStringLocatorAccessor
	{
		readonly StringLocator _stringLocator;
		public StringLocatorAccessor()
		{
			_stringLocator = new StringLocator();
		}

        public async Task Initialize()
        {
            await _stringLocator.Initialize();
		}

		public IStringLocator StringLocator => GetStringLocator();

		private IStringLocator GetStringLocator()
        {
			return _stringLocator;
		}
	}
}
