/*
 * Hands NorbeRio the current language code read from StringLocator.Sprache.
 */
using NorbeRio.Locales;

namespace WelsaNia.Locales
{
	public class LanguageAccessor: ILanguageAccessor
	{
		public string Language => StringLocator.Sprache; 
	}
}
