/*
 * Loads a coal face's seam code and goaf feature OID from the LCoalFace table at construction. The
 * values stay "" and -1 when no row matches.
 */
using System;
using System.Data;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 采煤工作面信息
    /// </summary>
    public class WFPCoalFaceInfo
    {
        public WFPCoalFaceInfo(string CoalFaceCode)
        {
            ToCoalSeamCode = "";
            GolfFeatureOID = -1;
            // A null code is searched as "". When several rows match, only the first one is read.
            DataTable dt = MSRPDBHelper.Query("SELECT ToCoalSeamCode, GolfFeatureOID FROM " + ZipClassName.GetLayerFullName(EnumLayerName.LCoalFace) +
                " WHERE CoalFaceID=@CoalFaceID", "@CoalFaceID", CoalFaceCode ?? "");
            if (dt.Rows.Count == 0) return;
            ToCoalSeamCode = dt.Rows[0]["ToCoalSeamCode"].ToString();
            // A NULL OID keeps -1; the cast expects the column to hold a 32-bit integer.
            if (dt.Rows[0]["GolfFeatureOID"] != DBNull.Value) GolfFeatureOID = (int)dt.Rows[0]["GolfFeatureOID"];
        }

        /// <summary>
        /// 所在煤层编码, "" when unknown
        /// </summary>
        public string ToCoalSeamCode { get; private set; }

        /// <summary>
        /// 采空区面要素的OBJECTID, -1 when none
        /// </summary>
        public int GolfFeatureOID { get; private set; }
    }
}
