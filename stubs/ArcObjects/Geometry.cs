// Stand-in for ESRI ArcObjects, namespace ESRI.ArcGIS.Geometry (the GIS engine the library runs in).
// Not the engine: only the members the library calls, plus plain constructors for a host's mine map.
// The geometry work itself is handed on to NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Densify;
using NetTopologySuite.LinearReferencing;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriSegmentExtension { esriNoExtension, esriExtendTangents }

    public interface IGeometry
    {
        bool IsEmpty { get; }
        IEnvelope Envelope { get; }
        object SpatialReference { get; set; }
    }

    public interface IZAware { bool ZAware { get; set; } }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; }
        double YMax { get; }
        void Expand(double dx, double dy, bool asRatio);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        /// <summary>The indexed property Point[i] of the COM interface.</summary>
        IReadOnlyList<IPoint> Point { get; }
        void AddPoint(IPoint inPoint, ref object before, ref object after);
    }

    public interface ICurve : IGeometry
    {
        void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint);
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
    }

    public interface IPolyline : ICurve
    {
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
        double Length { get; }
        void Densify(double maxSegmentLength, double maxDeviation);
    }

    public interface IPolygon : ICurve { }

    public interface ITopologicalOperator3
    {
        bool IsKnownSimple { get; set; }
        void Simplify();
    }

    public interface IRelationalOperator
    {
        bool Disjoint(IGeometry other);
        bool Contains(IGeometry other);
    }

    public interface ISegment { }

    public interface IConstructCircularArc { void ConstructCircle(IPoint centerPoint, double radius, bool isCCW); }

    public interface ISegmentCollection { void AddSegment(ISegment inSegment, ref object before, ref object after); }

    public interface IVector3D
    {
        double XComponent { get; set; }
        double YComponent { get; set; }
        double ZComponent { get; set; }
        double Inclination { get; }
        double Azimuth { get; }
    }

    public interface IRay
    {
        IVector3D Vector { get; set; }
        IPoint Origin { get; set; }
        object SpatialReference { get; set; }
        bool Intersects(IGeometry other);
    }

    public interface IFunctionalSurface { double get_Z(double x, double y); }

    /// <summary>What every geometry of the stand-in shares: its NetTopologySuite form.</summary>
    public abstract class GeometryBase : IGeometry, IZAware
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        public abstract bool IsEmpty { get; }
        public object SpatialReference { get; set; }
        public bool ZAware { get; set; }

        public IEnvelope Envelope
        {
            get
            {
                Nts.Envelope e = ToNts().EnvelopeInternal;
                return new EnvelopeClass(e.MinX, e.MinY, e.MaxX, e.MaxY);
            }
        }

        public bool Disjoint(IGeometry other) { return ToNts().Disjoint(Nts(other)); }
        public bool Contains(IGeometry other) { return ToNts().Contains(Nts(other)); }

        internal abstract Nts.Geometry ToNts();
        internal abstract GeometryBase Copy();
        internal static Nts.Geometry Nts(IGeometry geometry) { return ((GeometryBase)geometry).ToNts(); }
    }

    public class PointClass : GeometryBase, IPoint
    {
        public PointClass() { X = double.NaN; Y = double.NaN; }
        public PointClass(double x, double y, double z) { X = x; Y = y; Z = z; ZAware = true; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public override bool IsEmpty { get { return double.IsNaN(X) || double.IsNaN(Y); } }

        internal Nts.Coordinate Coordinate { get { return new Nts.CoordinateZ(X, Y, Z); } }
        internal void SetCoordinate(Nts.Coordinate c) { X = c.X; Y = c.Y; Z = double.IsNaN(c.Z) ? 0 : c.Z; }
        internal override Nts.Geometry ToNts() { return IsEmpty ? Factory.CreatePoint() : Factory.CreatePoint(Coordinate); }
        internal override GeometryBase Copy() { return new PointClass(X, Y, Z) { ZAware = ZAware }; }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope
    {
        public EnvelopeClass(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = xMin; YMin = yMin; XMax = xMax; YMax = yMax;
        }

        public double XMin { get; private set; }
        public double YMin { get; private set; }
        public double XMax { get; private set; }
        public double YMax { get; private set; }
        public override bool IsEmpty { get { return double.IsInfinity(XMin) || XMin > XMax; } }

        public void Expand(double dx, double dy, bool asRatio)
        {
            // As a ratio the envelope is scaled about its centre; otherwise each side moves out by dx or dy.
            if (asRatio) { dx = (XMax - XMin) * (dx - 1) / 2; dy = (YMax - YMin) * (dy - 1) / 2; }
            XMin -= dx; XMax += dx; YMin -= dy; YMax += dy;
        }

        internal override Nts.Geometry ToNts() { return Factory.ToGeometry(new Nts.Envelope(XMin, XMax, YMin, YMax)); }
        internal override GeometryBase Copy() { return new EnvelopeClass(XMin, YMin, XMax, YMax); }
    }

    /// <summary>A line of vertices: the path of a polyline or the ring of a polygon.</summary>
    public abstract class PathClass : GeometryBase, ICurve, IPointCollection, ITopologicalOperator3, IRelationalOperator
    {
        protected readonly List<PointClass> m_Points = new List<PointClass>();

        public override bool IsEmpty { get { return m_Points.Count == 0; } }
        public int PointCount { get { return m_Points.Count; } }
        public IPoint get_Point(int i) { return (IPoint)m_Points[i].Copy(); }
        public IReadOnlyList<IPoint> Point { get { return m_Points.Select(p => (IPoint)p.Copy()).ToList(); } }
        public bool IsKnownSimple { get; set; }

        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            PointClass pPoint = new PointClass(inPoint.X, inPoint.Y, inPoint.Z);
            // An index in "after" inserts behind that vertex (-1: at the start); one in "before" in front of it.
            if (after is int) m_Points.Insert((int)after + 1, pPoint);
            else if (before is int) m_Points.Insert((int)before, pPoint);
            else m_Points.Add(pPoint);
        }

        /// <summary>
        /// This stub only merges consecutive vertices with equal X and Y and then sets
        /// IsKnownSimple. ArcObjects Simplify also repairs self-intersections and ring orientation,
        /// which this stub does not do.
        /// </summary>
        public void Simplify()
        {
            for (int i = m_Points.Count - 1; i > 0; i--)
                if (m_Points[i].X == m_Points[i - 1].X && m_Points[i].Y == m_Points[i - 1].Y) m_Points.RemoveAt(i);
            IsKnownSimple = true;
        }

        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint)
        {
            Nts.LineString pLine = Line;
            double dLength = pLine.Length;
            double dAlong = asRatio ? distanceAlongCurve * dLength : distanceAlongCurve;
            Nts.Coordinate c;
            if (extension == esriSegmentExtension.esriNoExtension || (dAlong >= 0 && dAlong <= dLength))
                c = new LengthIndexedLine(pLine).ExtractPoint(Math.Max(0, Math.Min(dLength, dAlong)));
            else
            {
                // Past an end the end segment is extended along its own direction, Z included.
                Nts.Coordinate[] pts = pLine.Coordinates;
                Nts.Coordinate a = dAlong < 0 ? pts[1] : pts[pts.Length - 2];
                Nts.Coordinate b = dAlong < 0 ? pts[0] : pts[pts.Length - 1];
                double dRatio = (dAlong < 0 ? -dAlong : dAlong - dLength) / a.Distance(b);
                c = new Nts.CoordinateZ(b.X + (b.X - a.X) * dRatio, b.Y + (b.Y - a.Y) * dRatio, b.Z + (b.Z - a.Z) * dRatio);
            }
            ((PointClass)outPoint).SetCoordinate(c);
        }

        /// <summary>
        /// The extension argument is ignored here, so the point is always projected onto the line
        /// itself and distanceAlongCurve stays between 0 and the length. ArcObjects with
        /// esriExtendTangents projects onto the extended end segments instead.
        /// </summary>
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            Nts.LineString pLine = Line;
            Nts.Coordinate c = new Nts.Coordinate(inPoint.X, inPoint.Y);
            LinearLocation pLocation = new LocationIndexedLine(pLine).Project(c);
            Nts.Coordinate pNearest = pLocation.GetCoordinate(pLine);
            distanceAlongCurve = new LengthIndexedLine(pLine).Project(c);
            if (asRatio) distanceAlongCurve /= pLine.Length;
            distanceFromCurve = pNearest.Distance(c);
            bRightSide = pLocation.GetSegment(pLine).OrientationIndex(c) < 0;
            if (outPoint != null) ((PointClass)outPoint).SetCoordinate(pNearest);
        }

        /// <summary>The vertices as a line; a polygon's ring is closed.</summary>
        internal virtual Nts.LineString Line
        {
            get { return Factory.CreateLineString(m_Points.Select(p => p.Coordinate).ToArray()); }
        }

        /// <summary>The vertices themselves, not copies.</summary>
        internal IEnumerable<IPoint> Vertices { get { return m_Points; } }

        internal T CopyTo<T>(T copy) where T : PathClass
        {
            copy.m_Points.AddRange(m_Points.Select(p => (PointClass)p.Copy()));
            copy.ZAware = ZAware;
            return copy;
        }
    }

    public class PolylineClass : PathClass, IPolyline
    {
        public double Length { get { return Line.Length; } }

        public IPoint FromPoint
        {
            get { return get_Point(0); }
            set { SetEnd(0, value); }
        }

        public IPoint ToPoint
        {
            get { return get_Point(m_Points.Count - 1); }
            set { SetEnd(Math.Max(1, m_Points.Count - 1), value); }
        }

        private void SetEnd(int i, IPoint value)
        {
            PointClass pPoint = new PointClass(value.X, value.Y, value.Z);
            if (i < m_Points.Count) m_Points[i] = pPoint;
            else m_Points.Add(pPoint);
        }

        public void Densify(double maxSegmentLength, double maxDeviation)
        {
            Nts.Coordinate[] coords = Densifier.Densify(Line, maxSegmentLength).Coordinates;
            m_Points.Clear();
            foreach (Nts.Coordinate c in coords)
            {
                PointClass pPoint = new PointClass();
                pPoint.SetCoordinate(c);
                m_Points.Add(pPoint);
            }
        }

        internal override Nts.Geometry ToNts() { return Line; }
        internal override GeometryBase Copy() { return CopyTo(new PolylineClass()); }
    }

    public class PolygonClass : PathClass, IPolygon, ISegmentCollection
    {
        /// <summary>Vertices a circle is drawn with.</summary>
        private const int CCircleVertexCount = 72;

        /// <summary>
        /// ArcObjects keeps a true circular arc segment, but this stub appends 72 straight-edged
        /// vertices to the ring, so lengths and areas fall slightly short of the true circle. The
        /// before and after arguments are ignored.
        /// </summary>
        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            // Only circles are added: a circle makes the whole ring.
            CircularArcClass pArc = (CircularArcClass)inSegment;
            for (int i = 0; i < CCircleVertexCount; i++)
            {
                double dAngle = 2 * Math.PI * i / CCircleVertexCount * (pArc.IsCCW ? 1 : -1);
                m_Points.Add(new PointClass(pArc.Center.X + pArc.Radius * Math.Cos(dAngle),
                    pArc.Center.Y + pArc.Radius * Math.Sin(dAngle), pArc.Center.Z));
            }
        }

        internal override Nts.LineString Line
        {
            get
            {
                List<Nts.Coordinate> coords = m_Points.Select(p => p.Coordinate).ToList();
                if (coords.Count > 0 && !coords[0].Equals2D(coords[coords.Count - 1])) coords.Add(coords[0]);
                return Factory.CreateLineString(coords.ToArray());
            }
        }

        internal override Nts.Geometry ToNts()
        {
            return IsEmpty ? Factory.CreatePolygon() : Factory.CreatePolygon(Line.Coordinates);
        }

        internal override GeometryBase Copy() { return CopyTo(new PolygonClass()); }
    }

    public class CircularArcClass : ISegment, IConstructCircularArc
    {
        internal IPoint Center { get; private set; }
        internal double Radius { get; private set; }
        internal bool IsCCW { get; private set; }

        public void ConstructCircle(IPoint centerPoint, double radius, bool isCCW)
        {
            Center = centerPoint; Radius = radius; IsCCW = isCCW;
        }
    }

    public class Vector3DClass : IVector3D
    {
        public double XComponent { get; set; }
        public double YComponent { get; set; }
        public double ZComponent { get; set; }

        /// <summary>Angle above the horizontal plane, in radians.</summary>
        public double Inclination
        {
            get { return Math.Atan2(ZComponent, Math.Sqrt(XComponent * XComponent + YComponent * YComponent)); }
        }

        /// <summary>Angle of the horizontal part clockwise from north (+Y), in radians from 0 to 2π.</summary>
        public double Azimuth
        {
            get { return (Math.Atan2(XComponent, YComponent) + 2 * Math.PI) % (2 * Math.PI); }
        }
    }

    public class RayClass : IRay
    {
        /// <summary>How far the ray's plan is drawn.</summary>
        private const double CRayLength = 1.0E7;

        public IVector3D Vector { get; set; }
        public IPoint Origin { get; set; }
        public object SpatialReference { get; set; }

        /// <summary>Whether the ray's plan (its horizontal projection) meets the geometry.</summary>
        public bool Intersects(IGeometry other)
        {
            double dLength = Math.Sqrt(Vector.XComponent * Vector.XComponent + Vector.YComponent * Vector.YComponent);
            Nts.Coordinate c0 = new Nts.Coordinate(Origin.X, Origin.Y);
            // The plan stops CRayLength from the origin, unlike the unbounded ray of ArcObjects,
            // and the vertical component and Z play no part.
            Nts.Geometry pPlan = dLength == 0 ? (Nts.Geometry)GeometryBase.Factory.CreatePoint(c0) :
                GeometryBase.Factory.CreateLineString(new[] { c0, new Nts.Coordinate(
                    Origin.X + Vector.XComponent / dLength * CRayLength, Origin.Y + Vector.YComponent / dLength * CRayLength) });
            return GeometryBase.Nts(other).Intersects(pPlan);
        }
    }
}
