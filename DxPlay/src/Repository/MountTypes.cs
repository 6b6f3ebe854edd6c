/*
 * Mount positions: ceiling, wall or floor, valued zero through two.
 */
namespace DxPlay.Repository
{
    public enum MountTypes
    {
        CEILING,
        WALL,
        FLOOR
    }
}
