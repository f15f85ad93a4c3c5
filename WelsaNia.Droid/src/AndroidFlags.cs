namespace WelsaNia.Droid
{
    /// <summary>
    /// State shared between the Android renderers.
    /// </summary>
    public static class AndroidFlags
    {
        /// <summary>
        /// True while a BaseButton with IgnoreFocus is pressed, so that focus changes caused by the
        /// press can be ignored.
        /// </summary>
        public static bool IgnoreFocusChanges { get; set; }
    }
}
