/*
 * Holds the indicator values of one work face and one operation log at three levels (face, bore
 * and bore depth) as three in-memory DataTables, and moves them to and from the matching database
 * tables. The constructor sorts the indicator catalogue into per-level ID lists and comma strings,
 * which the loading queries and the ID checks reuse. LoadGuiSourceValue then fills the tables with
 * rows whose UseState is null or 0, and that fill is what gives the tables their columns. Callers
 * read values, append computed rows marked with CNewGuiDataID or change destination values in
 * memory. SaveToDB then updates changed rows and inserts new ones, writing their new IDs back, and
 * UpdateGuiDataUseState stamps every held row with the prewarning step type. Most methods log
 * failures and return false, 0, null or an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using IXVOTEC.MSRP.SubSystemManager;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;
using IXVOTEC.MSRP.MetadataLib;
using System.Data;
using System.Data.SqlClient;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// 工作面采掘及其关联类型煤层、钻孔、钻孔深度数据信息存储类定义
    /// 2013-11-08修改采用StringDictionary替换StringCollection，不区分大小写
    /// </summary>
    public class WorkFaceGuiDataInfo
    {
        /// <summary>
        /// 工作面采掘情况列标识
        /// </summary>
        private const string CWorkFaceData = "WD";
        /// <summary>
        /// 钻孔数据列标识
        /// </summary>
        private const string CBoreData = "BD";
        /// <summary>
        /// 钻孔深度数据列标识
        /// </summary>
        private const string CBoreDepthData = "DD";
        /// <summary>
        /// 是否删除修改指标时删除空间数据
        /// </summary>
        private const bool CDeleteSpatialGuiWhenModifyGui=true;
        /// <summary>
        /// Row ID given to rows appended in memory by AddNewGuiValue. SaveToDB inserts only Added
        /// rows carrying this ID and replaces it with the database identity, while its update loops
        /// skip any row still holding it. It is public, so callers can tell unsaved rows apart in
        /// the exposed tables.
        /// </summary>
        public const int CNewGuiDataID=-1;
        private WorkFaceBaseInfo m_CurWorkFaceInfo;
        /// <summary>
        /// Read only by DeleteLastCalcGuiValueInfo: Stop and Recovery spare manual indicators,
        /// Forward clears all of them, and any other value clears none.
        /// </summary>
        private EnumWorkFaceAdvanceType m_CurAdvanceType;
        /// <summary>
        /// Its integer value is written as UseState by UpdateGuiDataUseState and matched against
        /// BoreUseType when picking the bores whose computed values are deleted.
        /// </summary>
        private EnumPrewarningStepType m_PrewarningStepType;
        /// <summary>
        /// Operation log that every load, delete and insert is limited to through OperationLogID;
        /// the constructor sets it to -1 first and then to the given value.
        /// </summary>
        private int m_NewestWorkLogID;
        /// <summary>
        /// Written as GeneralRID into every inserted row and exposed by NewestGeneralRID.
        /// </summary>
        private int m_NewestGeneralRID;
        /// <summary>
        /// 按工作面、钻孔、钻孔深度三个层次分类的ID
        /// 详情参考自数据模型 GuiBaseInfo 2013-11-11
        /// </summary>
        private System.Collections.Specialized.StringDictionary m_GuiIDCollByDimensionType;
        /// <summary>
        /// Catalogue IDs grouped by level, in catalogue order. The three keys are added in the
        /// constructor before any ID, and indicators of a dimension type other than the three
        /// checked are in no list.
        /// </summary>
        private SortedList<EnumGuiDimensionType, List<int>> m_GuiIDByDimensionList;
        /// <summary>
        /// Full indicator catalogue, searched linearly by ID or by name; the instance keeps the
        /// caller's list object rather than building its own.
        /// </summary>
        private List<WFPGuiBaseInfo> m_AllGuiInfo;
        /// <summary>
        /// IDs of the bores whose rows are loaded; AddNewGuiValue and GetDistinctDepthByBoreID
        /// refuse bores missing from it.
        /// </summary>
        private List<int> m_AllValidBoreInfo;
        /// <summary>
        /// Face-level rows. The table has no columns until LoadGuiSourceValue fills it, and its
        /// column order is the SELECT order there, which AddNewGuiValue relies on when it adds rows
        /// by position.
        /// </summary>
        private DataTable m_WorkFaceGuiDataTable;
        /// <summary>
        /// Bore-level rows, looked up in memory by BoreID and GuiID.
        /// </summary>
        private DataTable m_BoreGuiDataTable;
        /// <summary>
        /// Depth-level rows, looked up in memory by BoreID, GuiID and Depth.
        /// </summary>
        private DataTable m_DepthGuiDataTable;
        /// <summary>
        /// 参数表中记录的参数信息，避免多次查询
        /// </summary>
        private String m_FirstAdminLoginID;
        /// <summary>
        /// Name and login of the first administrator, fetched once in the constructor. They are
        /// written as GaugerName and OperatorID in every row AddNewGuiValue creates, and both stay
        /// empty if the lookup throws.
        /// </summary>
        private String m_FirstAdminName;

        /// <summary>
        /// 根据工作面、推进类型及指标编目初始化指标分类信息
        /// </summary>
        public WorkFaceGuiDataInfo(WorkFaceBaseInfo CurWorkFaceInfo, EnumWorkFaceAdvanceType CurAdvanceType,
            EnumPrewarningStepType PrewarningStepType, int NewestWorkLogID, List<WFPGuiBaseInfo> AllGuiInfo, List<int> AllValidBoreInfo, int NewestGeneralRID)
        {
            // Every field gets a known value before the try, so a failure part way through the try
            // leaves these values, such as -1 for the log and analysis IDs.
            m_CurWorkFaceInfo = null; 		
            m_NewestWorkLogID = -1; 			
            m_NewestGeneralRID = -1; 			
            m_GuiIDCollByDimensionType = null; 	
            m_GuiIDByDimensionList = new SortedList<EnumGuiDimensionType, List<int>>(); 			
            m_AllGuiInfo = null; 			
            m_AllValidBoreInfo = null; 		
            m_WorkFaceGuiDataTable = null; 			
            m_BoreGuiDataTable = null; 	
            m_DepthGuiDataTable = null; 	

            m_FirstAdminLoginID = ""; 			
            m_FirstAdminName = ""; 	

            // Any exception in the try is logged and swallowed, so the object is still built.
            // Steps after the failing one do not run, which can leave the level strings absent and
            // the tables without columns.
            try
            {
                m_CurWorkFaceInfo = CurWorkFaceInfo;
                m_CurAdvanceType = CurAdvanceType;
                m_PrewarningStepType = PrewarningStepType;
                m_NewestWorkLogID = NewestWorkLogID;
                m_AllGuiInfo = AllGuiInfo;
                m_AllValidBoreInfo = AllValidBoreInfo;
                m_WorkFaceGuiDataTable = new DataTable("WorkFaceData");
                m_BoreGuiDataTable = new DataTable("BoreData");
                m_DepthGuiDataTable = new DataTable("DepthData");
                m_GuiIDCollByDimensionType = new System.Collections.Specialized.StringDictionary();
                m_NewestGeneralRID = NewestGeneralRID;
                String strTmp=String.Empty;
                UserBaseInfo UserInfoTmp = UserBaseInfo.GetFirstAdminUserBaseInfo(ref strTmp);
                m_FirstAdminLoginID = UserInfoTmp.UserLoginID;
                m_FirstAdminName = UserInfoTmp.UserName;


                // The three keys must exist before the loop below indexes them.
                m_GuiIDByDimensionList.Add(EnumGuiDimensionType.EnvironmentOrOtherGui,new List<int>());
                m_GuiIDByDimensionList.Add(EnumGuiDimensionType.BoreGui, new List<int>());
                m_GuiIDByDimensionList.Add(EnumGuiDimensionType.BoreDepthGui, new List<int>());

                String strWorkFaceData = "";
                String strBoreData = ""; ;
                String strBoreDepthData = "";
                // Worked example: catalogue IDs 5 (face), 12 (bore) and 7 (face) build ",5,7",
                // ",12" and "" here. The stored strings become "5,7", "12" and "-1", and the lists
                // hold [5,7], [12] and [].
                for (int i = 0; i < m_AllGuiInfo.Count; i++)
                {
                    WFPGuiBaseInfo guiInfo = m_AllGuiInfo[i];
                    if (guiInfo.GuiDimensionType == EnumGuiDimensionType.EnvironmentOrOtherGui)
                    {
                        strWorkFaceData = strWorkFaceData + "," + guiInfo.GuiID;
                        m_GuiIDByDimensionList[EnumGuiDimensionType.EnvironmentOrOtherGui].Add(guiInfo.GuiID);
                    }
                    else if (guiInfo.GuiDimensionType == EnumGuiDimensionType.BoreGui)
                    {
                        strBoreData = strBoreData + "," + guiInfo.GuiID;
                        m_GuiIDByDimensionList[EnumGuiDimensionType.BoreGui].Add(guiInfo.GuiID);
                    }
                    else if (guiInfo.GuiDimensionType == EnumGuiDimensionType.BoreDepthGui)
                    {
                        strBoreDepthData = strBoreDepthData + "," + guiInfo.GuiID;
                        m_GuiIDByDimensionList[EnumGuiDimensionType.BoreDepthGui].Add(guiInfo.GuiID);
                    }
                }
                //将字符串首位的逗号去掉
                m_GuiIDCollByDimensionType.Add(CWorkFaceData, strWorkFaceData == "" ? "-1" : strWorkFaceData.Substring(1));
                // An empty level is stored as "-1", so the IN (...) clauses built from it in
                // LoadGuiSourceValue stay valid SQL; the membership tests elsewhere then compare
                // against ",-1,".
                m_GuiIDCollByDimensionType.Add(CBoreData, strBoreData == "" ? "-1" : strBoreData.Substring(1));
                m_GuiIDCollByDimensionType.Add(CBoreDepthData, strBoreDepthData == "" ? "-1" : strBoreDepthData.Substring(1));

            }
            catch (Exception ex)
            {
                // Logged through the first event logger; the constructor does not rethrow.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
            }
        }

        /// <summary>
        /// 根据指定ID从编目表获取指标信息
        /// </summary>
        public WFPGuiBaseInfo GetGuiInfo(int GuiID)
        {
            // Linear scan in which the first catalogue entry with this ID wins; null means the ID
            // is not in the catalogue.
            for (int i = 0; i < m_AllGuiInfo.Count; i++)
            {
                if (m_AllGuiInfo[i].GuiID == GuiID)
                    return m_AllGuiInfo[i];
            }
            return null;
        }
        /// <summary>
        /// 获取指定指标名称从编目表获取指标信息
        /// </summary>
        public WFPGuiBaseInfo GetGuiInfo(String GuiEnName)
        {
            // Names match ignoring case, through ToUpper on both sides. This overload has no try,
            // so a null name or a null entry name throws here; the value getters that call it
            // catch that and return 0.
            for (int i = 0; i < m_AllGuiInfo.Count; i++)
            {
                if (m_AllGuiInfo[i].GuiEnName.ToUpper() == GuiEnName.ToUpper())
                    return m_AllGuiInfo[i];
            }
            return null;
        }

        /// <summary>
        /// 从modelData获取最近指标数据
        /// </summary>
        public bool LoadGuiSourceValue()
        {
            // Returns true once all three tables are filled, and false after logging any failure;
            // tables filled before the failure keep their rows.
            try
            {
                // Full table names for the three levels come from ZipClassName.
                String strWFPGuilData = IXVOTEC.MSRP.ZipName.ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.TblWFPGuiData);
                String strBoreGuiData = IXVOTEC.MSRP.ZipName.ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.TblBoreGuiData);
                String strBoreDepthGuiData = IXVOTEC.MSRP.ZipName.ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.TblBoreDepthGuiData);
                String strBoreID = "";
                // Joins the valid bore IDs without a leading comma, e.g. [3, 8, 11] gives
                // "3,8,11".
                for (int i = 0; i < m_AllValidBoreInfo.Count; i++)
                {
                    if (strBoreID == "") strBoreID = m_AllValidBoreInfo[i].ToString();
                    else strBoreID = strBoreID + "," + m_AllValidBoreInfo[i].ToString();
                }

                //否则设置为-1
                using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    conn.Open();
                    // Face rows come from the newest log and the face-level indicator list, and
                    // only rows whose UseState is null or 0 are read. This excludes rows that
                    // UpdateGuiDataUseState has stamped with a nonzero step type.
                    string strSqlPara = "SELECT FaceDataID,GuiID,GuiSrcValue,GuiDestValue, UseState,GaugerName,OperatorID FROM " + strWFPGuilData + " WHERE" + " FaceID=@FaceID" + " AND OperationLogID=" + m_NewestWorkLogID + " AND GuiID IN (" + m_GuiIDCollByDimensionType[CWorkFaceData] + ") " + " AND (UseState IS NULL OR UseState=0) ORDER BY FaceDataID";
                    SqlDataAdapter da = new SqlDataAdapter(strSqlPara, conn);
                    da.SelectCommand.Parameters.AddWithValue("@FaceID", m_CurWorkFaceInfo.WorkFaceCode ?? String.Empty);
                    // On the first fill the adapter creates the columns from the result set. The
                    // table is not cleared first and has no primary key, so a second call appends
                    // the same rows again.
                    da.Fill(m_WorkFaceGuiDataTable);
                    // With no valid bores the list becomes "-1", keeping BoreID IN (...) valid for
                    // both bore queries.
                    if (strBoreID == "") strBoreID = "-1";
                    strSqlPara = "SELECT BoreDataID,BoreID,GuiID,GuiSrcValue,GuiDestValue, UseState,GaugerName,OperatorID FROM " + strBoreGuiData + " WHERE BoreID IN (" + strBoreID + ")" + " AND OperationLogID=" + m_NewestWorkLogID + " AND GuiID IN (" + m_GuiIDCollByDimensionType[CBoreData] + ") " + " AND (UseState IS NULL OR UseState=0) ORDER BY BoreDataID";
                    // A fresh command without parameters replaces the select command. The bore
                    // queries bind no @FaceID and are tied to the face only through the bore list.
                    da.SelectCommand = new SqlCommand(strSqlPara, conn);
                    da.Fill(m_BoreGuiDataTable);
                    strSqlPara = "SELECT DepthDataID,BoreID,Depth,GuiID,GuiSrcValue, GuiDestValue,UseState,GaugerName,OperatorID FROM " + strBoreDepthGuiData + " WHERE BoreID IN (" + strBoreID + ")" + " AND OperationLogID=" + m_NewestWorkLogID + " AND GuiID IN (" + m_GuiIDCollByDimensionType[CBoreDepthData] + ") " + " AND (UseState IS NULL OR UseState=0) ORDER BY DepthDataID";
                    da.SelectCommand = new SqlCommand(strSqlPara, conn);
                    // Depth rows carry the Depth column that the depth getters and
                    // GetDistinctDepthByBoreID filter on.
                    da.Fill(m_DepthGuiDataTable);
                    conn.Close();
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
        /// 删除上次参数表中计算得到的指标信息
        /// </summary>
        public bool DeleteLastCalcGuiValueInfo()
        {
	        // Removes, from the three stored tables, the newest log's rows for the chosen
	        // indicators. Returns true on commit and false after logging any failure.
	        try
            {
                // A local set of lists per level, separate from the constructor's strings: an
                // empty level stays "" and its DELETE is skipped instead of using "-1".
                System.Collections.Specialized.StringDictionary strGuiListByType = new System.Collections.Specialized.StringDictionary();//2013-11-11
                strGuiListByType.Add(CWorkFaceData, "");
                strGuiListByType.Add(CBoreData, "");
                strGuiListByType.Add(CBoreDepthData, "");
                foreach (WFPGuiBaseInfo itrGui in m_AllGuiInfo)
                {
                    // Stop and Recovery keep manual and Excel-manual indicators, so only the other
                    // ones are cleared, while Forward clears indicators of every process type. Any
                    // other advance type adds nothing, so all three lists stay empty and no
                    // statement runs, though the method still returns true.
                    if ((m_CurAdvanceType == EnumWorkFaceAdvanceType.Stop) || (m_CurAdvanceType == EnumWorkFaceAdvanceType.Recovery))
                    {
                        if ((itrGui.GuiProcessType == EnumGuiProcessType.eManual) || (itrGui.GuiProcessType == EnumGuiProcessType.eExcelManual))
                        {
                            continue;
                        }
                        else if (itrGui.GuiDimensionType == EnumGuiDimensionType.EnvironmentOrOtherGui)
                        {
                            strGuiListByType[CWorkFaceData] = strGuiListByType[CWorkFaceData] + "," + itrGui.GuiID;
                        }
                        else if (itrGui.GuiDimensionType == EnumGuiDimensionType.BoreGui)
                        {
                            strGuiListByType[CBoreData] = strGuiListByType[CBoreData] + "," + itrGui.GuiID;
                        }
                        else if (itrGui.GuiDimensionType == EnumGuiDimensionType.BoreDepthGui)
                        {
                            strGuiListByType[CBoreDepthData] = strGuiListByType[CBoreDepthData] + "," + itrGui.GuiID;
                        }
                    }
                    else if (m_CurAdvanceType == EnumWorkFaceAdvanceType.Forward)
                    {
                        if (itrGui.GuiDimensionType == EnumGuiDimensionType.EnvironmentOrOtherGui)
                        {
                            strGuiListByType[CWorkFaceData] = strGuiListByType[CWorkFaceData] + "," + itrGui.GuiID;
                        }
                        else if (itrGui.GuiDimensionType == EnumGuiDimensionType.BoreGui)
                        {
                            strGuiListByType[CBoreData] = strGuiListByType[CBoreData] + "," + itrGui.GuiID;
                        }
                        else if (itrGui.GuiDimensionType == EnumGuiDimensionType.BoreDepthGui)
                        {
                            strGuiListByType[CBoreDepthData] = strGuiListByType[CBoreDepthData] + "," + itrGui.GuiID;
                        }
                    }
                }
                // Strips the leading comma only from lists that got at least one ID; e.g. ",5,7"
                // becomes "5,7".
                if (strGuiListByType[CWorkFaceData].Length > 0) strGuiListByType[CWorkFaceData] = strGuiListByType[CWorkFaceData].Substring(1);
                if (strGuiListByType[CBoreData].Length > 0) strGuiListByType[CBoreData] = strGuiListByType[CBoreData].Substring(1);
                if (strGuiListByType[CBoreDepthData].Length > 0) strGuiListByType[CBoreDepthData] = strGuiListByType[CBoreDepthData].Substring(1);

                String strWFPGuilData = ZipClassName.GetLayerFullName(EnumLayerName.TblWFPGuiData);
                String strBoreGuiData = ZipClassName.GetLayerFullName(EnumLayerName.TblBoreGuiData);
                String strBoreDepthGuiData = ZipClassName.GetLayerFullName(EnumLayerName.TblBoreDepthGuiData);
                String strPrewarningTableName = ZipClassName.GetLayerFullName(EnumLayerName.TblPrewarningInfo);

                using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    conn.Open();
                    // The deletes commit together. If one throws, Commit is not reached, and
                    // disposing the connection rolls back the open transaction.
                    SqlTransaction trans = conn.BeginTransaction();

                    String strSqlPara = "";
                    SqlCommand mySqlCmd = new SqlCommand();

                    if (strGuiListByType[CWorkFaceData].Length > 0)
                    {
                        // Face rows are matched directly by FaceID, the listed indicators and the
                        // newest log.
                        strSqlPara = "DELETE FROM " + strWFPGuilData + " WHERE" + " FaceID=@FaceID" + " AND GuiID IN (" + strGuiListByType[CWorkFaceData] + ")" + " AND OperationLogID=" + m_NewestWorkLogID;
                        mySqlCmd = new SqlCommand(strSqlPara, conn, trans);
                        mySqlCmd.Parameters.AddWithValue("@FaceID", m_CurWorkFaceInfo.WorkFaceCode ?? String.Empty);
                        mySqlCmd.ExecuteNonQuery();
                    }
                    if (strGuiListByType[CBoreData].Length > 0)
                    {
                        // Bore rows carry no FaceID, so the face is reached through the prewarning
                        // table. Only bores listed there for this face and log, with BoreUseType
                        // equal to the step type, lose their rows for the listed indicators.
                        strSqlPara = "DELETE FROM " + strBoreGuiData + " WHERE BoreID IN (SELECT BoreID FROM " + strPrewarningTableName +
                                            " WHERE FaceID=@FaceID AND OperationLogID=" + m_NewestWorkLogID +
                                            " AND BoreUseType=" + (int)m_PrewarningStepType + ")" + " AND GuiID IN (" + strGuiListByType[CBoreData] + ")" + " AND OperationLogID=" + m_NewestWorkLogID;
                        mySqlCmd = new SqlCommand(strSqlPara, conn, trans);
                        mySqlCmd.Parameters.AddWithValue("@FaceID", m_CurWorkFaceInfo.WorkFaceCode ?? String.Empty);
                        mySqlCmd.ExecuteNonQuery();
                    }
                    if (strGuiListByType[CBoreDepthData].Length > 0)
                    {
                        // Same bore selection as the bore delete above, applied to the depth
                        // table.
                        strSqlPara = "DELETE FROM " + strBoreDepthGuiData + " WHERE BoreID IN (SELECT BoreID FROM " + strPrewarningTableName +
                                            " WHERE FaceID=@FaceID AND OperationLogID=" + m_NewestWorkLogID +
                                            " AND BoreUseType=" + (int)m_PrewarningStepType + ")" + " AND GuiID IN (" + strGuiListByType[CBoreDepthData] + ")" + " AND OperationLogID=" + m_NewestWorkLogID;
                        mySqlCmd = new SqlCommand(strSqlPara, conn, trans);
                        mySqlCmd.Parameters.AddWithValue("@FaceID", m_CurWorkFaceInfo.WorkFaceCode ?? String.Empty);
                        mySqlCmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                    conn.Close();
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
        /// 根据指定的参数表名称和工作面代码、工作日志信息，更新三个指标数据表
        /// </summary>
        public bool SaveToDB()
        {
            // Writes the three tables without a transaction, so each UPDATE and INSERT commits on
            // its own. A failure part way leaves the earlier writes in place and returns false
            // after logging.
            try
            {
                String strWFPGuilData = IXVOTEC.MSRP.ZipName.ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.TblWFPGuiData);
                String strBoreGuiData = IXVOTEC.MSRP.ZipName.ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.TblBoreGuiData);
                String strBoreDepthGuiData = IXVOTEC.MSRP.ZipName.ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.TblBoreDepthGuiData);
                using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    // One command is reused for every statement; only its text and, for inserts,
                    // its parameters change.
                    SqlCommand mySqlCmd = new SqlCommand();
                    mySqlCmd.Connection = conn;
                    conn.Open();
                    String strSqlText = "";

                    // Loaded rows changed by UpdateGuiDestValue are Modified. Rows appended in
                    // memory stay Added even after a value change, so the insert loops below
                    // handle them instead.
                    foreach (DataRow drTmp in m_WorkFaceGuiDataTable.Rows)
                    {
                        // Only rows with a database ID whose GuiDestValue was changed through
                        // UpdateGuiDestValue are written. They are not accepted, so the same rows
                        // are written again on every later SaveToDB call.
                        if ((drTmp.RowState == DataRowState.Modified) && (((int)drTmp["FaceDataID"]) != CNewGuiDataID))
                        {
                            // A NaN value is written as 0, compared as text because the cell is
                            // read as a string. E.g. a NaN GuiDestValue on FaceDataID 41 gives SET
                            // GuiDestValue=0 for that row.
                            String strGuiDestValue = drTmp["GuiDestValue"].ToString() == System.Double.NaN.ToString() ? 0.ToString() : drTmp["GuiDestValue"].ToString();
                            strSqlText = "UPDATE " + strWFPGuilData + " SET GuiDestValue=" + strGuiDestValue + ",Remark='自动更新' WHERE FaceDataID=" + drTmp["FaceDataID"].ToString();
                            mySqlCmd.CommandText = strSqlText;
                            mySqlCmd.ExecuteNonQuery();
                        }
                    }
                    foreach (DataRow drTmp in m_BoreGuiDataTable.Rows)
                    {
                        // Same rule for bore rows; unlike the face update, this statement sets no
                        // Remark.
                        if ((drTmp.RowState == DataRowState.Modified) && (((int)drTmp["BoreDataID"]) != CNewGuiDataID))
                        {
                            String strGuiDestValue = drTmp["GuiDestValue"].ToString() == System.Double.NaN.ToString() ? 0.ToString() : drTmp["GuiDestValue"].ToString();
                            strSqlText = "UPDATE " + strBoreGuiData + " SET GuiDestValue=" + strGuiDestValue + " WHERE BoreDataID=" + drTmp["BoreDataID"].ToString();
                            mySqlCmd.CommandText = strSqlText;
                            mySqlCmd.ExecuteNonQuery();
                        }
                    }
                    foreach (DataRow drTmp in m_DepthGuiDataTable.Rows)
                    {
                        if ((drTmp.RowState == DataRowState.Modified) && (((int)drTmp["DepthDataID"]) != CNewGuiDataID))
                        {
                            String strGuiDestValue = drTmp["GuiDestValue"].ToString() == System.Double.NaN.ToString() ? 0.ToString() : drTmp["GuiDestValue"].ToString();
                            strSqlText = "UPDATE " + strBoreDepthGuiData + " SET GuiDestValue=" + strGuiDestValue + " WHERE DepthDataID=" + drTmp["DepthDataID"].ToString();
                            mySqlCmd.CommandText = strSqlText;
                            mySqlCmd.ExecuteNonQuery();
                         }
                    }
                    // Inserts the rows appended by AddNewGuiValue, which are Added and still hold
                    // CNewGuiDataID.
                    foreach (DataRow drTmp in m_WorkFaceGuiDataTable.Rows)
                    {
                        if ((drTmp.RowState == DataRowState.Added) && (((int)drTmp["FaceDataID"]) == CNewGuiDataID))
                        {
                            String strGuiSrcValue = (drTmp["GuiSrcValue"].ToString() == System.Double.NaN.ToString()) ? 0.ToString() : drTmp["GuiSrcValue"].ToString();
                            String strGuiDestValue = (drTmp["GuiDestValue"].ToString() == System.Double.NaN.ToString()) ? 0.ToString() : drTmp["GuiDestValue"].ToString();
                            // GuiDate and RcdTime both take the server time. UseState starts at 0,
                            // which the load filter accepts, and GeneralRID is the analysis ID
                            // given at construction.
                            strSqlText = "INSERT INTO " + strWFPGuilData + "(GeneralRID,FaceID,GuiID,OperationLogID,GuiDate,GuiSrcValue,GuiDestValue,UseState,GaugerName,OperatorID,RcdTime,Remark) VALUES(" +
                                    m_NewestGeneralRID + ",@FaceID," + drTmp["GuiID"].ToString() + "," + m_NewestWorkLogID + ",GETDATE()," +
                                    strGuiSrcValue + "," + strGuiDestValue + ",0,@GaugerName,@OperatorID,GETDATE(),'自动计算') ";
                            // The batch inserts a row and then returns the FaceDataID this insert
                            // made, and that value is written back into the row, which becomes
                            // Unchanged: a second SaveToDB call does not insert it again, and a
                            // later UpdateGuiDestValue makes it Modified, so it is updated.
                            strSqlText = strSqlText + " SELECT SCOPE_IDENTITY()";
                            mySqlCmd.CommandText = strSqlText;
                            // Parameters are cleared because the command is reused from row to
                            // row; the face insert is the only one that binds @FaceID.
                            mySqlCmd.Parameters.Clear();
                            mySqlCmd.Parameters.AddWithValue("@FaceID", m_CurWorkFaceInfo.WorkFaceCode ?? String.Empty);
                            mySqlCmd.Parameters.AddWithValue("@GaugerName", drTmp["GaugerName"].ToString());
                            mySqlCmd.Parameters.AddWithValue("@OperatorID", drTmp["OperatorID"].ToString());
                            Object result = mySqlCmd.ExecuteScalar();
                            // When the batch returns no identity, the row keeps CNewGuiDataID and
                            // stays Added, so the next SaveToDB inserts it again.
                            if ((result != null) && (result.ToString() != ""))
                            {
                                // The int column stores the returned identity converted to its own
                                // type, so the int casts in later loops and calls keep reading it.
                                drTmp["FaceDataID"] = result;
                                drTmp.AcceptChanges();
                            }
                        }
                        else
                        {
                            // Rows that need no insert are only traced, and only in builds where
                            // Debug output is compiled in.
                            Debug.WriteLine(drTmp["FaceDataID"].ToString());
                        }
                    }
                    foreach (DataRow drTmp in m_BoreGuiDataTable.Rows)
                    {
                        if ((drTmp.RowState == DataRowState.Added) && (((int)drTmp["BoreDataID"]) == CNewGuiDataID))
                        {
                            String strGuiSrcValue = (drTmp["GuiSrcValue"].ToString() == System.Double.NaN.ToString()) ? 0.ToString() : drTmp["GuiSrcValue"].ToString();
                            String strGuiDestValue = (drTmp["GuiDestValue"].ToString() == System.Double.NaN.ToString()) ? 0.ToString() : drTmp["GuiDestValue"].ToString();
                            // Bore inserts take BoreID from the row and bind no @FaceID.
                            strSqlText = "INSERT INTO " + strBoreGuiData + "(GeneralRID,BoreID,OperationLogID,GuiID,GuiDate,GuiSrcValue,GuiDestValue,UseState,GaugerName,OperatorID,RcdTime,Remark) VALUES(" +
                                    m_NewestGeneralRID + "," + drTmp["BoreID"].ToString() + "," + m_NewestWorkLogID + "," + drTmp["GuiID"].ToString() + ",GETDATE()," +
                                     strGuiSrcValue + "," + strGuiDestValue + ",0,@GaugerName,@OperatorID,GETDATE(),'自动计算') ";
                            strSqlText = strSqlText + " SELECT SCOPE_IDENTITY()";
                            mySqlCmd.CommandText = strSqlText;
                            mySqlCmd.Parameters.Clear();
                            mySqlCmd.Parameters.AddWithValue("@GaugerName", drTmp["GaugerName"].ToString());
                            mySqlCmd.Parameters.AddWithValue("@OperatorID", drTmp["OperatorID"].ToString());
                            Object result = mySqlCmd.ExecuteScalar();
                            if ((result != null) && (result.ToString() != ""))
                            {
                                drTmp["BoreDataID"] = result;
                                drTmp.AcceptChanges();
                            }
                        }
                        else
                        {
                            Debug.WriteLine(drTmp["BoreDataID"].ToString());
                        }
                    }
                    foreach (DataRow drTmp in m_DepthGuiDataTable.Rows)
                    {
                        if ((drTmp.RowState == DataRowState.Added) && (((int)drTmp["DepthDataID"]) == CNewGuiDataID))
                        {
                            String strGuiSrcValue = (drTmp["GuiSrcValue"].ToString() == System.Double.NaN.ToString()) ? 0.ToString() : drTmp["GuiSrcValue"].ToString();
                            String strGuiDestValue = (drTmp["GuiDestValue"].ToString() == System.Double.NaN.ToString()) ? 0.ToString() : drTmp["GuiDestValue"].ToString();
                            // Depth inserts also write the row's Depth, placed between BoreID and
                            // GuiID.
                            strSqlText = "INSERT INTO " + strBoreDepthGuiData + "(GeneralRID,BoreID,Depth,GuiID,OperationLogID,GuiDate,GuiSrcValue,GuiDestValue,UseState,GaugerName,OperatorID,RcdTime,Remark) VALUES(" +
                                	    m_NewestGeneralRID + "," + drTmp["BoreID"].ToString() + "," + drTmp["Depth"].ToString() + "," + drTmp["GuiID"].ToString() +
                                         "," + m_NewestWorkLogID + ",GETDATE()," + strGuiSrcValue + "," + strGuiDestValue + ",0," + 
                                          "@GaugerName,@OperatorID,GETDATE(),'自动计算')";
                            strSqlText = strSqlText + " SELECT SCOPE_IDENTITY()";
                            mySqlCmd.CommandText = strSqlText;
                            mySqlCmd.Parameters.Clear();
                            mySqlCmd.Parameters.AddWithValue("@GaugerName", drTmp["GaugerName"].ToString());
                            mySqlCmd.Parameters.AddWithValue("@OperatorID", drTmp["OperatorID"].ToString());
                            Object result = mySqlCmd.ExecuteScalar();
                            if ((result != null) && (result.ToString() != ""))
                            {
                                drTmp["DepthDataID"] = result;
                                drTmp.AcceptChanges();
                            }
                        }
                        else
                        {
                            Debug.WriteLine(drTmp["DepthDataID"].ToString());
                        }
                    }
                }
                // Also returns true when no row needed writing.
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        /// <summary>
        /// 根据指定的参数表名称和工作面代码、工作日志信息,更新指标初算值,即结束升降采、初采、末采后
        /// </summary>
        public bool UpdateGuiDataUseState()
        {
            // Stamps every held row, not only changed ones, so it expects SaveToDB to have run
            // first and given the appended rows their database IDs.
            try
            {
                String strWorkFaceData = "";
                String strBoreData = "";
                String strBoreDepthData = "";
                //禁用指标筛选掉上次预警结果中包含对指标
                foreach (DataRow drTmp in m_WorkFaceGuiDataTable.Rows)
                {
                    // Example: face rows with IDs 41 and 42 give ",41,42", trimmed to "41,42"
                    // below; an empty table skips its UPDATE.
                    strWorkFaceData = strWorkFaceData + "," + drTmp["FaceDataID"].ToString();
                }
                foreach (DataRow drTmp in m_BoreGuiDataTable.Rows)
                {
                    strBoreData = strBoreData + "," + drTmp["BoreDataID"].ToString();
                }
                foreach (DataRow drTmp in m_DepthGuiDataTable.Rows)
                {
                    strBoreDepthData = strBoreDepthData + "," + drTmp["DepthDataID"].ToString();
                }
                String strWFPGuilData = ZipClassName.GetLayerFullName(EnumLayerName.TblWFPGuiData);
                String strBoreGuiData = ZipClassName.GetLayerFullName(EnumLayerName.TblBoreGuiData);
                String strBoreDepthGuiData = ZipClassName.GetLayerFullName(EnumLayerName.TblBoreDepthGuiData);

                using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    conn.Open();
                    // The three UPDATEs commit together or, if one throws, are rolled back when
                    // the connection is disposed.
                    SqlTransaction trans = conn.BeginTransaction();

                    String strSqlPara = "";
                    if (strWorkFaceData.Length > 0)
                    {
                        // Rows stamped with a nonzero step type no longer pass the UseState IS
                        // NULL OR UseState=0 filter of LoadGuiSourceValue.
                        strWorkFaceData = strWorkFaceData.Substring(1);
                        //2013-11-15 修改UseState为预警步骤类型
                        strSqlPara = "UPDATE " + strWFPGuilData + " SET UseState=" + (int)m_PrewarningStepType +
                                        " WHERE FaceDataID IN (" + strWorkFaceData + ")";
                        SqlCommand mySqlCmd = new SqlCommand(strSqlPara, conn, trans);
                        mySqlCmd.ExecuteNonQuery();
                    }
                    if (strBoreData.Length > 0)
                    {
                        strBoreData = strBoreData.Substring(1);

                        strSqlPara = "UPDATE " + strBoreGuiData + " SET UseState=" + (int)m_PrewarningStepType + " WHERE BoreDataID IN (" + strBoreData + ")";
                        SqlCommand mySqlCmd = new SqlCommand(strSqlPara, conn, trans);
                        mySqlCmd.ExecuteNonQuery();
                    }
                    if (strBoreDepthData.Length > 0)
                    {
                        strBoreDepthData = strBoreDepthData.Substring(1);

                        strSqlPara = "UPDATE " + strBoreDepthGuiData + " SET UseState=" + (int)m_PrewarningStepType + " WHERE DepthDataID IN (" + strBoreDepthData + ")";
                        SqlCommand mySqlCmd = new SqlCommand(strSqlPara, conn, trans);
                        mySqlCmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                    conn.Close();
                    return true;
                }


            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        #region 获取数值

        /// <summary>
        /// 从指定数据行获得源指标值
        /// DataTable中定义的字段类型是Object类型
        /// </summary>
        public double GetGuiSourceValue(DataRow drExists)
        {
            try
            {
                if (drExists["GuiSrcValue"].ToString() == "") return 0;
                return Convert.ToDouble(drExists["GuiSrcValue"]);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        ///  如果工作面数据中存在指定的指标，则返回其源值,如果GuiSrcValue为空串时返回值为0
        /// </summary>
        public double GetGuiSourceValue(int GuiID)
        {
            try
            {
                // Only the first matching row counts if the table holds several for this
                // indicator, e.g. after AddNewGuiValue added one beside a row whose source was 0.
                // A result of 0 can mean a real 0, an empty value, a missing row or a failure, and
                // before the load the table has no GuiID column, so Select throws and 0 comes
                // back.
                String strFilterValue="GuiID=" + GuiID;
                DataRow[] drTmp = m_WorkFaceGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    if (drTmp[0]["GuiSrcValue"].ToString() == "") return 0;
                    else return Convert.ToDouble(drTmp[0]["GuiSrcValue"]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }

        }
        /// <summary>
        /// 获取指定指标对应的原始值
        /// </summary>
        public double GetGuiSourceValue(String GuiEnName)
        {
            try
            {
                // The name is resolved through the catalogue; an unknown name gives 0 without
                // touching the table.
                WFPGuiBaseInfo CurGuiInfo = GetGuiInfo(GuiEnName);
                if (CurGuiInfo == null) return 0;
                return GetGuiSourceValue(CurGuiInfo.GuiID);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 如果钻孔指标数据中存在指定的指标，则返回其源值，否则返回0
        /// </summary>
        public double GetGuiSourceValue(int BoreID, int GuiID)
        {
            try
            {
                // The bore is identified by BoreID alone; the face does not appear in the filter.
                String strFilterValue = "BoreID=" + BoreID + " AND GuiID=" + GuiID;
                DataRow[] drTmp = m_BoreGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    if (drTmp[0]["GuiSrcValue"].ToString() == "") return 0;
                    else return Convert.ToDouble(drTmp[0]["GuiSrcValue"]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 找到了返回找到的值，否则返回0
        /// </summary>
        public double GetGuiSourceValue(int BoreID, String GuiEnName)
        {
            try
            {
                WFPGuiBaseInfo CurGuiInfo = GetGuiInfo(GuiEnName);
                if (CurGuiInfo == null) return 0;
                return GetGuiSourceValue(BoreID, CurGuiInfo.GuiID);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 如果钻孔深度指标中存在指定的指标，则返回其源值
        /// 找到了返回找到的值，否则返回0
        /// </summary>
        public double GetGuiSourceValue(int BoreID, int GuiID, int Depth)
        {
            try
            {
                // Depth must match exactly as an integer; e.g. BoreID 3, GuiID 20, Depth 15 reads
                // the first row holding that triple.
                String strFilterValue = "BoreID=" + BoreID + " AND GuiID=" + GuiID + " AND Depth=" + Depth;
                DataRow[] drTmp = m_DepthGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    if (drTmp[0]["GuiSrcValue"].ToString() == "") return 0;
                    else return Convert.ToDouble(drTmp[0]["GuiSrcValue"]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }

        /// <summary>
        /// Resolves the name in the catalogue, then reads the depth table; it returns 0 for an
        /// unknown name, a missing row or a failure.
        /// </summary>
        public double GetGuiSourceValue(int BoreID, String GuiEnName, int Depth)
        {
            try
            {
                WFPGuiBaseInfo CurGuiInfo = GetGuiInfo(GuiEnName);
                if (CurGuiInfo == null) return 0;
                return GetGuiSourceValue(BoreID, CurGuiInfo.GuiID, Depth);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 从指定数据行获得目标(初算)值
        /// </summary>
        public double GetGuiDestValue(DataRow drExists)
        {
            // Same reading rules as the source-value overload, applied to GuiDestValue, which
            // UpdateGuiDestValue changes and SaveToDB writes back.
            try
            {
                if (drExists["GuiDestValue"].ToString() == "") return 0;
                return Convert.ToDouble(drExists["GuiDestValue"]);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 如果工作面数据中存在指定的指标，则返回其目标值,如果GuiDestValue为空串时返回值为0
        /// </summary>
        public double GetGuiDestValue(int GuiID)
        {
            try
            {
                // Face-level lookup by indicator only: the first matching row wins, and 0 covers
                // missing rows and failures alike.
                String strFilterValue = "GuiID=" + GuiID;
                DataRow[] drTmp = m_WorkFaceGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    if (drTmp[0]["GuiDestValue"].ToString() == "") return 0;
                    else return Convert.ToDouble(drTmp[0]["GuiDestValue"]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 获取编目表中指定指标的目标值
        /// </summary>
        public double GetGuiDestValue(String GuiEnName)
        {
            try
            {
                // An unknown name gives 0, the same as a missing row.
                WFPGuiBaseInfo CurGuiInfo = GetGuiInfo(GuiEnName);
                if (CurGuiInfo == null) return 0;
                return GetGuiDestValue(CurGuiInfo.GuiID);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 如果钻孔指标数据中存在指定的指标，则返回其目标值
        /// </summary>
        public double GetGuiDestValue(int BoreID, int GuiID)
        {
            try
            {
                // Bore-level destination lookup, with the same first-row and zero rules as
                // GetGuiSourceValue(int, int).
                String strFilterValue = "BoreID=" + BoreID + " AND GuiID=" + GuiID;
                DataRow[] drTmp = m_BoreGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    if (drTmp[0]["GuiDestValue"].ToString() == "") return 0;
                    else return Convert.ToDouble(drTmp[0]["GuiDestValue"]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// Name form of the bore-level destination lookup; an unknown name returns 0.
        /// </summary>
        public double GetGuiDestValue(int BoreID, String GuiEnName)
        {
            try
            {
                WFPGuiBaseInfo CurGuiInfo = GetGuiInfo(GuiEnName);
                if (CurGuiInfo == null) return 0;
                return GetGuiDestValue(BoreID, CurGuiInfo.GuiID);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 如果钻孔深度指标中存在指定的指标，则返回其目标值
        /// </summary>
        public double GetGuiDestValue(int BoreID, int GuiID, int Depth)
        {
            try
            {
                // Depth-level destination lookup on the exact BoreID, GuiID and Depth triple.
                String strFilterValue = "BoreID=" + BoreID + " AND GuiID=" + GuiID + " AND Depth=" + Depth;
                DataRow[] drTmp = m_DepthGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    if (drTmp[0]["GuiDestValue"].ToString() == "") return 0;
                    else return Convert.ToDouble(drTmp[0]["GuiDestValue"]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// Name form of the depth-level destination lookup.
        /// </summary>
        public double GetGuiDestValue(int BoreID, String GuiEnName, int Depth)
        {
            try
            {
                WFPGuiBaseInfo CurGuiInfo = GetGuiInfo(GuiEnName);
                if (CurGuiInfo == null) return 0;
                return GetGuiDestValue(BoreID, CurGuiInfo.GuiID, Depth);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 根据指定表中指定指标的名称，对该指标的目标值列执行相应的转换函数
        /// </summary>
        /// <param name="ConvertFuncName">如Max/Min/Sum/Avg/StDev</param>
        /// <returns>转换后的值</returns>
        public double GetConvertCalcResultEx(int GuiID, String ConvertFuncName) //2013-11-11
        {
            try
            {
                // The upper-cased function name must be a key of CAllowConvergeFunc; otherwise 0
                // is returned before the table is touched.
                if (!MetadataLib.WFPDataType.CAllowConvergeFunc.ContainsKey(ConvertFuncName.ToUpper())) return 0;
                // A test on whole IDs of the comma list: with "5,12", the ID 1 does not pass.
                if (!("," + m_GuiIDCollByDimensionType[CBoreData] + ",").Contains("," + GuiID + ",")) return 0;
                // Aggregates over the indicator's rows across all bores; e.g. Max with values 3.2
                // and 5.0 for GuiID 12 gives 5.0.
                String filter = "GuiID=" + GuiID;
                String expr = ConvertFuncName + "(GuiDestValue)";
                Object ObjTmp = m_BoreGuiDataTable.Compute(expr, filter);//解决NaN问题
                // Compute gives DBNull when no row passes the filter. DBNull is not null, so the
                // cast throws, and the catch logs it and returns 0.
                return ObjTmp != null ? (Double)ObjTmp : 0;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }
        /// <summary>
        /// 根据指定表中指定指标的名称，对该指标的目标值列执行相应的转换函数
        /// </summary>
        /// <param name="ConvertFuncName">如Max/Min/Sum/Avg/StDev</param>
        /// <returns>转换后的值</returns>
        public double GetConvertCalcResultEx(int GuiID, int BoreID, String ConvertFuncName) //2013-11-11
        {
            try
            {
                // Checks the depth-level list here, since this overload aggregates the depth
                // table.
                if (!MetadataLib.WFPDataType.CAllowConvergeFunc.ContainsKey(ConvertFuncName.ToUpper())) return 0;
                if (!("," + m_GuiIDCollByDimensionType[CBoreDepthData] + ",").Contains("," + GuiID + ",")) return 0;
                // Aggregates over all depths of one bore for the indicator; e.g. Avg over depths
                // 10, 20 and 30 with values 1, 2 and 3 gives 2.
                String filter = "GuiID=" + GuiID + " AND BoreID=" + BoreID;
                String expr = ConvertFuncName + "(GuiDestValue)";
                Object ObjTmp = m_DepthGuiDataTable.Compute(expr, filter);//解决NaN问题
                return ObjTmp != null ? (Double)ObjTmp : 0; //如果找不到返回0
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return 0;
            }
        }

        /// <summary>
        /// 从钻孔对应的钻孔深度指标表中获取指定指标中指定钻孔对应的所有深度值
        /// </summary>
        public List<int> GetDistinctDepthByBoreID(int GuiID, int BoreID)
        {
            try
            {
                // null means the bore or the indicator was refused. An empty list means nothing
                // matched or the lookup failed, since the catch returns a new empty list.
                if (!m_AllValidBoreInfo.Contains(BoreID)) return null;
                if (!("," + m_GuiIDCollByDimensionType[CBoreDepthData] + ",").Contains("," + GuiID + ",")) return null;

                List<int> DepthSet = new List<int>();
                // The filter uses BoreID alone, so depths are gathered from the rows of every
                // depth-level indicator of that bore, not just GuiID.
                String filter = "BoreID=" + BoreID;
                DataRow[] drDepthTmp = m_DepthGuiDataTable.Select(filter);
                // Depths keep their order of first appearance in the table; e.g. rows at 10, 20,
                // 10 and 30 give [10, 20, 30].
                for (int i = 0; i < drDepthTmp.Length; i++)
                {
                    int Depth = (Int32)drDepthTmp[i]["Depth"];
                    if (!DepthSet.Contains(Depth)) DepthSet.Add(Depth); //排重
                }
                if (DepthSet.Count == 0)
                {
                    return DepthSet;
                }
                return DepthSet;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return new List<int>();
            }
        }
        /// <summary>
        /// 添加指标指标
        /// </summary>
        public bool AddNewGuiValue(int GuiID, double DestValue)
        {
            try
            {
                String FilterGuiID = m_GuiIDCollByDimensionType[CWorkFaceData];
                // Only indicators in the face dimension are accepted, using the same test on
                // whole IDs of the comma list.
                if (!("," + FilterGuiID + ",").Contains("," + GuiID + ",")) return false;
                // Refuses the add when a row for the indicator already holds a source value
                // further than 1e-05 from 0; e.g. 2.5 refuses it, while no row or an empty or zero
                // value lets a new row in. An existing zero-valued row thus gains a second row
                // beside it, and the lookups keep reading the first.
                if (Math.Abs(GetGuiSourceValue(GuiID)-0)>1e-05) return false;
                // Positions follow the SELECT in LoadGuiSourceValue: FaceDataID, GuiID,
                // GuiSrcValue, GuiDestValue, UseState, GaugerName, OperatorID. Before that load
                // the table has no columns, so Rows.Add throws and false is returned.
                Object[] ObjTmp = new Object[7];
                ObjTmp[0] = CNewGuiDataID;//临时值
                ObjTmp[1] = GuiID;
                ObjTmp[2] = DestValue;
                ObjTmp[3] = DestValue; //源值和目标值是一样的
                ObjTmp[4] = 0;		//默认有效
                //2014-09-12 由第一管理员替代最后一次登陆录人员。
                ObjTmp[5] = m_FirstAdminName;	//把计算的数据暂且认为有矿上人员登陆录入
                ObjTmp[6] = m_FirstAdminLoginID;
                // The new row is Added, which the insert loop of SaveToDB picks up.
                m_WorkFaceGuiDataTable.Rows.Add(ObjTmp);
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 添加钻孔指标
        /// </summary>
        public bool AddNewGuiValue(int BoreID, int GuiID, double DestValue)
        {
            try
            {
                // A bore row needs a valid bore and a bore-level indicator, and is refused when a
                // nonzero source already exists for that pair.
                if (!m_AllValidBoreInfo.Contains(BoreID)) return false;
                if (!("," + m_GuiIDCollByDimensionType[CBoreData] + ",").Contains("," + GuiID + ",")) return false;
                if (Math.Abs(GetGuiSourceValue(BoreID, GuiID) - 0) > 1e-05) return false;
                // Eight positions: BoreDataID, BoreID, GuiID, GuiSrcValue, GuiDestValue, UseState,
                // GaugerName, OperatorID.
                Object[] ObjTmp = new Object[8];
                ObjTmp[0] = CNewGuiDataID;//临时值
                ObjTmp[1] = BoreID;
                ObjTmp[2] = GuiID;
                ObjTmp[3] = DestValue;
                ObjTmp[4] = DestValue; //源值原先是0,现在改为目标值
                ObjTmp[5] = 0;		//默认有效
                //2014-09-12 由第一管理员替代最后一次登陆录人员。
                ObjTmp[6] = m_FirstAdminName; //把计算的数据暂且认为有矿上人员登陆录入
                ObjTmp[7] = m_FirstAdminLoginID;
                m_BoreGuiDataTable.Rows.Add(ObjTmp);
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 添加深度指标
        /// </summary>
        public bool AddNewGuiValue(int BoreID, int GuiID, int Depth, double DestValue)
        {
            try
            {
                if (!m_AllValidBoreInfo.Contains(BoreID)) return false;
                if (!("," + m_GuiIDCollByDimensionType[CBoreDepthData] + ",").Contains("," + GuiID + ",")) return false;
                if (Math.Abs(GetGuiSourceValue(BoreID, GuiID,Depth)-0)>1e-05) return false;
                // Nine positions: DepthDataID, BoreID, Depth, GuiID, GuiSrcValue, GuiDestValue,
                // UseState, GaugerName, OperatorID; Depth comes before GuiID here, unlike the
                // parameter order.
                Object[] ObjTmp = new Object[9];
                ObjTmp[0] = CNewGuiDataID;//临时值
                ObjTmp[1] = BoreID;
                ObjTmp[2] = Depth;
                ObjTmp[3] = GuiID;
                ObjTmp[4] = DestValue;//源值原先为0改为目标值,便于外部工具电法预警计算使用
                ObjTmp[5] = DestValue;
                ObjTmp[6] = 0;		//默认有效
                //2014-09-12 由第一管理员替代最后一次登陆录人员。
                ObjTmp[7] = m_FirstAdminName;	//把计算的数据暂且认为有矿上人员登陆录入
                ObjTmp[8] = m_FirstAdminLoginID;
                m_DepthGuiDataTable.Rows.Add(ObjTmp);
                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }
        /// <summary>
        /// 如果工作面指标数据中存在指定的指标ID，则将目标值更新为指定值
        /// </summary>
        public bool UpdateGuiDestValue(int GuiID, double DestValue)
        {
            try
            {
                // Changes only the first matching row. A loaded row becomes Modified and is then
                // updated by SaveToDB; an appended row stays Added and is inserted with the new
                // value.
                String strFilterValue = "GuiID=" + GuiID;
                DataRow[] drTmp = m_WorkFaceGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    drTmp[0]["GuiDestValue"] = DestValue;
                    return true;
                }
                return false;
            }
            catch
            {
                // Unlike the getters, failures here are not logged; false means no matching row or
                // an error.
                return false;
            }
        }
        /// <summary>
        /// 如果钻孔指标数据中存在指定的指标，则将目标值更新为指定值
        /// </summary>
        public bool UpdateGuiDestValue(int BoreID, int GuiID, double DestValue)
        {
            try
            {
                // Bore-level change, with the same first-row rule.
                String strFilterValue = "BoreID=" + BoreID + " AND GuiID=" + GuiID;
                DataRow[] drTmp = m_BoreGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    drTmp[0]["GuiDestValue"] = DestValue;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 如果钻孔深度指标中存在指定的指标，则将目标值更新为指定值
        /// </summary>
        public bool UpdateGuiDestValue(int BoreID, int GuiID, int Depth, double DestValue)
        {
            try
            {
                // Depth-level change on the exact BoreID, GuiID and Depth triple.
                String strFilterValue = "BoreID=" + BoreID + " AND GuiID=" + GuiID + " AND Depth=" + Depth;
                DataRow[] drTmp = m_DepthGuiDataTable.Select(strFilterValue);
                if (drTmp.Length > 0)
                {
                    drTmp[0]["GuiDestValue"] = DestValue;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

#endregion
        #region 2013-11-11 增加自获得从三个主要指标表中记录

        /// <summary>
        /// 获取采掘及其环境指标表
        /// </summary>
        public DataTable WorkFaceGuiDataTable
        {
            // Exposes the live table rather than a copy; rows that callers add or edit here are
            // written by SaveToDB under the same RowState and ID rules.
            get { return m_WorkFaceGuiDataTable; }
        }
        /// <summary>
        /// 获取钻孔指标表
        /// </summary>
        public DataTable BoreGuiDataTable
        {
            get { return m_BoreGuiDataTable; }
        }
        /// <summary>
        /// 获取深度指标表
        /// </summary>
        public DataTable BoreDepthGuiDataTable
        {
            get { return m_DepthGuiDataTable; }
        }
        /// <summary>
        /// 获取指标编目信息条目
        /// </summary>
        public SortedList<EnumGuiDimensionType, List<int>> GuiIDBydimensionList
        {
            // Exposes the live lists built in the constructor.
            get { return m_GuiIDByDimensionList; }
        }

        /// <summary>
        /// 工作面数据层对应指标
        /// </summary>
        public string WorkFaceDimensionGuiID
        {
            // Comma list of face-level IDs, or "-1" when there are none; it is null if the
            // constructor failed before storing it.
            get { return m_GuiIDCollByDimensionType[CWorkFaceData]; }
        }
        /// <summary>
        ///钻孔数据层对应指标
        /// </summary>
        public string BoreDimensionGuiID
        {
            get { return m_GuiIDCollByDimensionType[CBoreData]; }
        }
        /// <summary>
        /// 钻孔深度数据层对应指标
        /// </summary>
        public string DepthDimensionGuiID
        {
            get { return m_GuiIDCollByDimensionType[CBoreDepthData]; }
        }

        /// <summary>
        /// 获取当前分析层ID
        /// </summary>
        public int NewestGeneralRID
        {
            get
            {
                // Analysis ID that SaveToDB writes as GeneralRID.
                return m_NewestGeneralRID;
            }
        }

        #endregion
    }
}
