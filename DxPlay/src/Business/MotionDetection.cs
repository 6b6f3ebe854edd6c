using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DxPlay.Repository;

namespace DxPlay.Business
{
    public class MotionDetection
    {
        private ViewerSetting m_viewerSettings;
        private int defaultMDSensitivity = 80;
        private int defaultMDThreshold = 10;

        // Fullscreen
        private bool isDefaultMDMaskEnabledFlag = false;
        private int defaultMDFullscreenRegion = 0;
        private int defaultMDFullscreenRegionSize = 1;
        private float columnOffset = 0;
        private float rowOffset = 0;

        // Partial view
        private float columnOffsetInViewer;
        private float rowOffsetInViewer;
        private float widthInViewer; // (column * columnStepSize)
        private float heightInViewer;

        private float ratioColumn;
        private float ratioRow;

        // Fullscreen
        private float columnStepSize;                   // Except for last column and last row
        private float rowStepSize;

        // Partial view
        private float columnStepSizeInViewer;
        private float rowStepSizeInViewer;

        private byte nonclickedTile = 0;
        private int notApplicableIndex = -100;

        // For BFS
        private int startQueue = 0;
        private int m_minRow = 0;
        private int m_minColumn = 0;
        private int m_nColumn;
        private int m_nRow;
        private int m_nMaxTile;
        private byte[,] tileMarks;
        private byte[,] tempTileMarks; // store the current situation when doing BFS
        private SscanResult scanResult;
        private SscanResult tempScanResult;
        private Point[] gQueue;
        private int gQueueFront; // First index(next) = End index(size)
        private int gQueueRear;  // Length = End index(size) - First index(next)

        public MotionDetection(ViewerSetting viewerSetting)
        {
            this.m_viewerSettings = viewerSetting;
            this.m_nColumn = Int32.Parse(viewerSetting.MotionDetectionSettings.ColumnGranularity);
            this.m_nRow = Int32.Parse(viewerSetting.MotionDetectionSettings.RowGranularity);
            this.m_nMaxTile = m_nColumn * m_nRow;
            // The working marks are a copy, so clicks change the saved marks only on save.
            this.tileMarks = (byte[,])viewerSetting.MotionDetectionSettings.TileMarks?.Clone();

            // Create tileMarks if there is no tileMarks when the program starts
            if (this.tileMarks == null)
            {
                // Without saved marks the grid starts with no tiles selected, saved and working.
                viewerSetting.MotionDetectionSettings.TileMarks = new byte[m_nRow, m_nColumn];
                this.tileMarks = new byte[m_nRow, m_nColumn];
            }
            this.scanResult = viewerSetting.MotionDetectionSettings.NewScanResult;
            this.tempScanResult = viewerSetting.MotionDetectionSettings.NewScanResult;

            // Calculate variables for changing motion detection location which reflects ratio of video size, column and row to original size
            //// Fullscreen
            this.columnOffset = viewerSetting.MotionDetectionSettings.ColumnOffset;
            this.rowOffset = viewerSetting.MotionDetectionSettings.RowOffset;
            this.columnStepSize = viewerSetting.MotionDetectionSettings.TileWidth;
            this.rowStepSize = viewerSetting.MotionDetectionSettings.TileHeight;

            ////// Ratio of video size to default size
            this.ratioColumn = (float)viewerSetting.VideoWidth / (float)viewerSetting.DefaultSize.Width;
            this.ratioRow = (float)viewerSetting.VideoHeight / (float)viewerSetting.DefaultSize.Height;

            //// Partial view
            //////// Global offset of tile(0,0)
            this.columnOffsetInViewer = viewerSetting.MotionDetectionSettings.ColumnOffset / this.ratioColumn;
            this.rowOffsetInViewer = viewerSetting.MotionDetectionSettings.RowOffset / this.ratioRow;
            this.widthInViewer = viewerSetting.MotionDetectionSettings.BorderWidth / this.ratioColumn;
            this.heightInViewer = viewerSetting.MotionDetectionSettings.BorderHeight / this.ratioRow;
            this.columnStepSizeInViewer = viewerSetting.MotionDetectionSettings.TileWidth / this.ratioColumn;
            this.rowStepSizeInViewer = viewerSetting.MotionDetectionSettings.TileHeight / this.ratioRow;
        }

        /// <summary>
        /// Desc: Generate image for motion bitmap
        /// </summary>
        /// <param name="clickedPoint">clicked point</param>
        /// <returns></returns>
        public Bitmap generateBitmap(Point clickedPoint)
        {
            MotionDetectionSetting mdsettings = m_viewerSettings.MotionDetectionSettings;

            //// if point indicates "x" then just update tileMarks, else stops
            this.updateTileMarks(clickedPoint);

            // Create background and draw line
            Bitmap myImage = new Bitmap(m_viewerSettings.DefaultSize.Width, m_viewerSettings.DefaultSize.Height, PixelFormat.Format32bppArgb);
            Graphics drawing = Graphics.FromImage(myImage);
            Pen blackPen = new Pen(Color.Black, 4);
            Pen redPen = new Pen(Color.Red, 2);
            drawing.Clear(Color.White);

            if (mdsettings.MotionDetectionEnabled && !mdsettings.MotionDetectionFullscreen)
            {
                // The <= gives n + 1 lines, closing the right and bottom edges of the grid.
                for (int i = 0; i <= this.m_nColumn; i++)
                {
                    drawing.DrawLine(blackPen, this.columnOffsetInViewer + (i * this.columnStepSizeInViewer), this.rowOffsetInViewer, this.columnOffsetInViewer + (i * this.columnStepSizeInViewer), this.rowOffsetInViewer + this.heightInViewer);
                }

                for (int i = 0; i <= this.m_nRow; i++)
                {
                    drawing.DrawLine(blackPen, this.columnOffsetInViewer, this.rowOffsetInViewer + (i * this.rowStepSizeInViewer), this.columnOffsetInViewer + this.widthInViewer, this.rowOffsetInViewer + (i * this.rowStepSizeInViewer));
                }

                //// if tileMarks[i, j] is marked then fill specific rectangles
                for (int i = 0; i < m_nRow; i++)
                {
                    for (int j = 0; j < m_nColumn; j++)
                    {
                        if (tileMarks[i, j] != 0)
                        {
                            // The rectangle is inset by one pixel on each side so the red outline
                            // stays inside the black grid lines.
                            drawing.DrawRectangle(redPen, this.columnOffsetInViewer + (j * this.columnStepSizeInViewer) + 1, this.rowOffsetInViewer + (i * this.rowStepSizeInViewer) + 1, this.columnStepSizeInViewer - 2, this.rowStepSizeInViewer - 2);
                        }
                    }
                }

                // The regions are rebuilt from tileMarks after every click, so each redraw gives a
                // new grouping.
                this.doBFS();
            }
            
            // Clear which are contructed before
            blackPen.Dispose();
            redPen.Dispose();
            drawing.Dispose();

            return myImage;
        }

        #region Private Method

        /// <summary>
        /// Desc: Update the current tile situation when clicked the mouse
        /// </summary>
        /// <param name="point">current clicked point</param>
        private void updateTileMarks(Point point)
        {
            // (-1, -1) means there was no click. The marks are then reloaded from the saved
            // settings, not toggled.
            if (point != new Point(-1, -1))
            {
                //// Compute the location of the clicked point to find which tile has to be changed
                float currentColumnLocation = (point.X - this.columnOffsetInViewer) / this.columnStepSizeInViewer;
                float currentRowLocation = (point.Y - this.rowOffsetInViewer) / this.rowStepSizeInViewer;

                if (currentColumnLocation < 0 || currentRowLocation < 0 || currentColumnLocation >= m_nColumn || currentRowLocation >= m_nRow)
                {
                    return;
                }

                // Toggles the tile under the click. The cast to int truncates, which works because
                // negative values have already been rejected.
                this.tileMarks[(int)currentRowLocation, (int)currentColumnLocation] = (
                    this.tileMarks[(int)currentRowLocation, (int)currentColumnLocation] == 0) ? (byte)1 : (byte)0;
            }
            else
            {
                this.tileMarks = (byte[,])m_viewerSettings.MotionDetectionSettings.TileMarks.Clone();
            }
        }

        /// <summary>
        /// Desc: Mark the tiles of a region in the current and the saved tile situation
        /// </summary>
        /// <param name="region">source region</param>
        private void updateTileMarks(Sregion region)
        {
            Sregion sourceRegion = region;
            int column, row;

            for (int j = 0; j < sourceRegion.tilesCount; j++)
            {
                // Tile index i lies at row i / m_nColumn and column i % m_nColumn, the inverse of
                // xy2Idx.
                column = sourceRegion.lumaIdx[j] % m_nColumn;
                row = sourceRegion.lumaIdx[j] / m_nColumn;
                // Writes both the working marks and the saved marks, so the grid shows the region
                // once it is loaded.
                this.tileMarks[row, column] = this.m_viewerSettings.MotionDetectionSettings.TileMarks[row, column] = 1;
            }
        }

        /// <summary>
        /// Desc: save tag
        /// </summary>
        public void saveTileMarks()
        {
            // The state stored is the last result saved to NewScanResult, which doBFS updates on
            // every redraw.
            this.scanResult = m_viewerSettings.MotionDetectionSettings.NewScanResult;
            this.m_viewerSettings.MotionDetectionSettings.TileMarks = (byte[,])this.tileMarks.Clone();
            this.m_viewerSettings.MotionDetectionSettings.ScanResult = this.scanResult;
        }

        /// <summary>
        /// Desc: In the initial setting, set the full screen scanResult
        /// </summary>
        public void setFullScreenScanResult()
        {
            int i;
            SscanResult fullScreenScanResult = new SscanResult();
            fullScreenScanResult.regionList = new Sregion[m_nMaxTile];

            // One region covers every tile, listed in index order, with the default sensitivity
            // and threshold.
            fullScreenScanResult.regionList[defaultMDFullscreenRegion].lumaIdx = new int[m_nColumn * m_nRow];
            fullScreenScanResult.size = defaultMDFullscreenRegionSize;
            fullScreenScanResult.regionList[defaultMDFullscreenRegion].tilesCount = m_nColumn * m_nRow;
            fullScreenScanResult.regionList[defaultMDFullscreenRegion].sensitivity = defaultMDSensitivity;
            fullScreenScanResult.regionList[defaultMDFullscreenRegion].threshold = defaultMDThreshold;
            fullScreenScanResult.regionList[defaultMDFullscreenRegion].enabled = "1";
            fullScreenScanResult.regionList[defaultMDFullscreenRegion].pointList = new List<Point>();
            for (i = 0; i < m_nColumn * m_nRow; i++)
            {
                fullScreenScanResult.regionList[defaultMDFullscreenRegion].lumaIdx[i] = i;
            }
            this.m_viewerSettings.MotionDetectionSettings.NewScanResult = fullScreenScanResult;
        }

        /// <summary>
        /// Desc: Return true/false whether a point exists in a specific region list
        /// </summary>
        /// <param name="idx">point index</param>
        /// <returns></returns>
        public bool checkPointInRegion(int idx)
        {
            SscanResult scanresult = m_viewerSettings.MotionDetectionSettings.NewScanResult;

            // Fullscreen mode always reports region 0 as the one that was clicked.
            if (m_viewerSettings.MotionDetectionSettings.MotionDetectionFullscreen)
            {
                m_viewerSettings.MotionDetectionSettings.ClickedRegion = defaultMDFullscreenRegion;
                return true;
            }
            else
            {
                //// Find which region the clicked point in
                for (int i = 0; i < scanresult.size; i++)
                {
                    // Mask regions and empty regions are never reported as the clicked region.
                    if (scanresult.regionList[i].tilesCount > 0 && scanresult.regionList[i].maskEnabledFlag == false)
                    {
                        for (int j = 0; j < scanresult.regionList[i].tilesCount; j++)
                        {
                            if (scanresult.regionList[i].lumaIdx[j] == idx)
                            {
                                m_viewerSettings.MotionDetectionSettings.ClickedRegion = i;
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            
        }

        /// <summary>
        /// Desc: Check whether there are more points than allowed in a specific region
        /// so that the warning window about "too many points" can be shown.
        /// </summary>
        /// <returns></returns>
        public bool checkPointNumber()
        {
            ViewerSetting viewerSettings = this.m_viewerSettings;
            SscanResult scanresult = viewerSettings.MotionDetectionSettings.NewScanResult;
            int maxPointPerList = viewerSettings.MotionDetectionSettings.MaxPointPerList;
            for (int i = 0; i < scanresult.size; i++)
            {
                // Returns true when any region's outline has more points than MaxPointPerList.
                if (scanresult.regionList[i].pointList.Count > maxPointPerList)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get next pointAtTile(struct) with index array and point shown
        /// </summary>
        /// <param name="currentPos"></param>
        /// <param name="columnNumber"></param>
        /// <param name="direction"></param>
        /// <param name="ratioWidth"></param>
        /// <param name="ratioHeight"></param>
        /// <returns></returns>
        public PointAtTile getNextPointAtTile(PointAtTile currentPos, int columnNumber, ScanDirection direction, float ratioWidth, float ratioHeight)
        {

            float rw = ratioWidth;
            float rh = ratioHeight;
            PointAtTile next = new PointAtTile();

            // Compute next index
            if (currentPos.Position == PointRelativePosition.UPPER_LEFT)
            {
                switch (direction)
                {
                    case ScanDirection.UP:
                        next.Index = currentPos.Index - columnNumber;
                        break;

                    case ScanDirection.RIGHT:
                        next.Index = currentPos.Index;
                        break;

                    case ScanDirection.DOWN:
                        // notApplicableIndex marks a step off the left or right edge of the grid.
                        // It is below every real tile index, so isTileInTileArray never matches
                        // it. Steps past the top or bottom give indexes outside the grid that also
                        // match no tile.
                        if (currentPos.Index % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index - 1;
                        break;

                    case ScanDirection.LEFT:
                        if (currentPos.Index % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index - columnNumber - 1;
                        break;
                }
            }
            else if (currentPos.Position == PointRelativePosition.UPPER_RIGHT)
            {
                switch (direction)
                {
                    case ScanDirection.UP:
                        if ((currentPos.Index + 1) % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index - columnNumber + 1;
                        break;

                    case ScanDirection.RIGHT:
                        if ((currentPos.Index + 1) % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index + 1;
                        break;

                    case ScanDirection.DOWN:
                        next.Index = currentPos.Index;
                        break;

                    case ScanDirection.LEFT:
                        next.Index = currentPos.Index - columnNumber;
                        break;
                }
            }
            else if (currentPos.Position == PointRelativePosition.LOWER_RIGHT)
            {
                switch (direction)
                {
                    case ScanDirection.UP:
                        if ((currentPos.Index + 1) % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index + 1;
                        break;

                    case ScanDirection.RIGHT:
                        if ((currentPos.Index + 1) % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index + columnNumber + 1;
                        break;

                    case ScanDirection.DOWN:
                        next.Index = currentPos.Index + columnNumber;
                        break;

                    case ScanDirection.LEFT:
                        next.Index = currentPos.Index;
                        break;
                }
            }
            else if (currentPos.Position == PointRelativePosition.LOWER_LEFT)
            {
                switch (direction)
                {
                    case ScanDirection.UP:
                        next.Index = currentPos.Index;
                        break;

                    case ScanDirection.RIGHT:
                        next.Index = currentPos.Index + columnNumber;
                        break;

                    case ScanDirection.DOWN:
                        if (currentPos.Index % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index + columnNumber - 1;
                        break;

                    case ScanDirection.LEFT:
                        if (currentPos.Index % columnNumber == 0)
                        {
                            next.Index = notApplicableIndex;
                        }
                        else next.Index = currentPos.Index - 1;
                        break;
                }
            }

            // Compute next Point
            switch (direction)
            {
                case ScanDirection.UP:
                    next.Point = new Point(currentPos.Point.X, currentPos.Point.Y - (int)(rowStepSize * rh));
                    next.Position = PointRelativePosition.UPPER_LEFT;
                    next.Direction = direction;
                    break;

                case ScanDirection.RIGHT:
                    next.Point = new Point(currentPos.Point.X + (int)(columnStepSize * rw), currentPos.Point.Y);
                    next.Position = PointRelativePosition.UPPER_RIGHT;
                    next.Direction = direction;
                    break;

                case ScanDirection.DOWN:
                    next.Point = new Point(currentPos.Point.X, currentPos.Point.Y + (int)(rowStepSize * rh));
                    next.Position = PointRelativePosition.LOWER_RIGHT;
                    next.Direction = direction;
                    break;

                case ScanDirection.LEFT:
                    next.Point = new Point(currentPos.Point.X - (int)(columnStepSize * rw), currentPos.Point.Y);
                    next.Position = PointRelativePosition.LOWER_LEFT;
                    next.Direction = direction;
                    break;
            }
            return next;
        }

        /// <summary>
        /// Check if a tile index is in "indexArray"
        /// </summary>
        /// <param name="index"></param>
        /// <param name="indexArray"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private bool isTileInTileArray(int index, int[] indexArray, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (indexArray[i] == index) return true;
            }
            return false;
        }

        /// <summary>
        /// Check if a point is in "Point List"
        /// </summary>
        /// <param name="point"></param>
        /// <param name="pointArray"></param>
        /// <returns></returns>
        private bool isPointInPointArray(Point point, List<Point> pointArray)
        {
            foreach (Point p in pointArray)
            {
                if (p == point)
                {
                    return true;
                }
                else if (p == new Point(point.X - 1, point.Y))
                {
                    return true;
                }
                else if (p == new Point(point.X + 1, point.Y))
                {
                    return true;
                }
                else if (p == new Point(point.X, point.Y - 1))
                {
                    return true;
                }
                else if (p == new Point(point.X, point.Y + 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Desc: Find which region is a mask region and record those in list.
        /// </summary>
        /// <param name="motionDetectionSettings"></param>
        private void findMaskRegion(MotionDetectionSetting motionDetectionSettings)
        {
            ViewerSetting viewerSettings = this.m_viewerSettings;
            MotionDetectionSetting mdsettings = motionDetectionSettings;
            SscanResult sourceScanResult = mdsettings.NewScanResult;
            SscanResult targetScanResult = new SscanResult();
            int sourceRegionIndex;
            int tempIndexOfNormal;
            
            int totalTargetRegion;

            Sregion firstRegion;
            Sregion sourceRegion;

            List<int> compareResultIndexList = new List<int>();
            List<List<int>> regroupResultIndexList = new List<List<int>>();
            int column = this.m_nColumn;
            int row = this.m_nRow;
            float offsetOfColumn = 0;
            float offsetOfRow = 0;
            float ratioOfWidth = (float)viewerSettings.VideoWidth / (float)mdsettings.BorderWidth;
            float ratioOfHeight = (float)viewerSettings.VideoHeight / (float)mdsettings.BorderHeight;

            targetScanResult = new SscanResult();
            targetScanResult.regionList = new Sregion[m_nMaxTile];
            targetScanResult.size = 0;

            totalTargetRegion = 0;
            for (sourceRegionIndex = 0; sourceRegionIndex < sourceScanResult.size; sourceRegionIndex++)
            {
                compareResultIndexList = new List<int>();
                firstRegion = new Sregion();
                sourceRegion = new Sregion();

                sourceRegion.lumaIdx = new int[row * column];
                sourceRegion.enabled = "0";
                sourceRegion.pointList = new List<Point>();

                // Find the mask region
                firstRegion = sourceScanResult.regionList[sourceRegionIndex];
                // Mask regions are copied as they are. Each normal region is copied and followed
                // by new mask regions made from the tiles its outline covers that are not among
                // its own tiles.
                if (firstRegion.maskEnabledFlag == true)
                {
                    targetScanResult.regionList[totalTargetRegion] = firstRegion;
                    targetScanResult.size = ++totalTargetRegion;
                }
                // Find the normal region which includes the following:
                //   1. Original(1st) Normal Region
                //   2. Replacement(2nd) Normal Region: (A.) or (B.)
                //      A. Replacement region separates the original region while not overlapping
                //      B. Replacement region separates the original region while overlapping
                else
                {
                    List<int> additionalMask = new List<int>();
                    // Step1: convert vertexes to original region
                    this.vertexToTile(ref firstRegion, ref sourceRegion, offsetOfColumn, offsetOfRow, ratioOfWidth, ratioOfHeight, ref additionalMask);

                    // Step2: compare two region(original & replacement) with result list
                    compareResultIndexList = compareTwoRegion(firstRegion, sourceRegion);

                    // Step3: regroup index of result list
                    regroupResultIndexList = regroupIndex(compareResultIndexList);

                    // Step4: fill the target region with result
                    targetScanResult.regionList[totalTargetRegion] = firstRegion;
                    targetScanResult.size = ++totalTargetRegion;
                    for (tempIndexOfNormal = 0; tempIndexOfNormal < regroupResultIndexList.Count; tempIndexOfNormal++)
                    {
                        Sregion nextSourceRegion = new Sregion();
                        int tempIndexOfLumaIndex = 0;
                        nextSourceRegion.lumaIdx = new int[row * column];
                        nextSourceRegion.tilesCount = 0;

                        // tiles count
                        nextSourceRegion.maskEnabledFlag = true;
                        nextSourceRegion.maskEnabled = "1";
                        nextSourceRegion.pointList = new List<Point>();

                        // Lumaindx
                        for (tempIndexOfLumaIndex = 0; tempIndexOfLumaIndex < regroupResultIndexList[tempIndexOfNormal].Count; tempIndexOfLumaIndex++)
                        {
                            nextSourceRegion.lumaIdx[tempIndexOfLumaIndex] = regroupResultIndexList[tempIndexOfNormal][tempIndexOfLumaIndex];
                        }
                        nextSourceRegion.tilesCount = regroupResultIndexList[tempIndexOfNormal].Count;

                        // Use native point list(same as tiles you scanned) to covert
                        this.tileToVertex(ref nextSourceRegion, offsetOfColumn, offsetOfRow, ratioOfWidth, ratioOfHeight);
                        targetScanResult.regionList[totalTargetRegion] = nextSourceRegion;
                        targetScanResult.size = ++totalTargetRegion;
                    }
                }
            }
            mdsettings.NewScanResult = targetScanResult;
        }

        /// <summary>
        /// Desc: Generate a result list with two regions(Source vs. Target) by comparing the luma index
        /// </summary>
        /// <param name="firstRegion">Source region</param>
        /// <param name="secondRegion">Target region</param>
        /// <returns></returns>
        private List<int> compareTwoRegion(Sregion firstRegion, Sregion secondRegion)
        {
            List<int> sourceIndexList = new List<int>();
            // Collects tiles of the second region that are not in the first one. If the first
            // region has no tiles, the inner loop never runs and nothing is added.
            for (int j = 0; j < secondRegion.tilesCount; j++)
            {
                for (int i = 0; i < firstRegion.tilesCount; i++)
                {
                    if (secondRegion.lumaIdx[j] == firstRegion.lumaIdx[i])
                    {
                        break;
                    }
                    else
                    {
                        if (i == firstRegion.tilesCount - 1)
                        {
                            // Reach the last element so add the address
                            sourceIndexList.Add(secondRegion.lumaIdx[j]);
                        }
                    }
                }
            }
            return sourceIndexList;
        }

        /// <summary>
        /// Desc: Split a list of tile indexes into groups of connected tiles
        /// </summary>
        /// <param name="sourceIndexList"></param>
        /// <returns></returns>
        private List<List<int>> regroupIndex(List<int> sourceIndexList)
        {
            List<List<int>> regroupResultIndexList = new List<List<int>>();
            List<int> everyRegroupResultIndexList;
            List<int> resultIndexTempList = new List<int>();

            // This is the caller's list, not a copy, and it is emptied as the tiles are grouped.
            List<int> sourceIndexListTemp = sourceIndexList;
            int column = this.m_nColumn;
            int row = this.m_nRow;
            int minColumn = this.m_minColumn;
            int minRow = this.m_minRow;
            int filterIndexListTempAdress = 0;
            int filterIndexListTempElement = 0;

            int tempIndexOfArray = 0;
            int remainder = -1; // If index(List) > 0 then index(List) % column >= 0
            int indexOfList;

            // Each outer pass takes the first remaining tile and collects everything connected to
            // it through its four neighbours. The pass ends when no connected tile is left in the
            // source list.
            while (sourceIndexListTemp.Count > filterIndexListTempAdress)
            {
                everyRegroupResultIndexList = new List<int>();
                resultIndexTempList.Clear();

                // Add head element for searching a specific group
                resultIndexTempList.Add(sourceIndexListTemp[0]);
                sourceIndexListTemp.RemoveAt(0);

                while (resultIndexTempList.Count > filterIndexListTempElement)
                {
                    // The head element
                    tempIndexOfArray = resultIndexTempList[0];

                    // Get a array of index which in a tile array we need
                    everyRegroupResultIndexList.Add(resultIndexTempList[0]);
                    resultIndexTempList.RemoveAt(0);

                    // Edge checks keep the search from wrapping across rows. Example: with 10
                    // columns, tile 9 is not joined to tile 10.
                    if (tempIndexOfArray % column != column - 1)
                    {
                        // Not in the most right column
                        if ((indexOfList = sourceIndexListTemp.IndexOf(tempIndexOfArray + 1)) != remainder)
                        {
                            // Add head element for searching a specific group
                            resultIndexTempList.Add(sourceIndexListTemp[indexOfList]);
                            sourceIndexListTemp.RemoveAt(indexOfList);
                        }
                    }
                    // m_minColumn and m_minRow are always 0 here, so these are the left and top
                    // edge checks.
                    if (tempIndexOfArray % column != minColumn)
                    {
                        // Not in the most left column (Or the special situation while restarting the md setting page)
                        if ((indexOfList = sourceIndexListTemp.IndexOf(tempIndexOfArray - 1)) != remainder)
                        {
                            // Add head element for searching a specific group
                            resultIndexTempList.Add(sourceIndexListTemp[indexOfList]);
                            sourceIndexListTemp.RemoveAt(indexOfList);
                        }
                    }
                    if (tempIndexOfArray / column != row - 1)
                    {
                        // Not in the last row
                        if ((indexOfList = sourceIndexListTemp.IndexOf(tempIndexOfArray + column)) != remainder)
                        {
                            // Add head element for searching a specific group
                            resultIndexTempList.Add(sourceIndexListTemp[indexOfList]);
                            sourceIndexListTemp.RemoveAt(indexOfList);
                        }
                    }
                    if (tempIndexOfArray / column != minRow)
                    {
                        // Not in the first row(Or the special situation while restarting the md setting page)
                        if ((indexOfList = sourceIndexListTemp.IndexOf(tempIndexOfArray - column)) != remainder)
                        {
                            // Add head element for searching a specific group
                            resultIndexTempList.Add(sourceIndexListTemp[indexOfList]);
                            sourceIndexListTemp.RemoveAt(indexOfList);
                        }
                    }
                }

                regroupResultIndexList.Add(everyRegroupResultIndexList);
            }

            return regroupResultIndexList;
        }

        /// <summary>
        /// Desc: Covert region-separate("tile") data type to scanresult("vertex") data type
        /// </summary>
        /// <param name="sourceRegion"></param>
        /// <param name="offsetOfColumn"></param>
        /// <param name="offsetOfRow"></param>
        /// <param name="ratioOfWidth"></param>
        /// <param name="ratioOfHeight"></param>
        private void tileToVertex(ref Sregion sourceRegion, float offsetOfColumn, float offsetOfRow, float ratioOfWidth, float ratioOfHeight)
        {
            bool isOutlineClosed = false;
            bool isNextSingleTileInArray = false;
            Point tempNextPoint = new Point();

            // Set the start point of the first element
            PointAtTile currentPosition = new PointAtTile();
            PointAtTile nextPosition = new PointAtTile();

            Sregion sourceRegionTemp = sourceRegion;
            float offsetOfColumnTemp = offsetOfColumn;
            float offsetOfRowTemp = offsetOfRow;
            float ratioOfWidthTemp = ratioOfWidth;
            // sourceRegion is a struct copied by value, but pointList is a reference, so the
            // outline built here reaches the caller's region through the shared list.
            float ratioOfHeightTemp = ratioOfHeight;

            // Start at the top-left and top-right corners of lumaIdx[0]. For a region from doBFS
            // this is the lowest-index tile, so its top edge is on the outline. Example: with 10
            // columns, tile 23 starts at column 3, row 2.
            sourceRegionTemp.pointList.Clear();
            tempNextPoint.X = (int)(offsetOfColumnTemp + (sourceRegionTemp.lumaIdx[0] % m_nColumn) * columnStepSize * ratioOfWidthTemp);
            tempNextPoint.Y = (int)(offsetOfRowTemp + (sourceRegionTemp.lumaIdx[0] / m_nColumn) * rowStepSize * ratioOfHeightTemp);
            sourceRegionTemp.pointList.Add(tempNextPoint);
            tempNextPoint.X = (int)(offsetOfColumnTemp + ((sourceRegionTemp.lumaIdx[0] % m_nColumn) + 1) * columnStepSize * ratioOfWidthTemp);
            tempNextPoint.Y = (int)(offsetOfRowTemp + (sourceRegionTemp.lumaIdx[0] / m_nColumn) * rowStepSize * ratioOfHeightTemp);
            sourceRegionTemp.pointList.Add(tempNextPoint);

            // The walk starts at the upper-right corner of the first tile and tries directions
            // clockwise from the one after the current direction. The first direction that leads
            // to a tile of the region is taken.
            currentPosition.Position = PointRelativePosition.UPPER_RIGHT;
            currentPosition.Point = tempNextPoint;
            currentPosition.Index = sourceRegionTemp.lumaIdx[0];
            currentPosition.Direction = ScanDirection.LEFT;

            // Compute next point and next index
            do
            {
                nextPosition.Direction = currentPosition.Direction;
                do
                {
                    // Add one to index temporarily to go indirect adjacent direction
                    nextPosition.Direction = (ScanDirection)(((int)nextPosition.Direction + 1) % (int)ScanDirection.NUM);
                    nextPosition = this.getNextPointAtTile(currentPosition, m_nColumn, nextPosition.Direction, ratioOfWidthTemp, ratioOfHeightTemp);

                    // Step1: check if next point is in cross-shaped area
                    isNextSingleTileInArray = isTileInTileArray(nextPosition.Index, sourceRegionTemp.lumaIdx, sourceRegionTemp.tilesCount);
                    if (isNextSingleTileInArray)
                    {
                        // Make sure didn't add the same point to list or it would form an error
                        isOutlineClosed = isPointInPointArray(nextPosition.Point, sourceRegionTemp.pointList);
                        if (isOutlineClosed)
                        {
                            // When the old and new directions differ by an even number the walk
                            // went straight, so the middle point is dropped and only true corners
                            // stay in the outline.
                            if (((int)currentPosition.Direction - (int)nextPosition.Direction) % 2 == 0)
                            {
                                sourceRegionTemp.pointList.Remove(currentPosition.Point);
                            }
                            break;
                        }
                        else
                        {
                            if (((int)currentPosition.Direction - (int)nextPosition.Direction) % 2 == 0)
                            {
                                sourceRegionTemp.pointList.Remove(currentPosition.Point);
                            }

                            // Move to new point
                            sourceRegionTemp.pointList.Add(nextPosition.Point);
                            currentPosition = nextPosition;
                            // Retrieve the direction that shows on the corner but not the actual tile
                            // For example: Up(2) -> Right(3) shows on specific tile but it can not be the next position, so you need to change direction from Up to Left
                            currentPosition.Direction = (ScanDirection)(((int)currentPosition.Direction + 2) % (int)ScanDirection.NUM);
                            break;
                        }
                    }

                    // Finish searching all the direction but not find the next position
                    // so swith direction an do it again, new value of "currentPosition.Direction" is "nextPosition.Direction + 1", but in the last arrayCounter, it was modified
                    //                                                      (< 4)^
                    //                                                    ---  |             ---
                    // Keep searching until you find the next point ->   |  |  +1    where  |  |  currentPosition.Direction
                    //                                                    ---++       ++-    ---
                    //                                                     --       --      |
                    //                                                     nextPosition.Direction

                } while ((int)nextPosition.Direction + 1 != (int)currentPosition.Direction);
            } while (isOutlineClosed != true);
        }

        /// <summary>
        /// Desc: Normal to flip for the motion detection mask
        /// </summary>
        public void doTileToVertex()
        {
            int temp_i = 0;
            MotionDetectionSetting mdsettings = this.m_viewerSettings.MotionDetectionSettings;
            ViewerSetting viewerSettings = this.m_viewerSettings;
            Sregion sourceRegion;
            float offsetOfColumn = 0;
            float offsetOfRow = 0;

            // Don't change the two values of "So..Width"
            float ratioOfWidth = (float)viewerSettings.VideoWidth / (float)mdsettings.BorderWidth;
            float ratioOfHeight = (float)viewerSettings.VideoHeight / (float)mdsettings.BorderHeight;

            for (temp_i = 0; temp_i < mdsettings.NewScanResult.size; temp_i++)
            {
                sourceRegion = mdsettings.NewScanResult.regionList[temp_i];

                // Compute point list and pass the data type of "Sregion"
                this.tileToVertex(ref sourceRegion, offsetOfColumn, offsetOfRow, ratioOfWidth, ratioOfHeight);
            }

            // Find the mask region
            findMaskRegion(mdsettings);

            // Flips every Y to bottom-up coordinates, using VideoHeight - Y. Taking the head and
            // adding it at the end keeps the point order. Count stays the same during the loop, so
            // each point is flipped exactly once.
            for (temp_i = 0; temp_i < mdsettings.NewScanResult.size; temp_i++)
            {
                sourceRegion = mdsettings.NewScanResult.regionList[temp_i];
                if (sourceRegion.pointList.Count > 0)
                {
                    for (int j = 0; j < sourceRegion.pointList.Count; j++)
                    {
                        sourceRegion.pointList.Add(new Point(sourceRegion.pointList[0].X, viewerSettings.VideoHeight - sourceRegion.pointList[0].Y));
                        sourceRegion.pointList.RemoveAt(0);
                    }
                }
            }

            m_viewerSettings.MotionDetectionSettings = mdsettings;
        }

        /// <summary>
        /// Desc: Convert vertex to region tiles
        /// </summary>
        /// <param name="sourceRegion"></param>
        /// <param name="targetRegion"></param>
        /// <param name="offsetOfColumn"></param>
        /// <param name="offsetOfRow"></param>
        /// <param name="ratioOfWidth"></param>
        /// <param name="ratioOfHeight"></param>
        /// <param name="maskList"></param>
        private void vertexToTile(ref Sregion sourceRegion, ref Sregion targetRegion, float offsetOfColumn, float offsetOfRow, float ratioOfWidth, float ratioOfHeight, ref List<int> maskList)
        {
            ViewerSetting viewerSettings = this.m_viewerSettings;
            MotionDetectionSetting mdsettings = viewerSettings.MotionDetectionSettings;
            SscanResult scanResult = mdsettings.NewScanResult;
            float tileWidth;
            float tileHeight;
            int xEnd;
            int xStart;
            int yStart;
            int yEnd;
            int countYPoint;
            int countXPoint;
            int tileCounter;
            bool isInList = false;
            Point point = new Point();

            Sregion sourceRegionTemp = sourceRegion;
            float offsetOfColumnTemp = offsetOfColumn;
            float offsetOfRowTemp = offsetOfRow;
            float ratioOfWidthTemp = ratioOfWidth;
            float ratioOfHeightTemp = ratioOfHeight;

            xEnd = viewerSettings.VideoWidth + 1;
            yEnd = viewerSettings.VideoHeight + 1;
            xStart = -1;
            yStart = -1;
            // The loop finds the bounding box of the outline. xStart and yStart end up as the
            // maximum values, and xEnd and yEnd as the minimum values. The names are reversed, but
            // the later column and row ranges use them consistently.
            foreach (Point p in sourceRegionTemp.pointList)
            {
                if (p.X > xStart)
                {
                    xStart = p.X;
                }
                if (p.X < xEnd)
                {
                    xEnd = p.X;
                }
                if (p.Y > yStart)
                {
                    yStart = p.Y;
                }
                if (p.Y < yEnd)
                {
                    yEnd = p.Y;
                }
            }

            if (xStart > viewerSettings.VideoWidth)
            {
                xStart = viewerSettings.VideoWidth;
            }
            if (xEnd < 0)
            {
                xEnd = 0;
            }
            if (yStart > viewerSettings.VideoHeight)
            {
                yStart = viewerSettings.VideoHeight;
            }
            if (yEnd < 0)
            {
                yEnd = 0;
            }

            tileWidth = (float)(columnStepSize * ratioOfWidthTemp);
            tileHeight = (float)(rowStepSize * ratioOfHeightTemp);
            // Converts the pixel bounding box into an inclusive range of tiles to test. Example:
            // tileWidth 32 with X from 40 to 130 gives columns 1 to 4.
            int endColumn = (int)((float)(xStart - offsetOfColumnTemp) / tileWidth);
            int startColumn = (int)((float)(xEnd - offsetOfColumnTemp) / tileWidth);
            int endRow = (int)((float)(yStart - offsetOfRowTemp) / tileHeight);
            int startRow = (int)((float)(yEnd - offsetOfRowTemp) / tileHeight);

            for (int row = startRow; row <= endRow; row++)
            {
                for (int column = startColumn; column <= endColumn; column++)
                {
                    tileCounter = 0;
                    isInList = false;
                    int scanResultValue = this.xy2Idx(column, row);

                    // Normal regions skip tiles that a mask region has already claimed. Mask
                    // regions never skip.
                    if (sourceRegionTemp.maskEnabledFlag == false)
                    {
                        foreach (int i in maskList)
                        {
                            if (scanResultValue == i)
                            {
                                isInList = true;
                                break;
                            }
                        }
                    }

                    if (isInList == false)
                    {
                        // A tile counts as inside when at least half of its pixels fall inside the
                        // polygon. A 32 by 24 tile needs 384 pixels.
                        for (countYPoint = 0; countYPoint < tileHeight; countYPoint++)
                        {
                            for (countXPoint = 0; countXPoint < tileWidth; countXPoint++)
                            {
                                point.X = (int)(offsetOfColumnTemp + (column * tileWidth + countXPoint));
                                point.Y = (int)(offsetOfRowTemp + (row * tileHeight + countYPoint));
                                if (this.isPointInPolygon(point, sourceRegionTemp.pointList))
                                {
                                    tileCounter++;
                                }
                            }
                        }

                        if (tileCounter >= (int)tileHeight * (int)tileWidth / 2)
                        {
                            // Only an active mask adds its tiles to the shared maskList.
                            if (sourceRegionTemp.maskEnabledFlag == true && sourceRegionTemp.maskEnabled == "1")
                            {
                                maskList.Add(scanResultValue);
                            }

                            targetRegion.tilesCount += 1;
                            targetRegion.lumaIdx[targetRegion.tilesCount - 1] = scanResultValue;
                        }
                    }
                }
            }
        }

        public void doVertexToTile()
        {
            ViewerSetting viewerSettings = this.m_viewerSettings;
            MotionDetectionSetting mdsettings = viewerSettings.MotionDetectionSettings;
            SscanResult scanResult = mdsettings.NewScanResult;
            int point_i;
            int region_i;
            Sregion sourceRegion;
            List<int> maskList = new List<int>();

            float offsetOfColumn = 0;
            float offsetOfRow = 0;
            float ratioOfWidth = (float)viewerSettings.VideoWidth / (float)mdsettings.BorderWidth;
            float ratioOfHeight = (float)viewerSettings.VideoHeight / (float)mdsettings.BorderHeight;

            // Mask regions are done first so that maskList is full before the normal regions are
            // converted. Normal regions then skip the masked tiles.
            for (region_i = 0; region_i < scanResult.size; region_i++)
            {
                sourceRegion = scanResult.regionList[region_i];

                if (sourceRegion.maskEnabledFlag == true && sourceRegion.pointList.Count > 0)
                {
                    // Flips the Y values back from bottom-up to top-down before the hit test. This
                    // is the reverse of the flip in doTileToVertex.
                    for (point_i = 0; point_i < sourceRegion.pointList.Count; point_i++)
                    {
                        sourceRegion.pointList.Add(new Point(sourceRegion.pointList[0].X, viewerSettings.VideoHeight - sourceRegion.pointList[0].Y));
                        sourceRegion.pointList.RemoveAt(0);
                    }
                    // Compute the tiles contained in the polygon
                    vertexToTile(ref sourceRegion, ref sourceRegion, offsetOfColumn, offsetOfRow, ratioOfWidth, ratioOfHeight, ref maskList);
                    scanResult.regionList[region_i] = sourceRegion;
                }
            }

            for (region_i = 0; region_i < scanResult.size; region_i++)
            {
                sourceRegion = scanResult.regionList[region_i];

                if (sourceRegion.maskEnabledFlag == false && sourceRegion.pointList.Count > 0)
                {
                    for (point_i = 0; point_i < sourceRegion.pointList.Count; point_i++)
                    {
                        sourceRegion.pointList.Add(new Point(sourceRegion.pointList[0].X, viewerSettings.VideoHeight - sourceRegion.pointList[0].Y));
                        sourceRegion.pointList.RemoveAt(0);
                    }
                    // Compute the tiles contained in the polygon
                    vertexToTile(ref sourceRegion, ref sourceRegion, offsetOfColumn, offsetOfRow, ratioOfWidth, ratioOfHeight, ref maskList);
                    // Only enabled normal regions mark the grid. Mask tiles never show as clicked.
                    if (sourceRegion.maskEnabledFlag == false && sourceRegion.enabled == "1")
                    {
                        updateTileMarks(sourceRegion);
                    }
                    scanResult.regionList[region_i] = sourceRegion;
                }
            }
        }

        private bool isPointInPolygon(Point p, List<Point> list)
        {
            Point p1;
            Point p2;
            bool isIntersectionExist = false;
            // Fewer than three points cannot enclose an area, so every point is outside.
            int vertexAmount = 3;

            if (list.Count < vertexAmount)
            {
                return isIntersectionExist;
            }

            // These two points are the current edge. The loop starts with the closing edge from
            // the last point to the first.
            Point p3 = list[list.Count - 1];
            for (int i = 0; i < list.Count; i++)
            {
                Point p4 = list[i];

                // Seting the big one to query the value
                if (p4.X > p3.X)
                {
                    p1 = p3;
                    p2 = p4;
                }
                else
                {
                    p1 = p4;
                    p2 = p3;
                }

                // Even-odd ray test. The edge counts only if it crosses the vertical through p.X.
                // The < and <= make a vertex on that line count once. The cross product tests the
                // side of the edge that p is on.
                if (((p4.X < p.X) == (p.X <= p3.X))
                    && ((float)(p.Y - p1.Y) * (float)(p2.X - p1.X) < (float)(p2.Y - p1.Y) * (float)(p.X - p1.X)))
                {
                    isIntersectionExist = !isIntersectionExist;
                }
                p3 = p4;
            }
            return isIntersectionExist;
        }
        #endregion

        #region BFS

        /// <summary>
        /// Desc: Return whether the queue still holds elements
        /// </summary>
        /// <returns></returns>
        private bool Queue_NotEmpty()
        {
            if (this.gQueueFront != this.gQueueRear)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Take the next tile from the queue
        /// and increment the rear index
        /// </summary>
        /// <param name="currentPoint"></param>
        private void QueuePop(ref Point currentPoint)
        {
            // gQueueRear is the read position and gQueueFront is the write position, so the names
            // are reversed from the usual meaning. The queue is empty when the two are equal.
            currentPoint.X = gQueue[gQueueRear].X;
            currentPoint.Y = gQueue[gQueueRear++].Y;
        }

        /// <summary>
        /// assign the x and y of the clicked tile and store it
        /// and increment the first index
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void QueuePush(int x, int y)
        {
            gQueue[gQueueFront].X = x;
            gQueue[gQueueFront++].Y = y;
        }

        /// <summary>
        /// Convert the column and row of a tile to its index
        /// </summary>
        public int xy2Idx(int x, int y)
        {
            return y * m_nColumn + x;
        }

        /// <summary>
        /// Desc: Generate scanResult with giving current region and current direction
        /// </summary>
        private void BFS()
        {
            Point currentPoint = new Point();
            // Copies the slot that doBFS already seeded with the first tile. Sregion is copied by
            // value, but lumaIdx is an array, so tiles written here land in the same array;
            // tilesCount is only stored back after the loop.
            Sregion region = scanResult.regionList[scanResult.size];
            SscanResult tempScanResult;

            // Check there are any tiles and the most right one not at the corner
            while (Queue_NotEmpty())
            {
                // Need to call back the x and y after this code: "QueuePop(ref currentPoint);"
                // It is same as this code: "QueuePop(out currentPoint)"
                QueuePop(ref currentPoint);

                // Check the tiles marked in the various directions
                //don't allow point like (x = -1) or (x = m_nColumn)
                if (currentPoint.X != m_nColumn - 1 && tempTileMarks[currentPoint.Y, currentPoint.X + 1] != nonclickedTile)
                {
                    region.lumaIdx[region.tilesCount] = xy2Idx(currentPoint.X + 1, currentPoint.Y);
                    region.tilesCount += 1;
                    QueuePush(currentPoint.X + 1, currentPoint.Y);
                    tempTileMarks[currentPoint.Y, currentPoint.X + 1] = nonclickedTile;

                    // Case: the clicked point needs to re-set the threshold and sensitivity
                    if (checkPointInRegion(xy2Idx(currentPoint.X + 1, currentPoint.Y)))
                    {
                        tempScanResult = this.tempScanResult;
                        // Only threshold and sensitivity are taken from the old region here. The
                        // mask flag is set once, from the seed tile in doBFS.
                        scanResult.regionList[scanResult.size].threshold = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].threshold;
                        scanResult.regionList[scanResult.size].sensitivity = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].sensitivity;
                    }
                }
                if (currentPoint.X != m_minColumn && tempTileMarks[currentPoint.Y, currentPoint.X - 1] != nonclickedTile)
                {
                    region.lumaIdx[region.tilesCount] = xy2Idx(currentPoint.X - 1, currentPoint.Y);
                    region.tilesCount += 1;
                    QueuePush(currentPoint.X - 1, currentPoint.Y);
                    tempTileMarks[currentPoint.Y, currentPoint.X - 1] = nonclickedTile;

                    // Case: the clicked point needs to re-set the threshold and sensitivity
                    if (checkPointInRegion(xy2Idx(currentPoint.X - 1, currentPoint.Y)))
                    {
                        tempScanResult = this.tempScanResult;
                        scanResult.regionList[scanResult.size].threshold = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].threshold;
                        scanResult.regionList[scanResult.size].sensitivity = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].sensitivity;
                    }
                }
                if (currentPoint.Y != m_nRow - 1 && tempTileMarks[currentPoint.Y + 1, currentPoint.X] != nonclickedTile)
                {
                    region.lumaIdx[region.tilesCount] = xy2Idx(currentPoint.X, currentPoint.Y + 1);
                    region.tilesCount += 1;
                    QueuePush(currentPoint.X, currentPoint.Y + 1);
                    tempTileMarks[currentPoint.Y + 1, currentPoint.X] = nonclickedTile;

                    // Case: the clicked point needs to re-set the threshold and sensitivity
                    if (checkPointInRegion(xy2Idx(currentPoint.X, currentPoint.Y + 1)))
                    {
                        tempScanResult = this.tempScanResult;
                        scanResult.regionList[scanResult.size].threshold = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].threshold;
                        scanResult.regionList[scanResult.size].sensitivity = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].sensitivity;
                    }
                }
                if (currentPoint.Y != m_minRow && tempTileMarks[currentPoint.Y - 1, currentPoint.X] != nonclickedTile)
                {
                    region.lumaIdx[region.tilesCount] = xy2Idx(currentPoint.X, currentPoint.Y - 1);
                    region.tilesCount += 1;
                    QueuePush(currentPoint.X, currentPoint.Y - 1);
                    tempTileMarks[currentPoint.Y - 1, currentPoint.X] = nonclickedTile;

                    // Case: the clicked point needs to re-set the threshold and sensitivity
                    if (checkPointInRegion(xy2Idx(currentPoint.X, currentPoint.Y - 1)))
                    {
                        tempScanResult = this.tempScanResult;
                        scanResult.regionList[scanResult.size].threshold = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].threshold;
                        scanResult.regionList[scanResult.size].sensitivity = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].sensitivity;
                    }
                }

            } // while (Queue_NotEmpty())
            // Stores the count back; the tiles found here are already in the shared lumaIdx array,
            // and the threshold and sensitivity taken above stay. scanResult.size is only advanced
            // after this, so every write above goes to the region being built.
            scanResult.regionList[scanResult.size].tilesCount = region.tilesCount;
            scanResult.size += 1;
        }

        /// <summary>
        /// Generate result list with connection tiles(BFS)
        /// </summary>
        public void doBFS()
        {
            // Preparation
            this.gQueueFront = this.gQueueRear = this.startQueue;
            this.gQueue = new Point[m_nMaxTile];
            // Works on a copy, because the search clears marks to mark tiles as visited, and
            // tileMarks must keep the user's selection.
            tempTileMarks = new byte[m_nRow, m_nColumn];

            // Copy all marks to the temp array
            for (int i = 0; i < m_nRow; i++)
            {
                for (int j = 0; j < m_nColumn; j++)
                {
                    tempTileMarks[i, j] = tileMarks[i, j];
                }
            }

            // Prepare all the regions of the scanResult,
            // m_nMaxTile in total
            scanResult = new SscanResult();
            scanResult.size = 0;
            scanResult.regionList = new Sregion[m_nMaxTile];
            // Each region gets room for every tile, because one region can cover the whole grid.
            for (int i = 0; i < m_nMaxTile; i++)
            {
                scanResult.regionList[i].tilesCount = 0;
                scanResult.regionList[i].sensitivity = 0;
                scanResult.regionList[i].threshold = 0;
                scanResult.regionList[i].lumaIdx = new int[m_nRow * m_nColumn];
            }
            // Holds the previous result while scanResult is rebuilt, so the old regions can still
            // be looked up by tile.
            tempScanResult = m_viewerSettings.MotionDetectionSettings.NewScanResult;

            // Scans in row-major order. Each marked tile not yet taken by an earlier region seeds
            // a new region and is always that region's lumaIdx[0].
            for (int row = 0; row < m_nRow; row++)
            {
                for (int column = 0; column < m_nColumn; column++)
                {
                    if (tempTileMarks[row, column] != 0)
                    {
                        // Case: the first click
                        // Initialize the luma array
                        scanResult.regionList[scanResult.size].lumaIdx[0] = this.xy2Idx(column, row);
                        scanResult.regionList[scanResult.size].tilesCount += 1;
                        
                        // Case: the clicked point needs to re-set the threshold and sensitivity
                        if (checkPointInRegion(this.xy2Idx(column, row)))
                        {
                            scanResult.regionList[scanResult.size].threshold = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].threshold;
                            scanResult.regionList[scanResult.size].sensitivity = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].sensitivity;
                            scanResult.regionList[scanResult.size].maskEnabledFlag = tempScanResult.regionList[this.m_viewerSettings.MotionDetectionSettings.ClickedRegion].maskEnabledFlag;
                        }
                        else
                        {
                            scanResult.regionList[scanResult.size].threshold = defaultMDThreshold;
                            scanResult.regionList[scanResult.size].sensitivity = defaultMDSensitivity;
                            scanResult.regionList[scanResult.size].maskEnabledFlag = isDefaultMDMaskEnabledFlag;
                        }

                        QueuePush(column, row);

                        //don't check itself
                        tempTileMarks[row, column] = nonclickedTile;

                        // Case: other than the first click
                        BFS();
                    }
                }
            }

            // Enable each found region
            for (int i = 0; i < scanResult.size; i++)
            {
                scanResult.regionList[i].enabled = "1";
                scanResult.regionList[i].pointList = new List<Point>();
            }
            // Saves the new grouping to the settings and makes it the lookup source for the next
            // pass.
            m_viewerSettings.MotionDetectionSettings.NewScanResult = scanResult;
            tempScanResult = scanResult;
        }
        #endregion
    }
}
