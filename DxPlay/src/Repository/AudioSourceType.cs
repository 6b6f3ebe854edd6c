/*
 * Audio encodings: PCM, two G.711 variants, and AAC fixed at 10.
 */
namespace DxPlay.Repository
{
    public enum AudioSourceType
    {
        PCM_NONE,
        G711_ALAW,
        G711_ULAW,
        AAC  =   10
    }
}
