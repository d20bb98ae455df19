/*
 * Runs parameterized SQL against the database named by MSRPBaseConfig's current connection string.
 * Each call opens its own connection and disposes of it on return. Query fills and returns a
 * DataTable, and Execute returns the affected row count.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace IXVOTEC.MSRP.SystemConfig
{
    /// <summary>
    /// 以参数方式访问MSRP数据库; the values follow their names in pairs: "@Name", value, ...
    /// </summary>
    internal static class MSRPDBHelper
    {
        internal static DataTable Query(string strSql, params object[] NamesAndValues)
        {
            // The connection string is read at each call, so a change made by the host applies
            // from the next query.
            using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
            {
                conn.Open();
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                AddParameters(da.SelectCommand, NamesAndValues);
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        internal static int Execute(string strSql, params object[] NamesAndValues)
        {
            using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(strSql, conn);
                AddParameters(cmd, NamesAndValues);
                return cmd.ExecuteNonQuery();
            }
        }

        private static void AddParameters(SqlCommand cmd, object[] NamesAndValues)
        {
            // Steps by two, with element i as the parameter name and i+1 as its value; a null
            // value becomes DBNull. For example ("@Id", 5, "@Name", null) adds @Id=5 and
            // @Name=NULL.
            for (int i = 0; i < NamesAndValues.Length; i += 2)
                cmd.Parameters.AddWithValue((string)NamesAndValues[i], NamesAndValues[i + 1] ?? DBNull.Value);
        }
    }
}
