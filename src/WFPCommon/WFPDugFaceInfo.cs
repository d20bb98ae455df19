/*
 * Loads the OBJECTID of the tunnel a dug face is driven in from WFPDugFace at construction;
 * ConstructTunnID stays -1 when no row matches or the value is NULL.
 */
using System;
using System.Data;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 掘进工作面信息
    /// </summary>
    public class WFPDugFaceInfo
    {
        public WFPDugFaceInfo(string DugFaceCode)
        {
            ConstructTunnID = -1;
            // A null code is searched as "".
            DataTable dt = MSRPDBHelper.Query("SELECT ConstructTunnID FROM WFPDugFace WHERE DugFaceID=@DugFaceID", "@DugFaceID", DugFaceCode ?? "");
            if (dt.Rows.Count > 0 && dt.Rows[0]["ConstructTunnID"] != DBNull.Value) ConstructTunnID = (int)dt.Rows[0]["ConstructTunnID"];
        }

        /// <summary>
        /// 所在施工巷道(LRoadWay)的OBJECTID, -1 when none is linked
        /// </summary>
        public int ConstructTunnID { get; private set; }
    }
}
