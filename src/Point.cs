/*
 * Mutable 2D vector used both as a position and as a step: Move, Set, SetLen and Rotate change the
 * instance in place, while the vector operators return new points.
 */
using System;

namespace GameSnake
{
    public class Point {
        public double x, y;
        public Point(double x, double y) { this.x = x; this.y = y; }
        public Point() : this(0, 0) { }
        public void Move(Point p) { x += p.x; y += p.y; }
        public double Length => Math.Sqrt(this * this);
        /// <summary>
        /// Multiplies both coordinates by len / Length; a zero vector makes k infinite or NaN, so
        /// its coordinates become NaN.
        /// </summary>
        public void SetLen(double len) { var k = len / Length; x *= k; y *= k; }
        public void Set(Point p) { x = p.x; y = p.y; }
        public void Set(double x, double y) { this.x = x; this.y = y; }
        public Point SetAndMove(Point p, Point m) { Set(p); Move(m); return this; }
        public void Rotate(double angleRadian)=> Rotate(angleRadian, Length);
        /// <summary>
        /// Rotates, then rescales to the given length so the step size does not drift; (1,0) by π/2
        /// gives about (0,-1), a left turn on screen where y points down.
        /// </summary>
        public void Rotate(double angleRadian, double length) {
            if (angleRadian == 0) return;
            double xn = x * Math.Cos(angleRadian) + y * Math.Sin(angleRadian);
            double yn = y * Math.Cos(angleRadian) - x * Math.Sin(angleRadian);
            x = xn; y = yn; SetLen(length);
        }
        public double DistanceTo(Point p) {
            double dx = p.x - x, dy = p.y - y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
        public Rctg GetRectangularNear(double delta) => new(x - delta, x + delta, y - delta, y + delta);
        /// <summary>
        /// Strict comparisons: a point lying exactly on an edge counts as outside.
        /// </summary>
        public bool InRectangular(Rctg r) => (r.X1 < x && x < r.X2 && r.Y1 < y && y < r.Y2);
        /// <summary>
        /// Model to pixels, rounded to the nearest: x = 0.5 with scale 618 gives 309.
        /// </summary>
        public int ScaleX(int scale) => (int)Math.Round(x * scale);
        public int ScaleY(int scale) => (int)Math.Round(y * scale);
        static public Point operator -(Point p) => new(-p.x, -p.y);
        static public Point operator +(Point p1, Point p2) => new(p1.x + p2.x, p1.y + p2.y);
        static public Point operator -(Point p1, Point p2) => p1 + (-p2);
        // v1 X v2 = v1.x * v2.x + v1.y * v2.y (скалярное произведение)
        static public double operator *(Point p1, Point p2) => p1.x * p2.x + p1.y * p2.y;
        static public Point operator *(Point p, double scale) => new(p.x * scale, p.y * scale);
        static public Point operator *(double scale, Point p) => p * scale;
        public override string ToString() => String.Format("({0},{1})", x, y);
    }
}
