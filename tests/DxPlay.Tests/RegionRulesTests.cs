using System.Collections.Generic;
using System.Drawing;
using DxPlay;
using DxPlay.Business;
using Xunit;

namespace DxPlay.Tests
{
    public class RegionRulesTests
    {
        [Theory]
        [InlineData(50, 50, true)]    // on the segment
        [InlineData(50, 53, true)]    // within the hit distance
        [InlineData(50, 60, false)]   // beside it
        [InlineData(103, 100, true)]  // near the end point
        [InlineData(110, 110, false)] // past the end point, on the extended line
        public void LineHitTestFollowsTheSegment(int x, int y, bool hit)
        {
            // The line runs from (0, 0) to (100, 100). (50, 60) is about 7 pixels off it and
            // misses, and (110, 110) lies on its extension, so hits stop at the end points.
            Assert.Equal(hit, new Line(0, 0, 100, 100).PointInObject(new Point(x, y)));
        }

        [Fact]
        public void RegionNameThatAnotherRegionHasIsRefused()
        {
            GridGenerator grid = new GridGenerator();
            grid.Regions = new List<RegionProperties>();
            RegionProperties door = new RegionProperties("Door", grid.CheckDuplicates);
            RegionProperties window = new RegionProperties("Window", grid.CheckDuplicates);
            grid.Regions.Add(door);
            grid.Regions.Add(window);
            using (MessageBoxes boxes = new MessageBoxes())
            {
                // Names compare without regard to case: DOOR clashes with Door, the name stays
                // Window, and a message is shown.
                window.Name = "DOOR";
                Assert.Equal("Window", window.Name);
                Assert.Contains("already exists", boxes.All);
            }
            window.Name = "Gate";
            Assert.Equal("Gate", window.Name);
        }
    }
}
