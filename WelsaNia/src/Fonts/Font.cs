/*
 * Selects the icon font configured in Constants.Current.IconFont and resolves icons against it.
 * IconFont reads that setting on every access, FontRegular and FontSolid derive family names from
 * it, and IconCode lazily creates the matching IIconCode glyph table once. GetFontFamily picks the
 * family for an icon and GetFontIconCode picks its glyph string, so callers pair both to render
 * one icon.
 */
using WelsaNia.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelsaNia.Fonts
{
	public static class Font
	{
		/// <summary>
		/// These are the setting values the code recognizes; the setting string must match a member
		/// name exactly.
		/// </summary>
		public enum IconFonts
		{
			FontAwesome = 1,
			Iconic = 2
		}

		/// <summary>
		/// This cached glyph table backs IconCode and is shared by all callers.
		/// </summary>
		static IIconCode iconCode;

		/// <summary>
		/// Unknown or missing setting values fall back to FontAwesome, so only these two enum
		/// values are ever returned.
		/// </summary>
		public static IconFonts IconFont
		{
			get
			{
                switch (Constants.Current.IconFont)
                {
					case "Iconic":
						return IconFonts.Iconic;
					case "FontAwesome":
						return IconFonts.FontAwesome;
					default: 
						return IconFonts.FontAwesome;
                }
			}
		}

		public static IIconCode IconCode
		{
			get
			{
				// The table is created on first access and then kept. A later change to
				// Constants.Current.IconFont changes the family names but not this glyph table.
				if(iconCode==null)
				{
					switch (IconFont)
					{
						case IconFonts.FontAwesome:
							iconCode = new FontAwesomeCode();
							break;
						
						case IconFonts.Iconic:
							iconCode = new IconicCode();
							break;
						
					}
				}
				return iconCode;
			}
		}

		public static string FontRegular 
		{
			get 
			{
				switch (IconFont)
				{
					case IconFonts.FontAwesome:
						return "FontAwesomeRegular";
					
					// Iconic uses one family for both weights, which the shortcut in GetFontFamily
					// depends on.
					case IconFonts.Iconic:
						return "Iconic";
					default:
						return null;
				}
			}
		}

        public static string FontSolid
        {
            get
            {
                switch (IconFont)
                {
					case IconFonts.FontAwesome:
						return "FontAwesomeSolid";
					case IconFonts.Iconic:
						return "Iconic";

					default:
						return null;
				}
            }
        }


		public static string GetFontFamily(IconFontCode icon = IconFontCode.Standard, bool fontTitle = false, bool fontBold = false)
		{

			// When both weights share one family, as with Iconic, every non-Standard icon gets
			// that family without consulting the lists below.
			if (icon != IconFontCode.Standard && FontRegular == FontSolid) { return FontRegular; }

			switch (icon)
			{
				// With FontAwesome, these icons use the solid family.
				case IconFontCode.TabOverview:
				case IconFontCode.TabDocuments:
				case IconFontCode.TabContact:

				case IconFontCode.Fingerprint:
				case IconFontCode.Backspace:
				case IconFontCode.Circle:
				case IconFontCode.Back:

				case IconFontCode.Delete:

				case IconFontCode.Documents:
				case IconFontCode.Pen:
				case IconFontCode.Settings:
				case IconFontCode.Logout:

				case IconFontCode.SortUp:
				case IconFontCode.SortDown:
				case IconFontCode.FileDownload:
				case IconFontCode.File:

				case IconFontCode.Expanded:
				case IconFontCode.Collapsed:
				case IconFontCode.ArrowRight:
				case IconFontCode.ChevronDown:
				case IconFontCode.Search:
				case IconFontCode.WiFi:
				case IconFontCode.Server:
				case IconFontCode.Exclamation:
				case IconFontCode.Attachment:
				case IconFontCode.Camera:
				case IconFontCode.Bookmark:
					return FontSolid;
				// With FontAwesome, these icons use the regular family.
				case IconFontCode.TabMessages:
				case IconFontCode.TabDocumentTransfer:
				case IconFontCode.TabServices:
				case IconFontCode.TabProfile:

				case IconFontCode.Help:
				case IconFontCode.FaceID:
				case IconFontCode.Eye:
				case IconFontCode.EyeSlash:
				case IconFontCode.Communication:
				case IconFontCode.Contact:

				case IconFontCode.Date:
				case IconFontCode.Notification:
					return FontRegular;
				// Standard, and with FontAwesome any icon in neither group, gets an app text
				// family built from the flags. For example, fontTitle and fontBold both true give
				// "AppTitleFontBold", and both false give "AppFont".
				default:
					string t = fontTitle ? "Title" : "";
					string b = fontBold ? "Bold" : "";
					return "App" + t + "Font" + b;
			}
		}

		/// <summary>
		/// Maps each icon to the same-named glyph property of IconCode, which creates the glyph
		/// table on first use.
		/// </summary>
		public static string GetFontIconCode(IconFontCode icon)
		{
			switch (icon)
			{
				case IconFontCode.TabOverview:
					return IconCode.TabOverview;
				case IconFontCode.TabDocuments:
					return IconCode.TabDocuments;
				case IconFontCode.TabMessages:
					return IconCode.TabMessages;
				case IconFontCode.TabDocumentTransfer:
					return IconCode.TabDocumentTransfer;
				case IconFontCode.TabServices:
					return IconCode.TabServices;
				case IconFontCode.TabContact:
					return IconCode.TabContact;
				case IconFontCode.TabProfile:
					return IconCode.TabProfile;

				case IconFontCode.Help:
					return IconCode.Help;

				case IconFontCode.Fingerprint:
					return IconCode.Fingerprint;
				case IconFontCode.Backspace:
					return IconCode.Backspace;
				case IconFontCode.Circle:
					return IconCode.Circle;
				case IconFontCode.Back:
					return IconCode.Back;
				case IconFontCode.FaceID:
					return IconCode.FaceID;

				case IconFontCode.Delete:
					return IconCode.Delete;

				case IconFontCode.Eye:
					return IconCode.Eye;
				case IconFontCode.EyeSlash:
					return IconCode.EyeSlash;

				case IconFontCode.Documents:
					return IconCode.Documents;
				case IconFontCode.Communication:
					return IconCode.Communication;
				case IconFontCode.Pen:
					return IconCode.Pen;
				case IconFontCode.Contact:
					return IconCode.Contact;
				case IconFontCode.Settings:
					return IconCode.Settings;
				case IconFontCode.Logout:
					return IconCode.Logout;
				case IconFontCode.SortUp:
					return IconCode.SortUp;
				case IconFontCode.SortDown:
					return IconCode.SortDown;
				case IconFontCode.FileDownload:
					return IconCode.FileDownload;

				case IconFontCode.File:
					return IconCode.File;

				case IconFontCode.Expanded:
					return IconCode.Expanded;
				case IconFontCode.Collapsed:
					return IconCode.Collapsed;
				case IconFontCode.ArrowRight:
					return IconCode.ArrowRight;
				case IconFontCode.ChevronDown:
					return IconCode.ChevronDown;

				case IconFontCode.Date:
					return IconCode.Date;
				
				case IconFontCode.Search:
					return IconCode.Search;

				case IconFontCode.WiFi:
					return IconCode.WiFi;

				case IconFontCode.Server:
					return IconCode.Server;

				case IconFontCode.Exclamation:
					return IconCode.Exclamation;

				case IconFontCode.Attachment:
					return IconCode.Attachment;

				case IconFontCode.Camera:
					return IconCode.Camera;

				case IconFontCode.Bookmark:
					return IconCode.Bookmark;

				case IconFontCode.Notification:
					return IconCode.Notification;

				// Standard and any unmapped value give an empty string.
				default:
					return string.Empty;
			}
		}
	}
}
