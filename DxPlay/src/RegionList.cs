namespace DxPlay
{
    /// <summary>
    /// Names the stored PTZ privacy region that VideoDockedControl.PTZRegionUpdate acts on.
    /// </summary>
    public class RegionList
    {
        public string RegionName { get; set; }
    }
}
