/*
 * Enumerates who signs a transfer; each value also has an alias.
 */
namespace NorbeRio.DocumentTransfer
{
    public enum DocumentTransferSignWhoSigns
    {
        Just_me = 0, Me = Just_me,
        Me_and_my_partner = 1, MeAndMyPartner = Me_and_my_partner
    }
}
