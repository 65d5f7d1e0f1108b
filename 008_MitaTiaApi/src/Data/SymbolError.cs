namespace MitaTia.Api.Data
{
    /// <summary>
    /// Error values reported for a requested symbol.
    /// </summary>
    public enum SymbolError
    {
        /// <summary>
        /// Zero means success; the gaps in numbering are part of the contract.
        /// </summary>
        NoError = 0,
        InvalidName = 1,
        NotPermissioned = 2,
        LimitExceeded = 3,
        RequestPending = 4,
        Dropped = 5,
        ServerError = 9,
        NoMatchingRecords = 10,
        Restored = 12,
    }
}
