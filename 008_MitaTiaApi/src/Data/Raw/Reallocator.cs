namespace MitaTia.Api.Data.Raw
{
    // Delegates used during packing and unpacking
    internal delegate byte[] Reallocator(byte[] input, int requiredSize, out int reallocedSize);
}
