using System.Collections.Generic;
using System.Drawing;

namespace DxPlay.Repository
{
    /// <summary>
    /// Copying this struct shares lumaIdx and pointList, since both are references; changes through
    /// one copy show in the other.
    /// </summary>
    public struct Sregion //  Each motion zone's 
    {
        public int[] lumaIdx;
        public int tilesCount; // The number of tiles.
        public bool maskEnabledFlag;
        public string maskEnabled; // "true" or "false"
        public int threshold;
        public int sensitivity;
        public string enabled;

        public List<Point> pointList;
    }
}
