namespace MitaTia.Api.Data
{
    /// <summary>
    /// Data content type of a field.  Vector types have the Vector bit set.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Values are not in name order; LongScalar is 16 and Mimedor4Scalar 23.
        /// </summary>
        DoubleScalar = 1,
        PriceScalar = 2,
        IntScalar = 3,
        LongScalar = 16,
        StringScalar = 4,
        DateScalar = 5,
        TimeScalar = 6,
        EmptyScalar = 7,
        BlobScalar = 9,
        Mimedor4Scalar = 23,
        ErrorScalar = 8,
        /// <summary>
        /// Vector is bit 128; each vector type is its scalar plus 128, except LongVec, 135.
        /// </summary>
        Vector = 128,
        DoubleVec = 129,
        PriceVec = 130,
        IntVec = 131,
        LongVec = 135,
        StringVec = 132,
        DateVec = 133,
        TimeVec = 134,
    }
}
