/*
 * Builds the shared test fixture from two parts. One is the sample map, extended with the tests'
 * roadways, danger areas, tectonic bounds, design tunnels and sensors. The other is a SQLite
 * database that Reset recreates, along with the library's static settings and monitoring values.
 * Reset must run before Execute, Query or any library call that reads the database, because it
 * sets the connection string they all open. Calc runs a face's indicators through load, compute
 * and save, and Siren and Forecast are built from that calculator, so Calc comes first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.WFPServer;
using IXVOTEC.MSRP.WFPServer.Example;
using IXVOTEC.MSRP.ZipName;
using Xunit;

// The library keeps its settings and layer caches in static fields: the tests run one at a time, on one map.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    /// <summary>
    /// The sample mine of the example, plus dug faces DF201 (170 m dug along design tunnel 1 at Y = 310, on built
    /// roadway 3) and DF202 (330 m along the same tunnel, on built roadway 4), cross-cut XC301 (60 m along design
    /// tunnel 2, 20 m under the seam), two grade 3 danger areas (X 400..450, Y 0..50, then X 300..360, Y 290..330),
    /// two tectonic bounds (X 150..350, Y 100..250, then X 300..360, Y 290..330) and a sensor layer.
    /// </summary>
    internal static class Mine
    {
        /// <summary>
        /// Built once per test run. Static initializers run in textual order, so Map must stay
        /// above MapEntity, which would otherwise wrap a null map.
        /// </summary>
        public static readonly IMap Map = BuildMap();
        public static readonly ServerMapEntity MapEntity = new ServerMapEntity(Map);

        /// <summary>
        /// Each get makes a new record, so a test that changes one leaves the others untouched.
        /// </summary>
        public static WorkFaceBaseInfo CoalFace { get { return Face(SampleMine.CoalFaceCode, EnumWorkFaceType.Coal); } }
        public static WorkFaceBaseInfo DugFace { get { return Face("DF201", EnumWorkFaceType.Dug); } }
        public static WorkFaceBaseInfo CrossFace { get { return Face("XC301", EnumWorkFaceType.Cross); } }

        /// <summary>
        /// SeamCode defaults to the sample seam. Tests pass an unknown one such as M9 to reach the
        /// missing-layer cases.
        /// </summary>
        public static WorkFaceBaseInfo Face(string Code, EnumWorkFaceType Type, string SeamCode = SampleMine.CoalSeamCode)
        {
            return new WorkFaceBaseInfo { WorkFaceCode = Code, WorkFaceName = Code, WorkFaceType = Type, ToCoalSeamCode = SeamCode };
        }

        /// <summary>
        /// A new database with the sample rows, the tests' faces and the given SQL; the host's settings as the example sets them.
        /// </summary>
        public static void Reset(params string[] Sql)
        {
            // The file name carries the process ID, so separate test processes use separate files.
            // CreateDatabase's result becomes the connection string that every later Execute and
            // Query opens.
            MSRPBaseConfig.Instance.MSRPSdeDBConnString = SampleMine.CreateDatabase(Path.Combine(Path.GetTempPath(), "wfp-test-" + Environment.ProcessId + ".db"));
            // DF201's logs 11 to 13 add 80 + 40 + 50 = 170 m, the face the tests expect at (170,
            // 310) at log 13. DF202's log 31 reaches 330 m and XC301's log 21 reaches 60 m.
            Execute("INSERT INTO WFPDugFace VALUES ('DF201', 3, 1); INSERT INTO WFPDugFace VALUES ('XC301', NULL, 2);" +
                "INSERT INTO WFPDugFace VALUES ('DF202', 4, 1); INSERT INTO WFPDugLog VALUES (31, 'DF202', 330);" +
                "INSERT INTO WFPDugLog VALUES (11, 'DF201', 80); INSERT INTO WFPDugLog VALUES (12, 'DF201', 40);" +
                "INSERT INTO WFPDugLog VALUES (13, 'DF201', 50); INSERT INTO WFPDugLog VALUES (21, 'XC301', 60);");
            // Extra statements run after the standard rows, so they can add to or delete them.
            foreach (string strSql in Sql) Execute(strSql);
            ZipClassName.MineCode = SampleMine.MineCode;
            ZipClassName.GroupCode = SampleMine.GroupCode;
            // A new GAP server object per reset, so none carries over from an earlier test.
            DestineFuncInterface.CurGAPServerObject = SampleMine.CreateGAPServer();
            // Sensor readings and monitoring values live in static dictionaries. Clearing them
            // keeps one test's values from reaching the next.
            DestineFuncInterface.CoalFaceSensorValueList.Clear();
            DestineFuncInterface.DugFaceSensorValueList.Clear();
            foreach (Dictionary<string, double> Values in new[] { DestineFuncInterface.WaveCrestValueDict, DestineFuncInterface.WaveWidthValueDict,
                DestineFuncInterface.KVValueDict, DestineFuncInterface.V30ValueDict, DestineFuncInterface.V60ValueDict }) Values.Clear();
            DestineFuncInterface.m_FirstAdminInfo = new UserBaseInfo();
            // An empty list (not null) with IsReceiveKJUpdate false, the state in which the tests
            // expect CheckSensorUpdate to find no update.
            KJSensorAdapter.AllSensorInfoList = new SortedList<string, SensorUpdateLogInfo>();
            KJSensorAdapter.IsReceiveKJUpdate = false;
        }

        /// <summary>
        /// The step type passed to the library by every calculation, siren and forecast here, and
        /// by the DestineFuncInterface tests' calls.
        /// </summary>
        public const EnumPrewarningStepType StepType = EnumPrewarningStepType.EnumCalcBaseOnAdvanced;

        /// <summary>
        /// A face's indicator values at a log, loaded, computed and saved as the host runs them (advance type Recovery).
        /// </summary>
        public static WorkFaceGuiValueCalc Calc(WorkFaceBaseInfo Face, int WorkLogID)
        {
            WorkFaceGuiValueCalc pCalc = new WorkFaceGuiValueCalc(Face, EnumWorkFaceAdvanceType.Recovery, WorkLogID, MapEntity, StepType,
                WFPGuiBaseInfo.GetAllGuiInfo(), SampleMine.NewestGeneralRID);
            // Both steps are asserted, so a failed load or save stops the test here instead of
            // surfacing later as wrong values.
            Assert.True(pCalc.LoadNewestGuiSourceValue());
            Assert.True(pCalc.CalcGuiDestValueAndSave());
            return pCalc;
        }

        public static WorkFaceSiren Siren(WorkFaceGuiValueCalc pCalc)
        {
            // Takes the calculator's face, log, indicator list, bores and computed values.
            return new WorkFaceSiren(pCalc.CurWorkFaceInfo, StepType, pCalc.NewestWorkLogID, pCalc.AllGuiInfoList, pCalc.AllValidBoreInfoList,
                pCalc.CurWorkFaceGuiDataInfo, EnumWorkFaceAdvanceType.Recovery, DateTime.Now);
        }

        public static WorkFaceForecast Forecast(WorkFaceGuiValueCalc pCalc)
        {
            return new WorkFaceForecast(pCalc.CurWorkFaceInfo, StepType, pCalc.NewestWorkLogID, pCalc.AllGuiInfoList, pCalc.AllValidBoreInfoList,
                pCalc.CurWorkFaceGuiDataInfo, EnumWorkFaceAdvanceType.Recovery, DateTime.Now);
        }

        /// <summary>
        /// Earlier automatic runs of a face, from PreMasterID on, each holding one value of the indicator.
        /// </summary>
        public static string History(string FaceCode, int FirstMasterID, int GuiID, params double[] Values)
        {
            // History("CF101", 5, 10, 1.5, 2) yields master rows 5 and 6 for CF101, each with one
            // detail row for indicator 10, holding 1.5 and 2 in turn.
            string strSql = "";
            for (int i = 0; i < Values.Length; i++)
                strSql += "INSERT INTO enumWFPPreMasterRO VALUES (" + (FirstMasterID + i) + ", NULL, '" + FaceCode + "', 1, 0);" +
                    "INSERT INTO enumWFPPreDetTableRO VALUES (" + (FirstMasterID + i) + ", " + GuiID + ", " + Values[i] + ");";
            return strSql;
        }

        public static void Execute(string Sql)
        {
            // Each call opens and disposes its own connection. The whole string runs as one
            // command, however many statements it holds.
            using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
            {
                conn.Open();
                new SqlCommand(Sql, conn).ExecuteNonQuery();
            }
        }

        public static List<object[]> Query(string Sql)
        {
            using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
            {
                conn.Open();
                DataTable dt = new DataTable();
                // Fill gives the empty table the query's columns, and the stub reads SQLite
                // integers back as Int32. Rows therefore compare equal to arrays of ints and
                // strings.
                new SqlDataAdapter(Sql, conn).Fill(dt);
                return dt.Rows.Cast<DataRow>().Select(row => row.ItemArray).ToList();
            }
        }

        /// <summary>
        /// A catalogue row (see sample.sql for the numbers): the given columns and values, e.g. "GuiID, GuiEnName", "10, 'DZ'".
        /// </summary>
        public static string Gui(string Columns, string Values)
        {
            return "INSERT INTO WFPGuiCatalog (" + Columns + ") VALUES (" + Values + ");";
        }

        public static IFeatureLayer Layer(EnumLayerName LayerName, EnumGeometryType GeometryType)
        {
            return (IFeatureLayer)ServerMapEntity.GetLayerByName(Map, ZipClassName.GetLayerFullName(LayerName, GeometryType));
        }

        private static IMap BuildMap()
        {
            MapClass pMap = (MapClass)SampleMine.BuildMap();
            FeatureClass pRoadWays = (FeatureClass)((IFeatureLayer)ServerMapEntity.GetLayerByName(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline))).FeatureClass;
            // Appended after the sample's roadways. These two carry DF201, ending at X = 170, and
            // DF202, ending at X = 330.
            pRoadWays.AddFeature(SampleMine.Line(0, 310, 170, 310));
            pRoadWays.AddFeature(SampleMine.Line(0, 310, 330, 310));
            FeatureClass pDangerAreas = (FeatureClass)((IFeatureLayer)ServerMapEntity.GetLayerByName(pMap,
                SampleMine.SeamLayerName(EnumLayerName.LOutbTunnelDngArea, EnumGeometryType.Polygon))).FeatureClass;
            pDangerAreas.AddFeature(SampleMine.Box(400, 0, 450, 50), 3);
            pDangerAreas.AddFeature(SampleMine.Box(300, 290, 360, 330), 3);

            // A new layer with an EffectType field. Both bounds get 0, and the second bound
            // coincides with the second danger area.
            FeatureClass pTectonicBounds = new FeatureClass(("EffectType", typeof(int)));
            pTectonicBounds.AddFeature(SampleMine.Box(150, 100, 350, 250), 0);
            pTectonicBounds.AddFeature(SampleMine.Box(300, 290, 360, 330), 0);
            SampleMine.AddLayer(pMap, SampleMine.SeamLayerName(EnumLayerName.LOffsetAreaBondary, EnumGeometryType.Polygon), pTectonicBounds);

            FeatureClass pDesignTunnels = new FeatureClass();
            // Design tunnel 1 runs along Y = 310. Tunnel 2 climbs from Z = -320 to -310 over 200
            // m, so XC301's 60 m ends at (350, 210, -317). The floor there, -300 + 0.05 * 210 -
            // 0.02 * 350 = -296.5, lies 20.5 m above.
            pDesignTunnels.AddFeature(SampleMine.Line(0, 310, 400, 310));
            IPointCollection pCrossCut = new PolylineClass();
            // Type.Missing for both the optional before and after arguments appends each point at
            // the end.
            object missing = Type.Missing;
            pCrossCut.AddPoint(new PointClass(350, 150, -320), ref missing, ref missing);
            pCrossCut.AddPoint(new PointClass(350, 350, -310), ref missing, ref missing);
            pDesignTunnels.AddFeature((IGeometry)pCrossCut);
            SampleMine.AddLayer(pMap, ZipClassName.GetLayerFullName(EnumLayerName.LPlanTunnel, EnumGeometryType.Polyline), pDesignTunnels);

            FeatureClass pSensors = new FeatureClass(("CODE", typeof(string)), ("ADDRESS", typeof(string)), ("TYPE", typeof(int)),
                ("UNIT", typeof(string)), ("LC", typeof(double)), ("UPDDZ", typeof(int)), ("DOWNDDZ", typeof(int)), ("UPDFZ", typeof(int)),
                ("DOWNDFZ", typeof(int)), ("MINECODE", typeof(string)));
            // The KJSensorAdapter test expects these features' OIDs in insertion order: 2 for
            // T201, 3 for T202. t101 is lowercase so that code matching ignores case.
            pSensors.AddFeature(new PointClass(200, 150, -293), "t101", "101回风", 1, "%", 4.0, 1, 0, 1, 1, SampleMine.MineCode);
            pSensors.AddFeature(new PointClass(170, 310, -288), "T201", "201掘进头", 1, "%", 4.0, 1, 0, 1, 1, SampleMine.MineCode);
            pSensors.AddFeature(new PointClass(100, 310, -286), "T202", "201回风", 1, "%", 4.0, 1, 0, 1, 1, SampleMine.MineCode);
            SampleMine.AddLayer(pMap, ZipClassName.GetLayerFullName(EnumLayerName.El_Layer_Sensor, EnumGeometryType.Point), pSensors);
            return pMap;
        }
    }
}
