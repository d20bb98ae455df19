/*
 * Builds layer and table names from the enums and lists the current mine's coal seams, using mine
 * and group codes set by the host. A name is the enum member's text, optionally followed by a coal
 * seam code and a geometry suffix, all joined by underscores.
 */
using System.Data;
using System.Linq;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// 图层及数据表名称
    /// </summary>
    public static class ZipClassName
    {
        /// <summary>
        /// 几何类型在名称中的写法, 按EnumGeometryType的值
        /// </summary>
        private static readonly string[] CGeometryTypeName = { "Point", "Polyline", "Polygon", "Raster" };

        /// <summary>
        /// 当前矿井编码, 由宿主设置
        /// </summary>
        public static string MineCode { get; set; }

        /// <summary>
        /// 当前集团编码, 由宿主设置
        /// </summary>
        public static string GroupCode { get; set; }

        /// <summary>
        /// 当前矿井的所有煤层
        /// </summary>
        public static CoalSeamInfo[] CurMineCoalSeamInfo
        {
            get
            {
                // Runs a fresh query on every read, ordered by seam code; a null mine code is
                // searched as "".
                DataTable dt = MSRPDBHelper.Query("SELECT CoalSeamCode FROM CoalSeam WHERE MineCode=@MineCode ORDER BY CoalSeamCode",
                    "@MineCode", MineCode ?? "");
                return dt.Rows.Cast<DataRow>().Select(row => new CoalSeamInfo(row["CoalSeamCode"].ToString())).ToArray();
            }
        }

        /// <summary>
        /// 数据表或图层的名称, e.g. "TblWFPGuiData"
        /// </summary>
        public static string GetLayerFullName(EnumLayerName LayerName)
        {
            // Returns only the member's text, with no mine or seam part.
            return LayerName.ToString();
        }

        /// <summary>
        /// 图层的名称, e.g. "LRoadWay_Polyline"
        /// </summary>
        public static string GetLayerFullName(EnumLayerName LayerName, EnumGeometryType GeometryType)
        {
            // The suffix array is indexed by the numeric value of EnumGeometryType, so its order
            // must follow that enum; RasorLayer (3) gives "Raster", and LCoalFace with
            // enumGeometryPolygon gives "LCoalFace_Polygon".
            return LayerName + "_" + CGeometryTypeName[(int)GeometryType];
        }

        /// <summary>
        /// 煤层图层的名称, e.g. "LGoafTunnel_M3_Polygon"
        /// </summary>
        public static string GetLayerFullName(EnumLayerName LayerName, string CoalSeamCode, EnumGeometryType GeometryType)
        {
            // The seam code is inserted as given, so a null code leaves "LGoafTunnel__Polygon".
            return LayerName + "_" + CoalSeamCode + "_" + CGeometryTypeName[(int)GeometryType];
        }
    }
}
