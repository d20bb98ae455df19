using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 数值指标的临界值条目, kept in WFPQunGuiValue: per face, or for every face where FaceID is NULL
    /// </summary>
    public class QunGuiValueInfo
    {
        public int GuiID { get; private set; }
        public double CriticalValue { get; private set; }
        /// <summary>
        /// 是否依赖其他指标的取值
        /// </summary>
        public bool IsDependOtherGui { get; private set; }
        /// <summary>
        /// 依赖信息; null when the depended indicator is not in the catalogue
        /// </summary>
        public QunGuiValueDependInfo ValueDependInfo { get; private set; }

        /// <summary>
        /// 工作面某指标的临界值: the face's own entries, else, when UseCommonValue, those set for every face
        /// </summary>
        public static List<QunGuiValueInfo> GetWorkFaceQunGuiValueInfo(string WorkFaceCode, QunGuiInfo CurQunGuiInfo, bool UseCommonValue)
        {
            DataTable dt = MSRPDBHelper.Query("SELECT ValueID, FaceID, CriticalValue, DependGuiID, DependMinValue, DependMaxValue FROM WFPQunGuiValue " +
                "WHERE GuiID=@GuiID AND (FaceID=@FaceID OR FaceID IS NULL) ORDER BY ValueID", "@GuiID", CurQunGuiInfo.GuiID, "@FaceID", WorkFaceCode ?? "");
            List<DataRow> rows = dt.Rows.Cast<DataRow>().ToList();
            bool HasOwnValue = rows.Any(row => row["FaceID"] != DBNull.Value);
            if (!HasOwnValue && !UseCommonValue) rows.Clear();

            List<QunGuiValueInfo> ValueList = new List<QunGuiValueInfo>();
            List<WFPGuiBaseInfo> AllGuiInfo = null;
            foreach (DataRow row in rows.Where(row => (row["FaceID"] != DBNull.Value) == HasOwnValue))
            {
                QunGuiValueInfo ValueInfo = new QunGuiValueInfo { GuiID = CurQunGuiInfo.GuiID, CriticalValue = (double)row["CriticalValue"] };
                if (row["DependGuiID"] != DBNull.Value)
                {
                    ValueInfo.IsDependOtherGui = true;
                    if (AllGuiInfo == null) AllGuiInfo = WFPGuiBaseInfo.GetAllGuiInfo();
                    WFPGuiBaseInfo DependGuiInfo = AllGuiInfo.Find(g => g.GuiID == (int)row["DependGuiID"]);
                    if (DependGuiInfo != null)
                        ValueInfo.ValueDependInfo = new QunGuiValueDependInfo((int)row["ValueID"], DependGuiInfo,
                            row["DependMinValue"] == DBNull.Value ? double.NegativeInfinity : (double)row["DependMinValue"],
                            row["DependMaxValue"] == DBNull.Value ? double.PositiveInfinity : (double)row["DependMaxValue"]);
                }
                ValueList.Add(ValueInfo);
            }
            return ValueList;
        }

        /// <summary>
        /// 工作面所有指标的临界值, a key for every indicator of the list (none for a limited-choice one)
        /// </summary>
        public static Dictionary<int, List<QunGuiValueInfo>> GetAllQunGuiValueInfo(List<WFPGuiBaseInfo> AllGuiInfo, string WorkFaceCode)
        {
            Dictionary<int, List<QunGuiValueInfo>> AllValueInfo = new Dictionary<int, List<QunGuiValueInfo>>();
            foreach (WFPGuiBaseInfo GuiInfo in AllGuiInfo)
            {
                if (AllValueInfo.ContainsKey(GuiInfo.GuiID)) continue;
                QunGuiInfo CurQunGuiInfo = GuiInfo as QunGuiInfo;
                AllValueInfo.Add(GuiInfo.GuiID, CurQunGuiInfo == null ? new List<QunGuiValueInfo>() :
                    GetWorkFaceQunGuiValueInfo(WorkFaceCode, CurQunGuiInfo, true));
            }
            return AllValueInfo;
        }

        /// <summary>
        /// 值是否达到(>=)适用的临界值. An entry that depends on another indicator applies while that indicator's
        /// value, given in DependGuiValues under the entry's DependRefID, lies in its range.
        /// </summary>
        public static bool CheckQunGuiValueOverflow(List<QunGuiValueInfo> ValueInfoList, double GuiValue, Dictionary<int, double> DependGuiValues)
        {
            foreach (QunGuiValueInfo ValueInfo in ValueInfoList)
            {
                if (ValueInfo.IsDependOtherGui)
                {
                    double DependValue;
                    QunGuiValueDependInfo DependInfo = ValueInfo.ValueDependInfo;
                    if (DependInfo == null || DependGuiValues == null || !DependGuiValues.TryGetValue(DependInfo.DependRefID, out DependValue))
                        continue;
                    if (DependValue < DependInfo.DependMinValue || DependValue >= DependInfo.DependMaxValue)
                        continue;
                }
                if (GuiValue >= ValueInfo.CriticalValue) return true;
            }
            return false;
        }
    }
}
