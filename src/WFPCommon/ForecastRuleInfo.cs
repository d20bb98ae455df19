/*
 * Holds the three numeric parameters of one forecast rule, set at construction and read-only
 * afterwards; ForecastRuleControl builds one for each WFPForecastRule row.
 */
namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 趋势预警规则的参数
    /// </summary>
    public class ForecastRuleInfo
    {
        public ForecastRuleInfo(double Param1Value, double Param2Value, double Param3Value)
        {
            this.Param1Value = Param1Value;
            this.Param2Value = Param2Value;
            this.Param3Value = Param3Value;
        }

        public double Param1Value { get; private set; }
        public double Param2Value { get; private set; }
        public double Param3Value { get; private set; }
    }
}
