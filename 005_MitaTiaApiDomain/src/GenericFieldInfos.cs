namespace MitaTia.Api.Domain
{
    /// <summary>
    /// Well-known fields that any table's data may carry.
    /// </summary>
    public static class GenericFieldInfos
    {
        public enum GenericFieldID
        {
            /// <summary>
            /// Status of the data: 9 means the server terminated the data (reconnect), 12 that
            /// the block is to be dropped.
            /// </summary>
            G_JA_STATUS = 9995,
        }
    }
}
