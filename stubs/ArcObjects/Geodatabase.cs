// Stand-in for ESRI ArcObjects, namespace ESRI.ArcGIS.Geodatabase (feature classes, queries, rasters, surfaces).
// Not the engine: a feature class is an attribute table with a shape per row; a WhereClause is evaluated by
// System.Data's DataTable.Select, a spatial filter by NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriSpatialRelEnum { esriSpatialRelIntersects }

    public interface IFields { int FindField(string name); }

    public interface IFeature
    {
        int OID { get; }
        IGeometry Shape { get; }
        IGeometry ShapeCopy { get; }
        IFields Fields { get; }
        object get_Value(int index);
    }

    public interface IFeatureCursor { IFeature NextFeature(); }

    public interface IQueryFilter { string WhereClause { get; set; } }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public interface IFeatureClass { IFeatureCursor Search(IQueryFilter filter, bool recycling); }

    public interface IPnt { void SetCoords(double x, double y); }

    public interface IPixelBlock { object GetVal(int band, int x, int y); }

    public interface IRaster
    {
        IPixelBlock CreatePixelBlock(IPnt size);
        void Read(IPnt topLeft, IPixelBlock pixelBlock);
    }

    public interface ISurface
    {
        double get_Z(double x, double y);
        IPoint Locate(IRay ray, int hint);
        void InterpolateShape(IGeometry inShape, out IGeometry outShape, ref object stepSize);
    }

    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public class SpatialFilterClass : QueryFilterClass, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
    }

    /// <summary>A feature class: OBJECTID, the host's fields and SHAPE, one row a feature.</summary>
    public class FeatureClass : IFeatureClass, IFields
    {
        private readonly DataTable m_Table = new DataTable();

        public FeatureClass(params (string Name, Type Type)[] fields)
        {
            m_Table.Columns.Add("OBJECTID", typeof(int));
            foreach ((string Name, Type Type) field in fields) m_Table.Columns.Add(field.Name, field.Type);
            m_Table.Columns.Add("SHAPE", typeof(object));
        }

        /// <summary>Adds a feature with the next OBJECTID; the values follow the fields in order.</summary>
        public int AddFeature(IGeometry shape, params object[] values)
        {
            int nOID = m_Table.Rows.Count + 1;
            m_Table.Rows.Add(new object[] { nOID }.Concat(values).Concat(new object[] { shape }).ToArray());
            return nOID;
        }

        public int FindField(string name) { return m_Table.Columns.IndexOf(name); }

        /// <summary>
        /// The recycling flag is ignored here: each NextFeature gives a new Feature over its own
        /// row, whereas ArcObjects with recycling true reuses one feature object for every row.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool recycling)
        {
            IEnumerable<IFeature> features = m_Table.Select(filter == null ? "" : filter.WhereClause, "OBJECTID")
                .Select(row => (IFeature)new Feature(this, row));
            ISpatialFilter pSpatialFilter = filter as ISpatialFilter;
            if (pSpatialFilter != null && pSpatialFilter.Geometry != null)
                features = features.Where(f => GeometryBase.Nts(f.Shape).Intersects(GeometryBase.Nts(pSpatialFilter.Geometry)));
            return new FeatureCursor(features.GetEnumerator());
        }

        private class Feature : IFeature
        {
            private readonly FeatureClass m_Class;
            private readonly DataRow m_Row;

            public Feature(FeatureClass featureClass, DataRow row) { m_Class = featureClass; m_Row = row; }

            public int OID { get { return (int)m_Row["OBJECTID"]; } }
            public IGeometry Shape { get { return (IGeometry)m_Row["SHAPE"]; } }
            public IGeometry ShapeCopy { get { return ((GeometryBase)Shape).Copy(); } }
            public IFields Fields { get { return m_Class; } }
            public object get_Value(int index) { return m_Row[index]; }
        }

        private class FeatureCursor : IFeatureCursor
        {
            private readonly IEnumerator<IFeature> m_Features;

            public FeatureCursor(IEnumerator<IFeature> features) { m_Features = features; }

            public IFeature NextFeature() { return m_Features.MoveNext() ? m_Features.Current : null; }
        }
    }

    public class PntClass : IPnt
    {
        internal int X { get; private set; }
        internal int Y { get; private set; }

        /// <summary>
        /// Both coordinates are truncated to whole numbers in this stub, whereas an ArcObjects
        /// PntClass keeps them as doubles.
        /// </summary>
        public void SetCoords(double x, double y) { X = (int)x; Y = (int)y; }
    }

    /// <summary>A block of cells read from band 0 of a raster.</summary>
    public class PixelBlockClass : IPixelBlock
    {
        internal PixelBlockClass(int width, int height) { Values = new double[height, width]; }

        internal double[,] Values { get; private set; }

        /// <summary>
        /// The band argument is ignored and band 0 always answers in this stub, whereas ArcObjects
        /// reads the band asked for.
        /// </summary>
        public object GetVal(int band, int x, int y) { return Values[y, x]; }
    }
}
