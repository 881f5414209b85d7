// Stand-in for ArcMap/ArcObjects, which can't be had here: points, polylines, polygons and
// multipoints in memory, and the intersection test that spatial queries use.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull,
        esriGeometryPoint,
        esriGeometryMultipoint,
        esriGeometryPolyline,
        esriGeometryPolygon,
        esriGeometryEnvelope
    }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        IEnvelope Envelope { get; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }

    public interface IZAware
    {
        bool ZAware { get; set; }
    }

    public interface IEnvelope : IGeometry
    {
        IPoint LowerLeft { get; }
    }

    public interface ITopologicalOperator
    {
        IGeometry Buffer(double distance);
    }

    public class PointClass : IPoint, IZAware, ITopologicalOperator
    {
        /// <summary>
        /// A point built here starts at 0, 0 with Z 0 and is not empty, whereas a new ArcObjects
        /// point is empty, with NaN coordinates until they are set.
        /// </summary>
        public PointClass() { }

        public PointClass(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public bool ZAware { get; set; }
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public IEnvelope Envelope { get { return new EnvelopeClass(new[] { (IPoint)this }); } }

        public IGeometry Buffer(double distance)
        {
            return new CircleClass(this, distance);
        }
    }

    public class EnvelopeClass : IEnvelope
    {
        public EnvelopeClass(IEnumerable<IPoint> points)
        {
            double X = double.MaxValue, Y = double.MaxValue;
            foreach (IPoint P in points)
            {
                X = Math.Min(X, P.X);
                Y = Math.Min(Y, P.Y);
            }
            LowerLeft = new PointClass(X, Y);
        }

        public IPoint LowerLeft { get; private set; }
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public IEnvelope Envelope { get { return this; } }
    }

    /// <summary>A shape made of a list of points: a polyline, a polygon (a closed ring) or a multipoint.</summary>
    public abstract class PointListClass : IGeometry
    {
        /// <summary>
        /// One list holds every vertex, so a shape has a single part or ring here, whereas
        /// ArcObjects polylines and polygons can hold several parts.
        /// </summary>
        public readonly List<IPoint> Points = new List<IPoint>();

        protected PointListClass(params IPoint[] points)
        {
            Points.AddRange(points);
        }

        public abstract esriGeometryType GeometryType { get; }
        public IEnvelope Envelope { get { return new EnvelopeClass(Points); } }
    }

    public class PolylineClass : PointListClass
    {
        public PolylineClass(params IPoint[] points) : base(points) { }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
    }

    public class PolygonClass : PointListClass
    {
        public PolygonClass(params IPoint[] points) : base(points) { }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
    }

    public class MultipointClass : PointListClass
    {
        public MultipointClass(params IPoint[] points) : base(points) { }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryMultipoint; } }
    }

    /// <summary>The buffer of a point: every place within Radius of Centre.</summary>
    public class CircleClass : IGeometry
    {
        public CircleClass(IPoint centre, double radius)
        {
            Centre = centre;
            Radius = radius;
        }

        public IPoint Centre { get; private set; }
        public double Radius { get; private set; }
        public esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        public IEnvelope Envelope { get { return new EnvelopeClass(new IPoint[] { new PointClass(Centre.X - Radius, Centre.Y - Radius) }); } }

        /// <summary>True when the shape has a place within Radius of Centre.</summary>
        public bool Intersects(IGeometry shape)
        {
            if (shape is IPoint)
                return Distance(Centre, (IPoint)shape) <= Radius;

            List<IPoint> Pts = ((PointListClass)shape).Points;
            if (shape is PolygonClass && Contains(Pts, Centre))
                return true;

            for (int i = 0; i < Pts.Count; i++)
            {
                if (shape is MultipointClass || Pts.Count == 1)
                {
                    if (Distance(Centre, Pts[i]) <= Radius) return true;
                }
                else if (i + 1 < Pts.Count || shape is PolygonClass)
                {
                    if (SegmentDistance(Centre, Pts[i], Pts[(i + 1) % Pts.Count]) <= Radius) return true;
                }
            }
            return false;
        }

        private static double Distance(IPoint A, IPoint B)
        {
            return Math.Sqrt((A.X - B.X) * (A.X - B.X) + (A.Y - B.Y) * (A.Y - B.Y));
        }

        private static double SegmentDistance(IPoint P, IPoint A, IPoint B)
        {
            double Dx = B.X - A.X, Dy = B.Y - A.Y;
            double Len2 = Dx * Dx + Dy * Dy;
            double T = Len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((P.X - A.X) * Dx + (P.Y - A.Y) * Dy) / Len2));
            return Distance(P, new PointClass(A.X + T * Dx, A.Y + T * Dy));
        }

        private static bool Contains(List<IPoint> Ring, IPoint P)
        {
            bool Inside = false;
            for (int i = 0, j = Ring.Count - 1; i < Ring.Count; j = i++)
            {
                if ((Ring[i].Y > P.Y) != (Ring[j].Y > P.Y) &&
                    P.X < (Ring[j].X - Ring[i].X) * (P.Y - Ring[i].Y) / (Ring[j].Y - Ring[i].Y) + Ring[i].X)
                    Inside = !Inside;
            }
            return Inside;
        }
    }
}
