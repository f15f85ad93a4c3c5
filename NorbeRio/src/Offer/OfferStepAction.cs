/*
 * Names an action offered on an offer step, with its title and an optional input form.
 */
namespace NorbeRio.Offer
{
    public class OfferStepAction
    {
        public string ActionName { get; set; }
        public string Title { get; set; }
        public DataForm? Form { get; set; }
    }

}
