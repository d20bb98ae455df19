using System;
using System.Collections.Generic;
using System.Data;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 趋势预警规则, read from WFPForecastRule: 1/2 raw-data red/orange (ratio, cycles), 3/4 the same for time,
    /// 5/6 red distance inward/outward, 7/8 orange distance band inward/outward, 9-12 qualitative counts and ratios
    /// </summary>
    public class ForecastRuleControl
    {
        public ForecastRuleControl()
        {
            AllRuleInfo = new SortedList<int, ForecastRuleInfo>();
            foreach (DataRow row in MSRPDBHelper.Query("SELECT RuleID, Param1Value, Param2Value, Param3Value FROM WFPForecastRule").Rows)
                AllRuleInfo.Add((int)row["RuleID"], new ForecastRuleInfo(Convert.ToDouble(row["Param1Value"]),
                    Convert.ToDouble(row["Param2Value"]), Convert.ToDouble(row["Param3Value"])));
        }

        /// <summary>
        /// 所有规则, by rule number
        /// </summary>
        public SortedList<int, ForecastRuleInfo> AllRuleInfo { get; private set; }
    }
}
