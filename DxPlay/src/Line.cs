using System;
using System.Drawing;

namespace DxPlay
{
    /// <summary>
    /// A drawn line or arrow, from StartPoint to EndPoint. A new position is a new Line.
    /// </summary>
    public class Line
    {
        /// <summary>
        /// How far, in pixels, a point may lie from the line and still be on it.
        /// </summary>
        private const double HIT_DISTANCE = 4.0;

        public Line(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Line(int startX, int startY, int endX, int endY)
            : this(new Point(startX, startY), new Point(endX, endY))
        {
        }

        public Point StartPoint { get; private set; }

        public Point EndPoint { get; private set; }

        /// <summary>
        /// True when the point lies within HIT_DISTANCE of the segment, end points included.
        /// </summary>
        public bool PointInObject(Point point)
        {
            double dx = EndPoint.X - StartPoint.X;
            double dy = EndPoint.Y - StartPoint.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = 0;
            if (lengthSquared > 0)
            {
                t = Math.Max(0, Math.Min(1, ((point.X - StartPoint.X) * dx + (point.Y - StartPoint.Y) * dy) / lengthSquared));
            }
            double nearestX = StartPoint.X + t * dx - point.X;
            double nearestY = StartPoint.Y + t * dy - point.Y;
            return Math.Sqrt(nearestX * nearestX + nearestY * nearestY) <= HIT_DISTANCE;
        }
    }
}
