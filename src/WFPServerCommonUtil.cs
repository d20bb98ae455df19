/*
 * Builds the full path of an executable by reading a machine-level environment variable for the
 * install directory, adding a trailing backslash if it lacks one, and appending the executable
 * name.
 */
using System;

namespace IXVOTEC.MSRP.WFPServer
{
    class WFPServerCommonUtil
    {
        const string CMSRPEnvPathName = "MSRPInstallPath";
        
        internal const string CEWSAppName = "AutoSnatchMap.exe";


        /// <summary>
        /// 获取MSRP客户端安装路径
        /// </summary>
        internal static string GetMSRPClientInstallPath()
        {
            string sMSRPClientInstallPath = Environment.GetEnvironmentVariable(CMSRPEnvPathName, EnvironmentVariableTarget.Machine);

            if (!string.IsNullOrEmpty(sMSRPClientInstallPath))
            {
                // Adds the backslash only when it is missing, so "C:\MSRP" becomes "C:\MSRP\" and
                // concatenating the file name forms a valid path.
                if (sMSRPClientInstallPath.Substring(sMSRPClientInstallPath.Length - 1, 1) != @"\")
                    sMSRPClientInstallPath += @"\";
            }

            return sMSRPClientInstallPath;
        }

        //获取EWS自动截图的安装目录
        internal static string GetEWSFullPathName()
        {
            string sMSRPClientInstallPath = GetMSRPClientInstallPath();
            // If the variable is unset, the null or empty result concatenates as empty, leaving
            // only "AutoSnatchMap.exe".
            string sEWSFullAppName = sMSRPClientInstallPath + CEWSAppName;
            return sEWSFullAppName;
        }
    }
}
