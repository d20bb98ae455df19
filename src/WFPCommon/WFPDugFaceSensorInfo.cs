namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 掘进工作面实时监测数据
    /// </summary>
    public class WFPDugFaceSensorInfo : WFPFaceSensorInfo<EnumDugFaceSensorType>
    {
    }
}
