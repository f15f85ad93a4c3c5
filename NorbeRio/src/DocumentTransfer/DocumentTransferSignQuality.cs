/*
 * Enumerates the signature quality levels SES, AES and QES as 0 to 2.
 */
namespace NorbeRio.DocumentTransfer
{
    public enum DocumentTransferSignQuality
    {
        SES = 0,
        AES = 1,
        QES = 2
    }
}
