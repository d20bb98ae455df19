/*
 * Reads a limited-choice indicator's options from WFPQulGuiOption. One method maps an entered
 * option number to its score, and the other lists option names by score; each call runs its own
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 有限选择(定性)指标; its options are kept in WFPQulGuiOption
    /// </summary>
    public class QulGuiInfo : WFPGuiBaseInfo
    {
        public EnumGuiInputType GuiInputType { get; set; }

        /// <summary>
        /// 按输入的选项号得到该选项的得分; 0 when no option has that number
        /// </summary>
        public int GetProportionBaseOnInputNum(double InputNum)
        {
            // The input is rounded to an integer before lookup, so 2.4 finds option 2 and 2.6
            // finds option 3. Math.Round rounds halves to even, so 2.5 also finds option 2.
            DataTable dt = MSRPDBHelper.Query("SELECT Score FROM WFPQulGuiOption WHERE GuiID=@GuiID AND InputNum=@InputNum",
                "@GuiID", GuiID, "@InputNum", (int)Math.Round(InputNum));
            // When several rows match, the first row returned supplies the score.
            return dt.Rows.Count == 0 ? 0 : (int)dt.Rows[0]["Score"];
        }

        /// <summary>
        /// 各得分对应的选项名称, e.g. Medium: "有"
        /// </summary>
        public static SortedList<EnumQulGuiScore, string> GetQulGuiValueList(QulGuiInfo CurQulGuiInfo)
        {
            SortedList<EnumQulGuiScore, string> ValueNameList = new SortedList<EnumQulGuiScore, string>();
            DataTable dt = MSRPDBHelper.Query("SELECT Score, OptionName FROM WFPQulGuiOption WHERE GuiID=@GuiID ORDER BY InputNum",
                "@GuiID", CurQulGuiInfo.GuiID);
            foreach (DataRow row in dt.Rows)
            {
                // Options come in InputNum order, so when two options share a score, the one with
                // the lower InputNum keeps its name.
                EnumQulGuiScore Score = (EnumQulGuiScore)(int)row["Score"];
                if (!ValueNameList.ContainsKey(Score)) ValueNameList.Add(Score, row["OptionName"].ToString());
            }
            return ValueNameList;
        }
    }
}
