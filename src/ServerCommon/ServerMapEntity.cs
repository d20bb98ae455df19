/*
 * Wraps an in-memory map given at construction and finds its layers by name. The layers are
 * scanned in index order, and the first layer whose name matches is returned; null comes back when
 * none matches.
 */
using System;
using ESRI.ArcGIS.Carto;

namespace IXVOTEC.MSRP.ServerCommon
{
    /// <summary>
    /// 服务端矿图实体
    /// </summary>
    public class ServerMapEntity
    {
        private readonly IMap m_MemoryMap;

        public ServerMapEntity(IMap MemoryMap)
        {
            m_MemoryMap = MemoryMap;
        }

        /// <summary>
        /// 内存中的矿图
        /// </summary>
        public IMap MemoryMap
        {
            get { return m_MemoryMap; }
        }

        /// <summary>
        /// 按名称(不区分大小写)查找图层, 找不到时返回null
        /// </summary>
        public static ILayer GetLayerByName(IMap pMap, string LayerName)
        {
            // Matching here is ordinal and ignores case, so "lroadway" finds a layer named
            // "LRoadWay".
            return GetLayerByName(pMap, LayerName, true);
        }

        /// <summary>
        /// 按名称查找图层, 找不到时返回null
        /// </summary>
        public static ILayer GetLayerByName(IMap pMap, string LayerName, bool IgnoreCase)
        {
            StringComparison comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // With duplicate names the layer at the lowest index wins.
            for (int i = 0; i < pMap.LayerCount; i++)
            {
                if (string.Equals(pMap.get_Layer(i).Name, LayerName, comparison)) return pMap.get_Layer(i);
            }
            return null;
        }

        public ILayer GetLayerByName(string LayerName, bool IgnoreCase)
        {
            // Searches the wrapped map with the same first-match rule.
            return GetLayerByName(m_MemoryMap, LayerName, IgnoreCase);
        }
    }
}
