/*
 * Describes a line by its slope, flagging vertical lines separately.
 */
namespace DxPlay.Repository
{
    public struct SimpleEquation
    {
        public bool isVertical;
        public float slope;
    }
}
