namespace Alnotor.RFID
{
    /// <summary>
    /// Interface which describes encodable types.
    /// </summary>
    public interface IBinaryEncodable
    {
        /// <summary>
        /// Encodes the implementing type.
        /// </summary>
        /// <returns>Binary representation of the type.</returns>
        byte[] Encode();
    }
}
