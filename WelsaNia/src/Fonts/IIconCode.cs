/*
 * Declares numeric icon identifiers and an interface that gives each icon its glyph string per
 * platform. Every enum member except None and its alias Standard has a property of the same name
 * on IIconCode, so the two can be paired by name. The interface also carries six file-type glyphs
 * with no enum member.
 */
namespace WelsaNia.Fonts
{
    /// <summary>
    /// Numeric icon identifiers; the gaps are part of the values, so existing numbers must stay as
    /// they are.
    /// </summary>
    public enum IconFontCode
    {
        /// <summary>
        /// Zero is the default for an unset icon.
        /// </summary>
        None = 0, Standard = None,
        /// <summary>
        /// The tab icons take the contiguous values 1 to 7, in tab order from overview to profile.
        /// </summary>
        TabOverview = 1,
        TabDocuments = 2,
        TabMessages = 3,
        TabDocumentTransfer = 4,
        TabServices = 5,
        TabContact = 6,
        TabProfile = 7,
        /// <summary>
        /// From here the numbering skips values: 8, 9, 16, 20 and 23 belong to no member, and
        /// reusing them would give a new meaning to any stored number.
        /// </summary>
        Help = 10,
        Fingerprint = 11,
        Backspace = 12,
        Circle = 13,
        Back = 14,
        FaceID = 15,
        Delete = 17,
        Eye = 18,
        EyeSlash = 19,
        Documents = 21,
        Communication = 22,
        Pen = 24,
        Contact = 25,
        Settings = 26,
        Logout = 27,
        SortUp = 30,
        SortDown = 31,
        FileDownload = 40,
        File = 50,
        Expanded = 60,
        Collapsed = 61,
        ArrowRight = 65,
        ChevronDown = 66,
        Date = 70,
        Search = 71,
        WiFi = 72,
        Server = 73,
        Exclamation = 74,
        Attachment = 75,
        Camera = 76,
        Bookmark = 77,
        /// <summary>
        /// Notification stands alone at 88, well past the 70s block, so a new member needs a number
        /// not already taken here.
        /// </summary>
        Notification = 88
    }

    /// <summary>
    /// Per-platform glyph strings for the icon font, one property per icon.
    /// </summary>
    public interface IIconCode
    {
        /// <summary>
        /// These seven tab glyphs match the enum's Tab members with the same names.
        /// </summary>
        string TabOverview { get; }
        string TabDocuments { get; }
        string TabMessages { get; }
        string TabDocumentTransfer { get; }
        string TabServices { get; }
        string TabContact { get; }
        string TabProfile { get; }

        string Help { get; }
        string Fingerprint { get; }
        string Backspace { get; }
        string Circle { get; }
        string Back { get; }
        string FaceID { get; }
        string Delete { get; }
        string Eye { get; }
        string EyeSlash { get; }
        string Documents { get; }
        string Communication { get; }
        string Pen { get; }
        string Contact { get; }
        string Settings { get; }
        string Logout { get; }
        string SortUp { get; }
        string SortDown { get; }
        string FileDownload { get; }
        string File { get; }
        /// <summary>
        /// File type icons with no matching IconFontCode member.
        /// </summary>
        string Image { get; }
        string PDF { get; }
        string Word { get; }
        string Excel { get; }
        string Video { get; }
        string Audio { get; }
        /// <summary>
        /// From Expanded to Notification, the properties again follow the enum's names and order.
        /// </summary>
        string Expanded { get; }
        string Collapsed { get; }
        string ArrowRight { get; }
        string ChevronDown { get; }
        string Date { get; }
        string Search { get; }
        string WiFi { get; }
        string Server { get; }
        string Exclamation { get; }
        string Attachment { get; }
        string Camera { get; }
        string Bookmark { get; }
        string Notification { get; }
    }
}
