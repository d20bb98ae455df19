using System.Collections.Generic;
using System.Linq;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 工作面实时监测数据: the host adds each sensor's reading once a minute; the last CKeepCount are kept
    /// </summary>
    public class WFPFaceSensorInfo<TSensorType>
    {
        /// <summary>
        /// 保留的读数个数(30分钟)
        /// </summary>
        public const int CKeepCount = 30;

        /// <summary>
        /// 无读数
        /// </summary>
        public const double CNoValue = 32767;

        private readonly Dictionary<TSensorType, List<double>> m_SensorValues = new Dictionary<TSensorType, List<double>>();

        public void AddSensorValue(TSensorType SensorType, double SensorValue)
        {
            List<double> Values;
            if (!m_SensorValues.TryGetValue(SensorType, out Values)) m_SensorValues.Add(SensorType, Values = new List<double>());
            Values.Add(SensorValue);
            if (Values.Count > CKeepCount) Values.RemoveAt(0);
        }

        /// <summary>
        /// 最近一次读数, 32767 when none
        /// </summary>
        public double GetLatelySensorValue(TSensorType SensorType)
        {
            List<double> Values;
            return m_SensorValues.TryGetValue(SensorType, out Values) && Values.Count > 0 ? Values[Values.Count - 1] : CNoValue;
        }

        /// <summary>
        /// 保留读数中的最小值及读数个数, 32767 when none
        /// </summary>
        public double GetMinSensorValue(TSensorType SensorType, ref int RecordCount)
        {
            List<double> Values;
            RecordCount = m_SensorValues.TryGetValue(SensorType, out Values) ? Values.Count : 0;
            return RecordCount > 0 ? Values.Min() : CNoValue;
        }
    }
}
