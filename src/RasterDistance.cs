/*
 * Finds the shortest three-dimensional distance from a point to an elevation raster, such as the
 * gap between a location and a coal seam surface. The constructor caches the raster's cell size,
 * grid dimensions and top-left corner, and wraps the raster in a surface that gives interpolated
 * heights. getDistanceToPoint first scans the centres of the cells in a window around the point to
 * find the nearest one. getPointDistaneToRaster2 then refines that result by probing ever finer
 * 3×3 grids with the interpolated surface.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.WFPCommon;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// 计算某个不规则区域内至主工作面煤层最小距离（最短垂距）
    /// </summary>
    public class RasterDistance
    {
        #region 私有变量
        /// <summary>
        /// 栅格图层
        /// </summary>
        IRaster pRaster;

        /// <summary>
        /// 栅格属性
        /// </summary>
        ESRI.ArcGIS.DataSourcesRaster.IRasterAnalysisProps pRasterAnalysisProps;

        /// <summary>
        /// 栅格属性
        /// </summary>
        ESRI.ArcGIS.DataSourcesRaster.IRasterProps pRasterProps;

        /// <summary>
        /// 高度模型
        /// </summary>
        ESRI.ArcGIS.Geometry.IFunctionalSurface pSurface;

        /// <summary>
        /// 单元格高度，单位米
        /// </summary>
        double dPixelHeight;

        /// <summary>
        /// 单元格宽度，单位米
        /// </summary>
        double dPixelWidth;

        /// <summary>
        /// 栅格区域左上角位置
        /// </summary>
        double dLeft;

        /// <summary>
        /// 栅格区域左上角位置
        /// </summary>
        double dTop;

        /// <summary>
        /// 矩阵行数
        /// </summary>
        int iRows;

        /// <summary>
        /// 矩阵列数
        /// </summary>
        int iCols;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="objRaster">栅格图层</param>
        public RasterDistance(IRaster objRaster)
        {
            pRaster = objRaster;
            pRasterProps = pRaster as ESRI.ArcGIS.DataSourcesRaster.IRasterProps;
            pRasterAnalysisProps = pRaster as ESRI.ArcGIS.DataSourcesRaster.IRasterAnalysisProps;
            // The surface is built on band 0, so get_Z returns heights interpolated between cells
            // rather than single cell values; only the refinement step uses it.
            ESRI.ArcGIS.Analyst3D.IRasterSurface objSurface = new ESRI.ArcGIS.Analyst3D.RasterSurfaceClass();
            objSurface.PutRaster(pRaster, 0);
            pSurface = objSurface as ESRI.ArcGIS.Geometry.IFunctionalSurface;
            dPixelHeight = pRasterAnalysisProps.PixelHeight;
            dPixelWidth = pRasterAnalysisProps.PixelWidth;
            iRows = pRasterProps.Height;
            iCols = pRasterProps.Width;
            // The extent's XMin and YMax form the top-left origin, because rows are counted
            // downward from the top edge.
            dLeft = pRasterProps.Extent.XMin;
            dTop = pRasterProps.Extent.YMax;
        }
        #endregion

        #region 计算（公开函数）
        /// <summary>
        /// 计算某个点到栅格的最近垂直距离
        /// </summary>
        /// <param name="pPnt"></param>
        /// <returns></returns>
        public double getDistanceToPoint(ESRI.ArcGIS.Geometry.IPoint pPnt)
        {
            int iCol, iRow;
            MapToPixel(pPnt.X, pPnt.Y, out iCol, out iRow);
            // This is the vertical gap between the point and the raster cell directly under it,
            // and it sets how far the horizontal search has to reach.
            double dHeightDiv = Math.Abs(getPixelValue(iRow, iCol) - pPnt.Z);

            double dDistance;
            //计算范围
            int iRowBegin = iRow - (int)Math.Ceiling(dHeightDiv / dPixelHeight);
            // The window radius in cells is the vertical gap divided by the cell size and rounded
            // up. For example, a 25 m gap with 10 m cells gives ceil(2.5) = 3 cells on each side.
            // Rows and columns are then clamped to the grid bounds.
            int iRowEnd = iRow + (int)Math.Ceiling(dHeightDiv / dPixelHeight);
            iRowBegin = iRowBegin >= 0 ? iRowBegin : 0;
            iRowEnd = iRowEnd < iRows ? iRowEnd : iRows - 1;

            int iColBegin = iCol - (int)Math.Ceiling(dHeightDiv / dPixelWidth);
            int iColEnd = iCol + (int)Math.Ceiling(dHeightDiv / dPixelWidth);
            iColBegin = iColBegin >= 0 ? iColBegin : 0;
            iColEnd = iColEnd < iCols ? iColEnd : iCols - 1;

            int iColIndex, iRowIndex;

            double x, y, z, dTemp, dx, dy, dz;
            dx = pPnt.X;
            dy = pPnt.Y;
            dz = pPnt.Z;
            //第一步，计算单元格边线到节点的距离
            dDistance = 100000;
            // This is a brute-force pass over cell centres. The loop overwrites iCol and iRow with
            // the nearest cell, and the refinement step is centred on that cell.
            for (iColIndex = iColBegin; iColIndex <= iColEnd; iColIndex++)
            {
                for (iRowIndex = iRowBegin; iRowIndex <= iRowEnd; iRowIndex++)
                {
                    PixelToMap(iColIndex, iRowIndex, out x, out y);
                    z = getPixelValue(iRowIndex, iColIndex);
                    dTemp = getPointDistanceToPoint(dx, dy, dz, x, y, z);
                    if (dTemp < dDistance)
                    {
                        dDistance = dTemp;
                        iCol = iColIndex;
                        iRow = iRowIndex;
                    }
                }
            }
            //第二步，计算单元格草图节点的距离
            IPoint pPntNew = new ESRI.ArcGIS.Geometry.PointClass();
            // Only X and Y of the new point are set, because the refinement reads heights from the
            // surface and never reads this point's Z.
            PixelToMap(iCol, iRow, out x, out y);
            pPntNew.X = x;
            pPntNew.Y = y;
            // The coarse distance is passed as the previous best, so the refinement starts by
            // comparing against it.
            dDistance = getPointDistaneToRaster2(dPixelHeight, dPixelWidth, pPntNew, pPnt, dDistance);
            return dDistance;
        }
        #endregion

        #region 计算（私有函数）
        /// <summary>
        /// This refines the distance recursively. Each call probes a 3×3 grid around pPnt, spaced
        /// one third of the previous spacing. It moves pPnt to the nearest probe and repeats until
        /// the best distance changes by no more than 0.01. pPnt is changed in place.
        /// </summary>
        private double getPointDistaneToRaster2(double dPixelHeight, double dPixelWidth, ESRI.ArcGIS.Geometry.IPoint pPnt, ESRI.ArcGIS.Geometry.IPoint pPntSource, double dDistancePre)
        {
            double dX = 0, dY = 0, dZ = 0;
            // The parameters are shrunk locally, so each recursion level works with a step one
            // third the size of the one before. For example, 10 m cells give steps of 3.33, then
            // 1.11, and so on.
            dPixelWidth = dPixelWidth / 3;
            dPixelHeight = dPixelHeight / 3;
            double dDistance, dTemp;
            dDistance = 100000;
            double x = pPnt.X;
            double y = pPnt.Y;
            double dx = pPntSource.X;
            double dy = pPntSource.Y;
            double dz = pPntSource.Z;
            // i and j each take the values -1, 0 and 1, so the current centre is probed along with
            // its eight neighbours.
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    double dXNew = x + i * dPixelWidth;
                    double dYNew = y + j * dPixelHeight;
                    dTemp = pSurface.get_Z(dXNew, dYNew);
                    dZ = getPointDistanceToPoint(dx, dy, dz, dXNew, dYNew, dTemp);
                    if (dZ < dDistance)
                    {
                        dDistance = dZ;
                        dX = dXNew;
                        dY = dYNew;
                    }
                }
            }
            // Recursion continues only while the best distance moves by more than 0.01. For
            // example, a previous best of 12.50 and a new best of 12.47 differ by 0.03, so
            // another, finer pass runs.
            if (Math.Abs(dDistancePre - dDistance) > 0.01)
            {
                pPnt.X = dX;
                pPnt.Y = dY;
                dDistance = getPointDistaneToRaster2(dPixelHeight, dPixelWidth, pPnt, pPntSource, dDistance);
            }
            return dDistance;
        }

        /// <summary>
        /// 计算两点间的距离
        /// </summary>
        /// <param name="x0">点1的X坐标</param>
        /// <param name="y0">点1的Y坐标</param>
        /// <param name="z0">点1的Z坐标</param>
        /// <param name="x1">点2的X坐标</param>
        /// <param name="y1">点2的Y坐标</param>
        /// <param name="z1">点2的Z坐标</param>
        /// <returns>两点间的距离</returns>
        private double getPointDistanceToPoint(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            // This is the plain Euclidean distance in three dimensions, with no weighting of the
            // vertical axis.
            double dDistance = (x0 - x1) * (x0 - x1);
            dDistance += (y0 - y1) * (y0 - y1);
            dDistance += (z0 - z1) * (z0 - z1);
            dDistance = Math.Sqrt(dDistance);
            return dDistance;
        }

        /// <summary>
        /// 获取像素值
        /// </summary>
        /// <param name="row">行号</param>
        /// <param name="col">列号</param>
        /// <returns>像素值</returns>
        private double getPixelValue(int row, int col)
        {
            // A 1×1 pixel block reads exactly one cell. SetCoords takes the column before the row,
            // because the point's x is the column and its y is the row.
            ESRI.ArcGIS.Geodatabase.IPnt pPnt = new ESRI.ArcGIS.Geodatabase.PntClass();
            pPnt.SetCoords(1, 1);
            ESRI.ArcGIS.Geodatabase.IPixelBlock pPixB = pRaster.CreatePixelBlock(pPnt);
            pPnt.SetCoords(col, row);
            pRaster.Read(pPnt, pPixB);
            // Only band 0 is read, which matches the band used for the surface.
            double dValue = Convert.ToDouble(pPixB.GetVal(0, 0, 0));
            return dValue;
        }

        /// <summary>
        /// 屏幕坐标转矩阵坐标
        /// </summary>
        /// <param name="x">屏幕X坐标</param>
        /// <param name="y">屏幕Y坐标</param>
        /// <param name="col">矩阵的列号</param>
        /// <param name="row">矩阵的行号</param>
        private void MapToPixel(double x, double y, out int col, out int row)
        {
            // Floor maps any position inside a cell to that cell's index. For example, with dLeft
            // 1000 and 10 m cells, x = 1025 gives column 2. Y grows upward while rows grow
            // downward, hence dTop - y.
            col = (int)Math.Floor((x - dLeft) / dPixelWidth);
            row = (int)Math.Floor((dTop - y) / dPixelHeight);
        }

        /// <summary>
        /// 矩阵坐标转屏幕坐标
        /// </summary>
        /// <param name="col">矩阵的列号</param>
        /// <param name="row">矩阵的行号</param>
        /// <param name="x">屏幕X坐标</param>
        /// <param name="y">屏幕Y坐标</param>
        private void PixelToMap(int col, int row, out double x, out double y)
        {
            // The half-cell offset returns the cell centre. Column 2 from the example above maps
            // back to x = 1025, not to the cell's left edge.
            x = dLeft + (col + 0.5) * dPixelWidth;
            y = dTop - (row + 0.5) * dPixelHeight;
        }
        #endregion
        
    }
}
