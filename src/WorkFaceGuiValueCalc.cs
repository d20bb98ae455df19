/*
 * Computes the destination values of one work face's prewarning indicators and stores them through
 * a WorkFaceGuiDataInfo. The constructor only stores context. LoadNewestGuiSourceValue must run
 * next, because it builds m_CurWorkFaceGuiDataInfo and the valid bore list that the calculations
 * read. CalcGuiDestValueAndSave then routes each indicator by process type to a direct copy, a
 * custom expression, a reflection-invoked predefined function or an external reference, and saves
 * the lot once at the end. UpdateAllGuiDataUseState and UpdateOutburstSheetStatus work on the same
 * loaded data, DataCalcState records how far that sequence got, and the static
 * GetHistoryGuiDestValue reads earlier results straight from the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Reflection;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.SubSystemManager;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// 工作面预警指标值计算类
    /// </summary>
    public class WorkFaceGuiValueCalc
    {
        /// <summary>
        /// Not read by any calculation here; it is only handed on to the WorkFaceGuiDataInfo built
        /// in LoadNewestGuiSourceValue.
        /// </summary>
        private EnumWorkFaceAdvanceType m_CurAdvanceType;
        /// <summary>
        /// Used in three places: selecting the valid bores, building the data info, and as the
        /// third argument passed to every predefined function.
        /// </summary>
        private EnumPrewarningStepType m_PrewarningStepType;
        public override string ToString()
        {
            return "工作面预警指标值计算类";
        }

        #region 类成员变量及属性
        /// <summary>
        /// Supplies the work face code for the bore and coal face lookups, the name used in the
        /// save-failure message, and the first argument of predefined functions.
        /// </summary>
        private WorkFaceBaseInfo m_CurWorkFaceInfo = null;
        public WorkFaceBaseInfo CurWorkFaceInfo 
        {
            get { return m_CurWorkFaceInfo; }
        }

        /// <summary>
        /// Supplies the in-memory map for the DestineFuncInterface constructor and the seam layer
        /// lookup in the coal seam external reference.
        /// </summary>
        private ServerMapEntity m_CurMineMapEntity = null;
        /// <summary>
        /// Set only by the constructor; -1 is the default when no log ID is given.
        /// </summary>
        private int m_NewestWorkLogID = -1;
        public int NewestWorkLogID
        {
            get { return m_NewestWorkLogID; }
        }
        /// <summary>
        /// -1 makes UpdateOutburstSheetStatus return false before touching the database.
        /// </summary>
        private int m_NewestGeneralRID = -1;
        public int NewestGeneralRID
        {
            get { return m_NewestGeneralRID; }
        }

        public EnumPrewarningStepType PrewarningStepType
        {
            get { return m_PrewarningStepType; }
        }

        /// <summary>
        /// The constructor replaces this with the caller's list reference, so both sides share one
        /// list. Its order is the order in which CalcGuiDestValueAndSave processes indicators.
        /// </summary>
        private List<WFPGuiBaseInfo> m_AllGuiInfoList = new List<WFPGuiBaseInfo>();
        public List<WFPGuiBaseInfo> AllGuiInfoList
        {
            get { return m_AllGuiInfoList; }
        }

        /// <summary>
        /// Empty until LoadNewestGuiSourceValue fills it. BoreHole and BoreScreen calculations loop
        /// over these bore record IDs, so with an empty list they write nothing.
        /// </summary>
        private List<int> m_AllValidBoreInfo = new List<int>();
        public List<int> AllValidBoreInfoList
        {
            get { return m_AllValidBoreInfo;}
        }

        /// <summary>
        /// Null until LoadNewestGuiSourceValue runs. UpdateAllGuiDataUseState calls it without a
        /// try block, so calling that first throws to the caller.
        /// </summary>
        private WorkFaceGuiDataInfo m_CurWorkFaceGuiDataInfo = null;
        public WorkFaceGuiDataInfo CurWorkFaceGuiDataInfo
        {
           get { return m_CurWorkFaceGuiDataInfo;}
        }

        /// <summary>
        /// Moves forward only on success: NotLoadGuiSrcValue, then LoadedGuiSrcValue, then
        /// CalcGuiDestValueAndSave. A failed step leaves the earlier state in place.
        /// </summary>
        private EnumWorkFaceDataCalcState m_DataCalcState = EnumWorkFaceDataCalcState.NotLoadGuiSrcValue;
        public EnumWorkFaceDataCalcState DataCalcState
        {
            get { return m_DataCalcState; }
        }
        #endregion
        #region 类构造函数及方法
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="CurWorkFaceInfo">当前工作面工艺类</param>
        /// <param name="CurAdvanceType">当前工作面推进类型</param>
        /// <param name="NewestWorkLogID">当前工作面推进日志ID</param>
        /// <param name="PrewarningStepType">预警计算类型</param>
        /// <param name="AllGuiInfoList">预警计算的所有指标集合</param>
        /// <param name="NewestGeneralRID">预警计算的指标</param>
        public WorkFaceGuiValueCalc(WorkFaceBaseInfo CurWorkFaceInfo, EnumWorkFaceAdvanceType CurAdvanceType, int NewestWorkLogID, ServerMapEntity CurMineMapEntity, EnumPrewarningStepType PrewarningStepType, List<WFPGuiBaseInfo> AllGuiInfoList, int NewestGeneralRID)
        {
            // Only assignments happen here; no database or map access occurs until the load method
            // runs.
            m_CurWorkFaceInfo = CurWorkFaceInfo;
            m_CurAdvanceType = CurAdvanceType;
            m_NewestWorkLogID = NewestWorkLogID;
            m_CurMineMapEntity = CurMineMapEntity;
            m_PrewarningStepType = PrewarningStepType;
            m_AllGuiInfoList = AllGuiInfoList;
            m_NewestGeneralRID = NewestGeneralRID;
        }
        /// <summary>
        /// 加载指标理论计算所需的原始数据
        /// </summary>
        public bool LoadNewestGuiSourceValue()
        {
            // The order matters. The bore list is fetched first because the data info constructor
            // takes it, and the previous run's values are deleted before loading. If the load then
            // fails, that deletion has already happened and the state stays at NotLoadGuiSrcValue.
            try
            {
                //首先对一些静态数据进行加载
                m_AllValidBoreInfo = WorkFaceBoreInfo.GetAllValidBoreInfo(m_CurWorkFaceInfo.WorkFaceCode, m_NewestWorkLogID, m_PrewarningStepType);
                // A fresh WorkFaceGuiDataInfo is built on every call, so reloading discards all
                // values held from an earlier load.
                m_CurWorkFaceGuiDataInfo = new WorkFaceGuiDataInfo(m_CurWorkFaceInfo, m_CurAdvanceType, m_PrewarningStepType, m_NewestWorkLogID, m_AllGuiInfoList, m_AllValidBoreInfo, m_NewestGeneralRID);
                //先删除该工作面上一次计算的指标数据
                m_CurWorkFaceGuiDataInfo.DeleteLastCalcGuiValueInfo();

                //开始加载数据
                if (!m_CurWorkFaceGuiDataInfo.LoadGuiSourceValue())
                    return false;
                //最后赋值
                m_DataCalcState = EnumWorkFaceDataCalcState.LoadedGuiSrcValue;
                // Reached only when LoadGuiSourceValue succeeds; any exception is logged and
                // reported as false instead.
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 计算所有指标目标值并保存
        /// </summary>
        public bool CalcGuiDestValueAndSave() 
        {
            try
            {
                // Each indicator is handled in list order. The bool results of the Calc methods
                // are ignored, so a failing indicator is only logged and the rest still run.
                foreach (WFPGuiBaseInfo temGuiInfo in m_AllGuiInfoList)
                {
                    // A LimitedChoose indicator marked UserInput is routed here, but
                    // CalcGuiValueByDirectGet turns it back and it gets no destination value from
                    // this pass.
                    if (temGuiInfo.GuiProcessType == EnumGuiProcessType.NoProcess || temGuiInfo.GuiProcessType == EnumGuiProcessType.UserInput)
                        CalcGuiValueByDirectGet(temGuiInfo);
                    else if (temGuiInfo.GuiProcessType == EnumGuiProcessType.CustomFunc)
                        CalcGuiValueByCustomFunc(temGuiInfo as QunGuiInfo);
                    else if (temGuiInfo.GuiProcessType == EnumGuiProcessType.DestineFunc)
                    {
                        // For LimitedChoose indicators, the predefined function's numeric result
                        // is then converted into a proportion number below.
                        CalcGuiValueByDestineFunc(temGuiInfo);
                        if (temGuiInfo.GuiPropertyType == EnumGuiPropertyType.LimitedChoose)
                        {
                            // The as cast gives null when the object is not a QulGuiInfo.
                            QulGuiInfo temQulGuiInfo = temGuiInfo as QulGuiInfo;
                            //获取新值
                            double GuiDestValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(temGuiInfo.GuiID);

                            // Convert.ToInt16 rounds to the nearest integer, so 32766.6 becomes
                            // 32767. A value outside the Int16 range throws OverflowException,
                            // which ends the whole loop through the catch below, so nothing is
                            // saved.
                            Int16 GuiValue = Convert.ToInt16(GuiDestValue);
                            // When the rounded value equals 32767, no proportion is computed and
                            // the destination value is left untouched.
                            if (GuiValue != 32767)
                            {
                                // GetProportionBaseOnInputNum maps the raw double onto the
                                // indicator's choice number, which replaces the destination value.
                                int GuiDestNum = temQulGuiInfo.GetProportionBaseOnInputNum(GuiDestValue);
                                //更新指标目标值
                                m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(temQulGuiInfo.GuiID, GuiDestNum);
                            }

                        }
                    }
                    else if (temGuiInfo.GuiProcessType == EnumGuiProcessType.OutReference)
                        CalcGuiValueByOutRefrence(temGuiInfo as QunGuiInfo);
                }
                // Saving happens once, after every indicator. A failure is thrown only so the
                // catch below logs it with the work face name, and the state is not advanced.
                if (!m_CurWorkFaceGuiDataInfo.SaveToDB())
                    throw new Exception("将工作面" + m_CurWorkFaceInfo.WorkFaceName + "指标目标值保存到数据库失败");

                m_DataCalcState = EnumWorkFaceDataCalcState.CalcGuiDestValueAndSave;
                return true;

            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }

        }
        /// <summary>
        /// 更新用于预警计算的数值
        /// </summary>
        public bool UpdateAllGuiDataUseState()
        {
            // Delegates to the data info, so LoadNewestGuiSourceValue must have run first or this
            // throws NullReferenceException.
            return m_CurWorkFaceGuiDataInfo.UpdateGuiDataUseState();
        }
        #endregion
        #region 类方法
        /// <summary>
        /// 跟新预警主要信息表中对应的登记表顺和预警最大状态
        /// </summary>
        /// <param name="SirenMasterRID"></param>
        /// <param name="ForecastMasterID"></param>
        public bool UpdateOutburstSheetStatus(int SirenMasterRID,int ForecastMasterID)
        {
            // Without a general record ID there is no row to flag, so the method reports failure
            // at once.
            if (m_NewestGeneralRID == -1) return false;
            try
            {
                //更新记录表的状态和本次执行结果
                string GenReadTableName = ZipClassName.GetLayerFullName(EnumLayerName.enumWFPGeneralSheetInfoRO);
                string PreInfoTableName = ZipClassName.GetLayerFullName(EnumLayerName.enumWFPPreMasterRO);
                SqlConnection myConn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString);
                // The using block disposes the connection on the early false returns as well as on
                // success.
                using (myConn)
                {
                    myConn.Open();
                    //更新预警最大值状态
                    string updateSql = "UPDATE " + GenReadTableName + " SET IsPrewarning=1 WHERE RID=" + m_CurWorkFaceGuiDataInfo.NewestGeneralRID.ToString();
                    
                    SqlCommand myCommand = new SqlCommand(updateSql, myConn);
                   int temNumber = myCommand.ExecuteNonQuery();
                   // When no row matches, the second update is skipped and false is returned.
                   if (temNumber == 0)
                   {
                       return false;
                   }
                   //更新记录表的预警等级状态
                   updateSql = "UPDATE " + PreInfoTableName + " SET GeneralRID=" +
                       m_NewestGeneralRID.ToString() + " WHERE PreMasterID IN (" +
                       SirenMasterRID.ToString() + "," + ForecastMasterID.ToString() + ")";
                   myCommand.CommandText = updateSql;
                   temNumber = myCommand.ExecuteNonQuery();
                   // The two updates are separate statements with no transaction, so the
                   // IsPrewarning flag set above stays even when this update changes nothing.
                   if (temNumber == 0)
                   {
                       return false;
                   }

                    myConn.Close();
                    return true;
                }
               
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }

        }
        #region 值计算的所有底层方法
        /// <summary>
        /// 依据RawMinvalue=RawMaxValue和Calcexpression=""关系计算
        /// </summary>
        /// <param name="CurGuiInfo"></param>
        private bool CalcGuiValueByDirectGet(WFPGuiBaseInfo CurGuiInfo)
        {
            try
            {
                // Guard for quantitative indicators: only NoProcess or UserInput may be copied
                // directly.
                if (CurGuiInfo.GuiPropertyType == EnumGuiPropertyType.Quantitative)
                {
                    if ((CurGuiInfo.GuiProcessType != EnumGuiProcessType.NoProcess) && (CurGuiInfo.GuiProcessType != EnumGuiProcessType.UserInput))
                        return false;
                }
                // Guard for LimitedChoose indicators: only NoProcess is accepted here.
                if (CurGuiInfo.GuiPropertyType == EnumGuiPropertyType.LimitedChoose)
                {
                    if (CurGuiInfo.GuiProcessType != EnumGuiProcessType.NoProcess)
                        return false;
                }
                if (CurGuiInfo.GuiPropertyType == EnumGuiPropertyType.LimitedChoose)
                {
                    QulGuiInfo CurQulGuiInfo = CurGuiInfo as QulGuiInfo;
                    // Common indicators hold a single value for the whole work face; BoreHole
                    // holds one per bore; BoreScreen holds one per bore and screen depth.
                    if (CurQulGuiInfo.GuiDimensionType == EnumGuiDimensionType.Common)
                    {
                        double temSrcValue = 0, temDestValue = 0;
                        // RadioY values are copied unchanged. Other input types are mapped through
                        // GetProportionBaseOnInputNum.
                        if (CurQulGuiInfo.GuiInputType == EnumGuiInputType.RadioY)
                        {
                            //直接取值
                            temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(CurGuiInfo.GuiID);
                            // A zero source value is treated as no data, so no destination value
                            // is written for it.
                            if (temSrcValue != 0)
                            {
                                temDestValue = temSrcValue;
                                m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(CurGuiInfo.GuiID, temDestValue);
                            }
                        }
                        else
                        {
                            //依据数值直接获得
                            temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(CurGuiInfo.GuiID);
                            if (temSrcValue != 0)
                            {
                                // The mapped proportion number, not the raw input, becomes the
                                // destination value.
                                int GuiDestNum = CurQulGuiInfo.GetProportionBaseOnInputNum(temSrcValue);
                                temDestValue = GuiDestNum;
                                m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(CurQulGuiInfo.GuiID, temDestValue);
                            }

                        }
                    }
                    else if (CurQulGuiInfo.GuiDimensionType == EnumGuiDimensionType.BoreHole)
                    {
                        // Same selection and zero rule as the Common case, applied once per valid
                        // bore.
                        for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                        {
                            int BoreRID = m_AllValidBoreInfo[i];
                            double temSrcValue = 0, temDestValue = 0;
                            if (CurQulGuiInfo.GuiInputType == EnumGuiInputType.RadioY)
                            {
                                //直接取值
                                temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(BoreRID, CurGuiInfo.GuiID);
                                if (temSrcValue != 0)
                                {
                                    temDestValue = temSrcValue;
                                    m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(BoreRID, CurGuiInfo.GuiID, temDestValue);
                                }
                            }
                            else
                            {
                                //依据数值直接获得
                                temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(BoreRID, CurGuiInfo.GuiID);
                                if (temSrcValue != 0)
                                {
                                    int GuiDestNum = CurQulGuiInfo.GetProportionBaseOnInputNum(temSrcValue);
                                    temDestValue = GuiDestNum;
                                    m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(BoreRID, CurQulGuiInfo.GuiID, temDestValue);
                                }

                            }
                        }
                    }
                    else if (CurQulGuiInfo.GuiDimensionType == EnumGuiDimensionType.BoreScreen)
                    {
                        // The innermost loop covers the screen depth positions recorded for this
                        // indicator in each bore.
                        for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                        {
                            int BoreRID = m_AllValidBoreInfo[i];
                            // Depth positions are listed per bore, so bores with no screen
                            // data add nothing.
                            List<int> AllScreenDepthList = m_CurWorkFaceGuiDataInfo.GetDistinctDepthByBoreID(CurQulGuiInfo.GuiID, BoreRID);
                            foreach (int ScreenDepthRID in AllScreenDepthList)
                            {
                                double temSrcValue = 0, temDestValue = 0;
                                if (CurQulGuiInfo.GuiInputType == EnumGuiInputType.RadioY)
                                {
                                    //直接取值
                                    temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(BoreRID, CurGuiInfo.GuiID, ScreenDepthRID);
                                    if (temSrcValue != 0)
                                    {
                                        temDestValue = temSrcValue;
                                        m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(BoreRID, CurGuiInfo.GuiID, ScreenDepthRID, temDestValue);
                                    }
                                }
                                else
                                {
                                    //依据数值直接获得
                                    temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(BoreRID, CurGuiInfo.GuiID, ScreenDepthRID);
                                    if (temSrcValue != 0)
                                    {
                                        int GuiDestNum = CurQulGuiInfo.GetProportionBaseOnInputNum(temSrcValue);
                                        temDestValue = GuiDestNum;
                                        m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(BoreRID, CurQulGuiInfo.GuiID, ScreenDepthRID, temDestValue);
                                    }

                                }
                            }
                        }

                    }

                }
                else
                {
                    // Every property type other than LimitedChoose is handled as a quantitative
                    // indicator. Its source value is copied unchanged, with the same zero-skip
                    // rule in each of the three dimensions.
                    QunGuiInfo CurQunGuiInfo = CurGuiInfo as QunGuiInfo;
                    if (CurQunGuiInfo.GuiDimensionType == EnumGuiDimensionType.Common)
                    {
                        double temSrcValue = 0, temDestValue = 0;
                        //直接取值
                        temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(CurGuiInfo.GuiID);
                        if (temSrcValue != 0)
                        {
                            temDestValue = temSrcValue;
                            m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(CurQunGuiInfo.GuiID, temDestValue);
                        }
                    }
                    else if (CurQunGuiInfo.GuiDimensionType == EnumGuiDimensionType.BoreHole)
                    {
                        for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                        {
                            int BoreRID = m_AllValidBoreInfo[i];
                            double temSrcValue = 0, temDestValue = 0;
                            //直接取值
                            temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(BoreRID, CurQunGuiInfo.GuiID);
                            if (temSrcValue != 0)
                            {
                                temDestValue = temSrcValue;
                                m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(BoreRID, CurQunGuiInfo.GuiID, temDestValue);
                            }
                        }
                    }
                    else if (CurQunGuiInfo.GuiDimensionType == EnumGuiDimensionType.BoreScreen)
                    {
                        for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                        {
                            int BoreRID = m_AllValidBoreInfo[i];
                            List<int> AllScreenDepthList = m_CurWorkFaceGuiDataInfo.GetDistinctDepthByBoreID(CurQunGuiInfo.GuiID, BoreRID);
                            foreach (int ScreenDepthRID in AllScreenDepthList)
                            {
                                double temSrcValue = 0, temDestValue = 0;
                                //直接取值
                                temSrcValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(BoreRID, CurQunGuiInfo.GuiID, ScreenDepthRID);
                                if (temSrcValue != 0)
                                {
                                    temDestValue = temSrcValue;
                                    m_CurWorkFaceGuiDataInfo.UpdateGuiDestValue(BoreRID, CurQunGuiInfo.GuiID, ScreenDepthRID, temDestValue);
                                }
                            }
                        }

                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 依据指标预定义类型(CalcExpression不为空)计算
        /// </summary>
        /// <param name="CurQunGuiInfo"></param>
        private bool CalcGuiValueByCustomFunc(QunGuiInfo CurQunGuiInfo)
        {
            try
            {
               
                // Rejects anything that is not CustomFunc, or that has an empty expression or an
                // empty parameter indicator list.
                if ((CurQunGuiInfo.GuiProcessType != EnumGuiProcessType.CustomFunc) || (CurQunGuiInfo.CalcExpression == "") || (CurQunGuiInfo.CalcExpressionPararmGuis == ""))
                    return false;
                // Each entry's key is a parameter indicator's name as it appears in the
                // expression. Its value is either an empty string for a plain value or the name of
                // a conversion function applied to it.
                NameValueCollection temParamConvertSet = QunGuiInfo.GetParamConvertFuncSet(CurQunGuiInfo);

                if (CurQunGuiInfo.GuiDimensionType == EnumGuiDimensionType.Common)
                {
                    // Substitution starts again from the stored expression, so the configured
                    // formula itself is never changed.
                    string temcalcexpresstion = CurQunGuiInfo.CalcExpression;
                    if (temParamConvertSet.Count > 0)
                    {
                        for (int i = 0; i < temParamConvertSet.Count; i++)
                        {
                            string temKey = temParamConvertSet.Keys[i];
                            string temConvertFunc = temParamConvertSet[i];
                            WFPGuiBaseInfo temParamGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(temKey);
                            // A plain parameter replaces every occurrence of its name with its
                            // current destination value. For example, "A1*2" with A1 = 3.5 becomes
                            // "3.5*2".
                            if (temParamConvertSet[i] == "")
                            {
                                double temParamValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(temKey);
                                temcalcexpresstion = temcalcexpresstion.Replace(temKey, temParamValue.ToString());//数值替换
                            }
                            else
                            {
                                double temParamValue = m_CurWorkFaceGuiDataInfo.GetConvertCalcResultEx(temParamGuiInfo.GuiID, temConvertFunc);
                                // A converted parameter replaces the whole "Func(Key)" text. For
                                // example, "F(A1)+1" with a conversion result of 4 becomes "4+1".
                                temcalcexpresstion = temcalcexpresstion.Replace(temConvertFunc + "(" + temKey + ")", temParamValue.ToString());//数值替换
                            }

                        }
                        // ABS calls are rewritten by ReplaceABSToIIF before the finished numeric
                        // text is evaluated.
                        temcalcexpresstion = QunGuiInfo.ReplaceABSToIIF(temcalcexpresstion);
                        double dResult = QunGuiInfo.EvalNumericByDataTable(temcalcexpresstion);
                        // NaN, or any result at or above float.MaxValue (including positive
                        // infinity from a division by zero), is stored as 0.
                        if (double.IsNaN(dResult) || dResult >= float.MaxValue)
                            dResult = 0;
                        // Unlike the direct copy, a computed zero is still stored.
                        m_CurWorkFaceGuiDataInfo.AddNewGuiValue(CurQunGuiInfo.GuiID, dResult);
                    }
                    else
                    {
                        // With no parameters, the expression is evaluated as written, for example
                        // a constant formula.
                        double dResult = QunGuiInfo.EvalNumericByDataTable(temcalcexpresstion);
                        if (double.IsNaN(dResult) || dResult >= float.MaxValue)
                            dResult = 0;
                        m_CurWorkFaceGuiDataInfo.AddNewGuiValue(CurQunGuiInfo.GuiID, dResult);
                    }

                }
                else if (CurQunGuiInfo.GuiDimensionType == EnumGuiDimensionType.BoreHole)
                {
                    // The expression is rebuilt for each bore, so one bore's substituted values
                    // never leak into the next.
                    for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                    {
                        int BoreRID = m_AllValidBoreInfo[i];
                        string temcalcexpresstion = CurQunGuiInfo.CalcExpression;
                        if (temParamConvertSet.Count > 0)
                        {
                            for (int j = 0; j < temParamConvertSet.Count; j++)
                            {
                                string temKey = temParamConvertSet.Keys[j];
                                string temConvertFunc = temParamConvertSet[j];
                                WFPGuiBaseInfo temParamGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(temKey);
                                if (temParamConvertSet[j] == "")
                                {
                                    // Plain parameters take their destination value for this bore.
                                    double temParamValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(BoreRID, temKey);
                                    temcalcexpresstion = temcalcexpresstion.Replace(temKey, temParamValue.ToString());//数值替换
                                }
                                else
                                {
                                    // Conversion functions are computed for the parameter
                                    // indicator within this bore.
                                    double temParamValue = m_CurWorkFaceGuiDataInfo.GetConvertCalcResultEx(temParamGuiInfo.GuiID, BoreRID, temConvertFunc);
                                    temcalcexpresstion = temcalcexpresstion.Replace(temConvertFunc + "(" + temKey + ")", temParamValue.ToString());//数值替换
                                }
                            }
                            temcalcexpresstion = QunGuiInfo.ReplaceABSToIIF(temcalcexpresstion);
                            double dResult = QunGuiInfo.EvalNumericByDataTable(temcalcexpresstion);
                            if (double.IsNaN(dResult) || dResult >= float.MaxValue)
                                dResult = 0;
                            m_CurWorkFaceGuiDataInfo.AddNewGuiValue(BoreRID, CurQunGuiInfo.GuiID, dResult);
                        }
                        else
                        {
                            double dResult = QunGuiInfo.EvalNumericByDataTable(temcalcexpresstion);
                            if (double.IsNaN(dResult) || dResult >= float.MaxValue)
                                dResult = 0;
                            m_CurWorkFaceGuiDataInfo.AddNewGuiValue(BoreRID, CurQunGuiInfo.GuiID, dResult);
                        }
                    }

                }
                else if (CurQunGuiInfo.GuiDimensionType == EnumGuiDimensionType.BoreScreen)
                {
                    // One result is produced for each bore and screen depth position that has data
                    // for this indicator.
                    for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                    {
                        int BoreRID = m_AllValidBoreInfo[i];
                        List<int> AllScreenDepthList = m_CurWorkFaceGuiDataInfo.GetDistinctDepthByBoreID(CurQunGuiInfo.GuiID, BoreRID);
                        foreach (int ScreenDepthRID in AllScreenDepthList)
                        {
                            string temcalcexpresstion = CurQunGuiInfo.CalcExpression;
                            if (temParamConvertSet.Count > 0)
                            {
                                for (int j = 0; j < temParamConvertSet.Count; j++)
                                {
                                    string temKey = temParamConvertSet.Keys[j];
                                    string temConvertFunc = temParamConvertSet[j];
                                    WFPGuiBaseInfo temParamGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(temKey);
                                    if (temParamConvertSet[j] == "")
                                    {
                                        // Plain parameters are looked up by the parameter
                                        // indicator's ID at the same bore and depth.
                                        double temParamValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(BoreRID, temParamGuiInfo.GuiID, ScreenDepthRID);
                                        temcalcexpresstion = temcalcexpresstion.Replace(temKey, temParamValue.ToString());//数值替换
                                    }
                                    else
                                    {
                                        // In the screen dimension a converted parameter is not
                                        // computed; its "Func(Key)" text is replaced by the
                                        // literal 0.0.
                                        temcalcexpresstion = temcalcexpresstion.Replace(temConvertFunc + "(" + temKey + ")", "0.0");//数值替换
                                    }
                                }
                                temcalcexpresstion = QunGuiInfo.ReplaceABSToIIF(temcalcexpresstion);
                                double dResult = QunGuiInfo.EvalNumericByDataTable(temcalcexpresstion);
                                if (double.IsNaN(dResult) || dResult >= float.MaxValue)
                                    dResult = 0;
                                m_CurWorkFaceGuiDataInfo.AddNewGuiValue(BoreRID, CurQunGuiInfo.GuiID, ScreenDepthRID, dResult);
                            }
                            else
                            {
                                double dResult = QunGuiInfo.EvalNumericByDataTable(temcalcexpresstion);
                                if (double.IsNaN(dResult) || dResult >= float.MaxValue)
                                    dResult = 0;
                                m_CurWorkFaceGuiDataInfo.AddNewGuiValue(BoreRID, CurQunGuiInfo.GuiID, ScreenDepthRID, dResult);
                            }
                        }
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        /// <summary>
        /// 依据指标预定义类型(DestineFuncName不为空)计算
        /// </summary>
        /// <param name="CurGuiInfo"></param>
        public bool CalcGuiValueByDestineFunc(WFPGuiBaseInfo CurGuiInfo)
        {
            try
            {
               
                // Requires the DestineFunc process type and a non-empty function name.
                if ((CurGuiInfo.GuiProcessType != EnumGuiProcessType.DestineFunc) || (CurGuiInfo.DestineFuncName == ""))
                    return false;
                //利用反射机制返回类中函数的名称
                string temPerdefFuncName = CurGuiInfo.DestineFuncName;
                // The function name is resolved by name against DestineFuncInterface, so it must
                // match a public method there exactly.
                Type myAssemblyType = typeof(DestineFuncInterface);
                //获得类中对应的方法
                MethodInfo method2Call = myAssemblyType.GetMethod(temPerdefFuncName);
                // Only public instance methods are accepted, because the method is invoked on a
                // newly built instance below.
                if ((method2Call == null) || (method2Call.MemberType != MemberTypes.Method) || (method2Call.IsPublic == false) || (method2Call.IsStatic == true))
                    return false;


                // DestineFuncInterface must have a constructor taking (IMap, string, string). If
                // it does not, con is null and Invoke throws, which is logged and returns false.
                System.Reflection.ConstructorInfo con = myAssemblyType.GetConstructor(new System.Type[] { typeof(ESRI.ArcGIS.Carto.IMap), typeof(string), typeof(string) });
                // The instance is built with the memory map and the group and mine codes from
                // ZipClassName.
                object[] objargs = new object[] { m_CurMineMapEntity.MemoryMap, ZipClassName.GroupCode, ZipClassName.MineCode };
                object myinstance = con.Invoke(objargs);
                // Every predefined function is called with these five arguments in this order. A
                // method whose signature does not match makes Invoke throw, which ends in false.
                object[] args = new object[] { m_CurWorkFaceInfo, m_NewestWorkLogID, m_PrewarningStepType, "", "" };
                //当且仅当函数返回字符串(String)时结果有效
                object result = method2Call.Invoke(myinstance, args);
                // An empty string result means no value. A null result makes ToString throw, which
                // is logged and returns false.
                if (result.ToString() == "")
                    return false;

                SortedList<int, EnumKJDynamicGui> AllKJDynamicGuiIDDict = WFPDynamicGuiProcess.GetAllKJDynamicGuiID();
                // For indicators listed by GetAllKJDynamicGuiID, a result equal to 32767 is stored
                // as 0. Other indicators keep 32767.
                if (AllKJDynamicGuiIDDict.ContainsKey(CurGuiInfo.GuiID) && (Convert.ToDouble(result) == 32767))
                    result = (float)0;
                
                m_CurWorkFaceGuiDataInfo.AddNewGuiValue(CurGuiInfo.GuiID, Convert.ToDouble(result));
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 依据指标外部引用类型(OuterRefFieldOrGui不为空)计算
        /// </summary>
        /// <param name="CurQunGuiInfo"></param>
        private bool CalcGuiValueByOutRefrence(QunGuiInfo CurQunGuiInfo)
        {
            try
            {
                // Requires the OutReference process type and a non-empty source field or indicator
                // name.
                if (CurQunGuiInfo.GuiProcessType != EnumGuiProcessType.OutReference)
                    return false;
                if (string.IsNullOrEmpty(CurQunGuiInfo.OuterRefFieldOrGui))
                    return false;
                //按照外部引用类型获取值
                if (CurQunGuiInfo.OuterRefType == EnumGuiValueOuterRefType.CoalSeamRC)
                {
                    // The coal seam reference applies only to coal faces with a target seam code;
                    // anything else returns false.
                    if (m_CurWorkFaceInfo.WorkFaceType != EnumWorkFaceType.Coalface)
                        return false;
                    WFPCoalFaceInfo CuWFPCoalFaceInfo = new WFPCoalFaceInfo(m_CurWorkFaceInfo.WorkFaceCode);
                    if (CuWFPCoalFaceInfo.ToCoalSeamCode == "")
                        return false;

                    string temSeamCode = CuWFPCoalFaceInfo.ToCoalSeamCode;
                    string OuterFieldName = CurQunGuiInfo.OuterRefFieldOrGui;
                    //利用煤层代码查询煤层信息图层
                    string humName = ZipClassName.GetLayerFullName(EnumLayerName.enumSEAM_HM, temSeamCode, EnumGeometryType.enumGeometryPolygon);
                    IFeatureLayer humLayer = (IFeatureLayer)m_CurMineMapEntity.GetLayerByName(humName, false);
                    IFeatureClass temFeaCls = humLayer.FeatureClass;
                    // A null filter returns every feature, but only the first is read. A layer
                    // with no features gives a null feature, and the exception is logged and
                    // returns false.
                    IFeatureCursor temFeaCursor = temFeaCls.Search(null, false);
                    IFeature temFea = temFeaCursor.NextFeature();
                    // When the configured field is missing from the layer, the method returns
                    // false.
                    int RCFieldIndex = temFea.Fields.FindField(OuterFieldName);
                    if (RCFieldIndex == -1)
                        return false;
                    object temObj = temFea.get_Value(RCFieldIndex);
                    double dou_Value = 0;
                    // An unparsable or zero field value leaves dou_Value at 0. The method then
                    // returns true without storing anything.
                    double.TryParse(temObj.ToString(), out dou_Value);
                    if (dou_Value == 0)
                        return true;
                    m_CurWorkFaceGuiDataInfo.AddNewGuiValue(CurQunGuiInfo.GuiID, dou_Value);

                }
                else if (CurQunGuiInfo.OuterRefType == EnumGuiValueOuterRefType.LastCommonGui)
                {
                    // A work-face-wide destination value from another indicator is copied to every
                    // valid bore of this indicator. A zero source value returns false and copies
                    // nothing.
                    double temValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(CurQunGuiInfo.OuterRefFieldOrGui);
                    if (temValue == 0)
                        return false;
                    foreach (int BoreRID in m_AllValidBoreInfo)
                    {
                        m_CurWorkFaceGuiDataInfo.AddNewGuiValue(BoreRID, CurQunGuiInfo.GuiID, temValue);
                    }
                }
                else if (CurQunGuiInfo.OuterRefType == EnumGuiValueOuterRefType.LastBoreHoleGui)
                {
                    // Each bore's value from the referenced indicator is copied to every screen
                    // depth position this indicator has in the same bore. Bores whose value is 0
                    // are skipped.
                    foreach (int BoreRID in m_AllValidBoreInfo)
                    {
                        double temValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(BoreRID, CurQunGuiInfo.OuterRefFieldOrGui);
                        if (temValue != 0)
                        {
                            List<int> AllScreenDepthList = m_CurWorkFaceGuiDataInfo.GetDistinctDepthByBoreID(CurQunGuiInfo.GuiID, BoreRID);
                            foreach (int ScreenDepthRID in AllScreenDepthList)
                            {
                                m_CurWorkFaceGuiDataInfo.AddNewGuiValue(BoreRID, CurQunGuiInfo.GuiID, ScreenDepthRID, temValue);
                            }
                        }

                    }
                }
                else
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 获取工作面历次推进的指标目标值
        /// </summary>
        /// <param name="CurWorkFaceCode"></param>
        /// <param name="GuiID"></param>
        /// <param name="AdvanceLoops"></param>
        public static SortedList<int, double> GetHistoryGuiDestValue(string CurWorkFaceCode, int GuiID, int AdvanceLoops)
        {
            // Filled as rows are read and returned even after an exception, so a failure can give
            // a partial or empty list.
            SortedList<int, double> AllGuiDestValue = new SortedList<int, double>();
            try
            {   //1得到所有推进log索引
                string PreMasterName = ZipClassName.GetLayerFullName(EnumLayerName.enumWFPPreMasterRO);
                string PreDetTableName = ZipClassName.GetLayerFullName(EnumLayerName.enumWFPPreDetTableRO);
                SqlConnection myConn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString);
                using (myConn)
                {
                    string LogRsltValue = "";
                    // Selects the newest AdvanceLoops master IDs for this face, limited to
                    // advance-based, automatically executed runs. The face code is passed as a
                    // parameter, with null sent as an empty string.
                    string fetchSql = "SELECT TOP " + AdvanceLoops.ToString() + " PreMasterID FROM " + PreMasterName + " WHERE FaceID=@FaceID AND PreStepType=" + ((int)EnumPrewarningStepType.EnumCalcBaseOnAdvanced).ToString() + " AND PreUseType=" + ((int)EnumPrewarningCalcType.EnumPrewarningCalcAutoExecute).ToString() + " ORDER BY PreMasterID DESC";
                    SqlCommand myCommand = new SqlCommand(fetchSql, myConn);
                    myCommand.Parameters.AddWithValue("@FaceID", CurWorkFaceCode ?? "");
                    myConn.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        // The IDs are gathered into a comma-led list. For example, reading 105 and
                        // then 104 gives ",105,104".
                        LogRsltValue = LogRsltValue + "," + myReader.GetInt32(0).ToString();
                    }
                    myReader.Close();
                    if (LogRsltValue == "")
                        return AllGuiDestValue;
                    // Removing the leading comma turns ",105,104" into "105,104" for the IN
                    // clause.
                    LogRsltValue = LogRsltValue.Substring(1);
                    // Several detail rows can exist for one master and indicator, for example one
                    // per bore, so only the largest destination value per master is kept.
                    fetchSql = "SELECT PreMasterID,MAX(GuiDestValue) FROM " + PreDetTableName + " WHERE PreMasterID IN (" + LogRsltValue + ") AND  GuiID=" + GuiID.ToString() + " GROUP BY PreMasterID ORDER BY PreMasterID DESC";
                    myCommand.CommandText = fetchSql;
                    myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        int LogCode = myReader.GetInt32(0);
                        double LogValue = myReader.GetDouble(1);
                        // The ContainsKey check skips a repeated master ID. SortedList orders keys
                        // ascending, so callers see the oldest run first, whatever the SQL order.
                        if (!AllGuiDestValue.ContainsKey(LogCode))
                            AllGuiDestValue.Add(LogCode, LogValue);
                    }
                    myReader.Close();
                    myConn.Close();
                    return AllGuiDestValue;

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and whatever was collected so far is returned instead of being
                // thrown.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return AllGuiDestValue;
            }
        }
        #endregion
        #endregion
    }
}
