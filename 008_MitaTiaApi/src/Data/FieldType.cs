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
        // Other spellings of the members above, used across the parts.
        Double = DoubleScalar, RealType = DoubleScalar, Float = DoubleScalar, FloatingNumber = DoubleScalar, Decimal = DoubleScalar, Pr = DoubleScalar,
        Price = PriceScalar, PriceType = PriceScalar, DecimalType = PriceScalar,
        Int = IntScalar, Integer = IntScalar, IntType = IntScalar, IntegerType = IntScalar, Integral = IntScalar, LONG = IntScalar, Character = IntScalar,
        Long = LongScalar,
        String = StringScalar, Str = StringScalar, STRING = StringScalar, StringType = StringScalar, Alpha = StringScalar, AlphaNumericString = StringScalar, Char = StringScalar,
        Date = DateScalar,
        Time = TimeScalar,
        Empty = EmptyScalar,
        Error = ErrorScalar,
        Blob = BlobScalar, CompressedBlob = BlobScalar,
        DoubleVector = DoubleVec, PriceVector = PriceVec, IntVector = IntVec, StringVector = StringVec, DateVector = DateVec, TimeVector = TimeVec,
    }
}
