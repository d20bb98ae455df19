// Stand-in for ESRI ArcObjects, namespaces ESRI.ArcGIS.DataSourcesRaster and ESRI.ArcGIS.Analyst3D.
// Not the engine: a raster is a grid of cells (extent, cell size, rows, columns); its surface interpolates Z
// bilinearly between cell centres and finds where a ray first meets it.
using System;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRasterProps
    {
        /// <summary>Rows.</summary>
        int Height { get; }
        /// <summary>Columns.</summary>
        int Width { get; }
        IEnvelope Extent { get; }
    }

    public interface IRasterAnalysisProps
    {
        double PixelHeight { get; }
        double PixelWidth { get; }
    }

    /// <summary>A one-band grid; values[row, col], row 0 along the top edge.</summary>
    public class RasterClass : IRaster, IRasterProps, IRasterAnalysisProps
    {
        public RasterClass(double left, double top, double cellSize, double[,] values)
        {
            Left = left; Top = top; CellSize = cellSize; Values = values;
        }

        internal double Left { get; private set; }
        internal double Top { get; private set; }
        internal double CellSize { get; private set; }
        internal double[,] Values { get; private set; }

        public int Height { get { return Values.GetLength(0); } }
        public int Width { get { return Values.GetLength(1); } }
        public double PixelHeight { get { return CellSize; } }
        public double PixelWidth { get { return CellSize; } }
        public IEnvelope Extent { get { return new EnvelopeClass(Left, Top - Height * CellSize, Left + Width * CellSize, Top); } }

        public IPixelBlock CreatePixelBlock(IPnt size)
        {
            PntClass pSize = (PntClass)size;
            return new PixelBlockClass(pSize.X, pSize.Y);
        }

        /// <summary>Reads the block's cells from column X, row Y on; a cell off the grid throws.</summary>
        public void Read(IPnt topLeft, IPixelBlock pixelBlock)
        {
            PntClass pTopLeft = (PntClass)topLeft;
            double[,] block = ((PixelBlockClass)pixelBlock).Values;
            for (int row = 0; row < block.GetLength(0); row++)
                for (int col = 0; col < block.GetLength(1); col++)
                    block[row, col] = Values[pTopLeft.Y + row, pTopLeft.X + col];
        }
    }
}

namespace ESRI.ArcGIS.Analyst3D
{
    using ESRI.ArcGIS.DataSourcesRaster;

    public interface IRasterSurface { void PutRaster(IRaster raster, int band); }

    public class RasterSurfaceClass : IRasterSurface, ISurface, IFunctionalSurface
    {
        /// <summary>Steps a cell is sampled in when a ray is followed.</summary>
        private const int CRayStepsPerCell = 4;

        private RasterClass m_Raster;
        private double m_MaxAbsZ;

        public void PutRaster(IRaster raster, int band)
        {
            m_Raster = (RasterClass)raster;
            m_MaxAbsZ = m_Raster.Values.Cast<double>().Max(z => Math.Abs(z));
        }

        /// <summary>Z between the four nearest cell centres; NaN off the raster's extent.</summary>
        public double get_Z(double x, double y)
        {
            int nCols = m_Raster.Width, nRows = m_Raster.Height;
            // Position among the cell centres; between the outer centres and the edge Z stays flat.
            double dCol = (x - m_Raster.Left) / m_Raster.CellSize - 0.5;
            double dRow = (m_Raster.Top - y) / m_Raster.CellSize - 0.5;
            if (dCol < -0.5 || dRow < -0.5 || dCol > nCols - 0.5 || dRow > nRows - 0.5) return double.NaN;
            dCol = Math.Max(0, Math.Min(nCols - 1, dCol));
            dRow = Math.Max(0, Math.Min(nRows - 1, dRow));
            int c0 = (int)dCol, r0 = (int)dRow;
            int c1 = Math.Min(c0 + 1, nCols - 1), r1 = Math.Min(r0 + 1, nRows - 1);
            double fc = dCol - c0, fr = dRow - r0;
            double[,] v = m_Raster.Values;
            return (v[r0, c0] * (1 - fc) + v[r0, c1] * fc) * (1 - fr) + (v[r1, c0] * (1 - fc) + v[r1, c1] * fc) * fr;
        }

        /// <summary>The first point where the ray meets the surface, or null when it never does.</summary>
        public IPoint Locate(IRay ray, int hint)
        {
            IVector3D v = ray.Vector;
            double dNorm = Math.Sqrt(v.XComponent * v.XComponent + v.YComponent * v.YComponent + v.ZComponent * v.ZComponent);
            if (dNorm == 0) return null;
            double dx = v.XComponent / dNorm, dy = v.YComponent / dNorm, dz = v.ZComponent / dNorm;
            IPoint o = ray.Origin;
            // No point of the surface lies farther from the origin than this.
            double dWidth = m_Raster.Width * m_Raster.CellSize, dHeight = m_Raster.Height * m_Raster.CellSize;
            double dReach = Math.Abs(o.X - m_Raster.Left) + Math.Abs(o.Y - m_Raster.Top) + dWidth + dHeight
                + Math.Abs(o.Z) + m_MaxAbsZ;
            double dStep = m_Raster.CellSize / CRayStepsPerCell;
            double tLast = double.NaN, gapLast = double.NaN;
            for (double t = 0; t <= dReach; t += dStep)
            {
                double gap = o.Z + dz * t - get_Z(o.X + dx * t, o.Y + dy * t);
                if (!double.IsNaN(gap) && !double.IsNaN(gapLast) && Math.Sign(gap) != Math.Sign(gapLast))
                {
                    // Halve the step that crossed the surface until it is fine enough.
                    double t0 = tLast, t1 = t;
                    for (int i = 0; i < 30; i++)
                    {
                        double tm = (t0 + t1) / 2;
                        double gm = o.Z + dz * tm - get_Z(o.X + dx * tm, o.Y + dy * tm);
                        if (Math.Sign(gm) == Math.Sign(gapLast)) t0 = tm; else t1 = tm;
                    }
                    double tHit = (t0 + t1) / 2;
                    return new PointClass(o.X + dx * tHit, o.Y + dy * tHit, o.Z + dz * tHit);
                }
                tLast = t; gapLast = gap;
            }
            return null;
        }

        /// <summary>A copy of the shape whose vertices take their Z from the surface.</summary>
        public void InterpolateShape(IGeometry inShape, out IGeometry outShape, ref object stepSize)
        {
            GeometryBase pCopy = ((GeometryBase)inShape).Copy();
            foreach (IPoint pPoint in pCopy is PathClass ? ((PathClass)pCopy).Vertices : new[] { (IPoint)pCopy })
                pPoint.Z = get_Z(pPoint.X, pPoint.Y);
            pCopy.ZAware = true;
            outShape = pCopy;
        }
    }
}
