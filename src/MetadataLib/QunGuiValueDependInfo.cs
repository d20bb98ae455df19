namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 临界值所依赖的指标: the critical value applies while that indicator's value lies in [DependMinValue, DependMaxValue)
    /// </summary>
    public class QunGuiValueDependInfo
    {
        public QunGuiValueDependInfo(int DependRefID, WFPGuiBaseInfo DependGuiInfo, double DependMinValue, double DependMaxValue)
        {
            this.DependRefID = DependRefID;
            this.DependGuiInfo = DependGuiInfo;
            this.DependMinValue = DependMinValue;
            this.DependMaxValue = DependMaxValue;
        }

        /// <summary>
        /// 依赖记录编号, the key of the depended indicator's value when a threshold is checked
        /// </summary>
        public int DependRefID { get; private set; }
        public WFPGuiBaseInfo DependGuiInfo { get; private set; }
        public double DependMinValue { get; private set; }
        public double DependMaxValue { get; private set; }
    }
}
