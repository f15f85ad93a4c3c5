/*
 * Enumerates offer step contents: a data form, a data grid or substeps.
 */
namespace NorbeRio.Offer
{
    public enum OfferStepType
    {
        DataForm = 0,
        DataGrid = 1,
        Substeps = 2
    }
}
