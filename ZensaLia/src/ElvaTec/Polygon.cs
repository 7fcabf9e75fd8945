/*
 * Defines an integer point, a real-valued point, and a polygon that is a list of integer points
 * carrying outline and fill colour values.
 */
using System.Collections.Generic;

namespace ElvaTec
{
    public struct Point
    {
        public int x;
        public int y;
        public Point(int aX, int aY)
        {
            x = aX;
            y = aY;
        }
    }
    public struct RPoint
    {
        public double X;
        public double Y;
        public RPoint(double aX, double aY)
        {
            X = aX;
            Y = aY;
        }
    }
    public class Polygon : List<Point>
    {
        public int OutlineColor;
        public int FillColor;
    }
}
