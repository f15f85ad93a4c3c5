/*
 * Enumerates how an offer step renders: Editor (0) or Display (1).
 */
namespace NorbeRio.Offer
{
    public enum OfferStepRenderMode
    {
        Editor = 0,
        Display = 1
    }
}
