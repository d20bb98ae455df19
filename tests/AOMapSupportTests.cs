/*
 * Checks the helpers that locate bores, dug faces and the coal face line, and that read heights,
 * cells and distances off the sample mine's seam layers. The position tests call Mine.Reset first
 * because they read database rows as well as the map. The raster tests read only the map, which
 * Mine builds once.
 */
using System;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.WFPServer.Example;
using IXVOTEC.MSRP.ZipName;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class AOMapSupportTests
    {
        /// <summary>
        /// The seam's floor grid, found by its full layer name. The raster and surface tests take
        /// their heights from it.
        /// </summary>
        private static IRasterLayer SeamFloor
        {
            get
            {
                return (IRasterLayer)ServerMapEntity.GetLayerByName(Mine.Map,
                    SampleMine.SeamLayerName(EnumLayerName.CoalSeamOriginalElevationGridLayer, EnumGeometryType.RasorLayer));
            }
        }

        private static void AssertAt(IPoint pPoint, double x, double y)
        {
            Assert.Equal(x, pPoint.X, 6);
            Assert.Equal(y, pPoint.Y, 6);
        }

        [Fact]
        public void GetCoalFaceBorePosLiesAlongTheFaceLineAndPastItsEnd()
        {
            // The extra row adds bore 33, which the test expects at Y = 170, beyond the face
            // line's end at Y = 150.
            Mine.Reset("INSERT INTO LDoveHeadOperation VALUES (33, 170, 3);");

            IPoint pBore = AOMapSupport.GetCoalFaceBorePos(Mine.Map, 31);
            AssertAt(pBore, 200, 40);
            Assert.Equal(SampleMine.SeamZ(200, 40), pBore.Z, 6);
            AssertAt(AOMapSupport.GetCoalFaceBorePos(Mine.Map, 33), 200, 170);
            Assert.Null(AOMapSupport.GetCoalFaceBorePos(Mine.Map, 99));
        }

        [Fact]
        public void GetDugFacePosIsTheLengthDugAlongTheDesignTunnel()
        {
            Mine.Reset();

            IPoint pFace = AOMapSupport.GetDugFacePos(Mine.Map, "df201", 13);
            AssertAt(pFace, 170, 310);
            Assert.Equal(SampleMine.SeamZ(170, 310), pFace.Z, 6);
            // Log 21 is XC301's.
            Assert.Null(AOMapSupport.GetDugFacePos(Mine.Map, "DF201", 21));
        }

        [Fact]
        public void GetCoalFaceLineJoinsTheRoadwaysAdvancedUpToTheLog()
        {
            Mine.Reset();
            IPolygon pGoaf;

            IPolyline pLine = AOMapSupport.GetCoalFaceLine(Mine.Map, SampleMine.CoalFaceCode, 3, out pGoaf);
            AssertAt(pLine.FromPoint, 200, 0);
            AssertAt(pLine.ToPoint, 200, 150);
            // At log 3 the face is at X = 200, and the goaf behind it comes back as a four-point
            // polygon. At log 2 the face is still at X = 150.
            Assert.Equal(4, ((IPointCollection)pGoaf).PointCount);
            AssertAt(AOMapSupport.GetCoalFaceLine(Mine.Map, SampleMine.CoalFaceCode, 2, out pGoaf).FromPoint, 150, 0);
            Assert.Null(AOMapSupport.GetCoalFaceLine(Mine.Map, "CF999", 3, out pGoaf));
        }

        [Fact]
        public void GetRasterZAndGetGeoCellByPointReadTheSeamsLayers()
        {
            Assert.Equal(SampleMine.SeamZ(225, 175), AOMapSupport.GetRasterZ(SeamFloor, new PointClass(225, 175, 0)), 6);
            // Cells are 100 m, OBJECTID = row * 5 + column + 1.
            Assert.Equal(8, AOMapSupport.GetGeoCellByPoint(Mine.Map, SampleMine.CoalSeamCode, new PointClass(250, 150, 0)).OID);
            Assert.Null(AOMapSupport.GetGeoCellByPoint(Mine.Map, "M9", new PointClass(250, 150, 0)));
        }

        [Fact]
        public void GetPointToSurfaceDistFindsTheNearestPointOfTheSurface()
        {
            IRasterSurface pSurface = new RasterSurfaceClass();
            pSurface.PutRaster(SeamFloor.Raster, 0);
            IPoint pFrom = new PointClass(250, 200, -320);
            // The vector runs from the first point to the second: (250, 200, -310) minus (250,
            // 200, -320) gives (0, 0, 10).
            IVector3D pUp = AOMapSupport.Pnt2PntVector(pFrom, new PointClass(250, 200, -310));
            Assert.Equal(new[] { 0.0, 0.0, 10.0 }, new[] { pUp.XComponent, pUp.YComponent, pUp.ZComponent });

            IPoint pNearest;
            Assert.True(AOMapSupport.GetPointToSurfaceDist((ISurface)pSurface, pFrom, pUp, SampleMine.Line(0, 0, 10, 0), out pNearest));

            // The floor is 25 m straight up, 24.964 m at the nearest: the fine scan keeps the best hit of the coarse one.
            Assert.Equal(SampleMine.SeamZ(pNearest.X, pNearest.Y), pNearest.Z, 2);
            // The perpendicular gap to a plane sloping 0.05 and 0.02 is the vertical gap divided
            // by sqrt(1 + 0.05² + 0.02²), which is about 1.00145 here.
            Assert.Equal(25 / Math.Sqrt(1 + 0.05 * 0.05 + 0.02 * 0.02), AOMapSupport.GetTwoDistance(pFrom, pNearest), 3);
        }

        [Fact]
        public void RasterDistanceIsTheShortestDistanceToTheGrid()
        {
            // 17 m above the floor, which slopes 0.05 north and 0.02 west.
            Assert.Equal(17 / Math.Sqrt(1 + 0.05 * 0.05 + 0.02 * 0.02),
                new RasterDistance(SeamFloor.Raster).getDistanceToPoint(new PointClass(100, 100, -280)), 0.01);
        }
    }
}
