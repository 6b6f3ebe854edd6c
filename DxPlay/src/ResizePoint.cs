/*
 * Marks the Start, End or None as the resize point.
 */
namespace DxPlay
{
    public enum ResizePoint
    {
        Start,
        End,
        None
    }
}
