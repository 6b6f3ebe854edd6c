namespace DxPlay
{
    /// <summary>
    /// The handle of a selected rectangle that is dragged; None moves the whole rectangle.
    /// </summary>
    public enum ResizeDirection
    {
        None,
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
