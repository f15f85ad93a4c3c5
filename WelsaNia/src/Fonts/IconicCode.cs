namespace WelsaNia.Fonts
{
    /// <summary>
    /// Glyph code points for the Iconic font, which serves both the regular and the solid role.
    /// </summary>
    public class IconicCode : IIconCode
    {
        // NAMING CONVENTION

        // Category
        //   Category_Filter/Variant

        // TABBAR ICONS

        public string TabOverview => "\uf197"; //icon_grid_bordered
        public string TabDocuments => "\uF222"; //icon_documents_alt_stroke
        /// <summary>
        /// TabMessages and Communication share one glyph; File, Word, Excel and TabDocuments share
        /// another.
        /// </summary>
        public string TabMessages => "\uf159"; //icon_mail_alt
        public string TabDocumentTransfer => "\uf194"; //icon_shield
        public string TabServices => "\uf109"; //icon_puzzle_alt
        public string TabContact => "\uf2be"; //icon_phone
        public string TabProfile => "\uf205"; //icon_profile

        // Settings
        public string Help => "\uf1f5"; //icon_right_quote

        // LOGIN SCREEN
        public string Fingerprint => "\uf2c1"; //icon_fingerprint

        // PIN CODE SCREEN
        public string Backspace => "\uf1d9"; //icon_backspace_alt
        public string Circle => "\uF26D"; //icon_genius

        // NAVIGATION
        public string Back => "\uF2EA"; //icon_left

        // FORMS
        public string FaceID => "\uf214";     // icon_profile_alt
        public string Delete => "\uF136"; // icon_close_alt

        /// <summary>
        /// Eye and EyeSlash map to separate code points, which must stay distinct so the two states
        /// can be told apart.
        /// </summary>
        public string Eye => "\uF15C"; // icon_doc_alt
        public string EyeSlash => "\uF15B"; // icon_doc_alt_stroke

        // LIST VIEW ICONS
        public string Documents => "\uF224"; // icon_folder_alt
        public string Communication => "\uf159"; // icon_mail_alt
        public string Pen => "\uf158"; // icon_pencil
        public string Contact => "\uf201"; // icon_info_alt
        public string Settings => "\uF1C6";     // icon_cog_alt

        //Buttons
        public string Logout => "\uF1AF";     // icon_clock_alt
        public string SortUp => "\uf2f8";     // icon_sort_desc_alt
        public string SortDown => "\uf2f2";   // icon_sort_asc_alt

        //Actions
        public string FileDownload => "\uf220"; // icon_folder_download

        // FILE EXTENSION
        public string File => "\uf222"; // icon_documents_stroke
        public string Image => "\uf17f"; // icon_photo
        public string PDF => "\uf14d"; // icon_cloud_upload_alt
        public string Word => "\uf222"; // icon_documents_stroke
        public string Excel => "\uf222"; // icon_documents_stroke
        public string Video => "\uf151"; // icon_film_alt
        public string Audio => "\uf14c"; // icon_cloud_alt

        // SMALL ARROWS
        public string Expanded => "\uf2fc";   // icon_arrow_up
        /// <summary>
        /// Collapsed and ChevronDown use the same glyph.
        /// </summary>
        public string Collapsed => "\uf2f9";  // icon_arrow_down

        // PAGE ARROW
        public string ArrowRight => "\uf2ee";  // icon_arrow-right_alt2   

        // CARET
        public string ChevronDown => "\uf2f9"; // icon_arrow_down

        public string Date => "\uf32e"; // icon_refresh

        public string Search => "\uF1C3"; // icon_cloud_upload

        public string WiFi => "\uf2e3"; // icon_wifi

        public string Server => "\uf1d2"; // icon_tacklebox_alt

        public string Exclamation => "\uf1f0"; // icon_quotations_alt2

        public string Attachment => "\uf10e"; // icon_link_alt

        public string Camera => "\uf28c"; // icon_camera

        public string Bookmark => "\uf11e"; // icon_bookmark_alt

        public string Notification => "\uf1fb"; //icon_quotations
    }
}
