/*
 * Holds float scroll values for one single-region mode and for nine separate regions of a mixed
 * mode.
 */
namespace DxPlay.Repository
{
    public struct FishEyeScaleValue
    {
        public float Scroll_1R;
        /// <summary>
        /// Each of the nine mixed-mode regions has its own named field rather than an array entry.
        /// </summary>
        public float Scroll_MixedMode_Region1;
        public float Scroll_MixedMode_Region2;
        public float Scroll_MixedMode_Region3;
        public float Scroll_MixedMode_Region4;
        public float Scroll_MixedMode_Region5;
        public float Scroll_MixedMode_Region6;
        public float Scroll_MixedMode_Region7;
        public float Scroll_MixedMode_Region8;
        public float Scroll_MixedMode_Region9;
    }
}
