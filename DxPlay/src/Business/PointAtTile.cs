using System;
using System.Drawing;

namespace DxPlay.Business
{
    public struct PointAtTile
    {
        public PointRelativePosition Position; // PointRelativePosition: upper left == 0, upper right == 1, lower right == 2, lower left == 3'
        public Point Point; // The point taken on the motion zone
        public int Index; // Tile index 

        /// <summary>
        /// Defaults to UP, the zero member of ScanDirection, when not set.
        /// </summary>
        public ScanDirection Direction;
    }
}
