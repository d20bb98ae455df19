/*
 * Reads the login ID and name of the administrator with the lowest UserID from MSRPUser.
 */
using System;
using System.Data;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 用户基本信息
    /// </summary>
    public struct UserBaseInfo
    {
        public string UserLoginID { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// 第一个管理员(编号最小者); with none, or on failure, an empty one and ErrMsg says why
        /// </summary>
        public static UserBaseInfo GetFirstAdminUserBaseInfo(ref string ErrMsg)
        {
            UserBaseInfo UserInfo = new UserBaseInfo();
            // ErrMsg is written only when no administrator exists or the query throws; on success
            // it keeps whatever the caller passed in.
            try
            {
                DataTable dt = MSRPDBHelper.Query("SELECT UserLoginID, UserName FROM MSRPUser WHERE IsAdmin=1 ORDER BY UserID");
                if (dt.Rows.Count == 0)
                {
                    ErrMsg = "没有管理员用户";
                    return UserInfo;
                }
                // The first row has the lowest UserID because of the ORDER BY.
                UserInfo.UserLoginID = dt.Rows[0]["UserLoginID"].ToString();
                UserInfo.UserName = dt.Rows[0]["UserName"].ToString();
            }
            catch (Exception ex)
            {
                // On an exception the struct is still returned, so callers must check ErrMsg
                // rather than rely on empty fields.
                ErrMsg = ex.Message;
            }
            return UserInfo;
        }
    }
}
