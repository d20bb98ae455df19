using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using System.Data.OleDb;
using Microsoft.Win32;
using ESRI.ArcGIS.Analyst3D;

using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.ServerCommon;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// 工作面预警
    /// </summary>
    public static class PrewarningManager
    {
        #region 公共变量
        /// <summary>
        /// 程序集标题
        /// </summary>
        public static string AssemblyCaption = "工作面预警";
        #endregion
    }
}
