/*
 * Computes indicator values for one work face during a prewarning step. The sources are the seam
 * elevation rasters, point gas forecasts from the GAP server, the ObstArea and TetocBound distance
 * helpers, and static per-face dictionaries. The instance methods share one parameter list. They
 * read layers, face lines, positions and geo cells from the in-memory map given to the public
 * constructor, and fall back to a fixed value, mostly 32767, when they cannot produce a result.
 * The static methods test methane readings held in the static sensor dictionaries, and
 * CheckWorkFaceCH4ValueIsOver runs them in a fixed order and returns the first rule that fires.
 * The static dictionaries, CurGAPServerObject and m_FirstAdminInfo are shared by every instance
 * and have to be filled before the methods that read them can return real values.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Collections;
using IXVOTEC.MSRP.WFPCommon;
using System.Runtime.CompilerServices;
using IXVOTEC.MSRP.ZipName;
using ESRI.ArcGIS.Carto;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.SubSystemManager;
using IXVOTEC.MSRP.GAPCommon;
using IXVOTEC.MSRP.KJACommon;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// Instance state is only the map and two codes set at construction. Every static member,
    /// including m_FirstAdminInfo, which GetCurPosGasP and GetCurPosGasC can replace, is shared by
    /// all instances.
    /// </summary>
    public sealed class DestineFuncInterface
    {
        #region - Static Members

        /// <summary>
        /// Serves two roles. It is the maximum segment length and maximum deviation passed to
        /// Densify when face lines are sampled, and it is the threshold that IsDugFaceT1CH4Over10
        /// and IsCoalFaceT1CH4Over10 compare methane readings against, so changing it changes both.
        /// With 10, a straight 95-unit face line is split into segments no longer than 10, giving
        /// at least 11 sample vertices.
        /// </summary>
        public const double CCoalFaceDensifyLen = 10;

        //静态动态参数值字典表
        public static Dictionary<String, Double> WaveCrestValueDict = new Dictionary<string, double>();
        //静态动态参数值字典表
        public static Dictionary<String, Double> WaveWidthValueDict = new Dictionary<string, double>();
        //静态动态参数值字典表
        public static Dictionary<String, Double> KVValueDict = new Dictionary<string, double>();
        //静态动态参数值字典表
        public static Dictionary<String, Double> V30ValueDict = new Dictionary<string, double>();
        //静态动态参数值字典表
        public static Dictionary<String, Double> V60ValueDict = new Dictionary<string, double>();

        //掘进工作面实时监测监控数据
        public static Dictionary<String, WFPDugFaceSensorInfo> DugFaceSensorValueList =
            new Dictionary<string, WFPDugFaceSensorInfo>();

        //采煤工作面实时监测监控数据
        public static Dictionary<String, WFPCoalFaceSensorInfo> CoalFaceSensorValueList =
            new Dictionary<string, WFPCoalFaceSensorInfo>();

        /// <summary>
        /// Its UserLoginID is sent with every GAP forecast request. GetCurPosGasP and GetCurPosGasC
        /// reload it through GetFirstAdminUserBaseInfo when that login ID is null or empty, and the
        /// reloaded value then serves all later calls on every instance.
        /// </summary>
        public static UserBaseInfo m_FirstAdminInfo;
        /// <summary>
        /// When this is null, GetCurPosGasP and GetCurPosGasC return 32767 before touching the map
        /// or the admin identity.
        /// </summary>
        public static IGAPServer CurGAPServerObject = null;

        #endregion

        #region - Private Members

        /// <summary>
        /// Every layer, face line, position and geo cell lookup in the instance methods is made
        /// against this map. Layer names built by GetLayerFullName therefore have to match layers
        /// loaded into it, or the lookups come back empty.
        /// </summary>
        private IMap m_pMemoryMap;
        private String m_GroupCode;
        /// <summary>
        /// Passed as the mine argument of each ForecastPointGasValue call in the two gas methods.
        /// </summary>
        private String m_MineCode;

        #endregion

        #region - Constructor

        /// <summary>
        /// Leaves the map null and both codes empty. The instance methods hand m_pMemoryMap
        /// straight to the lookup helpers, so instances used for evaluation are built with the
        /// public constructor.
        /// </summary>
        internal DestineFuncInterface()
        {
            m_pMemoryMap = null;
            m_GroupCode = String.Empty;
            m_MineCode = String.Empty;
        }


        /// <summary>
        /// Stores the map and codes as given, without checks. The same map is then used by every
        /// later call on this instance.
        /// </summary>
        public DestineFuncInterface(IMap pMemoryMap,
            String GroupCode, String MineCode)
        {
            this.m_pMemoryMap = pMemoryMap;
            this.m_GroupCode = GroupCode;
            this.m_MineCode = MineCode;
        }

        #endregion

        #region - Public Methods

        /// <summary>
        /// Returns a fixed Chinese label for the class, with no instance data in it.
        /// </summary>
        public override string ToString()
        {
            return "预定义空间关系运算函数接口类";
        }

        /// <summary>
        /// 当前测点的高程
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetCurPosH(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Starts at 0 and, for coal faces, is only raised. If every sampled difference is
            // negative, the result is 0. The catch block also returns this variable, so a failure
            // partway through gives the largest difference found so far.
            Double ReturnValue = 0;

            // Cross faces and any other type get 0 here. The gas and distance methods answer 32767
            // for the types they do not handle.
            if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal &&
                CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug) return 0;
            // An empty seam code gives 0 before any layer is looked up, because both raster names
            // are built from it.
            if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 0;

            try
            {
                //解析高程面栅格图层
                String CoalSeamCode_1 = CurWorkFaceInfo.ToCoalSeamCode;
                // Both rasters are named from the face's own ToCoalSeamCode: the original
                // elevation grid here and the mining elevation grid below.
                String ResultLayerName_1 = ZipClassName.GetLayerFullName(EnumLayerName.CoalSeamOriginalElevationGridLayer,
                    CoalSeamCode_1, EnumGeometryType.RasorLayer);
                // The as cast leaves the layer null, instead of throwing, when the named layer is
                // missing or is not a raster layer.
                IRasterLayer pRasterLayer_1 = ServerMapEntity.GetLayerByName(m_pMemoryMap, ResultLayerName_1) as IRasterLayer;

                String ResultLayerName_2 = ZipClassName.GetLayerFullName(EnumLayerName.CoalSeamMiningElevationGridLayer,
                     CoalSeamCode_1, EnumGeometryType.RasorLayer);
                IRasterLayer pRasterLayer_2 = ServerMapEntity.GetLayerByName(m_pMemoryMap, ResultLayerName_2) as IRasterLayer;


                // A coal face is sampled at several points and reduced to the largest difference.
                // A dug face uses one position.
                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Coal)
                {
                    //解析工作面截割点
                    List<Int32> BoreRecordList = WorkFaceBoreInfo.GetAllValidBoreInfo(
                        CurWorkFaceInfo.WorkFaceCode, WorkLogID, CurStepType);

                    // A null or empty bore list falls back to the planned face line for this log
                    // ID.
                    if ((BoreRecordList == null) || (BoreRecordList.Count == 0))
                    {
                        //如果没有实时截割数据,直接返回待划分工作面要素集合中的工作面
                        IPolygon pCoalFacePolygon = null;
                        IPolyline pCoalFaceLine = AOMapSupport.GetCoalFaceLine(
                            m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, WorkLogID, out pCoalFacePolygon);

                        // Adds vertices in place so that no segment exceeds CCoalFaceDensifyLen.
                        // The loop then reads both rasters at every vertex, so a smaller spacing
                        // means more raster reads.
                        pCoalFaceLine.Densify(CCoalFaceDensifyLen, CCoalFaceDensifyLen);

                        // A polyline exposes its vertices through IPointCollection, and the
                        // indexes run from 0 to PointCount - 1.
                        IPointCollection pPointCollection = pCoalFaceLine as IPointCollection;

                        //计算最大值
                        for (Int32 i = 0; i < pPointCollection.PointCount; i++)
                        {
                            IPoint pPoint = pPointCollection.get_Point(i);

                            Double CoalHValue = AOMapSupport.GetRasterZ(pRasterLayer_1, pPoint);
                            Double MineHValue = AOMapSupport.GetRasterZ(pRasterLayer_2, pPoint);

                            // Mining surface minus original surface at the same point, for example
                            // 212.4 - 209.1 = 3.3.
                            Double DinstValue = MineHValue - CoalHValue;
                            // Keeps the running maximum. Differences 1.2, 3.5 and -0.4 leave 3.5.
                            if (DinstValue > ReturnValue) ReturnValue = DinstValue;
                        }
                    }
                    else
                    {
                        //采煤机位置距离计算截割线的距离
                        foreach (Int32 i in BoreRecordList)
                        {
                            // Each record ID in the list is resolved to a bore position on its
                            // own, and all positions go through the same maximum rule as the
                            // face-line vertices.
                            IPoint pCurCoalFaceBorePos = AOMapSupport.GetCoalFaceBorePos(
                            m_pMemoryMap, i);

                            Double CoalHValue = AOMapSupport.GetRasterZ(pRasterLayer_1, pCurCoalFaceBorePos);
                            Double MineHValue = AOMapSupport.GetRasterZ(pRasterLayer_2, pCurCoalFaceBorePos);

                            Double DinstValue = MineHValue - CoalHValue;
                            if (DinstValue > ReturnValue) ReturnValue = DinstValue;
                        }
                    }
                }
                else
                {
                    // A dug face contributes one position only, resolved from its code and the log
                    // ID.
                    IPoint pCurDugFacePos = AOMapSupport.GetDugFacePos(
                            m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, WorkLogID);

                    Double CoalHValue = AOMapSupport.GetRasterZ(pRasterLayer_1, pCurDugFacePos);
                    Double MineHValue = AOMapSupport.GetRasterZ(pRasterLayer_2, pCurDugFacePos);

                    // Assigned directly rather than compared with 0, so a dug face can return a
                    // negative difference.
                    ReturnValue = MineHValue - CoalHValue;
                }

                return ReturnValue;
            }
            catch (Exception ex)
            {
                // Logs the exception and returns whatever ReturnValue held at that point: the
                // initial 0 or a partial maximum.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return ReturnValue;
            }
        }

        /// <summary>
        /// 当前测点的采厚
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetCurPosZ(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Holds the running minimum elevation for coal faces. A value within 1.0E-5 of 0
            // counts as not yet set.
            Double ReturnValue = 0;

            // Same gate as GetCurPosH: only coal and dug faces with a seam code are evaluated, and
            // all others get 0.
            if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal &&
                CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug) return 0;
            if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 0;

            try
            {
                //解析高程面栅格图层
                String CoalSeamCode_1 = CurWorkFaceInfo.ToCoalSeamCode;
                String ResultLayerName_1 = ZipClassName.GetLayerFullName(EnumLayerName.CoalSeamOriginalElevationGridLayer,
                    CoalSeamCode_1, EnumGeometryType.RasorLayer);
                // Unlike GetCurPosH, this uses a direct cast, so a named layer of another type
                // raises InvalidCastException, which the catch turns into a logged 0. Only the
                // original elevation grid is read in this method.
                IRasterLayer pRasterLayer_1 = (IRasterLayer)ServerMapEntity.GetLayerByName(m_pMemoryMap, ResultLayerName_1);

                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Coal)
                {
                    //解析工作面截割点
                    List<Int32> BoreRecordList = WorkFaceBoreInfo.GetAllValidBoreInfo(
                        CurWorkFaceInfo.WorkFaceCode, WorkLogID, CurStepType);

                    // With no bore records, the densified planned face line is sampled instead,
                    // with the same spacing as in GetCurPosH.
                    if ((BoreRecordList == null) || (BoreRecordList.Count == 0))
                    {
                        //如果没有实时截割数据,直接返回待划分工作面要素集合中的工作面
                        IPolygon pCoalFacePolygon = null;
                        IPolyline pCoalFaceLine = AOMapSupport.GetCoalFaceLine(
                            m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, WorkLogID, out pCoalFacePolygon);
                        pCoalFaceLine.Densify(CCoalFaceDensifyLen, CCoalFaceDensifyLen);

                        IPointCollection pPointCollection = pCoalFaceLine as IPointCollection;
                        for (Int32 i = 0; i < pPointCollection.PointCount; i++)
                        {
                            IPoint pPoint = pPointCollection.get_Point(i);

                            Double CoalHValue = AOMapSupport.GetRasterZ(pRasterLayer_1, pPoint);

                            // Keeps the minimum elevation. A sample replaces ReturnValue when
                            // ReturnValue still counts as unset (within 1.0E-5 of 0) or is larger
                            // than the sample. Samples 120.5, 118.2 and 119.0 give 120.5, then
                            // 118.2, which stays. A sample of exactly 0 leaves ReturnValue unset,
                            // so the next sample replaces it.
                            if ((Math.Abs(ReturnValue) < (1.0E-5)) ||
                                ((Math.Abs(ReturnValue) > (1.0E-5))
                                    && (ReturnValue > CoalHValue)))
                            {
                                ReturnValue = CoalHValue;
                            }
                        }
                    }
                    else
                    {
                        //采煤机位置距离计算截割线的距离
                        foreach (Int32 i in BoreRecordList)
                        {
                            // Bore positions go through the same minimum rule as the face-line
                            // vertices.
                            IPoint pCurCoalFaceBorePos = AOMapSupport.GetCoalFaceBorePos(
                            m_pMemoryMap, i);

                            Double CoalHValue = AOMapSupport.GetRasterZ(pRasterLayer_1, pCurCoalFaceBorePos);

                            if ((Math.Abs(ReturnValue) < (1.0E-5)) ||
                                ((Math.Abs(ReturnValue) > (1.0E-5))
                                    && (ReturnValue > CoalHValue)))
                            {
                                ReturnValue = CoalHValue;
                            }
                        }
                    }
                }
                else
                {
                    IPoint pCurDugFacePos = AOMapSupport.GetDugFacePos(
                    m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, WorkLogID);

                    // A dug face returns the raster value at its single position, with no minimum
                    // rule.
                    ReturnValue = AOMapSupport.GetRasterZ(pRasterLayer_1, pCurDugFacePos);
                }

                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                // On a logged exception, returns 0 or the minimum found so far.
                return ReturnValue;
            }
        }

        /// <summary>
        /// 当前测点的瓦斯压力
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetCurPosGasP(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Paths that cannot produce a forecast return 32767: a missing server, an unsupported
            // face type, a missing position, line or cell, and the catch block.
            try
            {
                if (CurGAPServerObject == null) return 32767;

                // Reloads the shared admin identity when its login ID is null or empty. The loaded
                // value replaces the static field for all later calls as well.
                if (string.IsNullOrEmpty(m_FirstAdminInfo.UserLoginID))
                {
                    String ErrMsg = String.Empty;
                    m_FirstAdminInfo = UserBaseInfo.GetFirstAdminUserBaseInfo(ref ErrMsg);
                }

                //掘进面
                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    // For a dug face, the forecast is made at its single position in the face's
                    // own seam.
                    IPoint pCurGGDugFacePos = AOMapSupport.GetDugFacePos(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, OperationLogID);

                    // A null or empty position stops here, because its X and Y go into the
                    // request.
                    if ((pCurGGDugFacePos == null) || (pCurGGDugFacePos.IsEmpty)) return 32767;

                    // Finds the geo cell feature of the seam that contains the point. Its OID goes
                    // into the request together with the coordinates.
                    IFeature pGAPGeoCell = AOMapSupport.GetGeoCellByPoint(
                        m_pMemoryMap, CurWorkFaceInfo.ToCoalSeamCode, pCurGGDugFacePos);

                    if (pGAPGeoCell == null) return 32767;

                    // Asks for the Gas value type with the LastKnown forecast method and the
                    // Common state.
                    PointGasValueForecastInitInfo pInitInfo = new PointGasValueForecastInitInfo(
                        pCurGGDugFacePos.X, pCurGGDugFacePos.Y, pGAPGeoCell.OID, EnumGasValueType.Gas,
                        EnumGasValueForecastMethod.LastKnown,
                        EnumGAPGasValueForecastState.Common, CurWorkFaceInfo.ToCoalSeamCode);

                    return CurGAPServerObject.ForecastPointGasValue(pInitInfo, m_MineCode, m_FirstAdminInfo.UserLoginID);
                }
                else if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Cross)
                {
                    //京矿式.指定距离最近的煤层的工作面来计算本测点的瓦斯压力
                    Double DistValue = 0;
                    // The seam comes from GetNearestCoalSeamByCrossFace rather than from the
                    // face's ToCoalSeamCode. An empty code, meaning no seam layer was found or the
                    // search failed, ends with 32767.
                    String CoalSeamCode = GetNearestCoalSeamByCrossFace(CurWorkFaceInfo.WorkFaceCode,
                       OperationLogID, out DistValue);

                    if (String.IsNullOrEmpty(CoalSeamCode)) return 32767;

                    // A cross face's position is read with the same helper that dug faces use.
                    IPoint pCurDugFacePos = AOMapSupport.GetDugFacePos(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, OperationLogID);

                    if ((pCurDugFacePos == null) || (pCurDugFacePos.IsEmpty))
                        return 32767;

                    // The cell is looked up in the nearest seam, and that seam's code is also sent
                    // with the request.
                    IFeature pGAPGeoCell = AOMapSupport.GetGeoCellByPoint(
                        m_pMemoryMap, CoalSeamCode, pCurDugFacePos);

                    if (pGAPGeoCell == null) return 32767;

                    PointGasValueForecastInitInfo pInitInfo = new PointGasValueForecastInitInfo(
                        pCurDugFacePos.X, pCurDugFacePos.Y, pGAPGeoCell.OID, EnumGasValueType.Gas,
                        EnumGasValueForecastMethod.LastKnown,
                        EnumGAPGasValueForecastState.Common, CoalSeamCode);

                    // The server's answer is returned unchanged.
                    return CurGAPServerObject.ForecastPointGasValue(pInitInfo,
                        m_MineCode, m_FirstAdminInfo.UserLoginID);
                }
                else if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Coal)
                {
                    //截割点钻孔.
                    IPolygon pCoalFacePolygon = null;
                    // Coal faces sample the whole planned face line. The bore records used by the
                    // elevation methods are not consulted here.
                    IPolyline pCoalFaceLine = AOMapSupport.GetCoalFaceLine(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, OperationLogID, out pCoalFacePolygon);

                    // A null or empty line gives 32767 before any densifying.
                    if ((pCoalFaceLine == null) || pCoalFaceLine.IsEmpty) return 32767;

                    // Running maximum of the forecasts. Values below 1.0E-5, including 0 and
                    // negatives, count as unset.
                    Double ReturnValue = 0;
                    // Densified in place to CCoalFaceDensifyLen spacing. Each vertex then costs
                    // one cell lookup and, when a cell exists, one server forecast.
                    pCoalFaceLine.Densify(CCoalFaceDensifyLen, CCoalFaceDensifyLen);

                    IPointCollection pPointCollection = pCoalFaceLine as IPointCollection;
                    for (Int32 i = 0; i < pPointCollection.PointCount; i++)
                    {
                        IPoint pPoint = pPointCollection.get_Point(i);

                        IFeature pGAPGeoCell = AOMapSupport.GetGeoCellByPoint(
                            m_pMemoryMap, CurWorkFaceInfo.ToCoalSeamCode, pPoint);

                        // Points outside every geo cell of the seam are skipped. If no point has a
                        // cell, the result stays 0.
                        if (pGAPGeoCell == null) continue;

                        PointGasValueForecastInitInfo pInitInfo = new PointGasValueForecastInitInfo(
                            pPoint.X, pPoint.Y, pGAPGeoCell.OID, EnumGasValueType.Gas,
                            EnumGasValueForecastMethod.LastKnown,
                            EnumGAPGasValueForecastState.Common, CurWorkFaceInfo.ToCoalSeamCode);
                        Double ResultValue = CurGAPServerObject.ForecastPointGasValue(pInitInfo,
                            m_MineCode, m_FirstAdminInfo.UserLoginID);

                        // While the running value counts as unset, the forecast is taken whatever
                        // its size.
                        if (ReturnValue < (1.0E-5))
                        {
                            ReturnValue = ResultValue;
                            continue;
                        }

                        // After that, only a larger forecast replaces it. Forecasts 0.8, 1.3 and
                        // 0.9 leave 1.3.
                        if (ReturnValue < ResultValue)
                        {
                            ReturnValue = ResultValue; continue;
                        }
                    }

                    // Returns 0, not 32767, when the line had vertices but none fell inside a geo
                    // cell.
                    return ReturnValue;
                }
                else
                    return 32767;
            }
            catch (Exception ex)
            {
                // Any exception in the branches above is logged and answered with 32767.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点的瓦斯含量
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetCurPosGasC(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Follows GetCurPosGasP step for step. Only the requested value type and the forecast
            // method differ.
            try
            {
                if (CurGAPServerObject == null) return 32767;

                if (string.IsNullOrEmpty(m_FirstAdminInfo.UserLoginID))
                {
                    String ErrMsg = String.Empty;
                    m_FirstAdminInfo = UserBaseInfo.GetFirstAdminUserBaseInfo(ref ErrMsg);
                }

                //掘进面
                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    IPoint pCurGGDugFacePos = AOMapSupport.GetDugFacePos(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, OperationLogID);

                    // A missing dug position ends with 32767, as in GetCurPosGasP.
                    if ((pCurGGDugFacePos == null) || (pCurGGDugFacePos.IsEmpty)) return 32767;

                    IFeature pGAPGeoCell = AOMapSupport.GetGeoCellByPoint(
                        m_pMemoryMap, CurWorkFaceInfo.ToCoalSeamCode, pCurGGDugFacePos);

                    if (pGAPGeoCell == null) return 32767;

                    // Asks for the Content value type with the WeightWindowAverage forecast
                    // method, instead of Gas with LastKnown.
                    PointGasValueForecastInitInfo pInitInfo = new PointGasValueForecastInitInfo(
                        pCurGGDugFacePos.X, pCurGGDugFacePos.Y, pGAPGeoCell.OID, EnumGasValueType.Content,
                        EnumGasValueForecastMethod.WeightWindowAverage,
                        EnumGAPGasValueForecastState.Common, CurWorkFaceInfo.ToCoalSeamCode);

                    return CurGAPServerObject.ForecastPointGasValue(pInitInfo,
                        m_MineCode, m_FirstAdminInfo.UserLoginID);
                }
                else if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Cross)
                {
                    //京矿式.指定距离最近的煤层的工作面来计算本测点的瓦斯压力
                    Double DistValue = 0;
                    // The cell and the request use the nearest seam layer, and 32767 is returned
                    // when none is found.
                    String CoalSeamCode = GetNearestCoalSeamByCrossFace(CurWorkFaceInfo.WorkFaceCode,
                        OperationLogID, out DistValue);

                    if (String.IsNullOrEmpty(CoalSeamCode)) return 32767;

                    IPoint pCurDugFacePos = AOMapSupport.GetDugFacePos(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, OperationLogID);

                    if ((pCurDugFacePos == null) || (pCurDugFacePos.IsEmpty))
                        return 32767;

                    IFeature pGAPGeoCell = AOMapSupport.GetGeoCellByPoint(
                        m_pMemoryMap, CoalSeamCode, pCurDugFacePos);

                    if (pGAPGeoCell == null) return 32767;

                    // Same Content request, built against the nearest seam's code.
                    PointGasValueForecastInitInfo pInitInfo = new PointGasValueForecastInitInfo(
                        pCurDugFacePos.X, pCurDugFacePos.Y, pGAPGeoCell.OID, EnumGasValueType.Content,
                        EnumGasValueForecastMethod.WeightWindowAverage,
                        EnumGAPGasValueForecastState.Common, CoalSeamCode);

                    return CurGAPServerObject.ForecastPointGasValue(pInitInfo,
                        m_MineCode, m_FirstAdminInfo.UserLoginID);
                }
                else if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Coal)
                {
                    //截割点钻孔.
                    IPolygon pCoalFacePolygon = null;
                    IPolyline pCoalFaceLine = AOMapSupport.GetCoalFaceLine(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, OperationLogID, out pCoalFacePolygon);

                    // A null or empty face line gives 32767.
                    if ((pCoalFaceLine == null) || pCoalFaceLine.IsEmpty) return 32767;

                    Double ReturnValue = 0;
                    // Vertices are placed every CCoalFaceDensifyLen or less along the line, and
                    // each is forecast separately.
                    pCoalFaceLine.Densify(CCoalFaceDensifyLen, CCoalFaceDensifyLen);

                    IPointCollection pPointCollection = pCoalFaceLine as IPointCollection;
                    for (Int32 i = 0; i < pPointCollection.PointCount; i++)
                    {
                        IPoint pPoint = pPointCollection.get_Point(i);

                        IFeature pGAPGeoCell = AOMapSupport.GetGeoCellByPoint(
                            m_pMemoryMap, CurWorkFaceInfo.ToCoalSeamCode, pPoint);

                        // Vertices without a geo cell in the face's seam add nothing to the
                        // result.
                        if (pGAPGeoCell == null) continue;

                        PointGasValueForecastInitInfo pInitInfo = new PointGasValueForecastInitInfo(
                            pPoint.X, pPoint.Y, pGAPGeoCell.OID, EnumGasValueType.Content,
                            EnumGasValueForecastMethod.WeightWindowAverage,
                            EnumGAPGasValueForecastState.Common, CurWorkFaceInfo.ToCoalSeamCode);

                        Double ResultValue = CurGAPServerObject.ForecastPointGasValue(pInitInfo,
                            m_MineCode, m_FirstAdminInfo.UserLoginID);

                        // Same maximum rule as GetCurPosGasP: values below 1.0E-5 count as unset.
                        // Forecasts 2.1, 3.4 and 3.0 leave 3.4.
                        if (ReturnValue < (1.0E-5))
                        {
                            ReturnValue = ResultValue;
                            continue;
                        }

                        if (ReturnValue < ResultValue)
                        {
                            ReturnValue = ResultValue; continue;
                        }
                    }

                    // Gives 0 when no vertex fell inside a geo cell of the face's seam.
                    return ReturnValue;
                }
                else
                    return 32767;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as 32767.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点与突出敏感区的距离(防突里面.放线方向呈现的一组向量.沿着这些向量内移.突出敏感区的边界距离)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetDistToOutburstDanagerAreaIn(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Dispatches on face type to the ObstArea distance helper with InArea. The helper
            // computes the distance; this method only screens its input and maps exceptions to
            // 32767.
            try
            {
                // Cross faces are rejected here, although the gas methods handle them.
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug &&
                    CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                    return 32767;
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 32767;

                // Dug and coal faces go to separate helpers with the same arguments, both scoped
                // by the face's seam code.
                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    //掘进工作面
                    return AOMapSupport.GetDugFaceToObstAreaDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.InArea);
                }
                else
                {
                    //采煤工作面
                    return AOMapSupport.GetCoalFaceToObstAreaDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.InArea);
                }
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点与突出敏感区的距离(防突里面.放线方向呈现的一组向量.沿着这些向量外移.突出敏感区的边界距离)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetDistToOutburstDanagerAreaOut(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Same dispatch as GetDistToOutburstDanagerAreaIn, passing OutArea instead of InArea.
            try
            {
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug &&
                    CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                    return 32767;
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 32767;

                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    //掘进工作面
                    return AOMapSupport.GetDugFaceToObstAreaDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.OutArea);
                }
                else
                {
                    //采煤工作面
                    return AOMapSupport.GetCoalFaceToObstAreaDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.OutArea);
                }
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点在突出敏感区中的标识(防突里面.放线方向呈现的一组向量.靠近这些向量进去一小点.突出敏感区的边界距离)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double IsInOutburstDanagerArea(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Turns the helper's WithinArea answer into a 0/1 flag. The input checks above still
            // return 32767, so callers can get 0, 1 or 32767.
            try
            {
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug &&
                    CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                    return 32767;
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 32767;

                Double ReturnValue = 0;

                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    //掘进工作面
                    ReturnValue = AOMapSupport.GetDugFaceToObstAreaDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.WithinArea);
                }
                else
                {
                    //采煤工作面
                    ReturnValue = AOMapSupport.GetCoalFaceToObstAreaDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.WithinArea);
                }

                // A 32767 answer from the helper maps to 0, the same as outside, so a missing
                // answer cannot be told apart from being outside.
                if (Math.Abs(ReturnValue - 32767) < (1.0E-5)) return 0;
                // The WithinArea answer 1 means inside; any other answer means outside.
                if (Math.Abs(ReturnValue - 1) > (1.0E-5)) return 0;
                // Reached only when the helper answered 1 within 1.0E-5.
                return 1;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                // Exceptions give 0 here, not the 32767 that the distance methods use.
                return 0;
            }
        }

        /// <summary>
        /// 当前测点与动态区域的距离(震动波里面.放线方向呈现的一组向量.沿着这些向量内移.动态区域的边界距离)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetDistToTetocEffectBoundIn(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Same pattern as the ObstArea distance methods, calling the TetocBound helpers with
            // InArea.
            try
            {
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug &&
                    CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                    return 32767;
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 32767;

                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    //掘进工作面
                    return AOMapSupport.GetDugFaceToTetocBoundDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.InArea);
                }
                else
                {
                    //采煤工作面
                    return AOMapSupport.GetCoalFaceToTetocBoundDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.InArea);
                }
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点与动态区域的距离(震动波里面.放线方向呈现的一组向量.沿着这些向量外移.动态区域的边界距离)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetDistToTetocEffectBoundOut(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // OutArea variant of GetDistToTetocEffectBoundIn, with the same input checks and 32767
            // fallbacks.
            try
            {
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug &&
                    CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                    return 32767;
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 32767;

                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    //掘进工作面
                    return AOMapSupport.GetDugFaceToTetocBoundDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.OutArea);
                }
                else
                {
                    //采煤工作面
                    return AOMapSupport.GetCoalFaceToTetocBoundDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.OutArea);
                }
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点在动态区域中的标识(震动波里面.放线方向呈现的一组向量.靠近这些向量进去一小点.动态区域的边界距离)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double IsInTetocEffectBound(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Same 0/1 mapping as IsInOutburstDanagerArea, applied to the TetocBound helper's
            // WithinArea answer, with 32767 from the input checks.
            try
            {
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Dug &&
                    CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                    return 32767;
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return 32767;

                Double ReturnValue = 0;

                if (CurWorkFaceInfo.WorkFaceType == EnumWorkFaceType.Dug)
                {
                    //掘进工作面
                    ReturnValue = AOMapSupport.GetDugFaceToTetocBoundDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.WithinArea);
                }
                else
                {
                    //采煤工作面
                    ReturnValue = AOMapSupport.GetCoalFaceToTetocBoundDist(
                        m_pMemoryMap, CurWorkFaceInfo.WorkFaceCode, CurWorkFaceInfo.ToCoalSeamCode,
                        WorkLogID, EnumSpatialGuiDirect.WithinArea);
                }

                // A 32767 from the helper becomes 0, and any other answer except 1 also becomes 0.
                if (Math.Abs(ReturnValue - 32767) < (1.0E-5)) return 0;
                // The WithinArea answer 1 means inside; any other answer means outside.
                if (Math.Abs(ReturnValue - 1) > (1.0E-5)) return 0;
                return 1;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                // Exceptions report 0, meaning not inside.
                return 0;
            }
        }

        /// <summary>
        /// 当前测点与距离煤体的距离
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetDistFromCrossFaceToCoalSeam(WorkFaceBaseInfo CurWorkFaceInfo, Int32 WorkLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            // Starts at 32767 for the early returns. The out argument below overwrites it.
            Double ReturnValue = 32767;

            try
            {
                // Only cross faces are measured.
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Cross) return ReturnValue;
                // A seam code is required, but the search below covers every seam of the mine, not
                // just this one.
                if (String.IsNullOrEmpty(CurWorkFaceInfo.ToCoalSeamCode)) return ReturnValue;

                // Only the distance is returned. If no seam layer was found, the helper reports 0,
                // so this method returns 0 rather than 32767.
                String NearCoalSeamCode = GetNearestCoalSeamByCrossFace(CurWorkFaceInfo.WorkFaceCode, WorkLogID, out ReturnValue);
                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点与波峰的距离
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetWaveCrestValue(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            try
            {
                // Reads the value stored under this face's code, or 32767 when the key is absent.
                // A null WorkFaceCode makes ContainsKey throw ArgumentNullException, which is
                // logged and answered with 32767.
                Double ReturnValue = 32767;
                if (WaveCrestValueDict.ContainsKey(CurWorkFaceInfo.WorkFaceCode))
                    ReturnValue = WaveCrestValueDict[CurWorkFaceInfo.WorkFaceCode];

                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 当前测点与波峰海拔差的距离
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetWaveWidthValue(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            try
            {
                // Same lookup against WaveWidthValueDict, with 32767 for an absent face code.
                Double ReturnValue = 32767;
                if (WaveWidthValueDict.ContainsKey(CurWorkFaceInfo.WorkFaceCode))
                    ReturnValue = WaveWidthValueDict[CurWorkFaceInfo.WorkFaceCode];

                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        #region 京矿式

        /// <summary>
        /// 最近30秒内平均瓦斯浓度（KV Gas）
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetWorkFaceKVValue(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            try
            {
                // Same lookup against KVValueDict, with 32767 for an absent face code.
                Double ReturnValue = 32767;
                if (KVValueDict.ContainsKey(CurWorkFaceInfo.WorkFaceCode))
                    ReturnValue = KVValueDict[CurWorkFaceInfo.WorkFaceCode];

                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 最近30秒内回风巷的平均风速（KV V30）
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetWorkFaceV30Value(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            try
            {
                // Same lookup against V30ValueDict.
                Double ReturnValue = 32767;
                if (V30ValueDict.ContainsKey(CurWorkFaceInfo.WorkFaceCode))
                    ReturnValue = V30ValueDict[CurWorkFaceInfo.WorkFaceCode];

                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 最近60秒内回风巷的平均风速（KV V60）
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public Double GetWorkFaceV60Value(WorkFaceBaseInfo CurWorkFaceInfo, Int32 OperationLogID,
            EnumPrewarningStepType CurStepType, String AddInParam1, String AddInParam2)
        {
            try
            {
                // Same lookup against V60ValueDict.
                Double ReturnValue = 32767;
                if (V60ValueDict.ContainsKey(CurWorkFaceInfo.WorkFaceCode))
                    ReturnValue = V60ValueDict[CurWorkFaceInfo.WorkFaceCode];

                return ReturnValue;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 32767;
            }
        }

        /// <summary>
        /// 掘进工作面瓦斯浓度是否超限(掘进工作面T1测点)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public static Boolean IsDugFaceT1CH4Over10(WorkFaceBaseInfo CurDugFaceInfo)
        {
            try
            {
                // Any type other than Coal, including cross faces, is checked as a dug face.
                if (CurDugFaceInfo.WorkFaceType == EnumWorkFaceType.Coal) return false;
                // A face with no sensor record gives false, meaning no alarm.
                if (!DugFaceSensorValueList.ContainsKey(CurDugFaceInfo.WorkFaceCode)) return false;

                //掘进工作面实时监测监控数据
                WFPDugFaceSensorInfo pDugFaceSensorValue = DugFaceSensorValueList[CurDugFaceInfo.WorkFaceCode];
                // Latest T1 methane reading. A value of 32767 is treated below as no reading.
                Double ReturnValue = pDugFaceSensorValue.GetLatelySensorValue(EnumDugFaceSensorType.T1CH4Sensor);

                if (Math.Abs(ReturnValue - 32767) < (1.0E-5)) return false;
                // Compares against CCoalFaceDensifyLen, which is 10, so a latest reading of 10 or
                // more returns true. Changing the densify spacing moves this threshold too.
                return ReturnValue >= CCoalFaceDensifyLen;
            }
            catch (Exception)
            {
                // Any exception gives false, meaning no alarm.
                return false;
            }
        }

        /// <summary>
        /// 掘进工作面瓦斯浓度是否超限(掘进工作面T1与T2测点持续30分钟瓦斯浓度大于1%)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public static Boolean IsDugFaceT1T2CH4Over1Keep30(WorkFaceBaseInfo CurDugFaceInfo)
        {
            try
            {
                if (CurDugFaceInfo.WorkFaceType == EnumWorkFaceType.Coal) return false;
                if (!DugFaceSensorValueList.ContainsKey(CurDugFaceInfo.WorkFaceCode)) return false;

                //掘进工作面实时监测监控数据
                WFPDugFaceSensorInfo pDugFaceSensorValue = DugFaceSensorValueList[CurDugFaceInfo.WorkFaceCode];

                // Set by GetMinSensorValue to the record count behind the minimum. The same
                // variable is passed by ref to the T2 call below.
                Int32 RecordCount = 0;
                Boolean ReturnValue = false;

                // Minimum T1 reading with its record count. True needs a minimum of at least 1 and
                // at least 30 records: a minimum of 1.1 over 32 records passes, and 1.1 over 20
                // does not.
                Double pReturnValue_1 = pDugFaceSensorValue.GetMinSensorValue(
                    EnumDugFaceSensorType.T1CH4Sensor, ref RecordCount);
                if (Math.Abs(pReturnValue_1 - 32767) > 1.0E-5)
                    ReturnValue = ((pReturnValue_1 >= 1) && (RecordCount >= 30));
                // T1 alone is enough. T2 is read only when T1 did not trigger.
                if (ReturnValue) return ReturnValue;

                // T2 is judged the same way. If T2 has no reading (32767), the result stays false.
                Double pReturnValue_2 = pDugFaceSensorValue.GetMinSensorValue(
                    EnumDugFaceSensorType.T2CH4Sensor, ref RecordCount);
                if (Math.Abs(pReturnValue_2 - 32767) > 1.0E-5)
                    ReturnValue = ((pReturnValue_2 >= 1) && (RecordCount >= 30));
                return ReturnValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 采煤工作面瓦斯浓度是否超限(采煤工作面T1测点)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public static Boolean IsCoalFaceT1CH4Over10(WorkFaceBaseInfo CurCoalFaceInfo)
        {
            try
            {
                // Unlike the dug-face checks, only Coal faces pass.
                if (CurCoalFaceInfo.WorkFaceType != EnumWorkFaceType.Coal) return false;
                if (!CoalFaceSensorValueList.ContainsKey(CurCoalFaceInfo.WorkFaceCode)) return false;

                //采煤工作面实时监测监控数据
                WFPCoalFaceSensorInfo pCoalFaceSensorValue = CoalFaceSensorValueList[CurCoalFaceInfo.WorkFaceCode];
                // Latest working-face methane reading, compared with CCoalFaceDensifyLen (10) as
                // in the dug-face T1 check.
                Double ReturnValue = pCoalFaceSensorValue.GetLatelySensorValue(
                    EnumCoalFaceSensorType.WorkFaceCH4Sensor);

                if (Math.Abs(ReturnValue - 32767) < (1.0E-5)) return false;
                return ReturnValue >= CCoalFaceDensifyLen;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 采煤工作面瓦斯浓度是否超限(采煤工作面T1与持续30分钟瓦斯浓度大于1%)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public static Boolean IsCoalFaceT1CH4Over1Keep30(WorkFaceBaseInfo CurCoalFaceInfo)
        {
            try
            {
                if (CurCoalFaceInfo.WorkFaceType != EnumWorkFaceType.Coal) return false;
                if (!CoalFaceSensorValueList.ContainsKey(CurCoalFaceInfo.WorkFaceCode)) return false;

                //采煤工作面实时监测监控数据
                WFPCoalFaceSensorInfo pCoalFaceSensorValue = CoalFaceSensorValueList[CurCoalFaceInfo.WorkFaceCode];

                Int32 RecordCount = 0;

                // Minimum reading and record count. A minimum of 1.2 over 40 records returns true,
                // and 1.2 over 20 records returns false.
                Double pReturnValue_1 = pCoalFaceSensorValue.GetMinSensorValue(
                    EnumCoalFaceSensorType.WorkFaceCH4Sensor, ref RecordCount);
                if (Math.Abs(pReturnValue_1 - 32767) > 1.0E-5)
                    return ((pReturnValue_1 >= 1) && (RecordCount >= 30));
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 采煤工作面瓦斯浓度是否超限(采煤工作面T2或T3与持续30分钟瓦斯浓度大于1%)
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="WorkLogID"></param>
        /// <param name="CurStepType"></param>
        /// <param name="AddInParam1"></param>
        /// <param name="AddInParam2"></param>
        /// <returns></returns>
        public static Boolean IsCoalFaceT2T3CH4Over1Keep30(WorkFaceBaseInfo CurCoalFaceInfo)
        {
            try
            {
                if (CurCoalFaceInfo.WorkFaceType != EnumWorkFaceType.Coal) return false;
                if (!CoalFaceSensorValueList.ContainsKey(CurCoalFaceInfo.WorkFaceCode)) return false;

                //采煤工作面实时监测监控数据
                WFPCoalFaceSensorInfo pCoalFaceSensorValue = CoalFaceSensorValueList[CurCoalFaceInfo.WorkFaceCode];

                Int32 RecordCount = 0;
                Boolean ReturnValue = false;

                // Tail-roadside sensor: a minimum of at least 1 over at least 30 records triggers
                // at once.
                Double pReturnValue_1 = pCoalFaceSensorValue.GetMinSensorValue(
                    EnumCoalFaceSensorType.TailroadsideCH4Sensor, ref RecordCount);
                if (Math.Abs(pReturnValue_1 - 32767) > 1.0E-5)
                    ReturnValue = ((pReturnValue_1 >= 1) && (RecordCount >= 30));
                if (ReturnValue) return true;

                // Roadside airflow sensor: only its latest reading is checked, with no record
                // count, so one reading of 1 or more is enough.
                Double pReturnValue_2 = pCoalFaceSensorValue.GetLatelySensorValue(
                    EnumCoalFaceSensorType.RoadsideAirflowCH4Sensor);
                if (Math.Abs(pReturnValue_2 - 32767) > 1.0E-5)
                    ReturnValue = (pReturnValue_2 >= 1);
                // False when the first test failed and the second sensor has no reading.
                return ReturnValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 工作面瓦斯超限判定
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="Description"></param>
        /// <returns></returns>
        public static Boolean CheckWorkFaceCH4ValueIsOver(
            WorkFaceBaseInfo CurWorkFaceInfo, out String Description)
        {
            // Left empty whenever the result is false, including after an exception.
            Description = String.Empty;

            try
            {
                // Any non-Coal face, including a cross face, takes the dug-face checks.
                if (CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coal)
                {
                    //掘进工作面
                    if (IsDugFaceT1CH4Over10(CurWorkFaceInfo))
                    {
                        // The first check that passes sets Description and returns. A face over
                        // both the 10 and the 1 thresholds is reported only with the 10 message.
                        Description = "碛头瓦斯浓度超过10%"; return true;
                    }
                    // Checked only when the latest T1 reading did not reach the threshold.
                    if (IsDugFaceT1T2CH4Over1Keep30(CurWorkFaceInfo))
                    {
                        Description = "工作面瓦斯或回风瓦斯浓度持续30分钟超过1%"; return true;
                    }

                    return false;
                }
                else
                {
                    //采煤工作面
                    if (IsCoalFaceT1CH4Over10(CurWorkFaceInfo))
                    {
                        // Coal-face checks run in this order: the latest reading first, then the
                        // sustained working-face test, then the tail and airflow test.
                        Description = "工作面瓦斯浓度超过10%"; return true;
                    }
                    if (IsCoalFaceT1CH4Over1Keep30(CurWorkFaceInfo))
                    {
                        Description = "工作面瓦斯浓度持续30分钟超过1%"; return true;
                    }
                    if (IsCoalFaceT2T3CH4Over1Keep30(CurWorkFaceInfo))
                    {
                        Description = "工作面进风瓦斯浓度超过1%或回风瓦斯浓度持续30分钟超过1%"; return true;
                    }

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #endregion

        #region - Private Methods

        /// <summary>
        /// 根据距离裕授工作面最近的空间数据(煤层)
        /// </summary>
        /// <param name="CrossFaceCode"></param>
        /// <param name="OperationLogID"></param>
        /// <returns></returns>
        private String GetNearestCoalSeamByCrossFace(String CrossFaceCode,
            Int32 OperationLogID, out Double MinDistValue)
        {
            // Scans every seam of the current mine, measures the cross face's distance to each
            // seam whose original elevation grid is loaded, and keeps the nearest one.
            try
            {
                //返回值
                Double ReturnValue = 0;
                // Stays empty if no seam has a loaded layer, and callers treat an empty code as
                // not found.
                String CoalSeamCode = "";

                //根据当前工作面编码和当前预警步骤信息编号获取相应的煤层编码
                CoalSeamInfo[] pCurMineCoalSeamInfo = ZipClassName.CurMineCoalSeamInfo;

                foreach (CoalSeamInfo pCoalSeamInfo in pCurMineCoalSeamInfo)
                {
                    //煤层编码
                    String CurCoalSeamCode = pCoalSeamInfo.CoalSeamCode;
                    String ResultLayerName = ZipClassName.GetLayerFullName(EnumLayerName.CoalSeamOriginalElevationGridLayer,
                        CurCoalSeamCode, EnumGeometryType.RasorLayer);

                    ILayer pRasterLayer = ServerMapEntity.GetLayerByName(m_pMemoryMap, ResultLayerName);
                    // Seams without a loaded grid are skipped rather than counted as far away.
                    if (pRasterLayer != null)
                    {
                        Double DistValue = AOMapSupport.GetDistFromCrossFaceToCoalSeam(m_pMemoryMap,
                            pRasterLayer as IRasterLayer, CrossFaceCode, OperationLogID);

                        // Minimum search with 0 as unset. Distances 12.0, 5.5 and 8.0 keep 5.5 and
                        // its seam. A seam at exactly 0 stays unset and is replaced by the next
                        // seam measured. On a tie, the earlier seam is kept.
                        if ((Math.Abs(ReturnValue) < (1.0E-5)) || (DistValue < ReturnValue))
                        {
                            ReturnValue = DistValue;
                            CoalSeamCode = CurCoalSeamCode;
                        }
                    }
                }

                // Reports 0 together with an empty code when no seam layer was found.
                MinDistValue = ReturnValue;
                return CoalSeamCode;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                // Exceptions give an empty code and 32767.
                MinDistValue = 32767;
                return "";
            }
        }

        #region - 京矿式

        /// <summary>
        /// 确定是否所有的京矿式动态GUI数值都为空
        /// </summary>
        /// <param name="UsedDynaicGuiList"></param>
        /// <returns></returns>
        public static Boolean IsAllKJDynamicGuiValueEmpty(String WorkFaceCode,
            SortedList<Int32, EnumKJDynamicGui> UsedDynaicGuiList)
        {
            // Returns true unless some listed dynamic type has a stored value above 1.0E-5 for
            // this face. Missing keys, zero and negative values all count as empty.
            try
            {
                Boolean ReturnValue = true;

                // Only the Values of the sorted list are used, visited in key order.
                foreach (EnumKJDynamicGui Cjk_Type in UsedDynaicGuiList.Values)
                {
                    Dictionary<String, Double> pContainer = null;
                    // Types outside these five cases leave pContainer null and are ignored.
                    switch (Cjk_Type)
                    {
                        //回风波峰
                        case EnumKJDynamicGui.WaveCrest: pContainer = WaveCrestValueDict; break;

                        //回风波宽
                        case EnumKJDynamicGui.WaveWidth: pContainer = WaveWidthValueDict; break;

                        //瓦斯浓度（KV Gas）
                        case EnumKJDynamicGui.Gas: pContainer = KVValueDict; break;

                        //回风巷的平均风速（KV V30）
                        case EnumKJDynamicGui.V30: pContainer = V30ValueDict; break;

                        //回风巷的平均风速（KV V60）
                        case EnumKJDynamicGui.V60: pContainer = V60ValueDict; break;
                    }

                    if (pContainer != null)
                    {
                        //存在瓦斯KV实时值
                        if (pContainer.ContainsKey(WorkFaceCode))
                        {
                            // Gas stored as 0.0 and V30 stored as 2.4 give false. An empty list
                            // gives true.
                            if (pContainer[WorkFaceCode] > (1.0E-5))
                            {
                                ReturnValue = false;
                                // This break is outside the switch, so it leaves the foreach at
                                // the first nonempty value.
                                break;
                            }
                        }
                    }
                }

                return ReturnValue;
            }
            catch (Exception)
            {
                // An exception reports the values as not empty.
                return false;
            }
        }
        #endregion

        #endregion
    }
}
