namespace Alnotor.Common.SSL.Crypto
{
    /// <summary>
    /// Key specification of a CryptoAPI key container (wincrypt.h AT_KEYEXCHANGE / AT_SIGNATURE).
    /// </summary>
    public enum AT_SPEC
    {
        AT_KEYEXCHANGE = 1,
        AT_SIGNATURE = 2
    }
}
