/*
 * Holds one theme's styling for an STID: seven named colors, a font family, custom CSS, five logo
 * URIs, an icon URI and background URIs. It also holds SVG images keyed by string and the mobile
 * name, icon visibility and styles. Colors and URIs are plain strings, and no format is enforced
 * here.
 */
using System.Collections.Generic;

namespace NorbeRio.Layout
{
    public class WebTheme
    {
        public int STID { get; set; }

        public string PrimaryColor { get; set; }

        public string SecondaryColor { get; set; }

        public string TertiaryColor { get; set; }

        public string InfoColor { get; set; }

        public string WarningColor { get; set; }

        public string SuccessColor { get; set; }

        public string ErrorColor { get; set; }

        public string FontFamily { get; set; }

        public string CustomCss { get; set; }

        public string LogoUri { get; set; }

        public string LogoUriD { get; set; }

        public string LogoUriF { get; set; }

        public string LogoUriI { get; set; }

        public string LogoUriE { get; set; }

        public string IconUri { get; set; }

        public string[] BackgroundUris { get; set; }

        public Dictionary<string, string> SvgImages { get; set; }

        public string MobileName { get; set; }

        public bool MobileIconVisible { get; set; }

        public string MobileStyles { get; set; }
    }
}
