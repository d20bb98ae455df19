using System;
using System.Data.SqlClient;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.GAPCommon;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.WFPServer.Example
{
    /// <summary>
    /// The sample mine a host hands the library: its database (db/schema.sql and sample.sql) and its map, seam M3.
    /// The seam floor lies at Z = -300 + 0.05 Y - 0.02 X; mining took 3 + 0.01 Y metres off it. Coal face CF101
    /// advances east between its machine roadway (Y = 0) and wind roadway (Y = 150), 200 m in after log 3.
    /// </summary>
    public static class SampleMine
    {
        public const string MineCode = "MINE01";
        public const string GroupCode = "GROUP01";
        public const string CoalSeamCode = "M3";
        public const string CoalFaceCode = "CF101";
        public const int NewestWorkLogID = 3;
        public const int NewestGeneralRID = 4;

        /// <summary>
        /// A new database file made from the schema and the sample rows; returns its connection string.
        /// </summary>
        public static string CreateDatabase(string DatabaseFile)
        {
            File.Delete(DatabaseFile);
            string strConn = "Data Source=" + DatabaseFile + ";Pooling=False";
            using (SqlConnection conn = new SqlConnection(strConn))
            {
                conn.Open();
                foreach (string strFile in new[] { "db/schema.sql", "sample.sql" })
                    new SqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, strFile)), conn).ExecuteNonQuery();
            }
            return strConn;
        }

        public static double SeamZ(double x, double y) { return -300 + 0.05 * y - 0.02 * x; }

        public static IMap BuildMap()
        {
            MapClass pMap = new MapClass();

            // 施工巷道: 1 machine roadway, 2 wind roadway of CF101 (their trajectories are in LCoalTunnelTrajectory)
            FeatureClass pRoadWays = new FeatureClass();
            pRoadWays.AddFeature(Line(0, 0, 250, 0, 500, 0));
            pRoadWays.AddFeature(Line(0, 150, 500, 150));
            AddLayer(pMap, ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline), pRoadWays);

            FeatureClass pGoaf = new FeatureClass();
            pGoaf.AddFeature(Box(0, 0, 200, 150));
            AddLayer(pMap, SeamLayerName(EnumLayerName.LGoafTunnel, EnumGeometryType.Polygon), pGoaf);

            FeatureClass pDangerAreas = new FeatureClass(("DngGrade", typeof(int)));
            pDangerAreas.AddFeature(Box(200, 290, 260, 330), 2);
            pDangerAreas.AddFeature(Box(100, 320, 140, 360), 1);
            AddLayer(pMap, SeamLayerName(EnumLayerName.LOutbTunnelDngArea, EnumGeometryType.Polygon), pDangerAreas);

            // 区域网格: 100 m cells, OBJECTID = row * 5 + column + 1 from the south-west
            FeatureClass pGeoCells = new FeatureClass();
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 5; col++) pGeoCells.AddFeature(Box(col * 100, row * 100, col * 100 + 100, row * 100 + 100));
            AddLayer(pMap, SeamLayerName(EnumLayerName.LRegionGrid, EnumGeometryType.Polygon), pGeoCells);

            FeatureClass pSeam = new FeatureClass(("HM", typeof(double)));
            pSeam.AddFeature(Box(0, 0, 500, 400), 4.2);
            AddLayer(pMap, SeamLayerName(EnumLayerName.enumSEAM_HM, EnumGeometryType.Polygon), pSeam);

            // 煤层底板原始高程及开采后高程: 50 m cells over X 0..500, Y 0..400
            double[,] original = new double[8, 10], mined = new double[8, 10];
            for (int row = 0; row < 8; row++)
                for (int col = 0; col < 10; col++)
                {
                    double x = col * 50 + 25, y = 400 - row * 50 - 25;
                    original[row, col] = SeamZ(x, y);
                    mined[row, col] = SeamZ(x, y) + 3 + 0.01 * y;
                }
            pMap.AddLayer(new RasterLayerClass(SeamLayerName(EnumLayerName.CoalSeamOriginalElevationGridLayer, EnumGeometryType.RasorLayer),
                new RasterClass(0, 400, 50, original)));
            pMap.AddLayer(new RasterLayerClass(SeamLayerName(EnumLayerName.CoalSeamMiningElevationGridLayer, EnumGeometryType.RasorLayer),
                new RasterClass(0, 400, 50, mined)));
            return pMap;
        }

        /// <summary>
        /// The gas server with the measured pressures (MPa) and contents (m³/t) of seam M3.
        /// </summary>
        public static GAPServer CreateGAPServer()
        {
            GAPServer pServer = new GAPServer(150);
            pServer.AddMeasuredValue(CoalSeamCode, 2, 150, 50, EnumGasValueType.Gas, 0.45);
            pServer.AddMeasuredValue(CoalSeamCode, 7, 150, 120, EnumGasValueType.Gas, 0.58);
            pServer.AddMeasuredValue(CoalSeamCode, 7, 180, 140, EnumGasValueType.Gas, 0.62);
            pServer.AddMeasuredValue(CoalSeamCode, 2, 150, 50, EnumGasValueType.Content, 6.2);
            pServer.AddMeasuredValue(CoalSeamCode, 8, 250, 120, EnumGasValueType.Content, 7.8);
            return pServer;
        }

        /// <summary>
        /// The last half hour of CF101's methane readings (%), one a minute.
        /// </summary>
        public static WFPCoalFaceSensorInfo CreateCoalFaceSensorValues()
        {
            WFPCoalFaceSensorInfo pSensorValues = new WFPCoalFaceSensorInfo();
            for (int i = 0; i < 30; i++)
            {
                pSensorValues.AddSensorValue(EnumCoalFaceSensorType.WorkFaceCH4Sensor, 0.30 + i % 5 * 0.02);
                pSensorValues.AddSensorValue(EnumCoalFaceSensorType.TailroadsideCH4Sensor, 0.42);
                pSensorValues.AddSensorValue(EnumCoalFaceSensorType.RoadsideAirflowCH4Sensor, 0.20);
            }
            return pSensorValues;
        }

        public static string SeamLayerName(EnumLayerName LayerName, EnumGeometryType GeometryType)
        {
            return ZipClassName.GetLayerFullName(LayerName, CoalSeamCode, GeometryType);
        }

        public static void AddLayer(MapClass pMap, string LayerName, FeatureClass pFeatureClass)
        {
            pMap.AddLayer(new FeatureLayerClass(LayerName, pFeatureClass));
        }

        /// <summary>
        /// A line on the seam floor through the given X, Y pairs.
        /// </summary>
        public static IPolyline Line(params double[] xy)
        {
            IPointCollection pPoints = new PolylineClass();
            object missing = Type.Missing;
            for (int i = 0; i < xy.Length; i += 2)
                pPoints.AddPoint(new PointClass(xy[i], xy[i + 1], SeamZ(xy[i], xy[i + 1])), ref missing, ref missing);
            return (IPolyline)pPoints;
        }

        public static IPolygon Box(double xMin, double yMin, double xMax, double yMax)
        {
            IPointCollection pPoints = new PolygonClass();
            object missing = Type.Missing;
            foreach (double[] xy in new[] { new[] { xMin, yMin }, new[] { xMax, yMin }, new[] { xMax, yMax }, new[] { xMin, yMax } })
                pPoints.AddPoint(new PointClass(xy[0], xy[1], 0), ref missing, ref missing);
            return (IPolygon)pPoints;
        }
    }
}
