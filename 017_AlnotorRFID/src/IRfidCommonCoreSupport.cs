namespace Alnotor.RFID
{
    /// <summary>
    /// Describe RFID common core support interface.
    /// </summary>
    public interface IRfidCommonCoreSupport
    {
        /// <summary>
        /// Gets the main path.
        /// </summary>
        string MainPath { get; }
        /// <summary>
        /// Gets length to be padded columns in bank when writing G2i+ tags.
        /// </summary>
        /// <value>The g2 im plus_ writing variable EPC bank size.</value>
        int G2IMPlus_WritingVariableEPCBankSize { get; }
        /// <summary>
        /// Gets the selected product.
        /// </summary>
        /// <param name="productSearchCode">The product search code.</param>
        /// <returns>System.Object.</returns>
        object SelectedProduct(string productSearchCode);
        /// <summary>
        /// Gets the value custom RFID field.
        /// </summary>
        /// <param name="rfidTag">The RFID tag.</param>
        /// <param name="nameAs">Name as.</param>
        /// <returns>System.Object.</returns>
        object GetValueCustomRfidField(RfidTag rfidTag, string nameAs);
        /// <summary>
        /// Tries the set value custom RFID field.
        /// </summary>
        /// <param name="rfidTag">The RFID tag.</param>
        /// <param name="nameAs">Name as.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        bool TrySetValueCustomRfidField(RfidTag rfidTag, string nameAs, object value);
    }
}
