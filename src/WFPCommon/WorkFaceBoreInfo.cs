/*
 * Lists the bores registered in the prewarning table for one face, advance log and warning step,
 * as distinct IDs in ascending order.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 工作面预警钻孔
    /// </summary>
    public static class WorkFaceBoreInfo
    {
        /// <summary>
        /// 预警表中登记的该工作面、该推进日志、该预警步骤的钻孔
        /// </summary>
        public static List<int> GetAllValidBoreInfo(string WorkFaceCode, int WorkLogID, EnumPrewarningStepType StepType)
        {
            // The step is matched by its integer value in BoreUseType, and a null face code is
            // searched as "". When nothing matches, the result is an empty list.
            DataTable dt = MSRPDBHelper.Query("SELECT DISTINCT BoreID FROM " + ZipClassName.GetLayerFullName(EnumLayerName.TblPrewarningInfo) +
                " WHERE FaceID=@FaceID AND OperationLogID=@OperationLogID AND BoreUseType=@BoreUseType ORDER BY BoreID",
                "@FaceID", WorkFaceCode ?? "", "@OperationLogID", WorkLogID, "@BoreUseType", (int)StepType);
            return dt.Rows.Cast<DataRow>().Select(row => (int)row["BoreID"]).ToList();
        }
    }
}
