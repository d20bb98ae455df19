/*
 * Keeps one shared configuration whose spatial database connection string is read once from an
 * environment variable when the type initializes; the host may overwrite it afterwards.
 */
using System;

namespace IXVOTEC.MSRP.SystemConfig
{
    /// <summary>
    /// MSRP基础配置
    /// </summary>
    public class MSRPBaseConfig
    {
        /// <summary>
        /// 连接串默认取自的环境变量
        /// </summary>
        public const string CSdeDBConnStringEnvName = "MSRPSdeDBConnString";

        private static readonly MSRPBaseConfig m_Instance = new MSRPBaseConfig();

        private MSRPBaseConfig()
        {
            // Yields null when the variable is unset, until the host assigns a value.
            MSRPSdeDBConnString = Environment.GetEnvironmentVariable(CSdeDBConnStringEnvName);
        }

        public static MSRPBaseConfig Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// 空间数据库连接串，宿主可以设置
        /// </summary>
        public string MSRPSdeDBConnString { get; set; }
    }
}
