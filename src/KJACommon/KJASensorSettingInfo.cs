/*
 * Holds one sensor's settings as set in the monitoring system: its code, address, type, unit and
 * range, plus upper and lower power-off, power-restore and alarm values. It is a plain property
 * bag with no logic, and no check relates one value to another.
 */
namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// 监测监控系统(KJA)中的传感器设置
    /// </summary>
    public class KJASensorSettingInfo
    {
        public string ProSensorCode { get; set; }
        public string ProSensorAddress { get; set; }
        public string ProSensorType { get; set; }
        public string SensorTypeCode { get; set; }
        public string ProSensorUnit { get; set; }
        /// <summary>
        /// 量程
        /// </summary>
        public double ProMaxMeasure { get; set; }
        /// <summary>
        /// 上限断电值
        /// </summary>
        public double ProUpddz { get; set; }
        /// <summary>
        /// 下限断电值
        /// </summary>
        public double ProDownddz { get; set; }
        /// <summary>
        /// 上限复电值
        /// </summary>
        public double ProUpdfz { get; set; }
        /// <summary>
        /// 下限复电值
        /// </summary>
        public double ProDowndfz { get; set; }
        /// <summary>
        /// The four alarm values are stored exactly as given; nothing orders the upper values above
        /// the lower ones.
        /// </summary>
        public double ProUpAlarm { get; set; }
        public double ProUpAlarmNo { get; set; }
        public double ProDownAlarm { get; set; }
        public double ProDownAlarmNo { get; set; }
        public string ProMineCode { get; set; }
    }
}
