/*
 * Holds a work face's code, name, type and coal seam code as plain settable properties filled by
 * the host.
 */
namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 工作面基本信息, 由宿主提供
    /// </summary>
    public class WorkFaceBaseInfo
    {
        public string WorkFaceCode { get; set; }
        public string WorkFaceName { get; set; }
        public EnumWorkFaceType WorkFaceType { get; set; }
        public string ToCoalSeamCode { get; set; }
    }
}
