/*
 * Draws a bitmap on the map, centred on the marker's position and turned by an angle in degrees
 * that setRotation sets. Each render passes the stored image to RotateImage. RotateImage builds a
 * new bitmap sized to the rotated image's bounding box and maps the source corners onto that box's
 * edges. The result is then drawn offset by half its width and height, so its centre lands on
 * LocalPosition. Size stays at 55 by 55 whatever the image's own size is.
 */
using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.ToolTips;
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace syvonix
{
    public class GMapMarkerImage : GMapMarker
    {
        public Pen Pen;
        /// <summary>
        /// Rotation in degrees, read at every render; it stays 0 until setRotation is called.
        /// </summary>
        float angle;
        float prevAngle;
        Bitmap image;

        public GMapMarkerImage(PointLatLng p, Bitmap pImage) : base(p)
        {
            Pen = new Pen(Brushes.AliceBlue, 2);
            Size = new Size(55, 55);
            angle = 0;
            image = pImage;
        }
        public override void OnRender(Graphics g)
        {
            // The rotated copy is rebuilt on every render, so a new angle shows at the next
            // repaint without any other call.
            Bitmap image1 = RotateImage(image, angle);
            // Half the rotated size is subtracted to centre it: a 60 by 40 image turned 90 degrees
            // becomes 40 by 60 and is drawn at X-20, Y-30.
            g.DrawImage(image1, new Point((LocalPosition.X - (image1.Width / 2)), LocalPosition.Y - (image1.Height / 2)));
        }
        public void setRotation(float Angle)
         {
         this.angle = Angle;
         }

        private static Bitmap RotateImage(Image image, float angle)
        {
            if (image == null) throw new ArgumentNullException("image");
            double width = (double)image.Width; // original width value  
            double height = (double)image.Height; // original height value  
            double theta = (double)angle * Math.PI / 180.0;
            double locked_theta = theta;
            // Negative angles are raised by whole turns until they are at least zero, so -30
            // degrees becomes 330 degrees and takes the fourth-quadrant case below.
            while (locked_theta < 0.0)
                locked_theta += 2 * Math.PI;
            double adjacent_top, opposite_top, adjacent_bottom, opposite_bottom;
            // In the first and third quadrants cosine pairs with the width, and in the other two
            // the roles swap, so new_width is always |cos|·width + |sin|·height. Example: 100 by
            // 50 at 30 degrees gives 86.6 + 25 = 111.6 wide and 43.3 + 50 = 93.3 high.
            if ((locked_theta >= 0.0 && locked_theta < (Math.PI/2)) || (locked_theta >= Math.PI && locked_theta < (Math.PI * (3.0 / 2.0))))
            {
                adjacent_top = Math.Abs(Math.Cos(locked_theta)) * width;
                opposite_top = Math.Abs(Math.Sin(locked_theta)) * width;
                adjacent_bottom = Math.Abs(Math.Cos(locked_theta)) * height;
                opposite_bottom = Math.Abs(Math.Sin(locked_theta)) * height;
            }
            else
            {
                adjacent_top = Math.Abs(Math.Sin(locked_theta)) * height;
                opposite_top = Math.Abs(Math.Cos(locked_theta)) * height;
                adjacent_bottom = Math.Abs(Math.Sin(locked_theta)) * width;
                opposite_bottom = Math.Abs(Math.Cos(locked_theta)) * width;
            }
            // calculate new dimensions of the target image  
            double new_width = adjacent_top + opposite_bottom;
            double new_height = adjacent_bottom + opposite_top;
            // Rounding up keeps the rotated corners inside the bitmap, so 111.6 by 93.3 becomes
            // 112 by 94.
            int rotatedImageWidth = (int)Math.Ceiling(new_width);
            int rotatedImageHeight = (int)Math.Ceiling(new_height);
            // then create or prepare a target Bitmap !  
            System.Drawing.Bitmap rotatedBitmap = new System.Drawing.Bitmap(rotatedImageWidth, rotatedImageHeight);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(rotatedBitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                Point[] imageArea;
                // DrawImage with three points places the source's upper-left, upper-right and
                // lower-left corners there. Each quadrant puts those corners on different edges of
                // the box, such as upper-left on the top edge at x = opposite_bottom for 0 to 90
                // degrees.
                if (locked_theta >= 0.0 && locked_theta < (Math.PI / 2))
                    imageArea = new Point[3] { new Point((int)opposite_bottom, 0), new Point(rotatedImageWidth, (int)opposite_top), new Point(0, (int)adjacent_bottom) };
                else if (locked_theta >= (Math.PI / 2) && locked_theta < Math.PI)
                    imageArea = new Point[3] { new Point(rotatedImageWidth, (int)opposite_top), new Point((int)adjacent_top, rotatedImageHeight), new Point((int)opposite_bottom, 0) };
                else if (locked_theta >= Math.PI && locked_theta < (Math.PI * (3.0 / 2.0)))
                    imageArea = new Point[3] { new Point((int)adjacent_top, rotatedImageHeight), new Point(0, (int)adjacent_bottom), new Point(rotatedImageWidth, (int)opposite_top) };
                else
                    imageArea = new Point[3] { new Point(0, (int)adjacent_bottom), new Point((int)opposite_bottom, 0), new Point((int)adjacent_top, rotatedImageHeight) };
                g.DrawImage(image, imageArea); // draw the image (as specified)  
            }
            return rotatedBitmap;
        }


    }
}
