namespace MitaTia.Api.Data
{
    /// <summary>
    /// Encoding of the data carried in a message.
    /// </summary>
    public enum DataFormat
    {
        /// <summary>
        /// Numeric values are part of the contract; do not renumber.
        /// </summary>
        Binary = 0,
        Unknown = 1,
    }
}
