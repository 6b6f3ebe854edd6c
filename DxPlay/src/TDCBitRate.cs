/*
 * Sample formats: 8, 16, 24 or 32-bit integer, or 32-bit float.
 */
namespace DxPlay
{
    public enum TDCBitRate
    {
        br8BitInteger,
        br16BitInteger,
        br24BitInteger,
        br32BitInteger,
        br32BitFloat
    }
}
