namespace DxPlay
{
    /// <summary>
    /// One PTZ preset as the camera lists it.
    /// </summary>
    public class PresetList
    {
        public int PresetId { get; set; }

        public string PresetName { get; set; }
    }
}
