namespace WelsaNia.Fonts
{
    /// <summary>
    /// Glyph code points for the FontAwesome families; TabDocuments and File share one glyph.
    /// </summary>
    public class FontAwesomeCode : IIconCode
    {
        // NAMING CONVENTION

        // Category
        //   Category_Filter/Variant

        // TABBAR ICONS
        public string TabOverview => "\uf0c9";        //fa-bars
        /// <summary>
        /// Each code point must exist in whichever family GetFontFamily chooses for that icon,
        /// solid or regular.
        /// </summary>
        public string TabDocuments => "\uf15c";       //fa-file-alt
        public string TabMessages => "\uf2b6";        //fa-bullhorn
        public string TabDocumentTransfer => "\uf14d"; //fa-shield-alt'
        public string TabServices => "\uf328";        //fa-layer-group
        public string TabContact => "\uf095";         //fa-phone
        public string TabProfile => "\uf007";         //fa-user

        // Settings
        public string Help => "\uf059";
        

        // LOGIN SCREEN
        public string Fingerprint => "\uf577";

        // PIN CODE SCREEN
        public string Backspace => "\uF55A"; //fa-backspace
        /// <summary>
        /// Settings, Logout, SortUp and SortDown are rendered with the solid family.
        /// </summary>
        public string Circle => "\uF111";    // fa-circle

        // NAVIGATION
        public string Back => "\uf060";       //fa-arrow-left

        // FORMS
        public string FaceID => "\uf5b8";     // fa-user-circle
        public string Delete => "\uF00D";     // fa-times

        public string Eye => "\uF06E";     // fa-eye
        public string EyeSlash => "\uF070";     // fa-eye-slash

        // LIST VIEW ICONS
        public string Documents => "\uF07C";  //fa-folder-open;
        public string Communication => "\uf0e0"; //fa-Communication
        public string Pen => "\uf304";        //fa-pen
        public string Contact => "\uf2bb";    //fa-address-book
        public string Settings => "\uF4FE";     //fa-cog

        //Buttons
        public string Logout => "\uF011"; //fa-power-off'
        public string SortUp => "\uF0D8";
        public string SortDown => "\uF0D7";

        //Actions
        public string FileDownload => "\uf56d"; //fa-file-download

        // FILE EXTENSION
        public string File => "\uf15c"; //fa-file-alt
        public string Image => "\uf1c5"; //fa-file-image
        public string PDF => "\uf1c1"; //fa-file-pdf
        public string Word => "\uf1c2"; //fa-file-word
        public string Excel => "\uf1c3"; //fa-file-excel
        public string Video => "\uf1c8"; //fa-file-video
        public string Audio => "\uf1c7"; //fa-file-audio

        // SMALL ARROWS
        public string Expanded => "\uf0d8";  // fa-caret-up
        public string Collapsed => "\uf0d7"; // fa-caret-down

        // PAGE ARROW
        public string ArrowRight => "\uf061"; // fa-arrow-right

        // CARET
        public string ChevronDown => "\uf078"; // fa-chevron-down
        public string Date => "\uf073"; // fa-calendar-alt

        public string Search => "\uf002"; // fa-search

        public string WiFi => "\uf1eb"; // fa-Wifi

        public string Server => "\uf233"; // fa-Server

        public string Exclamation => "\uf12a"; // fa-exclamation

        public string Attachment => "\uf0c6"; // fa-paperclip

        public string Camera => "\uf030"; // fa-camera

        public string Bookmark => "\uf02e"; // fa-bookmark

        public string Notification => "\uf0f3"; //fa-bell
    }
}
