using System.Collections.Generic;

namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 预警数据类型定义
    /// </summary>
    public static class WFPDataType
    {
        /// <summary>
        /// 允许的汇总函数, keys upper case
        /// </summary>
        public static readonly Dictionary<string, string> CAllowConvergeFunc = new Dictionary<string, string>
        {
            { "MAX", "最大值" },
            { "MIN", "最小值" },
            { "SUM", "求和" },
            { "AVG", "平均值" },
            { "STDEV", "标准差" }
        };
    }
}
