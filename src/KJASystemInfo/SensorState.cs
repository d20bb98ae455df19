/*
 * The two states a monitored sensor can have: Disable (0) or Enable (1).
 */
namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// 监测监控系统中的传感器状态
    /// </summary>
    public enum SensorState
    {
        Disable,
        Enable
    }
}
