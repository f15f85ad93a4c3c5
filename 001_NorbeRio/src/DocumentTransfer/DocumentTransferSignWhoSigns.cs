namespace NorbeRio.DocumentTransfer
{
    /// <summary>
    /// Whether only the user or also a partner signs.
    /// </summary>
    public enum DocumentTransferSignWhoSigns
    {
        Just_me = 0,
        Me_and_my_partner = 1
    }
}
