/*
 * Internal list of source filter pins: two video, three audio.
 */
namespace DxPlay
{
    enum SourceFilterPin
    {
        PIN_H264,
        PIN_MJPEG,
        PIN_AAC,
        PIN_PCM,
        PIN_G711
    }
}
