/*
 * Holds the name, icon, title and optional description of an offer for display.
 */
namespace NorbeRio.Offer
{
    public class OfferDisplay
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public string? Description { get; set; }
    }

}
