/*
 * Routes to the platform effect registered as SPMobile.TransparentSelectableEffect.
 */
using Xamarin.Forms;

namespace WelsaNia.Controls.Effects
{
    public class TransparentSelectableEffect : RoutingEffect
    {
        public TransparentSelectableEffect() : base("SPMobile.TransparentSelectableEffect")
        {

        }
    }
}
