/*
 * Runs one prewarning cycle for the sample coal face and prints what each step produced. It first
 * puts shared settings on static holders: the connection string, the mine and group codes, the gas
 * server and the face's sensor values. It then builds the map entity and has WorkFaceGuiValueCalc
 * load the newest source values and compute destination values. WorkFaceSiren and WorkFaceForecast
 * then grade that same data. It saves their master rows, marks the indicator values as used and
 * links both master IDs into the prewarning sheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.WFPServer.Example
{
    /// <summary>
    /// A host's part: one prewarning cycle of the sample mine's coal face CF101 at its newest log.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // The database file is deleted and rebuilt on every run. The returned connection
            // string is kept on the shared config, which SaveResult later reads to open its own
            // connections.
            MSRPBaseConfig.Instance.MSRPSdeDBConnString = SampleMine.CreateDatabase(Path.Combine(Path.GetTempPath(), "wfp-example.db"));
            // These codes are set before BuildMap, which names its layers through ZipClassName.
            ZipClassName.MineCode = SampleMine.MineCode;
            ZipClassName.GroupCode = SampleMine.GroupCode;
            ServerMapEntity pMapEntity = new ServerMapEntity(SampleMine.BuildMap());
            DestineFuncInterface.CurGAPServerObject = SampleMine.CreateGAPServer();
            // Sensor readings are keyed by the face code, so they belong to CF101 only.
            DestineFuncInterface.CoalFaceSensorValueList[SampleMine.CoalFaceCode] = SampleMine.CreateCoalFaceSensorValues();

            WorkFaceBaseInfo pFace = new WorkFaceBaseInfo
            {
                WorkFaceCode = SampleMine.CoalFaceCode, WorkFaceName = "101采煤工作面",
                WorkFaceType = EnumWorkFaceType.Coal, ToCoalSeamCode = SampleMine.CoalSeamCode
            };
            const EnumPrewarningStepType StepType = EnumPrewarningStepType.EnumCalcBaseOnAdvanced;
            const EnumWorkFaceAdvanceType AdvanceType = EnumWorkFaceAdvanceType.Recovery;
            // One catalogue list, in GuiID order, is handed to the calculator, the siren and the
            // forecast, so all three see the same indicators.
            List<WFPGuiBaseInfo> AllGuiInfo = WFPGuiBaseInfo.GetAllGuiInfo();

            WorkFaceGuiValueCalc pCalc = new WorkFaceGuiValueCalc(pFace, AdvanceType, SampleMine.NewestWorkLogID, pMapEntity,
                StepType, AllGuiInfo, SampleMine.NewestGeneralRID);
            // Loading must succeed before destination values are computed; the || short-circuits,
            // so a failed load skips the calculation and exits with code 1.
            if (!pCalc.LoadNewestGuiSourceValue() || !pCalc.CalcGuiDestValueAndSave())
            {
                Console.WriteLine("指标计算失败");
                return 1;
            }
            WorkFaceGuiDataInfo pData = pCalc.CurWorkFaceGuiDataInfo;
            Console.WriteLine("工作面 " + pFace.WorkFaceName + ", 推进日志 " + pCalc.NewestWorkLogID + ", 预警钻孔 " + string.Join(",", pCalc.AllValidBoreInfoList));
            Console.WriteLine("指标值 (源值 -> 目标值):");
            // The face table has no BoreID column, so its rows print without a bore number.
            PrintValues(pData, pData.WorkFaceGuiDataTable, "工作面");
            PrintValues(pData, pData.BoreGuiDataTable, "钻孔");

            // One timestamp is shared by the siren and the forecast so both results carry the same
            // gather time.
            DateTime GatherTime = DateTime.Now;
            WFSirenResultInfo pSiren = new WorkFaceSiren(pFace, StepType, pCalc.NewestWorkLogID, AllGuiInfo, pCalc.AllValidBoreInfoList,
                pData, AdvanceType, GatherTime).DoSiren();
            Console.WriteLine("临时预警: " + pSiren.SynGrade + "  " + pSiren.ResultDescription);
            // A BoreID of -1 marks a face-level detail, printed without a bore.
            foreach (WFPResultDetailInfo pDetail in pSiren.ResultDetailInfo)
                Console.WriteLine("  " + pData.GetGuiInfo(pDetail.GuiID).GuiChName + (pDetail.BoreID == -1 ? "" : " 钻孔" + pDetail.BoreID) +
                    ": " + pDetail.GuiDestValue.ToString("0.###") + " " + pDetail.SirenSynGrade);

            WFForecastResultInfo pForecast = new WorkFaceForecast(pFace, StepType, pCalc.NewestWorkLogID, AllGuiInfo, pCalc.AllValidBoreInfoList,
                pData, AdvanceType, GatherTime).DoForecast();
            Console.WriteLine("趋势预警: " + pForecast.SynGrade + "  " + pForecast.ResultDescription);

            // The host keeps this cycle's results, marks the values used and flags the prewarning sheet.
            int nSirenMasterID = SaveResult(pFace, pSiren.ResultDetailInfo);
            // The forecast master row is saved with no detail rows; only its ID is used, to flag
            // the sheet.
            int nForecastMasterID = SaveResult(pFace, new List<WFPResultDetailInfo>());
            bool bUsed = pCalc.UpdateAllGuiDataUseState();
            // Both master IDs must exist before this call, which is why the saves come first.
            bool bFlagged = pCalc.UpdateOutburstSheetStatus(nSirenMasterID, nForecastMasterID);
            Console.WriteLine("指标已标记使用: " + bUsed + ", 预警登记表 " + pCalc.NewestGeneralRID + " 已更新: " + bFlagged);
            return 0;
        }

        /// <summary>
        /// Each row prints as source -&gt; destination, both with up to three decimals; a bore
        /// number appears only when the table has a BoreID column.
        /// </summary>
        private static void PrintValues(WorkFaceGuiDataInfo pData, DataTable pTable, string Dimension)
        {
            foreach (DataRow row in pTable.Rows)
                Console.WriteLine("  " + Dimension + (pTable.Columns.Contains("BoreID") ? " " + row["BoreID"] : "") + " " +
                    pData.GetGuiInfo((int)row["GuiID"]).GuiChName + ": " + pData.GetGuiSourceValue(row).ToString("0.###") +
                    " -> " + pData.GetGuiDestValue(row).ToString("0.###"));
        }

        /// <summary>
        /// A prewarning master row with its detail values; returns its PreMasterID.
        /// </summary>
        private static int SaveResult(WorkFaceBaseInfo pFace, List<WFPResultDetailInfo> Details)
        {
            // One connection serves the master insert and every detail insert.
            using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
            {
                conn.Open();
                // The batch inserts the master row and then selects the highest PreMasterID;
                // ExecuteScalar returns that value as the new master's ID.
                SqlCommand cmd = new SqlCommand("INSERT INTO enumWFPPreMasterRO (FaceID, PreStepType, PreUseType) VALUES (@FaceID, @StepType, @UseType) " +
                    "SELECT MAX(PreMasterID) FROM enumWFPPreMasterRO", conn);
                cmd.Parameters.AddWithValue("@FaceID", pFace.WorkFaceCode);
                // Step type and use type are fixed here, not taken from the caller.
                cmd.Parameters.AddWithValue("@StepType", (int)EnumPrewarningStepType.EnumCalcBaseOnAdvanced);
                cmd.Parameters.AddWithValue("@UseType", (int)EnumPrewarningCalcType.EnumPrewarningCalcAutoExecute);
                int nMasterID = (int)cmd.ExecuteScalar();
                foreach (WFPResultDetailInfo pDetail in Details)
                {
                    // VALUES is positional, so the detail table's columns must be in the order
                    // master ID, indicator ID, value.
                    cmd = new SqlCommand("INSERT INTO enumWFPPreDetTableRO VALUES (@MasterID, @GuiID, @Value)", conn);
                    cmd.Parameters.AddWithValue("@MasterID", nMasterID);
                    cmd.Parameters.AddWithValue("@GuiID", pDetail.GuiID);
                    cmd.Parameters.AddWithValue("@Value", pDetail.GuiDestValue);
                    cmd.ExecuteNonQuery();
                }
                // The ID is returned even when Details is empty, as it is for the forecast.
                return nMasterID;
            }
        }
    }
}
