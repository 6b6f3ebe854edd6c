/*
 * Pairs an array of scanned regions with a separately stored size.
 */
namespace DxPlay.Repository
{
    public struct SscanResult
    {
        public Sregion[] regionList;
        public int size;
    }
}
