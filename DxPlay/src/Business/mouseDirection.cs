/*
 * Helpers for pointer-driven camera control on Windows Forms: the angle from a centre to the
 * pointer, rotating images about a point, drawing a temporary line, and turning a pointer position
 * into signed pan and tilt percentages. getLocationPan_Tilt writes its results to the static outX
 * and outY, which callers read afterwards and all share.
 */
using System;

namespace DxPlay.Business
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Class to control Mouse operating actions
    /// </summary>
    public static class mouseDirection    {
        /// <summary>
        /// Screen Y grows downward, so angles run clockwise from the positive X axis. Negative
        /// results are shifted into 0 to 360: a target straight above the centre gives -90, which
        /// becomes 270.
        /// </summary>
        public static float calcRotationAngleInDegrees(Point centerPt, Point targetPt)
        {
            // Calculate Angle 
            double angleInRadiance = Math.Atan2(targetPt.Y - centerPt.Y, targetPt.X - centerPt.X);
            double angleInDegrees = float.Parse((angleInRadiance * 180 / Math.PI).ToString());

            if (angleInDegrees < 0)
            {
                angleInDegrees += 360;
            }

            return float.Parse(angleInDegrees.ToString());
        }

        /// <summary>
        /// Returns null if either image is null; otherwise the input image is disposed, so only the
        /// returned bitmap may be used.
        /// </summary>
        public static Image RotateImage(PictureBox pb, Image img, float angle)
        {
            if (img == null || pb.Image == null) { return null; }
            Image old = img;
            img = RotateImage(img, angle);
            if (old != null) old.Dispose();
            return img;
        }
        public static void DrawLine(Form frm, ref Graphics formGraphics, Point centerPoint, Point traPoint)
        {
            // Create pen.
            Pen redPen = new Pen(Color.Red);

            // Drawing done through CreateGraphics disappears on the next repaint, which
            // clearGraphics triggers.
            formGraphics = frm.CreateGraphics();
            formGraphics.DrawLine(redPen, centerPoint, traPoint);
            redPen.Dispose();
            formGraphics.Dispose();
        }

        public static void clearGraphics(UserControl frm)
        {
            frm.Invalidate();
        }

        public static int outX { get; set; }
        public static int outY { get; set; }

        //['x': +90 - -90, 'tilt': +20 - -25]
        public static void getLocationPan_Tilt(Point target, Point centerPoint, UserControl frm)
        {
            float x = 0, y = 0;
            Int32 height = frm.Height, width = frm.Width;
            float _A = 0, _B = 0;

            //x

            if (target.X < centerPoint.X)
            {
                // -
                _A = centerPoint.X - target.X;
                // With centre X 200, target X 100 gives -(100 / 2) = -50 and target X 300 gives
                // 50. A centre X of 0 yields infinity or NaN, and Convert.ToInt32 then throws
                // OverflowException.
                x = -(_A / (centerPoint.X / 100f));
            }
            else
            {
                // +
                _A = (centerPoint.X / 100f);
                x = (target.X - centerPoint.X) / _A;
            }

            //y
            // vertical:     +20, -25
            if (target.Y < centerPoint.Y)
            {
                // +
                _B = centerPoint.Y - target.Y;
                // Y is inverted so points above the centre are positive: with centre Y 150, target
                // Y 75 gives 50.
                y = _B / (centerPoint.Y / 100f);
            }
            else
            {
                // -
                _B = (centerPoint.Y / 100f);

                y = -(target.Y - centerPoint.Y) / _B;
            }

            outY = Convert.ToInt32(y);
            outX = Convert.ToInt32(x);
        }

        //rotate image
        public static Bitmap RotateImage(Image image, float angle)
        {
            return RotateImage(image, new PointF((float)image.Width / 2, (float)image.Height / 2), angle);
        }

        public static Bitmap RotateImage(Image image, PointF offset, float angle)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            //create a new empty bitmap to hold rotated image
            Bitmap rotatedBmp = new Bitmap(image.Width, image.Height);
            if (image.HorizontalResolution > 0 && image.VerticalResolution > 0) rotatedBmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            //make a graphics object from the empty bitmap
            Graphics g = Graphics.FromImage(rotatedBmp);

            //Put the rotation point in the "center" of the image
            //rotate the image then move it back the draw it
            g.Clear(Color.Transparent);
            // Translating to the pivot, rotating, then translating back turns the image about
            // offset. The output keeps the source size, so corners are clipped and uncovered areas
            // stay transparent.
            g.TranslateTransform(offset.X, offset.Y);
            g.RotateTransform(angle);
            g.TranslateTransform(-offset.X, -offset.Y);
            g.DrawImage(image, new PointF(0, 0));

            return rotatedBmp;
        }
    }



}
