/*
 * Finds where a coal face's bore head or a dug face currently sits, and measures how far a face
 * point or face line lies from danger or boundary polygons. It combines SQL Server records with
 * ArcObjects geometry. Layer references are static and are loaded lazily from the in-memory map by
 * whichever public method runs first, then reused by every later call. GetCoalFaceCoalTunnel reads
 * m_pConstructTunnLayer without loading it, so one of the public methods that loads that layer
 * must run before it. A coal-face position is built from two roadway paths read from trajectory
 * rows: a point is placed along each path at its summed advance length, given a Z, and the two
 * points are joined into a face line. The distance methods scan polygons and return the smallest
 * distance, 1 when WithinArea finds a hit, or Int16.MaxValue (32767) as the no-result value, which
 * most of them also return after logging a caught exception.
 */
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;

using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.ZipName;
using IXVOTEC.MSRP.MetadataLib; 
using System.Data.SqlClient;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// Has no instance state and every member is static, so the cached layers are shared by all
    /// callers for the lifetime of the type, and the first map passed in decides which layer
    /// objects are held.
    /// </summary>
    public class AOMapSupport
    {
        /// <summary>
        /// Planned-tunnel polyline layer, filled on first use by GetDugFacePos or
        /// GetDistFromCrossFaceToCoalSeam. Once it is non-null it is never looked up again, even if
        /// a different map is passed later.
        /// </summary>
        public static IFeatureLayer m_pDesignTunnLayer = null;
        /// <summary>
        /// Constructed roadway polyline layer. GetCoalFaceCoalTunnel and the distance methods look
        /// up features in it by OBJECTID. Any public method that needs it fills it lazily.
        /// </summary>
        private static IFeatureLayer m_pConstructTunnLayer = null;
        /// <summary>
        /// Region grid layers keyed by coal seam code. A failed lookup is stored as null too, so a
        /// missing layer is not searched for again and GetGeoCellByPoint keeps returning null for
        /// that seam.
        /// </summary>
        private static SortedList<string, IFeatureLayer> m_GeoCellLayerList = new SortedList<string, IFeatureLayer>();
        /// <summary>
        /// Goaf polygon layers keyed by the seam code from WFPCoalFaceInfo.ToCoalSeamCode. Like the
        /// grid cache, it also keeps null entries for layers that were not found.
        /// </summary>
        private static SortedList<string, IFeatureLayer> m_CoalGolfLayerList = new SortedList<string, IFeatureLayer>();

        //得到刨头距离：总长度=上次掘进注册表中采深W1+这次掘进时所测得的掘进注册表中刨头位置
        public static IPoint GetCoalFaceBorePos(IMap pMemoryMap, int BoreID)
        {
            string strLayerName = "";
            try
            {
                // Loads the roadway layer here because GetCoalFaceCoalTunnel, called below, reads
                // it directly and does not load it itself.
                if (m_pConstructTunnLayer == null)
                {
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline);
                    m_pConstructTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }

                double m_BoreZ1 = 0.0;
                double m_MTunLength = 0.0;
                double m_WTunLength = 0.0;
                int CoalLogID = 0;
                string MachTunnID;
                string WindTunnID;

                /////////////上次掘进的采深W1
                string strSqlResult = "Select BoreWZ1,OperationLogID From " + ZipClassName.GetLayerFullName(EnumLayerName.LDoveHeadOperation);
                // BoreID is an int, so only digits enter the statement. The single row gives the
                // previous depth W1, which is used as the distance along the face line, and the
                // operation log ID that links to the coal operation records.
                strSqlResult += " Where BoreID=" + BoreID;
                
                // Each call opens its own connection from the configured SDE connection string,
                // and the using block closes it on every return path, including the early returns
                // of null.
                using (SqlConnection pConn = new SqlConnection(SystemConfig.MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    pConn.Open();

                    SqlCommand cmd = new SqlCommand(strSqlResult, pConn);
                    SqlDataReader sr = cmd.ExecuteReader();

                    // When there is no dove-head record for this BoreID, the method returns null
                    // without running the second query.
                    if (!sr.Read())
                    {
                        return null;
                    } 
                    
                    // A DBNull in either column makes Convert throw InvalidCastException, which
                    // the outer catch logs and turns into null.
                    CoalLogID = Convert.ToInt32(sr["OperationLogID"]);
                    m_BoreZ1 = Convert.ToDouble(sr["BoreWZ1"]);

                    /////////////上次掘进过后获得的煤层信息
                    string strSql = "select a.CoalFaceID, a.CoalFaceName, a.CoalDate, a.CroArea, a.FaceHeight, a.FaceWidth, ";
                    strSql += " a.CoalTeamID, a.MachineTunID, b.MTotalLength, a.WindTunID, b.WTotalLength ";
                    // The aggregate subquery sums the machine-side and wind-side advance lengths
                    // over every coal operation row of the face that owns CoalLogID. The scalar
                    // "=(select ...)" must yield at most one row; if it yields several, SQL Server
                    // raises an error, which ends up in the catch. If it yields none, the outer
                    // query returns no rows.
                    strSql += " from " + ZipClassName.GetLayerFullName(EnumLayerName.LCoalFace) + " a,(";
                    strSql += " select CoalFaceID,sum(MTunLength) as MTotalLength,sum(WTunLength) as WTotalLength ";

                    /////////////////根据上次掘进时煤层面Id来进行判断
                    strSql += " from " + ZipClassName.GetLayerFullName(EnumLayerName.LSpCoalOperation);
                    strSql += " where CoalFaceID=(select CoalFaceID From " + ZipClassName.GetLayerFullName(EnumLayerName.LSpCoalOperation);
                    strSql += " Where CoalLogID=" + CoalLogID + ")" ;
                    strSql += " Group by CoalFaceID) b " ;

                    strSql += " where a.CoalFaceID = b.CoalFaceID and a.MineCode=@MineCode";

                    // The first reader must be closed before the same command runs a second
                    // ExecuteReader on this connection, because a connection without multiple
                    // active result sets allows only one open reader.
                    sr.Close();
                    cmd.CommandText = strSql;
                    // Concatenating with an empty string turns a null MineCode into an empty
                    // string, so the parameter always carries a value.
                    cmd.Parameters.AddWithValue("@MineCode", "" + ZipName.ZipClassName.MineCode);
                    sr = cmd.ExecuteReader(); 

                    if (sr.Read())
                    {
                        MachTunnID = sr["MachineTunID"].ToString();
                        WindTunnID = sr["WindTunID"].ToString();

                        m_MTunLength = Convert.ToDouble(sr["MTotalLength"].ToString());
                        m_WTunLength = Convert.ToDouble(sr["WTotalLength"].ToString());

                        IPointCollection pPointCollOri = new PolylineClass();
                        IPointCollection pPointCollDest = new PolylineClass();
                        // Type 1 builds the machine-side roadway path and type 2 the wind-side
                        // path, each from trajectory rows. A null result (from an error inside the
                        // helper) makes the PointCount check throw, and the catch turns that into
                        // null.
                        pPointCollOri = GetCoalFaceCoalTunnel(1, MachTunnID); //机械面坐标
                        pPointCollDest = GetCoalFaceCoalTunnel(2, WindTunnID);  //风送面坐标

                        // An ID with no trajectory rows, or rows whose features were not found,
                        // gives an empty path, and no position can be placed on it.
                        if(pPointCollOri.PointCount == 0 || pPointCollDest.PointCount == 0)
                        {
                            return null;
                        }

                        IPoint pPnt1 = null;
                        IPoint pPnt2 = null;

                        pPnt1 = pPointCollOri.get_Point(0);
                        pPnt2 = pPointCollOri.get_Point(pPointCollOri.PointCount - 1);

                        IPoint pPnt3 = pPointCollDest.get_Point(0);
                        IPoint pPnt4 = pPointCollDest.get_Point(pPointCollDest.PointCount - 1);

                        // Measures from the start of the machine path to both ends of the wind
                        // path. For example, machine start (0,0), wind start (0,100) and wind end
                        // (500,100) give dblDist1 100 and dblDist2 about 509.9, so processing goes
                        // on.
                        double dblDist1 = TwoPointDistance(pPnt1, pPnt3);
                        double dblDist2 = TwoPointDistance(pPnt1, pPnt4);

                        // Processing continues only when the wind path starts on the same side as
                        // the machine path, so both advance lengths are measured in the same
                        // direction. With the wind path reversed in the example above, 509.9 > 100
                        // and the method returns null. Equal distances pass.
                        if (dblDist1 > dblDist2) return null;

                        ICurve ptCurve = (ICurve)pPointCollOri; //机械平面距离计算
                        IPoint getPoint1 = new PointClass();
                        // With no extension and asRatio false, the point lies m_MTunLength map
                        // units from the start of the path. A length past the end of the path
                        // lands on its last vertex.
                        ptCurve.QueryPoint(esriSegmentExtension.esriNoExtension, m_MTunLength, false, getPoint1);

                        // Gives the queried point a Z interpolated from the vertices of the path
                        // around it, so the face line built below is three-dimensional.
                        SetPointZValue(pPointCollOri, getPoint1); //获得高程值

                        ptCurve = (ICurve)pPointCollDest;  //风送平面距离计算
                        IPoint getPoint2 = new PointClass();
                        ptCurve.QueryPoint(esriSegmentExtension.esriNoExtension, m_WTunLength, false, getPoint2);
                        SetPointZValue(pPointCollDest,getPoint2);

                        // The face line runs from the machine-side point to the wind-side point.
                        // Marking it Z-aware keeps the Z values set above on the points added to
                        // it.
                        IPointCollection pPtColTunnel = new PolylineClass();
                        IZAware pZAwarePtCol = (IZAware)pPtColTunnel;
                        pZAwarePtCol.ZAware = true;
                        // Passing Missing for both the before and after positions appends each
                        // point at the end, so the order is machine point, then wind point.
                        object missing = System.Reflection.Missing.Value;
                        object before = System.Reflection.Missing.Value; 

                        pPtColTunnel.AddPoint(getPoint1, ref before, ref missing);
                        pPtColTunnel.AddPoint(getPoint2, ref before, ref missing);

                        ptCurve = (ICurve)pPtColTunnel;
                        IPoint getPoint = new PointClass();
                        // Extending tangents lets the bore distance run past either end of the
                        // face line. For example, with a 150 unit face line and m_BoreZ1 of 160,
                        // the point lies 10 units beyond the wind-side point along the same
                        // direction.
                        ptCurve.QueryPoint(esriSegmentExtension.esriExtendTangents, m_BoreZ1, false, getPoint);
                        SetPointZValue(pPtColTunnel, getPoint);

                        return getPoint;
                    }
                    else
                    {
                        return null;
                    }
                } 
 
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as null, so callers get the same value for an
                // error as for a missing record.
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return null;
            }
        }
  
        //施工一次掘进后，根据掘进节点掘进距离，获得掘进面位置
        public static IPoint GetDugFacePos(IMap pMemoryMap,string WorkFaceCode, int DugLogID)
        {
            try
            {
                string strLayerName = "";

                // Loaded lazily because WFPDugLogInfo.GetDugFaceCurPos needs the planned-tunnel
                // layer to place the face.
                if (m_pDesignTunnLayer == null)
                { 
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LPlanTunnel, EnumGeometryType.Polyline);
                    m_pDesignTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }

                // Built from DugLogID. The log must belong to WorkFaceCode, and the comparison on
                // the next line checks this without regard to case.
                WFPDugLogInfo pDugLog = new WFPDugLogInfo(DugLogID);
                // A log recorded for a different face yields null. A null DugFaceID or
                // WorkFaceCode makes ToUpper throw, and the catch also returns null.
                if (pDugLog.DugFaceID.ToUpper() != WorkFaceCode.ToUpper()) return null;
                return pDugLog.GetDugFaceCurPos(m_pDesignTunnLayer);
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return null;
            }
        }

        //提取煤层面某条道路的轨迹数据（抽稀后）： 
        private static IPointCollection GetCoalFaceCoalTunnel(int TunType, string strCoalTunID)
        {
            try
            {
                string strConn = SystemConfig.MSRPBaseConfig.Instance.MSRPSdeDBConnString;
                string strCoalTunLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LCoalTunnelTrajectory);
                // Rows are ordered by TunNum so that the vertex ranges of the roadway features are
                // appended in travel order and form one continuous path.
                string strSQL = "SELECT TunID, TunStart, TunEnd FROM " + strCoalTunLayerName + " WHERE CoalTunID =@CoalTunID ORDER BY TunNum";

                using (SqlConnection pConn = new SqlConnection(strConn))
                {
                    IPointCollection pTunnelResult = new PolylineClass();
                    pConn.Open();

                    SqlCommand command = new SqlCommand(strSQL, pConn);
                    // A null ID becomes an empty string so the parameter always has a value. No
                    // row then matches it, and an empty path comes back.
                    command.Parameters.AddWithValue("@CoalTunID", strCoalTunID ?? "");
                    SqlDataReader Tunreader = command.ExecuteReader();
                    // Each row names a roadway feature by OBJECTID and an inclusive range of its
                    // vertex indices to copy into the result.
                    while (Tunreader.Read())
                    {
                        int tunPoint = Tunreader.GetInt32(0); //TunID,道路要素Id
                        int tunStart = Tunreader.GetInt32(1); //TunStart道路起始索引值
                        int tunEnd = Tunreader.GetInt32(2); //TunEnd道路终止索引值
                        // Depends on m_pConstructTunnLayer having been loaded by the caller. If it
                        // is still null, GetFeature throws and this method returns null from the
                        // catch.
                        IFeature pFeature = GetFeature(m_pConstructTunnLayer, "OBJECTID=" + tunPoint);
                        // A row whose feature is not found is skipped without notice, so the path
                        // simply leaves out that piece.
                        if (pFeature != null)
                        {
                            // Types 1 and 2 take the same branch. Any other TunType adds no
                            // points, and the result is an empty path.
                            if (TunType == 1)
                                GetSingleTunnel(pTunnelResult, pFeature.Shape as IPointCollection, tunStart, tunEnd);
                            else if (TunType == 2)
                                GetSingleTunnel(pTunnelResult, pFeature.Shape as IPointCollection, tunStart, tunEnd);
                        }
                    }
                    Tunreader.Close();
                    pConn.Close();

                    // The result is empty when no rows match, and callers check for that with
                    // PointCount == 0.
                    return pTunnelResult;
                }  
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                // Returns null rather than an empty collection on failure, and callers that read
                // PointCount then throw inside their own try blocks.
                return null;
            }
        }

        //提取单个巷道的距离
        private static void GetSingleTunnel(IPointCollection pDestPointColl, IPointCollection pVerPointCol, int StartIdx, int EndIdx)
        {
            object after;
            // Copies vertices from StartIdx to EndIdx inclusive. The loop runs backward when the
            // range is given in reverse, so the copied piece follows the stored travel direction.
            // For example, start 5 and end 2 append vertices 5, 4, 3, 2. Equal indices take the
            // else branch and copy one vertex. An index outside the source throws.
            if (StartIdx < EndIdx)
            {
                for (int i = StartIdx; i <= EndIdx; i++)
                {
                    // Passing the current last index as the after position makes each vertex go to
                    // the end of the collection, which keeps the copy order.
                    after = pDestPointColl.PointCount - 1;
                    object before = System.Reflection.Missing.Value;
                    pDestPointColl.AddPoint(pVerPointCol.Point[i], ref before, ref after);
                }
            }
            else
            {
                for (int i = StartIdx; i >= EndIdx; i--)
                {
                    after = pDestPointColl.PointCount - 1;
                    object before = System.Reflection.Missing.Value;
                    pDestPointColl.AddPoint(pVerPointCol.Point[i], ref before, ref after);
                }
            }
        }

        /// <summary>
        /// 计算采面位置与指定区域范围的距离
        /// </summary>
        /// <param name="pMemoryMap"></param>
        /// <param name="WorkFaceCode"></param>
        /// <param name="CoalSeamCode"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="SpatialGuiDirect"></param>
        /// <returns></returns>
        public static double GetDugFaceToObstAreaDist(IMap pMemoryMap, string WorkFaceCode, string CoalSeamCode, int WorkLogID, EnumSpatialGuiDirect SpatialGuiDirect)
        {
            try
            {
                // Outburst danger-area polygons are stored per coal seam, so the layer name is
                // built from CoalSeamCode.
                string strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LOutbTunnelDngArea, CoalSeamCode, EnumGeometryType.Polygon);
                IFeatureLayer pDangeLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                IPolyline pCoalFaceLine = null;

                if (m_pConstructTunnLayer == null)
                {
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline);
                    m_pConstructTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }
                
                // ConstructTunnID -1 means the face has no linked roadway feature. In that case
                // pCoalFaceLine stays null when it reaches the overlap test.
                WFPDugFaceInfo pDugFchInfo = new WFPDugFaceInfo(WorkFaceCode);
                if (pDugFchInfo.ConstructTunnID != -1)
                {
                    string strFilter = "OBJECTID=" + pDugFchInfo.ConstructTunnID.ToString();
                    IFeature pCoalFaceTunnel = GetFeature(m_pConstructTunnLayer, strFilter);

                    // ShapeCopy returns a copy, so the Simplify below does not change the geometry
                    // stored in the feature.
                    if(pCoalFaceTunnel != null) pCoalFaceLine = (IPolyline)pCoalFaceTunnel.ShapeCopy;

                    #region 优化线
                    /////简化DugTunLine
                    ITopologicalOperator3 pTopo = (ITopologicalOperator3)pCoalFaceLine; //优化线
                    // Setting IsKnownSimple to false makes Simplify actually rework the line, so
                    // Disjoint is evaluated on a simple geometry.
                    pTopo.IsKnownSimple = false;
                    pTopo.Simplify();
                    #endregion
                }

                // WorkLogID is used as the dug log ID. A log that belongs to another face gives
                // null, which leads to the Int16.MaxValue return at the end.
                IPoint pDugFacePos = GetDugFacePos(pMemoryMap, WorkFaceCode, WorkLogID);

                if (pDugFacePos != null)
                {
                    double dblDist = 0;
                    IQueryFilter pFilter = new QueryFilterClass();
                    // Only danger grades 2 and 3 are checked. Polygons of other grades affect
                    // neither the overlap test nor the distance.
                    pFilter.WhereClause = "DngGrade=2 OR DngGrade=3";
                    IFeatureCursor pFeaCur = pDangeLayer.FeatureClass.Search(pFilter, false);
                    IFeature pFeature = pFeaCur.NextFeature();

                    while (pFeature != null)
                    {
                        IPolygon pGolfPolygon = pFeature.ShapeCopy as IPolygon;
                        IRelationalOperator pRela = (IRelationalOperator)pGolfPolygon;
                        // True when the roadway stays outside this danger polygon.
                        bool IsOutPut = pRela.Disjoint(pCoalFaceLine);

                        // OutArea expects the roadway outside every zone; one it meets ends the
                        // search with Int16.MaxValue as the sentinel for "not applicable".
                        if (!IsOutPut && SpatialGuiDirect == EnumSpatialGuiDirect.OutArea)
                        {
                            return System.Int16.MaxValue;
                        }

                        // Under WithinArea, the first polygon that contains the face point ends
                        // the scan and returns 1. Order does not matter for this outcome, because
                        // any containing polygon gives the same result.
                        if (SpatialGuiDirect == EnumSpatialGuiDirect.WithinArea)
                        { 
                            if (pRela.Contains(pDugFacePos)) return 1;

                        }

                        #region 计算最近距离
                        IPoint pPnt = new PointClass();
                        double retDist = 0;
                        double leftDist = 0;
                        bool rightSide = false;
                        // For a polygon, the distance is measured to its boundary, so a face point
                        // inside a polygon still gets a positive distance to its nearest edge
                        // rather than zero.
                        pGolfPolygon.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pDugFacePos, false, pPnt, ref leftDist, ref retDist, ref rightSide);

                        // Keeps a running minimum, with 0 meaning "not yet set". For example,
                        // boundary distances 40, 15 and 25 leave dblDist at 40, then 15, then 15.
                        if (dblDist <= 0) dblDist = retDist;
                        else if (dblDist > retDist) dblDist = retDist; 
                        #endregion

                        pFeature = pFeaCur.NextFeature();
                    }
                    // OutArea and any other direction get the minimum distance, or 0 when no
                    // polygon of grade 2 or 3 exists. WithinArea with no containing polygon
                    // returns 0.
                    if (SpatialGuiDirect != EnumSpatialGuiDirect.WithinArea) return dblDist;
                    return 0;
                }
                // Reached when the dug-face position could not be found, so the no-result value is
                // returned.
                return System.Int16.MaxValue;
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return System.Int16.MaxValue;
            }
        }

        //计算采面至指定采煤区域的距离
        public static double GetCoalFaceToObstAreaDist(IMap pMemoryMap, string WorkFaceCode, string CoalSeamCode, int WorkLogID,EnumSpatialGuiDirect SpatialGuidirect)
        {
            try
            {
                string strLayerName = "";

                // GetCoalFaceLine repeats this load, so the roadway layer is ready either way
                // before any trajectory lookup.
                if (m_pConstructTunnLayer == null)
                {
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline);
                    m_pConstructTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap , strLayerName) as IFeatureLayer;
                }

                IPolygon pGolfArea = null;
                // Returns the face line as of WorkLogID. It also returns the face's goaf polygon
                // through the out parameter, or null when the seam, its layer or its feature is
                // missing.
                IPolyline pCoalFaceLine = GetCoalFaceLine(pMemoryMap, WorkFaceCode, WorkLogID, out pGolfArea);
                if (pCoalFaceLine == null) return System.Int16.MaxValue;

                strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LOutbTunnelDngArea, CoalSeamCode, EnumGeometryType.Polygon);
                IFeatureLayer m_pAreaDangeRltLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                // The goaf polygon is used for the overlap test, and the two vertices of the face
                // line are used for the distance.
                return LineDistToOutburstDanagerArea(pGolfArea, pCoalFaceLine, m_pAreaDangeRltLayer, SpatialGuidirect);
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return System.Int16.MaxValue;
            }
        }

        //计算指定平面的线的距离
        public static double LineDistToTetcBoundArea(IPolygon pGolfPolygon, IPolyline pCoalFaceLine, IFeatureLayer pTetocBoundLayer, EnumSpatialGuiDirect SpatialGuidirect)
        {
            try
            {
                double dblDist = 0;
                // Simplifies the goaf polygon in place. It comes from a ShapeCopy in
                // GetCoalFaceLine, so the stored feature is unchanged.
                if (pGolfPolygon != null)
                {
                    ITopologicalOperator3 pTopo = (ITopologicalOperator3)pGolfPolygon; //优化线
                    pTopo.IsKnownSimple = false;
                    pTopo.Simplify();
                }

                // Distances are measured from the vertices of the face line. For a line built by
                // GetCoalFaceLine, these are its two end points.
                IPointCollection pPntColGolf = (IPointCollection)pCoalFaceLine;

                // A null filter returns every polygon in the boundary layer, with no attribute
                // selection.
                IFeatureCursor pFeaIn = pTetocBoundLayer.FeatureClass.Search(null, false);
                IFeature pFeature = pFeaIn.NextFeature();
                while (pFeature != null)
                {
                    IPolygon pPolygon = pFeature.ShapeCopy as IPolygon;
                    IRelationalOperator pRela = (IRelationalOperator)pPolygon;
                    // The overlap test runs only when a goaf polygon exists. Without one, OutArea
                    // never ends the scan early.
                    if (pGolfPolygon != null)
                    {
                        bool IsOutPut = pRela.Disjoint(pGolfPolygon);

                        if (!IsOutPut && SpatialGuidirect == EnumSpatialGuiDirect.OutArea)
                        {
                            return System.Int16.MaxValue;
                        }
                    }

                    // Under WithinArea, a boundary polygon must contain the entire face line, not
                    // just touch it, to return 1.
                    if (SpatialGuidirect == EnumSpatialGuiDirect.WithinArea)
                    {
                        if (pRela.Contains(pCoalFaceLine)) return 1;
                    }

                    // Takes the minimum over every vertex and every polygon. For example, end
                    // points that lie 12 and 30 units from one polygon, and 8 and 50 units from
                    // another, give 8.
                    for (int i = 0; i < pPntColGolf.PointCount; i++)
                    {
                        IPoint pPoint = pPntColGolf.get_Point(i);
                        IPoint pRetPnt = new PointClass();

                        #region 计算最近距离
                        double retDist = 0;
                        double leftDist = 0;
                        bool rightSide = false;
                        pPolygon.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pPoint, false, pRetPnt, ref leftDist, ref retDist, ref rightSide);

                        if (dblDist <= 0) dblDist = retDist;
                        else if (dblDist > retDist) dblDist = retDist;
                        #endregion
                    }

                    pFeature = pFeaIn.NextFeature();
                }
                // WithinArea with no containing polygon returns 0, and other directions return the
                // minimum, which is 0 when the layer has no polygons.
                if (SpatialGuidirect != EnumSpatialGuiDirect.WithinArea) return dblDist;
                return 0;
            }
            catch (Exception)
            {
                // Unlike its callers, this catch does not log, so a failure here appears only as
                // Int16.MaxValue.
                return System.Int16.MaxValue;
            }
        }

        //计算指定平面的线的距离:危险区
        public static double LineDistToOutburstDanagerArea(IPolygon pGolfPolygon, IPolyline pCoalLine, IFeatureLayer pAreaDangeRltLayer, EnumSpatialGuiDirect SpatialGuiDirect)
        {
            try
            {
                double dblDist = 0;
                IPointCollection pPntColGolf = (IPointCollection)pCoalLine;

                if (pGolfPolygon != null)
                {
                    ITopologicalOperator3 pTopo = (ITopologicalOperator3)pGolfPolygon; //优化线
                    pTopo.IsKnownSimple = false;
                    pTopo.Simplify();
                }

                IQueryFilter pFilter = new QueryFilterClass();
                // Like the dug-face variant, this limits the scan to danger grades 2 and 3.
                pFilter.WhereClause = "DngGrade=2 Or DngGrade=3";
                IFeatureCursor pFeaCur = pAreaDangeRltLayer.FeatureClass.Search(pFilter, false);
                IFeature pFeature = pFeaCur.NextFeature();
                while (pFeature != null)
                {
                    IPolygon pGolfPolygon2 = pFeature.ShapeCopy as IPolygon;
                    IRelationalOperator pRela = (IRelationalOperator)pGolfPolygon2;
                    // The goaf polygon, not the face line, is tested for overlap, so OutArea fails
                    // as soon as any mined-out area touches a danger polygon.
                    if (pGolfPolygon != null)
                    {
                        bool IsOutPut = pRela.Disjoint(pGolfPolygon);
                        if (!IsOutPut && SpatialGuiDirect == EnumSpatialGuiDirect.OutArea)
                        {
                            return System.Int16.MaxValue;
                        }
                    }

                    if (SpatialGuiDirect == EnumSpatialGuiDirect.WithinArea)
                    {
                        // Here WithinArea returns 1 as soon as the face line touches or crosses a
                        // danger polygon, which is weaker than the containment that
                        // LineDistToTetcBoundArea requires.
                        if (pRela.Disjoint(pCoalLine) == false) return 1;
                    }

                    for (int i = 0; i < pPntColGolf.PointCount; i++)
                    {
                        IPoint pPoint = pPntColGolf.get_Point(i);
                        IPoint pRetPnt = new PointClass();

                        #region 计算最近距离
                        double retDist = 0;
                        double leftDist = 0;
                        bool rightSide = false;
                        pGolfPolygon2.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pPoint, false, pRetPnt, ref leftDist, ref retDist, ref rightSide);

                        if (dblDist <= 0) dblDist = retDist;
                        else if (dblDist > retDist) dblDist = retDist;
                        #endregion
                    }

                    pFeature = pFeaCur.NextFeature();
                }

                // Under WithinArea, a face line that touches no danger polygon gives
                // Int16.MaxValue here, whereas LineDistToTetcBoundArea returns 0 in that case.
                if (SpatialGuiDirect != EnumSpatialGuiDirect.WithinArea)
                    return dblDist;
                else return System.Int16.MaxValue;
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return System.Int16.MaxValue;
            }
        }

        //获得采面迹线 
        public static IPolyline GetCoalFaceLine(IMap pMemoryMap, string WorkFaceCode, int WorkLogID, out IPolygon pGolfArea)
        {
            // The out parameter is set before the try block so that it has a value on every exit,
            // including the catch and the early returns of null.
            pGolfArea = null;
            string strLayerName = "";
            try
            {
                if (m_pConstructTunnLayer == null)
                {
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline);
                    m_pConstructTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }

                IFeatureLayer pGolfLayer = null;
                WFPCoalFaceInfo pCoalFch = new WFPCoalFaceInfo(WorkFaceCode);

                // The goaf layer is found through the face's seam code and cached by that code. A
                // face with no seam code gets no goaf polygon.
                if (!string.IsNullOrEmpty(pCoalFch.ToCoalSeamCode))
                {
                    if (m_CoalGolfLayerList.ContainsKey(pCoalFch.ToCoalSeamCode))
                        pGolfLayer = m_CoalGolfLayerList[pCoalFch.ToCoalSeamCode];
                    else
                    {
                        strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LGoafTunnel, pCoalFch.ToCoalSeamCode, EnumGeometryType.Polygon);
                        pGolfLayer = ServerMapEntity.GetLayerByName(pMemoryMap , strLayerName) as IFeatureLayer;
                        // A failed lookup is cached as null, so later calls for this seam skip the
                        // goaf polygon without searching the map again.
                        m_CoalGolfLayerList.Add(pCoalFch.ToCoalSeamCode, pGolfLayer);
                    }
                }

                if (pGolfLayer != null)
                {
                    // The goaf polygon is the feature whose OBJECTID is recorded on the coal face.
                    // If it is absent, pGolfArea stays null.
                    string filter = "OBJECTID=" + pCoalFch.GolfFeatureOID.ToString();
                    IFeature feature = GetFeature(pGolfLayer, filter);

                    if (feature != null) pGolfArea = feature.ShapeCopy as IPolygon;
                }

                IPointCollection pPntColTunnel = new PolylineClass();
                IPointCollection pPntColGolf = new PolylineClass();

                using (SqlConnection pConn = new SqlConnection(SystemConfig.MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    pConn.Open();
                    string strSql = "select a.CoalFaceID, a.CoalFaceName, a.CoalDate, a.CroArea, a.FaceHeight, a.FaceWidth, ";
                    strSql += " a.CoalTeamID, a.MachineTunID, b.MTotalLength, a.WindTunID, b.WTotalLength ";
                    strSql += " from " + ZipClassName.GetLayerFullName(EnumLayerName.LCoalFace) + " a,(";
                    strSql += " select CoalFaceID,sum(MTunLength) as MTotalLength,sum(WTunLength) as WTotalLength ";
                    strSql += " from " + ZipClassName.GetLayerFullName(EnumLayerName.LSpCoalOperation);
                    // Unlike GetCoalFaceBorePos, this sums only the operations of this face up to
                    // and including WorkLogID. For example, logs 1, 2 and 3 with MTunLength 5, 6
                    // and 7, and WorkLogID 2, give MTotalLength 11. WorkLogID is an int, so only
                    // digits are concatenated.
                    strSql += " where CoalFaceID=@WorkFaceCode and CoalLogID<=" + WorkLogID + " Group by CoalFaceID) b ";
                    strSql += " where a.CoalFaceID = b.CoalFaceID  and a.MineCode=@MineCode";

                    SqlCommand command = new SqlCommand(strSql, pConn);
                    command.Parameters.AddWithValue("@WorkFaceCode", WorkFaceCode ?? "");
                    command.Parameters.AddWithValue("@MineCode", "" + ZipName.ZipClassName.MineCode);
                    SqlDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        string MachTunnID = reader["MachineTunID"].ToString();
                        string WindTunnID = reader["WindTunID"].ToString();
                        double MTunL = Convert.ToDouble(reader["MTotalLength"].ToString());
                        double WTunL = Convert.ToDouble(reader["WTotalLength"].ToString());

                        pPntColTunnel = GetCoalFaceCoalTunnel(1, MachTunnID);
                        pPntColGolf = GetCoalFaceCoalTunnel(2, WindTunnID);

                        // Either roadway having no usable trajectory leaves nothing to measure
                        // along, so no face line is returned.
                        if (pPntColTunnel.PointCount == 0 || pPntColGolf.PointCount == 0)
                        {
                            return null;
                        }

                        IPoint pPnt1 = pPntColTunnel.get_Point(0);
                        IPoint pPnt2 = pPntColTunnel.get_Point(pPntColTunnel.PointCount - 1);

                        IPoint pPnt3 = pPntColGolf.get_Point(0);
                        IPoint pPnt4 = pPntColGolf.get_Point(pPntColGolf.PointCount - 1);

                        double dblDist1 = TwoPointDistance(pPnt1, pPnt3);
                        double dblDist2 = TwoPointDistance(pPnt1, pPnt4);

                        // Same direction check as in GetCoalFaceBorePos: the wind path's start
                        // must be no farther from the machine path's start than its end is.
                        if (dblDist1 > dblDist2) return null;

                        ICurve ptCurve = (ICurve)pPntColTunnel;
                        IPoint getPoint1 = new PointClass();
                        // With no extension, an advance length longer than the path stops at its
                        // last vertex, so the face line end never goes past the recorded roadway.
                        ptCurve.QueryPoint(esriSegmentExtension.esriNoExtension, MTunL, false,getPoint1);
                        SetPointZValue(pPntColTunnel,getPoint1);

                        ptCurve = (ICurve)pPntColGolf;
                        IPoint getPoint2 = new PointClass();
                        ptCurve.QueryPoint(esriSegmentExtension.esriNoExtension, WTunL, false, getPoint2);
                        SetPointZValue(pPntColGolf, getPoint2);

                        // The two-point Z-aware line is the face at this log: its first vertex is
                        // on the machine side and its second on the wind side.
                        IPointCollection polyline = new PolylineClass();
                        IZAware ZAwarePolyline = (IZAware)polyline;
                        ZAwarePolyline.ZAware = true;

                        object missing = System.Reflection.Missing.Value;
                        object before = System.Reflection.Missing.Value;
                        polyline.AddPoint(getPoint1, ref before, ref missing);
                        polyline.AddPoint(getPoint2, ref before, ref missing);

                        return polyline as IPolyline;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return null;
            }

        }

        //掘进点到指定区域面要素最近距离
        public static double GetDugFaceToTetocBoundDist(IMap pMemoryMap, string WorkFaceCode, string CoalSeamCode, int WorkLogID, EnumSpatialGuiDirect SpatialGuiDirect)
        {
            try
            {
                // Offset-area boundary polygons are kept per seam. This method and
                // GetCoalFaceToTetocBoundDist both read them.
                string strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LOffsetAreaBondary, CoalSeamCode, EnumGeometryType.Polygon);
                IFeatureLayer pNoEffectAreaLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;

                WFPDugFaceInfo pWFPEvent = new WFPDugFaceInfo(WorkFaceCode);
                // A face without a linked roadway feature cannot be tested for overlap, so the
                // method returns the no-result value before anything else.
                if (pWFPEvent.ConstructTunnID == -1) return System.Int16.MaxValue;

                if (m_pConstructTunnLayer == null)
                {
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline);
                    m_pConstructTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }

                IFeature pCoalFaceTunnel = GetFeature(m_pConstructTunnLayer, "OBJECTID=" + pWFPEvent.ConstructTunnID.ToString());
                if (pCoalFaceTunnel == null) return System.Int16.MaxValue;
                IPolyline pLine = pCoalFaceTunnel.ShapeCopy as IPolyline;

                // Simplified so that the Disjoint test against each boundary polygon runs on a
                // simple line. The line is a ShapeCopy, so the stored feature is not changed.
                ITopologicalOperator3 pTopo = (ITopologicalOperator3)pLine; //优化线
                pTopo.IsKnownSimple = false;
                pTopo.Simplify();

                IPoint pDugFacePos = GetDugFacePos(pMemoryMap, WorkFaceCode, WorkLogID);

                if (pDugFacePos != null)
                {
                    double dblDist = 0;
                    IQueryFilter pFilter = new QueryFilterClass();
                    // Only polygons with EffectType 0 are considered. Other effect types are
                    // ignored both for the overlap test and for the distance.
                    pFilter.WhereClause = "EffectType=0";
                    IFeatureCursor pFeaCur = pNoEffectAreaLayer.FeatureClass.Search(pFilter, false);
                    IFeature pFeature = pFeaCur.NextFeature();
                    while (pFeature != null)
                    {
                        IPolygon pTetocBoundPolygon = pFeature.ShapeCopy as IPolygon;
                        IRelationalOperator pRela = (IRelationalOperator)pTetocBoundPolygon;
                        // Tests the whole constructed roadway line, not only the face point,
                        // against the polygon. OutArea then fails on any contact.
                        bool IsOutPut = pRela.Disjoint(pLine);

                        if (!IsOutPut && SpatialGuiDirect == EnumSpatialGuiDirect.OutArea)
                        {
                            return System.Int16.MaxValue;
                        }

                        if (SpatialGuiDirect == EnumSpatialGuiDirect.WithinArea)
                        { 
                            // WithinArea returns 1 for the first boundary polygon that contains
                            // the current dug-face point.
                            if (pRela.Contains(pDugFacePos)) return 1;
                        }
                        IPoint pPnt = new PointClass();
                        double retDist = 0;
                        double leftDist = 0;
                        bool rightSide = false;
                        // Distance from the dug-face point to the boundary of the polygon. It
                        // stays positive even when the point is inside.
                        pTetocBoundPolygon.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pDugFacePos, false, pPnt, ref leftDist, ref retDist, ref rightSide);

                        if (dblDist <= 0) dblDist = retDist;
                        else if (dblDist > retDist) dblDist = retDist;

                        pFeature = pFeaCur.NextFeature();
                    }
                    // The same outcomes as GetDugFaceToObstAreaDist: the minimum distance for
                    // non-WithinArea directions, and 0 for WithinArea with no containing polygon.
                    if (SpatialGuiDirect != EnumSpatialGuiDirect.WithinArea) return dblDist;
                    return 0;
                }
                return System.Int16.MaxValue;
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return System.Int16.MaxValue;
            }
        }

        //采面至指定平面的距离
        public static double GetCoalFaceToTetocBoundDist(IMap pMemoryMap, string WorkFaceCode, string CoalSeamCode, int WorkLogID, EnumSpatialGuiDirect SpatialGuiDirect)
        {
            try
            {
                string strLayerName = "";
                if (m_pConstructTunnLayer == null)
                {
                    strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRoadWay, EnumGeometryType.Polyline);
                    m_pConstructTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }

                IPolygon pGolfPolygon1 = null;
                // The face line at WorkLogID and its goaf polygon are passed on together. A
                // missing line gives the no-result value.
                IPolyline pCoalFaceLine = GetCoalFaceLine(pMemoryMap, WorkFaceCode, WorkLogID, out pGolfPolygon1);
                if (pCoalFaceLine == null) return System.Int16.MaxValue;

                strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LOffsetAreaBondary, CoalSeamCode, EnumGeometryType.Polygon);
                IFeatureLayer pTetocBoundLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                // Unlike the danger-area variant, no attribute filter is applied here, so every
                // polygon in the boundary layer is scanned.
                return LineDistToTetcBoundArea(pGolfPolygon1, pCoalFaceLine, pTetocBoundLayer, SpatialGuiDirect);
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return System.Int16.MaxValue;
            }
        }

        //掩护线距离
        public static double GetDistFromCrossFaceToCoalSeam(IMap pMemoryMap, ILayer pCoalRasterLayer, string WorkFaceCode, int DugLogID)
        {
            try
            {
                if (m_pDesignTunnLayer == null)
                {
                    string strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LPlanTunnel, EnumGeometryType.Polyline);
                    m_pDesignTunnLayer = ServerMapEntity.GetLayerByName(pMemoryMap, strLayerName) as IFeatureLayer;
                }

                IPolyline pDugedTunnelLine = null;
                WFPDugLogInfo pDugLog = new WFPDugLogInfo(DugLogID);
                // A dug log that belongs to another face returns 0, which is the same value the
                // catch returns, so callers cannot tell these cases from a real zero distance.
                if (pDugLog.DugFaceID.ToUpper() != WorkFaceCode.ToUpper()) return 0;
                // The dug portion is taken from the planned-tunnel layer, as far as this log
                // reaches.
                pDugedTunnelLine = pDugLog.GetDugedTunnelLine(m_pDesignTunnLayer);

                IPoint pRectangleP1 = pDugedTunnelLine.FromPoint;
                IPoint pRectangleP2 = pDugedTunnelLine.ToPoint;

                IRasterLayer pCoalRasterLayer2 = pCoalRasterLayer as IRasterLayer;
                // Wraps the raster of the coal layer passed in. The layer must be a raster layer;
                // otherwise the cast yields null and the next access throws into the catch.
                RasterDistance rsterDist = new RasterDistance(pCoalRasterLayer2.Raster);

                // Measures from the ToPoint of the dug line, which is the end of the tunnel dug so
                // far.
                return rsterDist.getDistanceToPoint(pRectangleP2);
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                return 0;
            }
        }

        //获得图层的Z值
        private static IRasterSurface GetSurfaceFromLayer(ILayer sLayer)
        {
            //get raster
            IRasterLayer rasterLayer = (IRasterLayer)sLayer;
            ILayerExtensions laa = (ILayerExtensions)rasterLayer;
            // Builds a surface over band 0, the first band of the raster, so Z values are read
            // from that band.
            IRasterSurface pRS = new RasterSurfaceClass();
            pRS.PutRaster(rasterLayer.Raster, 0);
            return pRS;
        }

        /// <summary>
        /// Returns toPoint minus fromPoint as a 3D vector. For example, from (0,0,0) to (3,4,12)
        /// gives components 3, 4, 12, a vector of length 13. It also marks fromPoint as Z-aware,
        /// which changes the caller's point.
        /// </summary>
        public static IVector3D Pnt2PntVector(IPoint fromPoint, IPoint toPoint)
        {
            IVector3D result;
            IZAware pZAware = (IZAware)fromPoint;
            pZAware.ZAware = true;
           result = new Vector3DClass();
            result.XComponent = toPoint.X - fromPoint.X;
            result.YComponent = toPoint.Y - fromPoint.Y;
            result.ZComponent = toPoint.Z - fromPoint.Z;

            return result;

        }

        //获得点到面距离？
        public static bool GetPointToSurfaceDist(ISurface pSurface, IPoint inPoint, IVector3D pVector, IPolyline pGeo, out IPoint OutPoint)
        {
            try
            {
                double PI = 3.14159267429;
                // Caps the radius of the search circle at 50 map units around the start point.
                double span = 50; //掘进面与对面的垂直距离

                double Inclination = pVector.Inclination; //垂直
                double Azimuth = pVector.Azimuth; //水平

                IRay pRay = new RayClass();
                pRay.Vector = pVector;
                pRay.Origin = inPoint;
                // The first hit of the ray along the given vector is the fallback answer, and its
                // distance is the starting value that the searches below try to beat. If there is
                // no hit, GetTwoDistance throws and the method returns false.
                IPoint pPnt = pSurface.Locate(pRay, 1);

                IPoint retPoint = null;

                long m = 0;
                long n = 0;

                double dist = GetTwoDistance(inPoint, pPnt);

                IVector3D aVector = new Vector3DClass();

                //用一圆进行捕缉图片被截断部分以界定查寻范围
                IConstructCircularArc pCirArc = new CircularArcClass();

                // The search circle's radius is the smaller of the first hit distance and span.
                // For example, a hit 80 units away gives 50, and a hit 30 units away gives 30.
                if (dist >= span)
                {
                    pCirArc.ConstructCircle(inPoint, span, true);
                }
                else
                {
                    pCirArc.ConstructCircle(inPoint, dist, true);
                }
                ISegment pSeg = (ISegment)pCirArc;

                //Points to be projected must have z values
                IPolygon pPolygon = new PolygonClass();
                ISegmentCollection pSegColl = (ISegmentCollection)pPolygon;
                object before = System.Reflection.Missing.Value;
                object missing = System.Reflection.Missing.Value;

                pSegColl.AddSegment(pSeg, ref before, ref missing);

                IGeometry pProjectedGeo = new PolygonClass();
                //高程
                pSurface.InterpolateShape(pPolygon, out pProjectedGeo, ref missing);
                IZAware pZ = (IZAware)pProjectedGeo;

                pZ.ZAware = true;

                #region XYZ搜寻
                /////////////////////////////////////////
                for (long i = -18; i <= 18; i++)
                {
                    double d2 = PI / 36 * i;
                    aVector.ZComponent = 100 * Math.Sin(d2);
                    for (long j = 0; j <= 72; j++)
                    {
                        double d1 = PI / 36 * j;
                        aVector.XComponent = 100 * Math.Cos(d2) * Math.Cos(PI / 2 - d1);
                        aVector.YComponent = 100 * Math.Cos(d2) * Math.Sin(PI / 2 - d1);

                        IRay pRay2 = new RayClass();
                        pRay2.Vector = aVector;
                        pRay2.Origin = inPoint;
                        pRay2.SpatialReference = pGeo.SpatialReference;

                        // Each hit must also pass the ring test, and any hit closer than the best
                        // so far replaces it, recording its direction step j and elevation step i.
                        IPoint pHitPnt = pSurface.Locate(pRay2, 10);
                        if (pHitPnt != null)
                        {
                            if (pRay2.Intersects(pProjectedGeo))
                            {
                                pZ = (IZAware)pHitPnt;
                                pZ.ZAware = true;
                                double tmpDist = GetTwoDistance(inPoint, pHitPnt);
                                if (tmpDist < dist)
                                {
                                    dist = tmpDist;
                                    retPoint = new PointClass();
                                    pZ = (IZAware)retPoint;
                                    pZ.ZAware = true;
                                    retPoint = pHitPnt;

                                    m = j;
                                    n = i;
                                }

                            }
                        }
                    }
                }
                // Fine scan in 1 degree elevation steps across the 10 degrees that start one
                // coarse step below the best elevation. For example, n = 3 covers 10 to 20
                // degrees. If the coarse scan found nothing, n stays 0 and the scan covers -5 to 5
                // degrees. Direction keeps 5 degree steps, and this pass has no ring test.
                for (long i = 0; i <= 10; i++)
                {
                    double d2 = PI / 36 * (n - 1) + PI / 180 * i;
                    aVector.ZComponent = 100 * Math.Sin(d2);
                    for (long j = 0; j <= 72; j++)
                    {
                        double d1 = PI / 36 * j;
                        aVector.XComponent = 100 * Math.Cos(d2) * Math.Cos(PI / 2 - d1);
                        aVector.YComponent = 100 * Math.Cos(d2) * Math.Sin(PI / 2 - d1);

                        IRay pRay2 = new RayClass();
                        pRay2.Vector = aVector;
                        pRay2.Origin = inPoint;
                        pRay2.SpatialReference = pGeo.SpatialReference;

                        IPoint pHitPnt = pSurface.Locate(pRay2, 1);

                        if (pHitPnt != null)
                        {
                            pZ = (IZAware)pHitPnt;
                            pZ.ZAware = true;
                            double tmpDist = GetTwoDistance(inPoint, pHitPnt);
                            if (tmpDist < dist)
                            {
                                dist = tmpDist;
                                retPoint = new PointClass();
                                pZ = (IZAware)retPoint;
                                pZ.ZAware = true;
                                retPoint = pHitPnt;

                                m = j;
                            }
                        }
                    }
                } 
                #endregion

                // When neither scan beats the first hit, the first hit is the result. The method
                // then returns true, so true does not mean the scans found a closer point.
                if (retPoint == null)
                {
                    retPoint = pPnt;
                }
                OutPoint = retPoint;
                pZ = (IZAware)OutPoint;
                pZ.ZAware = true;
                return true;
            }
            catch (Exception ex)
            {
                SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);

                OutPoint = null;
                return false;
            }
        }

        //获得两点距离
        public static double GetTwoDistance(IPoint fromPoint, IPoint toPoint)
        {
            // Full 3D Euclidean distance, unlike TwoPointDistance, which is planar. For example,
            // (0,0,0) and (3,4,12) are 13 apart. A point without a valid Z gives NaN.
            double dist;
            double lengthDX = toPoint.X - fromPoint.X;
            double lengthDY = toPoint.Y - fromPoint.Y;
            double lengthDZ = toPoint.Z - fromPoint.Z;

            dist = Math.Sqrt(lengthDX * lengthDX + lengthDY * lengthDY + lengthDZ * lengthDZ);
            return dist;
        }

        // 得到要素
        public static IFeature GetFeature(IFeatureLayer pFeatureLayer, string strFilter)
        {
            // Returns only the first feature that matches the where clause, or null if none does.
            // The order of features on the cursor decides which one is returned when several
            // match.
            IQueryFilter pFilter = new QueryFilterClass();
            pFilter.WhereClause = strFilter;
            IFeatureClass pFeaCls = pFeatureLayer.FeatureClass;
            IFeatureCursor pFeaCur = pFeaCls.Search(pFilter, false);
            return pFeaCur.NextFeature();
        }

        //采面高程
        private static void SetPointZValue(IPointCollection pPointColl, IPoint inPoint)
        {
            double dblStart = 0;
            double dblEnd = 0;
            double dblInPointStart = 0;
            ICurve pCurve = (ICurve)pPointColl;

            double retDist = 0;
            bool rightSide = false;

            // Finds how far along the path the point projects. Each segment is then tested on the
            // same along-path scale.
            pCurve.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, inPoint, false, null, ref dblInPointStart, ref retDist, ref rightSide);

            // Finds the first segment whose along-path range contains the point. Its two end
            // vertices give the Z.
            for (int i = 0; i < pPointColl.PointCount - 1; i++)
            {
                pCurve.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pPointColl.get_Point(i), false, null, ref dblStart, ref retDist, ref rightSide);
                pCurve.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pPointColl.get_Point(i + 1), false, null, ref dblEnd, ref retDist, ref rightSide);

                if (dblInPointStart >= dblStart && dblInPointStart <= dblEnd)
                {
                    // Interpolates linearly from the far vertex: Z = Z(i+1) + (Z(i) - Z(i+1)) *
                    // d(point, i+1) / d(i, i+1), using planar distances. For example, vertex Z
                    // values 10 and 20 on a 100 unit segment, with the point 25 units from the
                    // start (so 75 from the end), give 20 - 10 * 0.75 = 12.5.
                    inPoint.Z = (pPointColl.get_Point(i).Z - pPointColl.get_Point(i + 1).Z) / TwoPointDistance(pPointColl.get_Point(i), pPointColl.get_Point(i + 1)) * TwoPointDistance(inPoint, pPointColl.get_Point(i + 1)) + pPointColl.get_Point(i + 1).Z;
                    return;
                }
            }

            // When no segment range contains the point, or the path has a single vertex, the point
            // takes the Z of the last vertex. An empty path throws.
            inPoint.Z = pPointColl.get_Point(pPointColl.PointCount - 1).Z;
        }

        //取得栅格坐标
        public static double GetRasterZ(IRasterLayer pRasterlayer, IPoint inPoint)
        {
            IRaster pRaster = pRasterlayer.Raster;
            // Builds a surface from band 0 of the layer's raster on each call, then reads the
            // surface height at the point's X and Y. The point's own Z is ignored.
            IRasterSurface pRS = new RasterSurfaceClass();
            pRS.PutRaster(pRaster, 0);
            ISurface pSurface = (ISurface)pRS;
            return pSurface.get_Z(inPoint.X, inPoint.Y); //传递XY值，返回Z值
        }

        //计算两点距离
        public static double TwoPointDistance(IPoint InPoint1, IPoint InPoint2)
        {
            // A null or empty point gives 0 instead of throwing, so callers such as the direction
            // check compare 0 in that case.
            if (InPoint1 == null) return 0;
            if (InPoint2 == null) return 0;
            if (InPoint2.IsEmpty) return 0;
            if (InPoint1.IsEmpty) return 0;

            // The length of a two-point polyline is planar, so Z is ignored. For example, (0,0,5)
            // and (3,4,50) are 5 apart.
            IPolyline pPolyline = new PolylineClass();
            pPolyline.FromPoint = InPoint1;
            pPolyline.ToPoint = InPoint2;
            return pPolyline.Length;
        }

        //按点获取区域网格要素
        public static IFeature GetGeoCellByPoint(IMap pMap, string CoalSeamCode, IGeometry pDestGeometry)
        {
            try
            {
                IFeatureLayer pGeoCellLayer = null;
                // Looks in the per-seam grid layer cache first. A layer that was not found is
                // cached as null and returns null from then on.
                if (m_GeoCellLayerList.ContainsKey(CoalSeamCode))
                    pGeoCellLayer = m_GeoCellLayerList[CoalSeamCode];
                else
                {
                    string strLayerName = ZipClassName.GetLayerFullName(EnumLayerName.LRegionGrid, CoalSeamCode, EnumGeometryType.Polygon);
                    pGeoCellLayer = ServerMapEntity.GetLayerByName(pMap, strLayerName) as IFeatureLayer;
                    m_GeoCellLayerList.Add(CoalSeamCode, pGeoCellLayer);
                }
                if (pGeoCellLayer == null) return null;


                IEnvelope pEnvelop = pDestGeometry.Envelope;
                // Grows the envelope by 1 map unit on each side, without treating the value as a
                // ratio. A point therefore becomes a 2 by 2 unit box, so a grid cell whose edge
                // runs just next to the point is still found.
                pEnvelop.Expand(1, 1, false);

                ISpatialFilter pFilter = new SpatialFilterClass();
                pFilter.Geometry = pEnvelop;
                // Returns the first grid cell whose geometry intersects the expanded box. When the
                // box spans several cells, cursor order decides which one comes back.
                pFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor cursor = pGeoCellLayer.FeatureClass.Search(pFilter, false);
                IFeature pFeature = cursor.NextFeature();
                return pFeature;
            }
            catch (Exception)
            {
                // Returns null on any failure, without logging, the same value it returns when no
                // cell is found.
                return null;
            }
        }
    }
}
