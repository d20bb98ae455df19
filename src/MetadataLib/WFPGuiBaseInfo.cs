/*
 * Loads the indicator catalogue from WFPGuiCatalog in GuiID order. Each row becomes a QulGuiInfo
 * when its property type is LimitedChoose and a QunGuiInfo otherwise. The shared fields are then
 * filled from the same row, so both subtypes read the common columns identically.
 */
using System.Collections.Generic;
using System.Data;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 指标编目条目
    /// </summary>
    public class WFPGuiBaseInfo
    {
        public int GuiID { get; set; }
        public string GuiEnName { get; set; }
        public string GuiChName { get; set; }
        public EnumGuiDimensionType GuiDimensionType { get; set; }
        public EnumGuiPropertyType GuiPropertyType { get; set; }
        public EnumGuiProcessType GuiProcessType { get; set; }
        public EnumGuiEffectType GuiEffectType { get; set; }
        /// <summary>
        /// 预定义函数名(DestineFuncInterface的方法)
        /// </summary>
        public string DestineFuncName { get; set; }
        /// <summary>
        /// 是否直接参与临时预警
        /// </summary>
        public bool IsDirectPrewarning { get; set; }

        /// <summary>
        /// 数据库中的指标编目, 按GuiID排列 (the order the values are computed in): 数值指标为QunGuiInfo, 有限选择指标为QulGuiInfo
        /// </summary>
        public static List<WFPGuiBaseInfo> GetAllGuiInfo()
        {
            List<WFPGuiBaseInfo> AllGuiInfo = new List<WFPGuiBaseInfo>();
            foreach (DataRow row in MSRPDBHelper.Query("SELECT * FROM WFPGuiCatalog ORDER BY GuiID").Rows)
            {
                WFPGuiBaseInfo GuiInfo;
                // Only LimitedChoose becomes QulGuiInfo; any other value, including an integer not
                // defined in the enum, becomes QunGuiInfo. A NULL formula or reference column
                // turns into an empty string through ToString, not null.
                if ((EnumGuiPropertyType)(int)row["GuiPropertyType"] == EnumGuiPropertyType.LimitedChoose)
                    GuiInfo = new QulGuiInfo { GuiInputType = (EnumGuiInputType)(int)row["GuiInputType"] };
                else
                    GuiInfo = new QunGuiInfo
                    {
                        CalcExpression = row["CalcExpression"].ToString(),
                        CalcExpressionPararmGuis = row["CalcExpressionPararmGuis"].ToString(),
                        OuterRefType = (EnumGuiValueOuterRefType)(int)row["OuterRefType"],
                        OuterRefFieldOrGui = row["OuterRefFieldOrGui"].ToString()
                    };
                GuiInfo.GuiID = (int)row["GuiID"];
                GuiInfo.GuiEnName = row["GuiEnName"].ToString();
                GuiInfo.GuiChName = row["GuiChName"].ToString();
                // These casts accept integers that match no defined enum member without error.
                // Unboxing with (int) throws if a column is NULL or not an int, which aborts the
                // whole load.
                GuiInfo.GuiDimensionType = (EnumGuiDimensionType)(int)row["GuiDimensionType"];
                GuiInfo.GuiPropertyType = (EnumGuiPropertyType)(int)row["GuiPropertyType"];
                GuiInfo.GuiProcessType = (EnumGuiProcessType)(int)row["GuiProcessType"];
                GuiInfo.GuiEffectType = (EnumGuiEffectType)(int)row["GuiEffectType"];
                // A NULL function name becomes an empty string.
                GuiInfo.DestineFuncName = row["DestineFuncName"].ToString();
                // Any nonzero integer counts as true.
                GuiInfo.IsDirectPrewarning = (int)row["IsDirectPrewarning"] != 0;
                AllGuiInfo.Add(GuiInfo);
            }
            return AllGuiInfo;
        }
    }
}
