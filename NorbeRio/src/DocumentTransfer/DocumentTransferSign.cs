/*
 * Carries signing options; WhoSigns and Quality are nullable, so either can stay unset
 * independently of Sign.
 */
namespace NorbeRio.DocumentTransfer
{
    public class DocumentTransferSign
    {
        public bool Sign { get; set; }

        public DocumentTransferSignWhoSigns? WhoSigns { get; set; }

        public string PartnerEmail { get; set; }

        public DocumentTransferSignQuality? Quality { get; set; }
    }
}
