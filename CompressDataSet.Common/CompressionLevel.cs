/*
 * Declares four compression settings, with implicit values 0 to 3 in listed order.
 */
namespace CompressDataSet.Common
{
    public enum CompressionLevel
    {
        BestCompression,
        DefaultCompression,
        BestSpeed,
        NoCompression
    }
}
