namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 采煤工作面实时监测数据
    /// </summary>
    public class WFPCoalFaceSensorInfo : WFPFaceSensorInfo<EnumCoalFaceSensorType>
    {
    }
}
