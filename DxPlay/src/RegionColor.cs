/*
 * Four region colors, valued zero to three in listed order.
 */
namespace DxPlay
{
    public enum RegionColor
    {
        Red,
        Green,
        Black,
        Blue
    }
}
