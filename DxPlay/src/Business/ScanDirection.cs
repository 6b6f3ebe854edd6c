namespace DxPlay.Business
{
    /// <summary>
    /// Four directions clockwise from UP; NUM has value 4, their count.
    /// </summary>
    public enum ScanDirection
    {
        UP, RIGHT, DOWN, LEFT, NUM
    }
}
