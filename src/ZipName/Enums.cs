/*
 * Names the map layers and tables by enum member, whose text ZipClassName uses as the name, and
 * the geometry kinds that select a name suffix.
 */
namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// 图层及数据表
    /// </summary>
    public enum EnumLayerName
    {
        LRoadWay,
        LDoveHeadOperation,
        LCoalFace,
        LSpCoalOperation,
        LCoalTunnelTrajectory,
        LPlanTunnel,
        LOutbTunnelDngArea,
        LGoafTunnel,
        LOffsetAreaBondary,
        LRegionGrid,
        El_Layer_Sensor,
        CoalSeamOriginalElevationGridLayer,
        CoalSeamMiningElevationGridLayer,
        TblWFPGuiData,
        TblBoreGuiData,
        TblBoreDepthGuiData,
        TblPrewarningInfo,
        enumWFPGeneralSheetInfoRO,
        enumWFPPreMasterRO,
        enumWFPPreDetTableRO,
        enumSEAM_HM
    }

    /// <summary>
    /// 图层几何类型
    /// </summary>
    public enum EnumGeometryType
    {
        Point,
        Polyline,
        Polygon,
        RasorLayer,
        /// <summary>
        /// An alias with the same value as Polygon, so both give the "Polygon" suffix and compare
        /// equal.
        /// </summary>
        enumGeometryPolygon = Polygon
    }
}
