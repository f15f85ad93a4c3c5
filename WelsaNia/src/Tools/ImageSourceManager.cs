/*
 * Turns icon labels and file names into SVG image sources for the Xamarin.Forms UI through
 * FFImageLoading's SvgImageSource. A themed image fetched from the server is preferred, and an SVG
 * embedded in the app assembly is the fallback. FromIconName and FromFileExtesions first turn
 * their input into a file name such as "Familie 1.svg" through the two GetResourceName methods.
 * They then pass it to FromResource, which strips spaces and tries the current theme's SvgImages
 * map before the embedded resource list. The embedded names are read into a static list each time
 * an instance is constructed, and the Current property builds one instance on first use. When no
 * source knows the name, callers get null rather than an exception.
 */
using FFImageLoading.Svg.Forms;
using WelsaNia.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace WelsaNia.Tools
{
    /// <summary>
    /// Instances hold no state of their own. Every method reads the static resource list and the
    /// theme on Constants.Current at call time, so a given name can resolve differently after the
    /// theme changes, but never differently between instances.
    /// </summary>
    public class ImageSourceManager
    {
        /// <summary>
        /// Backing field for Current. It stays null until Current is first read, and this class
        /// never resets it afterwards.
        /// </summary>
        static ImageSourceManager _current;
        /// <summary>
        /// Full manifest resource names of the assembly that contains App, which FromResource
        /// searches under a fixed prefix. The field is static, so every instance shares it, and
        /// each run of the constructor replaces it with a newly built list.
        /// </summary>
        static List<string> _Resources;

        /// <summary>
        /// Lazily created shared instance. The first read constructs it, which also loads the
        /// resource list, and every later read returns that same object.
        /// </summary>
        public static ImageSourceManager Current
        {
            get 
            {
                if (_current == null)
                    _current = new ImageSourceManager();
                return _current;
            }
        }

        /// <summary>
        /// Reads the manifest resource names once per construction, so FromResource searches this
        /// in-memory list instead of querying the assembly on every lookup.
        /// </summary>
        public ImageSourceManager()
        {
            // GetTypeInfo().Assembly selects the assembly in which App is compiled, so only SVGs
            // embedded there can be found. ToList gives List.Contains, which FromResource uses for
            // exact, case-sensitive name checks.
            _Resources = typeof(App).GetTypeInfo().Assembly.GetManifestResourceNames().ToList();
        }

        /// <summary>
        /// Resolves a UI icon label to an image source. A name that already ends in .svg, in any
        /// letter case, goes straight to FromResource. Anything else is first mapped by
        /// GetResourceNameFromIcon, so "bell" becomes "glocke.svg". A null icon throws at ToLower.
        /// A label that neither the theme nor the embedded list knows yields null.
        /// </summary>
        public SvgImageSource FromIconName(string icon)
        {
            // Both public entry points check the resource list before doing any work and return
            // null instead of a source when it is missing.
            if (_Resources != null)
            {
                // ToLower is used only for this extension test. The mapping receives the unchanged
                // icon, so the switch sees the caller's original letter case, and "Bell" is not
                // treated as "bell".
                if (!icon.ToLower().EndsWith(".svg"))
                    icon = GetResourceNameFromIcon(icon);

                // Both paths meet here, so an explicit "Plus.svg" and the mapped label "add",
                // which also yields "Plus.svg", resolve identically.
                return FromResource(icon);
            }

            return null;
        }

        /// <summary>
        /// Picks an icon for a file or folder entry. The file name's extension chooses the SVG
        /// through GetResourceNameFromFileExtension, and directory forces the folder icon whatever
        /// the name looks like. That mapping always returns some name, so a null result here can
        /// only come from FromResource finding neither a theme entry nor an embedded file.
        /// </summary>
        public SvgImageSource FromFileExtesions(string fileName, bool directory = false)
        {
            if (_Resources != null)
            {
                var icon = GetResourceNameFromFileExtension(fileName, directory);

                return FromResource(icon);
            }

            return null;
        }

        /// <summary>
        /// Resolves a concrete SVG file name in two tiers. Spaces are removed first, so "Familie
        /// 1.svg" is looked up as "Familie1.svg". The theme map is then checked under
        /// "FAMILIE1.SVG", and a hit is loaded from the server. Otherwise the embedded resource
        /// "SPMobile.Resources.Svgs.Familie1.svg" is used if the assembly lists exactly that
        /// spelling. Null comes back when both tiers miss, and a null resource throws at Replace.
        /// </summary>
        public SvgImageSource FromResource(string resource)
        {
            // Many names from the mapping switch contain spaces, and both checks below use only
            // the stripped form. This step lines those names up with keys and embedded names
            // written without spaces.
            resource = resource.Replace(" ", "");
            // Theme images take priority over embedded ones. The ?. and the null test on SvgImages
            // make a missing theme, or a theme without an image map, skip this tier. Because the
            // key is upper-cased, "plus.svg" and "Plus.svg" hit the same theme entry.
            if (Constants.Current.CurrentTheme?.SvgImages != null && Constants.Current.CurrentTheme.SvgImages.ContainsKey(resource.ToUpper()))
                return SvgImageSource.FromUri(new Uri(Constants.Current.BaseUrl + Constants.Current.CurrentTheme.SvgImages[resource.ToUpper()]));
            // Unlike the theme lookup, this check is an exact, case-sensitive comparison against
            // the full resource name. Capitals, umlauts and underscores in the mapped names must
            // therefore match the embedded file names exactly as the assembly lists them.
            if (_Resources != null && _Resources.Contains("SPMobile.Resources.Svgs." + resource))
                return SvgImageSource.FromResource("SPMobile.Resources.Svgs." + resource);

            // Reached when neither tier knows the name. FromIconName and FromFileExtesions pass
            // this null straight back to their callers.
            return null;
        }

        /// <summary>
        /// Maps a UI icon label to an SVG file name. Most icons have German and English labels,
        /// written either with hyphens ("familie-kind") or with a space before a modifier ("familie
        /// kind"), and many labels share one file. Matching is exact and case-sensitive. Unlisted
        /// labels reach the default branch, which retries once without spaces and otherwise appends
        /// ".svg". Returned names may still contain spaces, which FromResource strips later.
        /// </summary>
        public string GetResourceNameFromIcon(string icon)
        {
            // A C# string switch compares ordinally. "Bell" therefore misses the "bell" case,
            // reaches the default branch and comes back as "Bell.svg" instead of "glocke.svg".
            switch (icon)
            {
                // This first block returns lower-case names with underscores, such as
                // "kontext_aktiv.svg", unlike the capitalised names further down. The embedded
                // lookup is case-sensitive, so these spellings must stay as written.
                case "kontext":
                case "context":
                    return "kontext.svg";
                // The " active" suffix selects the highlighted variant. The whole label is
                // matched, not parsed, so "kontext  active" with two spaces misses here: the
                // default branch turns it into "kontextactive", finds no case and returns
                // "kontextactive.svg".
                case "kontext active":
                case "context active":
                    return "kontext_aktiv.svg";
                case "abbruch":
                case "cancel":
                    return "abbruch.svg";
                // Both the "neg" and the "text-white" suffix select the same "_neg" file, in the
                // German and the English spelling alike.
                case "abbruch neg":
                case "abbruch text-white":
                case "cancel neg":
                case "cancel text-white":
                    return "abbruch_neg.svg";
                case "abbruch active":
                case "cancel active":
                    return "abbruch_aktiv.svg";
                case "filter":
                    return "filter.svg";
                case "filter active":
                    return "filter_aktiv.svg";
                case "glocke":
                case "bell":
                    return "glocke.svg";
                case "glocke neg":
                case "glocke text-white":
                case "bell neg":
                case "bell text-white":
                    return "glocke_neg.svg";
                case "kalender":
                case "calendar":
                    return "kalender.svg";
                case "kalender active":
                case "calendar active":
                    return "kalender_aktiv.svg";
                case "ok-small":
                    return "ok_small.svg";
                case "excel-small":
                case "excel-ex":
                case "sp-excel":
                case "sp-excel-ex":
                    return "sp_excel_ex.svg";
                // Each base label of this Excel icon is combined with every listed colour
                // spelling, including "grün" with an umlaut and the plain "grun". A colour not in
                // this grid falls to the default branch, so "excel-small blue" becomes
                // "excel-smallblue.svg".
                case "excel-small green":
                case "excel-small gruen":
                case "excel-small grün":
                case "excel-small grun":
                case "excel-ex green":
                case "excel-ex gruen":
                case "excel-ex grün":
                case "excel-ex grun":
                case "sp-excel green":
                case "sp-excel gruen":
                case "sp-excel grün":
                case "sp-excel grun":
                case "sp-excel-ex green":
                case "sp-excel-ex gruen":
                case "sp-excel-ex grün":
                case "sp-excel-ex grun":
                    return "sp_excel_ex_gruen.svg";
                case "excel-small active":
                case "excel-ex active":
                case "sp-excel active":
                case "sp-excel-ex active":
                    return "sp_excel_ex_aktiv.svg";
                // Active variants of the small search icon put "_aktiv" before "_small", giving
                // "suchen_aktiv_small.svg", and both the German and the English label reach it.
                case "suchen-small":
                case "search-small":
                    return "suchen_small.svg";
                case "suchen-small active":
                case "search-small active":
                    return "suchen_aktiv_small.svg";

                // From here on, file names are capitalised and may contain spaces or umlauts.
                // "Anpassung IV-Grad.svg", for example, becomes "AnpassungIV-Grad.svg" in
                // FromResource before any lookup.
                case "abt":
                    return "Abt.svg";
                case "ag-a":
                    return "AG_A.svg";
                case "ag-h":
                    return "AG_H.svg";
                case "ag-r":
                    return "AG_R.svg";
                case "aktion":
                case "action":
                    return "Aktion.svg";
                case "aktualisieren":
                case "refresh":
                    return "Aktualisieren.svg";
                case "anpassung-iv-grad":
                case "adjustment-disability-degree":
                    return "Anpassung IV-Grad.svg";
                case "anstellungen":
                case "employments":
                    return "Anstellungen.svg";
                case "auge-2":
                case "eye-2":
                    return "Auge 2.svg";
                case "auge":
                case "eye":
                    return "Auge.svg";
                case "augen-2":
                case "eyes-2":
                    return "Augen 2.svg";
                case "augen-4":
                case "eyes-4":
                    return "Augen 4.svg";
                case "baumansicht":
                case "treeview":
                    return "Baumansicht.svg";
                case "benutzer-gruppen":
                case "user-groups":
                    return "Benutzer Gruppen.svg";
                case "berechnen":
                case "calculate":
                    return "Berechnen.svg";
                // Four English labels and one German label all share the single
                // "BerechnenStichtag.svg" file.
                case "berechnen-stichtag":
                case "calculate-date":
                case "calculate-qualifying-date":
                case "calculate-deadline":
                    return "BerechnenStichtag.svg";
                case "berechntigungen":
                case "permissions":
                    return "Berechtigungen.svg";
                // Hyphenated and spaced labels are separate cases that return the same file, so
                // "bericht-weiss" here and "bericht weiss" below both end at "Bericht Weiss.svg".
                case "bericht-weiss":
                case "report-white":
                    return "Bericht Weiss.svg";
                case "bericht":
                case "report":
                    return "Bericht.svg";
                case "bericht weiss":
                case "bericht white":
                case "report weiss":
                case "report white":
                    return "Bericht Weiss.svg";
                case "bk":
                case "beitrags-konto":
                case "contribution-account":
                    return "BK.svg";
                case "bub":
                case "junge":
                case "boy":
                    return "Bub.svg";
                case "bvg-ex":
                    return "BVGEx.svg";
                case "csv":
                    return "CSV.svg";
                case "datenbank":
                case "database":
                    return "Datenbank.svg";
                case "datenbanken":
                case "datenbank-server":
                case "databases":
                case "database-server":
                    return "Datenbanken.svg";
                case "debug":
                    return "Debug.svg";
                case "doku":
                case "doc":
                case "dokumentation":
                case "documentation":
                    return "Doku.svg";
                case "drucken":
                case "print":
                    return "Drucken.svg";
                case "excel":
                    return "Excel.svg";
                // Labels with an inner space, such as "excel import", have to be listed as cases
                // of their own. Otherwise the default branch would strip the space and return
                // "excelimport.svg" instead of "ImportExcel.svg".
                case "excel import":
                    return "ImportExcel.svg";
                case "excel import-2":
                    return "ImportExcel2.svg";
                case "excel export":
                    return "ExportExcel.svg";
                case "excel-export":
                case "export-excel":
                    return "ExportExcel.svg";

                case "faktura":
                case "invoice":
                    return "Faktura.svg";
                // The plain family label maps to the numbered file "Familie 1.svg", the same
                // target as "familie-1". The spaced forms ("familie kind") and hyphenated forms
                // ("familie-kind") are listed separately but agree on their files.
                case "familie":
                case "family":
                    return "Familie 1.svg";
                case "familie 2":
                case "family 2":
                    return "Familie 2.svg";
                case "familie ehepartner":
                case "familie spouse":
                case "family ehepartner":
                case "family spouse":
                    return "Familie Ehepartner.svg";
                case "familie kind":
                case "familie child":
                case "family kind":
                case "family child":
                    return "Familie Kind.svg";
                case "familie-1":
                case "family-1":
                    return "Familie 1.svg";
                case "familie-2":
                case "family-2":
                    return "Familie 2.svg";
                case "familie-ehepartner":
                case "family-spouse":
                    return "Familie Ehepartner.svg";
                case "familie-kind":
                case "familie-child":
                    return "Familie Kind.svg";
                case "farbschema":
                case "colorscheme":
                    return "Farbschema.svg";
                // Without a qualifier, the favourite icon is the filled "Favorit voll.svg". Only
                // an explicit leer or empty variant, spaced or hyphenated, returns "Favorit
                // leer.svg".
                case "favorit":
                case "favourite":
                case "favorite":
                    return "Favorit voll.svg";
                case "favorit leer":
                case "favorit empty":
                case "favourite leer":
                case "favourite empty":
                case "favorite leer":
                case "favorite empty":
                    return "Favorit leer.svg";
                case "favorit voll":
                case "favorit filled":
                case "favorit full":
                case "favourite voll":
                case "favourite filled":
                case "favourite full":
                case "favorite voll":
                case "favorite filled":
                case "favorite full":
                    return "Favorit voll.svg";
                case "favorit-leer":
                case "favourite-empty":
                case "favorite-empty":
                    return "Favorit leer.svg";
                case "favorit-voll":
                case "favorit-gefuellt":
                case "favourite-full":
                case "favorite-full":
                case "favourite-filled":
                case "favorite-filled":
                    return "Favorit voll.svg";
                case "fehler":
                case "error":
                    return "Fehler.svg";
                case "fibu":
                case "finanzbuchhaltung":
                case "acct":
                case "financial-accounting":
                    return "Fibu.svg";
                // Person icons appear as hyphenated labels ("woman-dead") and as spaced
                // combinations of a German or English person word with a German or English state
                // ("frau dead", "woman tot"). All of them reach the same file for that state.
                case "frau-austritt":
                case "woman-discharge":
                case "woman-discharged":
                    return "Frau Austritt.svg";
                case "frau-invalid":
                case "woman-disability":
                    return "Frau Invalid.svg";
                case "frau-rentner":
                case "rentnerin":
                case "woman-pensioner":
                    return "Frau Rentner.svg";
                case "frau-tod":
                case "frau-tot":
                case "woman-death":
                case "woman-dead":
                    return "Frau Tod.svg";
                case "frau":
                case "woman":
                    return "Frau.svg";
                case "frau austritt":
                case "frau discharge":
                case "frau discharged":
                case "woman austritt":
                case "woman discharge":
                case "woman discharged":
                    return "Frau Austritt.svg";
                case "frau invalid":
                case "frau disability":
                case "woman invalid":
                case "woman disability":
                    return "Frau Invalid.svg";
                case "frau retner":
                case "frau rentnerin":
                case "frau pensioner":
                case "woman retner":
                case "woman rentnerin":
                case "woman pensioner":
                    return "Frau Rentner.svg";
                case "frau tod":
                case "frau tot":
                case "frau death":
                case "frau dead":
                case "woman tod":
                case "woman tot":
                case "woman death":
                case "woman dead":
                    return "Frau Tod.svg";
                case "funktion":
                case "function":
                    return "Funktion.svg";
                // Hyphenated labels for this icon family use the prefixes "gf" and "bc". Several
                // German and English suffixes share one file, so "gf-boni", "gf-bonus" and
                // "bc-bonus" all give "GF Bonus.svg".
                case "gf-ag":
                case "bc-ag":
                case "bc-employer":
                    return "GF AG.svg";
                case "gf-allgemein":
                case "gf-allgemein-1":
                case "bc-general":
                case "bc-general-1":
                    return "GF Allgemein 1.svg";
                case "gf-allgemein-2":
                case "bc-general-2":
                    return "GF Allgemein 2.svg";
                case "gf-anfrage-scheidung":
                case "bc-request-divorce":
                    return "GF AnfrageScheidung.svg";
                case "gf-auskap":
                case "bc-auskap":
                    return "GF Auskap.svg";
                case "gf-austritt":
                case "gf-austritt-1":
                case "bc-discharge":
                case "bc-discharge-1":
                    return "GF Austritt.svg";
                case "gf-austritt-2":
                case "bc-discharge-2":
                    return "GF Austritt 2.svg";
                case "gf-bonus":
                case "gf-boni":
                case "bc-bonus":
                    return "GF Bonus.svg";
                case "gf-einkauf":
                case "bc-purchase":
                    return "GF Einkauf.svg";
                case "gf-eintritt":
                case "bc-admission":
                    return "GF Eintritt.svg";
                case "gf-freiw":
                case "gf-freiwillig":
                case "bc-vol":
                case "bc-voluntary":
                    return "GF Freiw.svg";
                case "gf-heirat":
                case "bc-marriage":
                    return "GF Heirat.svg";
                case "gf-jab":
                case "gf-jahresabschluss":
                case "bc-annual":
                    return "GF Jab.svg";
                case "gf-lohn":
                case "bc-salary":
                    return "GF Lohn.svg";
                case "gf-offerte-pens":
                case "gf-offerte-pensionierung":
                case "bc-offer-retirement":
                    return "GF OffertePens.svg";
                case "gf-pens-weit":
                case "gf-pensionierung-weit":
                case "bc-retirement-far":
                    return "GF Pens Weit.svg";
                case "gf-plan":
                case "bc-plan":
                    return "GF Plan.svg";
                case "gf-scheidung":
                case "bc-divorce":
                    return "GF Scheidung.svg";
                case "gf-uu":
                case "gf-ubezahlter-urlaub":
                case "bc-uv":
                case "bc-unpaid-vacation":
                    return "GF UU.svg";
                case "gf-wef":
                case "gf-wohneigentumsfoerderung":
                case "bc-hop":
                case "bc-home-ownership-promotion":
                    return "GF WEF.svg";
                // The bare labels "gf", "geschaeftsfall", "bc" and "business-case" fall back to
                // "GF Allgemein 1.svg", the same file as "gf-allgemein-1".
                case "gf":
                case "geschaeftsfall":
                case "bc":
                case "business-case":
                    return "GF Allgemein 1.svg";
                // From here, each icon in this family is listed again as one of four prefix words,
                // a space, and a suffix, mostly in both languages. A new icon in this family needs
                // every combination added before all spellings resolve. A missing combination
                // falls to the default branch and yields a name such as "gfplan.svg".
                case "gf ag":
                case "gf employer":
                case "geschaeftsfall ag":
                case "geschaeftsfall employer":
                case "bc ag":
                case "bc employer":
                case "business-case ag":
                case "business-case employer":
                    return "GF AG.svg";
                case "gf allgemein":
                case "gf allgemein-1":
                case "gf general":
                case "gf general-1":
                case "geschaeftsfall allgemein":
                case "geschaeftsfall allgemein-1":
                case "geschaeftsfall general":
                case "geschaeftsfall general-1":
                case "bc allgemein":
                case "bc allgemein-1":
                case "bc general":
                case "bc general-1":
                case "business-case allgemein":
                case "business-case allgemein-1":
                case "business-case general":
                case "business-case general-1":
                    return "GF Allgemein 1.svg";
                case "gf allgemein-2":
                case "gf general-2":
                case "geschaeftsfall allgemein-2":
                case "geschaeftsfall general-2":
                case "bc allgemein-2":
                case "bc general-2":
                case "business-case allgemein-2":
                case "business-case general-2":
                    return "GF Allgemein 2.svg";
                case "gf anfrage-scheidung":
                case "gf request-divorce":
                case "geschaeftsfall anfrage-scheidung":
                case "geschaeftsfall request-divorce":
                case "bc anfrage-scheidung":
                case "bc request-divorce":
                case "business-case anfrage-scheidung":
                case "business-case request-divorce":
                    return "GF AnfrageScheidung.svg";
                case "gf auskap":
                case "geschaeftsfall auskap":
                case "bc auskap":
                case "business-case auskap":
                    return "GF Auskap.svg";
                case "gf austritt":
                case "gf austritt-1":
                case "gf discharge":
                case "gf discharge-1":
                case "geschaeftsfall austritt":
                case "geschaeftsfall austritt-1":
                case "geschaeftsfall discharge":
                case "geschaeftsfall discharge-1":
                case "bc austritt":
                case "bc austritt-1":
                case "bc discharge":
                case "bc discharge-1":
                case "business-case austritt":
                case "business-case austritt-1":
                case "business-case discharge":
                case "business-case discharge-1":
                    return "GF Austritt.svg";
                case "gf austritt-2":
                case "gf discharge-2":
                case "geschaeftsfall austritt-2":
                case "geschaeftsfall discharge-2":
                case "bc austritt-2":
                case "bc discharge-2":
                case "business-case austritt-2":
                case "business-case discharge-2":
                    return "GF Austritt 2.svg";
                case "gf bonus":
                case "gf boni":
                case "geschaeftsfall bonus":
                case "geschaeftsfall boni":
                case "bc bonus":
                case "bc boni":
                case "business-case bonus":
                case "business-case boni":
                    return "GF Bonus.svg";
                case "gf einkauf":
                case "gf purchase":
                case "geschaeftsfall einkauf":
                case "geschaeftsfall purchase":
                case "bc einkauf":
                case "bc purchase":
                case "business-case einkauf":
                case "business-case purchase":
                    return "GF Einkauf.svg";
                case "gf eintritt":
                case "gf admission":
                case "geschaeftsfall eintritt":
                case "geschaeftsfall admission":
                case "bc eintritt":
                case "bc admission":
                case "business-case eintritt":
                case "business-case admission":
                    return "GF Eintritt.svg";
                case "gf freiw":
                case "gf freiwillig":
                case "gf vol":
                case "gf voluntary":
                case "geschaeftsfall freiw":
                case "geschaeftsfall freiwillig":
                case "geschaeftsfall vol":
                case "geschaeftsfall voluntary":
                case "bc freiw":
                case "bc freiwillig":
                case "bc vol":
                case "bc voluntary":
                case "business-case freiw":
                case "business-case freiwillig":
                case "business-case vol":
                case "business-case voluntary":
                    return "GF Freiw.svg";
                case "gf heirat":
                case "gf marriage":
                case "geschaeftsfall heirat":
                case "geschaeftsfall marriage":
                case "bc heirat":
                case "bc marriage":
                case "business-case heirat":
                case "business-case marriage":
                    return "GF Heirat.svg";
                case "gf jab":
                case "gf jahresabschluss":
                case "gf annual":
                case "geschaeftsfall jab":
                case "geschaeftsfall jahresabschluss":
                case "geschaeftsfall annual":
                case "bc jab":
                case "bc jahresabschluss":
                case "bc annual":
                case "business-case jab":
                case "business-case jahresabschluss":
                case "business-case annual":
                    return "GF Jab.svg";
                case "gf lohn":
                case "gf salary":
                case "geschaeftsfall lohn":
                case "geschaeftsfall salary":
                case "bc lohn":
                case "bc salary":
                case "business-case lohn":
                case "business-case salary":
                    return "GF Lohn.svg";
                case "gf offerte-pens":
                case "gf offerte-pensionierung":
                case "gf offer-retirement":
                case "geschaeftsfall offerte-pens":
                case "geschaeftsfall offerte-pensionierung":
                case "geschaeftsfall offer-retirement":
                case "bc offerte-pens":
                case "bc offerte-pensionierung":
                case "bc offer-retirement":
                case "business-case offerte-pens":
                case "business-case offerte-pensionierung":
                case "business-case offer-retirement":
                    return "GF OffertePens.svg";
                case "gf pens-weit":
                case "gf pensionierung-weit":
                case "gf retirement-far":
                case "geschaeftsfall pens-weit":
                case "geschaeftsfall pensionierung-weit":
                case "geschaeftsfall retirement-far":
                case "bc pens-weit":
                case "bc pensionierung-weit":
                case "bc retirement-far":
                case "business-case pens-weit":
                case "business-case pensionierung-weit":
                case "business-case retirement-far":
                    return "GF Pens Weit.svg";
                case "gf plan":
                case "geschaeftsfall plan":
                case "bc plan":
                case "business-case plan":
                    return "GF Plan.svg";
                case "gf scheidung":
                case "gf divorce":
                case "geschaeftsfall scheidung":
                case "geschaeftsfall divorce":
                case "bc scheidung":
                case "bc divorce":
                case "business-case scheidung":
                case "business-case divorce":
                    return "GF Scheidung.svg";
                case "gf uu":
                case "gf ubezahlter-urlaub":
                case "gf uv":
                case "gf unpaid-vacation":
                case "geschaeftsfall uu":
                case "geschaeftsfall ubezahlter-urlaub":
                case "geschaeftsfall uv":
                case "geschaeftsfall unpaid-vacation":
                case "bc uu":
                case "bc ubezahlter-urlaub":
                case "bc uv":
                case "bc unpaid-vacation":
                case "business-case uu":
                case "business-case ubezahlter-urlaub":
                case "business-case uv":
                case "business-case unpaid-vacation":
                    return "GF UU.svg";
                case "gf wef":
                case "gf wohneigentumsfoerderung":
                case "gf hop":
                case "gf home-ownership-promotion":
                case "geschaeftsfall wef":
                case "geschaeftsfall wohneigentumsfoerderung":
                case "geschaeftsfall hop":
                case "geschaeftsfall home-ownership-promotion":
                case "bc wef":
                case "bc wohneigentumsfoerderung":
                case "bc hop":
                case "bc home-ownership-promotion":
                case "business-case wef":
                case "business-case wohneigentumsfoerderung":
                case "business-case hop":
                case "business-case home-ownership-promotion":
                    return "GF WEF.svg";
                case "import":
                    return "Import.svg";
                case "import-2":
                    return "Import2.svg";
                case "info":
                case "information":
                    return "Info.svg";
                case "invaliditaet":
                case "disability":
                    return "Invalidität.svg";
                case "jab":
                case "jahresabschluss":
                case "annual":
                    return "Jab.svg";
                // The plain "kinderrente" and "child-benefit" labels resolve to "Kinderrente
                // Neu.svg". Only the ablauf and expiry forms select "Kinderrente Ablauf.svg".
                case "kinderrente":
                case "child-benefit":
                    return "Kinderrente Neu.svg";
                case "kinderrente ablauf":
                case "kinderrente expiry":
                case "child-benefit ablauf":
                case "child-benefit expiry":
                    return "Kinderrente Ablauf.svg";
                case "kinderrente neu":
                case "kinderrente new":
                case "child-benefit neu":
                case "child-benefit new":
                    return "Kinderrente Neu.svg";
                case "kinderrente-ablauf":
                case "child-benefit-expiry":
                    return "Kinderrente Ablauf.svg";
                case "kinderrente-neu":
                case "child-benefit-new":
                    return "Kinderrente Neu.svg";
                case "kontrolle":
                case "control":
                    return "Kontrolle.svg";
                case "kontrolle-2":
                case "control-2":
                    return "Kontrolle 2.svg";
                case "krs-adresse":
                case "korrespondenzadresse":
                case "crs-address":
                case "correspondence-address":
                    return "KrsAdresse.svg";
                case "lizenz":
                case "license":
                    return "Lizenz.svg";
                case "gesperrt":
                case "locked":
                    return "Locked.svg";
                case "lohn":
                case "salary":
                    return "Lohn.svg";
                // ASCII labels such as "maedchen" return umlauted file names such as
                // "Mädchen.svg". The embedded check compares characters ordinally, so the resource
                // must be listed with the same Unicode spelling.
                case "maedchen":
                case "meitli":
                case "girl":
                    return "Mädchen.svg";
                case "makler":
                case "broker":
                    return "Makler.svg";
                case "mann-austritt":
                case "man-discharge":
                case "man-discharged":
                    return "Mann Austritt.svg";
                case "mann-invalid":
                case "man-disability":
                    return "Mann Invalid.svg";
                case "mann-rentner":
                case "rentner":
                case "man-pensioner":
                    return "Mann Rentner.svg";
                case "mann-tod":
                case "mann-tot":
                case "man-death":
                case "man-dead":
                    return "Mann Tod.svg";
                case "mann":
                case "man":
                    return "Mann.svg";
                case "mann austritt":
                case "mann discharge":
                case "mann discharged":
                case "man austritt":
                case "man discharge":
                case "man discharged":
                    return "Mann Austritt.svg";
                case "mann invalid":
                case "mann disability":
                case "man invalid":
                case "man disability":
                    return "Mann Invalid.svg";
                case "mann retner":
                case "mann pensioner":
                case "man retner":
                case "man pensioner":
                    return "Mann Rentner.svg";
                case "mann tod":
                case "mann tot":
                case "mann death":
                case "mann dead":
                case "man tod":
                case "man tot":
                case "man death":
                case "man dead":
                    return "Mann Tod.svg";
                case "mutation-stammdaten":
                case "mutation-master-data":
                case "mutation-data":
                    return "Mutation Stammdaten.svg";
                case "ok":
                    return "OK.svg";
                case "ordner-leer":
                case "folder-empty":
                    return "Ordner leer.svg";
                case "ordner-voll-weiss":
                case "folder-full-white":
                    return "Ordner voll Weiss.svg";
                case "ordner-voll":
                case "folder-full":
                    return "Ordner voll.svg";
                // The "order" labels resolve exactly like the "folder" labels, and the bare forms
                // of both give the empty folder "Ordner leer.svg".
                case "order":
                case "folder":
                    return "Ordner leer.svg";
                case "order leer":
                case "order empty":
                case "folder leer":
                case "folder empty":
                    return "Ordner leer.svg";
                case "order voll-weiss":
                case "order full-white":
                case "folder voll-weiss":
                case "folder full-white":
                    return "Ordner voll Weiss.svg";
                case "order voll":
                case "order full":
                case "folder voll":
                case "folder full":
                    return "Ordner voll.svg";
                case "outlook":
                    return "Outlook.svg";
                case "paar":
                case "couple":
                    return "Paar.svg";
                case "paar-2":
                case "couple-2":
                    return "Paar 2.svg";
                case "pausieren":
                case "pause":
                    return "Pausieren.svg";
                case "pdf":
                    return "PDF.svg";
                case "pendenzen":
                case "tasks":
                    return "Pendenzen.svg";
                case "pensionierung":
                case "retirement":
                    return "Pensionierung.svg";
                case "plus":
                case "add":
                    return "Plus.svg";
                case "rechnung-bezahlt":
                case "bill-paid":
                    return "Rechnung bezahlt.svg";
                case "rechnung-faellig":
                case "bill-due":
                    return "Rechnung fällig.svg";
                case "rechnung-normal":
                case "bill-normal":
                    return "Rechnung normal.svg";
                // A bill label without a state gives "Rechnung normal.svg", the same file as the
                // explicit "normal" variants.
                case "rechnung":
                case "bill":
                    return "Rechnung normal.svg";
                case "rechnung bezahlt":
                case "rechnung paid":
                case "bill bezahlt":
                case "bill paid":
                    return "Rechnung bezahlt.svg";
                case "rechnung faellig":
                case "rechnung due":
                case "bill faellig":
                case "bill due":
                    return "Rechnung fällig.svg";
                case "rechnung normal":
                case "bill normal":
                    return "Rechnung normal.svg";
                // All three labels, including "stop", share "Schliessen.svg".
                case "schliessen":
                case "stop":
                case "close":
                    return "Schliessen.svg";
                case "schriftgroesse":
                case "font-size":
                    return "Schriftgrösse.svg";
                // The plain label gives the numbered file "Simulation 1.svg", and only
                // "simulation-2" selects the second one.
                case "simulation":
                    return "Simulation 1.svg";
                case "simulation-2":
                    return "Simulation 2.svg";
                case "snapform":
                case "snap-form":
                    return "SnapForm.svg";
                case "sp-script":
                case "spscript":
                    return "SPScript.svg";
                case "sp-transfer":
                case "sptransfer":
                    return "SPTransfer.svg";
                case "sq1":
                    return "SQ1.svg";
                case "stiftung":
                case "foundation":
                    return "Stiftung.svg";
                case "search":
                case "suchen":
                    return "Suchen.svg";
                case "system-info":
				case "system-information":
                case "system-informationen":
                    return "System Informationen.svg";
                case "tarif":
                case "tariff":
                case "rate":
                    return "Tarif.svg";
                case "teamviewer":
                    return "Teamviewer.svg";
                case "teuerung":
                case "rising-prices":
                    return "Teuerung.svg";
                case "timeline":
                    return "Timeline.svg";
                case "todesfall-ehepartner":
                case "death-spouse":
                    return "Todesfall Ehepartner.svg";
                case "todesfall":
                case "death":
                    return "Todesfall.svg";
                case "todesfall ehepartner":
                case "todesfall spouse":
                case "death ehepartner":
                case "death spouse":
                    return "Todesfall Ehepartner.svg";
                case "transfer":
                    return "Transfer.svg";
                case "update-download":
                    return "Update download.svg";
                case "update-upload":
                    return "Update upload.svg";
                // A bare "update" gives the upload icon. Download needs an explicit
                // "update-download" or "update download".
                case "update":
                    return "Update upload.svg";
                case "update download":
                    return "Update download.svg";
                case "update upload":
                    return "Update upload.svg";
                case "upi":
                    return "UPI.svg";
                case "verbuchen":
                case "post":
                    return "Verbuchen.svg";
                // Both the -1 and the -2 labels return the same file, "Verbuchen_1.svg".
                case "verbuchen-1":
                case "post-1":
                case "verbuchen-2":
                case "post-2":
                    return "Verbuchen_1.svg";
                case "verlauf":
                case "history":
                    return "Verlauf.svg";
                case "warnung":
                case "warning":
                    return "Warnung.svg";
                case "word-dragdrop":
                case "word-dragndrop":
                case "word-drag-drop":
                case "word-drag-n-drop":
                    return "Word DragDrop.svg";
                case "word":
                    return "Word.svg";
                case "xml":
                    return "XML.svg";
                // The digit icons follow one pattern for 0 to 9. "zahl-10" has no case and
                // contains no spaces, so the default branch returns "zahl-10.svg".
                case "zahl-0":
                case "number-0":
                    return "Zahl 0.svg";
                case "zahl-1":
                case "number-1":
                    return "Zahl 1.svg";
                case "zahl-2":
                case "number-2":
                    return "Zahl 2.svg";
                case "zahl-3":
                case "number-3":
                    return "Zahl 3.svg";
                case "zahl-4":
                case "number-4":
                    return "Zahl 4.svg";
                case "zahl-5":
                case "number-5":
                    return "Zahl 5.svg";
                case "zahl-6":
                case "number-6":
                    return "Zahl 6.svg";
                case "zahl-7":
                case "number-7":
                    return "Zahl 7.svg";
                case "zahl-8":
                case "number-8":
                    return "Zahl 8.svg";
                case "zahl-9":
                case "number-9":
                    return "Zahl 9.svg";
                case "zahl-adresse":
                case "zahlungs-adresse":
                case "payment-address":
                    return "ZahlAdresse.svg";
                case "zahlungen-aktive":
                case "payments-actives":
                    return "ZahlungenAktive.svg";
                case "zahlungen-rentner":
                case "payments-pensioner":
                    return "ZahlungenRentner.svg";
                // Payment labels without a qualifier give "ZahlungenAktive.svg", and only the
                // rentner or pensioner forms select "ZahlungenRentner.svg".
                case "zahlungen":
                case "payments":
                    return "ZahlungenAktive.svg";
                case "zahlungen aktive":
                case "zahlungen actives":
                case "payments aktive":
                case "payments actives":
                    return "ZahlungenAktive.svg";
                case "zahlungen rentner":
                case "zahlungen pensioner":
                case "payments rentner":
                case "payments pensioner":
                    return "ZahlungenRentner.svg";
                case "zusatzperson":
                case "addional-person":
                    return "Zusatzperson.svg";
        
                // For unlisted labels, spaces are removed, and if that changed anything the switch
                // is tried again. "sp transfer" becomes "sptransfer" and then resolves to
                // "SPTransfer.svg".
                default:
                    string iconUrl = icon.Replace(" ", "");
                    // The retried label has no spaces left, so the nested call can never recurse
                    // again. It either matches a case or takes the final return, and the recursion
                    // is at most one level deep.
                    if (icon != iconUrl)
                        return GetResourceNameFromIcon(iconUrl);
                    // Unmatched labels without spaces become a file name by appending the
                    // extension and keep the caller's letter case, so "Bell" gives "Bell.svg".
                    return $"{icon}.svg";
            }
        }

        /// <summary>
        /// Chooses an SVG file name for a file-list entry from the last extension of fileName.
        /// Folders and extensionless names get "Ordnervoll.svg", a few image and office extensions
        /// get their own icons, and every other extension keeps "Bericht.svg". The result is
        /// already free of spaces, just as FromResource would reduce "Ordner voll.svg" to
        /// "Ordnervoll.svg".
        /// </summary>
        public string GetResourceNameFromFileExtension(string fileName, bool directory = false)
        {
            // Path.GetExtension returns only the last extension, including its dot.
            // "archive.tar.gz" yields ".gz", "README" yields an empty string, and a null fileName
            // yields null, which the test below treats as a folder.
            var fileExtension = System.IO.Path.GetExtension(fileName);
            // Default for any extension the switch does not list, such as ".txt", ".gz" or ".tif".
            string icon = "Bericht.svg";

            // directory overrides the extension, so a folder named "v1.pdf" still gets the folder
            // icon. The single | evaluates both operands, which gives the same result as || here
            // because neither has side effects.
            if (string.IsNullOrEmpty(fileExtension) | directory)
                icon = "Ordnervoll.svg";
            else
            switch (fileExtension.ToUpper())
            {
                // The switch compares the upper-cased extension, so ".jpg", ".JPG" and ".Jpg" all
                // reach "Image.svg". Only the spellings listed here match, so ".tif" keeps the
                // default icon.
                case ".BMP":
                case ".JPG":
                case ".JPEG":
                case ".TIFF":
                case ".GIF":
                case ".PNG":
                    icon = "Image.svg";
                    break;
                case ".PDF":
                    icon = "PDF.svg";
                    break;
                case ".DOC":
                case ".DOCX":
                    icon = "Word.svg";
                    break;
                case ".XLS":
                case ".XLSX":
                    icon = "Excel.svg";
                    break;
                case ".CSV":
                    icon = "CSV.svg";
                    break;
            }
            return icon;
        }

        /// <summary>
        /// Checks with a HEAD request whether url serves an SVG, without downloading the body. The
        /// call is synchronous and blocks until the server answers or the request times out. It
        /// returns true only when the content-type header equals "image/svg+xml" exactly. A value
        /// with parameters, such as "image/svg+xml; charset=utf-8", counts as false, and so does
        /// any failure caught below.
        /// </summary>
        bool UrlResourceExists(string url)
        {
            System.Net.HttpWebResponse response = null;
            // WebRequest.Create and this cast run before the try block. A malformed URL, an
            // unsupported scheme, or a non-HTTP request type therefore throws to the caller
            // instead of producing false.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            // HEAD asks only for headers, which is enough to read the content type.
            request.Method = "HEAD";

            try
            {
                // GetResponse throws WebException for error statuses and for network failures. The
                // bare catch below turns every such exception into the false result.
                response = (System.Net.HttpWebResponse)request.GetResponse();
                // WebHeaderCollection looks up header names case-insensitively. A missing header
                // gives null and so false, and the value must match character for character.
                return response.Headers.Get("content-type") == "image/svg+xml";
            }
            catch
            {
                /* Nothing to do */
            }
            finally
            {
                // Runs whether the check returned or threw. It closes the response and releases
                // the connection when one was obtained, and response stays null when GetResponse
                // failed.
                if (response != null) response.Close();
            }
            // Reached only after the catch block swallowed an exception.
            return false;
        }
    }
}
