namespace WelsaNia.Services
{
    /// <summary>
    /// Interface IKeyboardState
    /// </summary>
    public interface IKeyboardState
    {
        /// <summary>Determines whether the soft keyboard is shown.</summary>
        /// <returns><c>true</c> if the soft keyboard is shown, <c>false</c> otherwise.</returns>
        bool IsSoftKeyboardShow();

        /// <summary>
        /// Reports whether the device has a hardware button.
        /// </summary>
        bool HasPhysicalButton();

        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        void HideSoftKeyboard();

        /// <summary>
        /// Height of the soft keyboard as measured by the platform implementation.
        /// </summary>
        double KeyboardHeight();
    }
}
