/*
 * View modes, from raw fisheye through panoramas and rectilinear variants to no dewarping.
 */
namespace DxPlay.Repository
{
    public enum FisheyeViews
    {
        FISH_EYE,
        NORMAL_PANORAMA, // normal panorama
        DUAL_PANORAMA, // dual panorama
        RECTILINEAR,
        CLIPVIEWPANORAMA,
        RECTILINEAR_4R,
        RECTILINEAR_103R,
        RECTILINEAR_108R,
        NO_DEWARP_MODE
    }
}
