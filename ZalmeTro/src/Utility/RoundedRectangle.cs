/*
 * Builds a closed GraphicsPath for a rectangle whose selected corners are rounded arcs of the
 * given radius, while the others stay square. The full overload walks clockwise from the top-left.
 * At each corner it adds an arc or two straight segments, and between corners it adds a line along
 * each edge. The shorter overloads default to all corners and a radius of 5.
 */
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZalmeTro.Utility
{
    /// <summary>
    /// Creates a GraphicsPath that draws a rounded rectangle.
    /// </summary>
    class RoundedRectangle
    {

        /// <summary>
        /// Flags combine with |; All is the sum of the four corners.
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = 15
        }
        public static GraphicsPath Create(int x, int y,
            int width, int height, int radius, RectangleCorners corners)
        {
            int xw = x + width;
            int yh = y + height;
            int xwr = xw - radius;
            int yhr = yh - radius;
            int xr = x + radius;
            int yr = y + radius;
            // An arc is drawn inside a square whose side is the diameter.
            int r2 = radius * 2;
            int xwr2 = xw - r2;
            int yhr2 = yh - r2;

            GraphicsPath p = new GraphicsPath();
            p.StartFigure();

            //Top Left Corner
            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
            {
                // Sweeps 180° to 270°. For x = 0, y = 0, radius 5, the arc box is (0, 0, 10, 10)
                // and the arc ends at (5, 0), where the top edge starts.
                p.AddArc(x, y, r2, r2, 180, 90);
            }
            else
            {
                // A square corner is two segments through the corner point, so the figure stays
                // one continuous clockwise outline.
                p.AddLine(x, yr, x, y);
                p.AddLine(x, y, xr, y);
            }

            //Top Edge
            p.AddLine(xr, y, xwr, y);

            //Top Right Corner
            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
            {
                p.AddArc(xwr2, y, r2, r2, 270, 90);
            }
            else
            {
                p.AddLine(xwr, y, xw, y);
                p.AddLine(xw, y, xw, yr);
            }

            //Right Edge
            p.AddLine(xw, yr, xw, yhr);

            //Bottom Right Corner
            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
            {
                p.AddArc(xwr2, yhr2, r2, r2, 0, 90);
            }
            else
            {
                p.AddLine(xw, yhr, xw, yh);
                p.AddLine(xw, yh, xwr, yh);
            }

            //Bottom Edge
            p.AddLine(xwr, yh, xr, yh);

            //Bottom Left Corner
            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
            {
                p.AddArc(x, yhr2, r2, r2, 90, 90);
            }
            else
            {
                p.AddLine(xr, yh, x, yh);
                p.AddLine(x, yh, x, yhr);
            }

            //Left Edge
            p.AddLine(x, yhr, x, yr);

            // Closing joins the left edge back to the starting corner.
            p.CloseFigure();
            return p;
        }

        public static GraphicsPath Create(Rectangle rect, int radius,
            RectangleCorners corners)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height,
                radius, corners);
        }

        public static GraphicsPath Create(int x, int y,
            int width, int height, int radius)
        {
            return Create(x, y, width, height, radius, RectangleCorners.All);
        }

        public static GraphicsPath Create(Rectangle rect, int radius)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }

        public static GraphicsPath Create(int x, int y,
            int width, int height)
        {
            return Create(x, y, width, height, 5);
        }

        public static GraphicsPath Create(Rectangle rect)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
