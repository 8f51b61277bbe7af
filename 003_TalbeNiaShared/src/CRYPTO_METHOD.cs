/*
 * Names encrypt and decrypt directions for PC and server, plus REVERSE_VOLUME.
 */
namespace TalbeNia.Shared
{
    public enum CRYPTO_METHOD
    {
        PC_ENCRYPT,
        PC_DECRYPT,
        SERVER_ENCRYPT,
        SERVER_DECRYPT,
        REVERSE_VOLUME
    }
}
