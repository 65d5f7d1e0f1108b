namespace MitaTia.Api.Data
{
    /// <summary>
    /// Error values that a field may carry instead of data.
    /// </summary>
    public enum FieldError
    {
        /// <summary>
        /// Negative values are local markers; non-negative ones are wire error codes.
        /// </summary>
        InvalidError = -1,
        FieldNotFound = 0,
        UnknownFormat = 1,
        FieldNoValue = 2,
        RequestPending = 4,
        NoRecord = 17,
        NotPermissioned = 31,
        FieldReset = 256,
        InvalidData = -2,
        InvalidBaseCode = -3,
    }
}
