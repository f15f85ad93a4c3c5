/*
 * Declares a parameterless Boolean-returning delegate and two transition enums nested in the
 * partial page class.
 */
using Syncfusion.XForms.PopupLayout;
using WelsaNia.Resources;
using WelsaNia.Web.SignalR;
using WelsaNia.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views
{
    public partial class BaseContentPage : ContentPage
    {
        #region Properties
        public delegate Boolean NavigationBackButton_EventHandler();

        /// <summary>
        /// Members start at 1, so a default PushTransitions value is 0, which matches no named
        /// member.
        /// </summary>
        public enum PushTransitions
        {
            FromLeft = 1,
            FromRight = 2,
            FromTop = 3,
            FromBottom = 4,
            Fade = 5
        }

        /// <summary>
        /// Values match PushTransitions one for one, so a cast maps FromLeft to ToLeft and Fade to
        /// Fade.
        /// </summary>
        public enum PopTransitions
        {
            ToLeft = 1,
            ToRight = 2,
            ToTop = 3,
            ToBottom = 4,
            Fade = 5
        }
        #endregion
    }
}
