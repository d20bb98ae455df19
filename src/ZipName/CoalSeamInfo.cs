/*
 * Holds one coal seam's code, fixed at construction; ZipClassName builds these for the current
 * mine.
 */
namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// 煤层信息
    /// </summary>
    public class CoalSeamInfo
    {
        public CoalSeamInfo(string CoalSeamCode)
        {
            this.CoalSeamCode = CoalSeamCode;
        }

        public string CoalSeamCode { get; private set; }
    }
}
