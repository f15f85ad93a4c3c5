/*
 * Holds the app's translated strings and the current language code. Sprache resolves the language
 * from secure storage, the UI culture and the configured constants. Initialize downloads string
 * bundles for that language, and UpdateLocalesDictionary merges the bundle for an STID into
 * Locales, which T reads. LocalT reads a separate table from an embedded XML file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using NorbeRio.Locales;
using WelsaNia.Resources;
using WelsaNia.Tools;
using WelsaNia.Web;

namespace WelsaNia.Locales
{
	public class StringLocator : IStringLocator, INotifyPropertyChanged
	{
		/// <summary>
		/// These are the language codes accepted from storage, culture or the setter;
		/// DefaultLanguage itself is not checked against them.
		/// </summary>
		private readonly static string[] Languages = new[] { "D", "F", "I", "E" };

		public static StringLocator Current =>
			  App.StringLocatorAccessor.StringLocator as StringLocator;


		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Exceptions thrown by handlers are swallowed.
		/// </summary>
		public void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				try
				{
					PropertyChanged(this, new PropertyChangedEventArgs(name));
				}
				catch {
					//in case name is not a valid property name
				}
			}
		}


		private static string _sprache = string.Empty;
		public static string Sprache
		{
			get
			{
				// Resolved when the cache is empty: the stored value is used, else the first
				// letter of the UI culture ("fr" gives "F"). A code outside Languages is replaced
				// by DefaultLanguage, or "D" if that is empty.
				if (string.IsNullOrEmpty(_sprache))
				{
					_sprache = SecureStorage.Get<string>("Language", null);
					if (string.IsNullOrEmpty(_sprache))
					{
						_sprache = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Substring(0, 1).ToUpper();
					}

					if (!Languages.Contains(_sprache))
					{
						if (!string.IsNullOrEmpty(Constants.Current.DefaultLanguage))
						{
							_sprache = Constants.Current.DefaultLanguage;
						}
						else
						{
							_sprache = "D";
						}
					}
				}

				// This check runs on every read, so a cached code missing from a non-empty
				// SupportedLanguages is overwritten with DefaultLanguage or "D".
				if (Constants.Current.SupportedLanguages != null 
					&& Constants.Current.SupportedLanguages.Length > 0 
					&& !Constants.Current.SupportedLanguages.Contains(_sprache))
				{
						_sprache = string.IsNullOrEmpty(Constants.Current.DefaultLanguage) ? "D" : Constants.Current.DefaultLanguage;
				}

				return _sprache.ToUpper();
			}
			set
			{
				// Empty or unknown values are ignored; valid ones are persisted before being
				// cached.
				if (!string.IsNullOrEmpty(value) && Languages.Contains(value))
				{
					SecureStorage.Set("Language", value);
					_sprache = value;
				}
			}
		}

		Dictionary<string, string> locales = new Dictionary<string, string>();
		public Dictionary<string, string> Locales
		{
			get
			{
				return locales;
			}
			set
			{
				locales = value;
				OnPropertyChanged(nameof(Locales));
			}
		}

		/// <summary>
		/// Must complete before T can return translations. It loads bundles for the language
		/// current at that moment and applies the STID 0 bundle.
		/// </summary>
		public async Task Initialize()
		{
			stringBundles = await WebClient.Current.LayoutService.GetLocales(Sprache, null);
			UpdateLocalesDictionary(0);
		}

		private StringBundle[] stringBundles = null;

		/// <summary>
		/// STID 0 copies its bundle, while any other STID overlays its bundle on a copy of the STID
		/// 0 bundle. For example, {A:x,B:y} plus {B:z,C:w} gives {A:x,B:z,C:w}. With no bundles
		/// loaded or no matching bundle, Locales stays unchanged.
		/// </summary>
		public void UpdateLocalesDictionary(int stid = 0)
		{
			if (stringBundles != null)
			{
				StringBundle bundle = stringBundles.FirstOrDefault(x => x.STID == stid);
				if (bundle != null)
				{
					if (stid == 0)
					{
						Locales = new Dictionary<string, string>(bundle.Dictionary);
					}
					else
					{

						StringBundle defaultBundle = stringBundles.FirstOrDefault(x => x.STID == 0);
						Dictionary<string, string> dict = new Dictionary<string, string>();
						if (defaultBundle?.Dictionary != null)
						{
							dict = new Dictionary<string, string>(defaultBundle.Dictionary);
						}

						foreach (var kv in bundle.Dictionary)
						{
							if (dict.ContainsKey(kv.Key))
							{
								dict[kv.Key] = kv.Value;
							}
							else
							{
								dict.Add(kv.Key, kv.Value);
							}
						}
						Locales = dict;
					}


				}
			}
		}

		public string GetString(string key, string language, string hostName = null, int stid = 0)
		{
			throw new NotSupportedException("use T() for mapping locales");
		}




		/// <summary>
		/// Gets the translation for a key according to current locales dictionary.
		/// </summary>
		/// <returns>The translated value.</returns>
		/// <param name="key">Key.</param>
		public string T(string key, string defaultValue = null)
		{
			// Missing keys return defaultValue, which is null unless given.
			if (Locales.ContainsKey(key))
			{
				return Locales[key];
			}
			else
			{
				return defaultValue;
			}
		}

		
		private void LoadLocalLocales( )
		{
			var localeUrl = StringLocator.Sprache;
			var xml = XDocument.Load(typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("SPMobile.Resources.Locales.Locales.xml"));

			var ret = xml.Descendants("Locale").Select(
				r => new KeyValuePair<string,string>(r.Element("Name").Value, r.Element(localeUrl) == null ? null : r.Element(localeUrl).Value)
				);
			localLocales = new Dictionary<string, string>(ret.ToDictionary(x=>x.Key, x=> x.Value));
		}
		
		Dictionary<string, string> localLocales = null;
		/// <summary>
		/// The XML table is loaded on the first call, for the language current then, and kept.
		/// ToDictionary throws if two Locale entries share a Name, and an entry lacking that
		/// language's element maps to null.
		/// </summary>
		public string LocalT(string name)
		{
			if (localLocales==null)
			{
				LoadLocalLocales();
			}

			if (localLocales.ContainsKey(name))
			{
				return localLocales[name];
			}
			else
			{
				return null;
			}
		}
	}
}
