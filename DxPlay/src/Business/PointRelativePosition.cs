/*
 * Names the four tile corners clockwise, starting at upper left.
 */
namespace DxPlay.Business
{
    public enum PointRelativePosition
    {
        UPPER_LEFT,
        UPPER_RIGHT,
        LOWER_RIGHT,
        LOWER_LEFT
    }
}
