/*
 * Picks out which indicators are dynamic ones, computed by a fixed function, and decides whether
 * their siren details are published. An indicator counts as dynamic when its process type is
 * DestineFunc and its function name matches one of five known names, ignoring case. The result
 * maps GuiID to the indicator kind, and the first entry wins on duplicate IDs.
 * IsSirenResultNeedRelease then withholds a detail whose indicator is in that map and whose
 * destination value lies within 1e-5 of zero.
 */
using System;
using System.Collections.Generic;
using IXVOTEC.MSRP.MetadataLib;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 京矿式动态指标: the indicators computed by DestineFuncInterface from the monitoring system's values
    /// </summary>
    public static class WFPDynamicGuiProcess
    {
        /// <summary>
        /// Keyed without regard to case, so "getwavecrestvalue" still maps to WaveCrest.
        /// </summary>
        private static readonly Dictionary<string, EnumKJDynamicGui> CDynamicGuiFuncName =
            new Dictionary<string, EnumKJDynamicGui>(StringComparer.OrdinalIgnoreCase)
            {
                { "GetWaveCrestValue", EnumKJDynamicGui.WaveCrest },
                { "GetWaveWidthValue", EnumKJDynamicGui.WaveWidth },
                { "GetWorkFaceKVValue", EnumKJDynamicGui.Gas },
                { "GetWorkFaceV30Value", EnumKJDynamicGui.V30 },
                { "GetWorkFaceV60Value", EnumKJDynamicGui.V60 }
            };

        /// <summary>
        /// 编目中所有的动态指标, by GuiID
        /// </summary>
        public static SortedList<int, EnumKJDynamicGui> GetAllKJDynamicGuiID()
        {
            return GetWorkFaceUsedDynamicGui(WFPGuiBaseInfo.GetAllGuiInfo());
        }

        /// <summary>
        /// 指标集合中的动态指标, by GuiID
        /// </summary>
        public static SortedList<int, EnumKJDynamicGui> GetWorkFaceUsedDynamicGui(List<WFPGuiBaseInfo> AllGuiInfo)
        {
            SortedList<int, EnumKJDynamicGui> DynamicGuiList = new SortedList<int, EnumKJDynamicGui>();
            foreach (WFPGuiBaseInfo GuiInfo in AllGuiInfo)
            {
                EnumKJDynamicGui DynamicGui;
                if (GuiInfo.GuiProcessType == EnumGuiProcessType.DestineFunc && !string.IsNullOrEmpty(GuiInfo.DestineFuncName) &&
                    CDynamicGuiFuncName.TryGetValue(GuiInfo.DestineFuncName, out DynamicGui) && !DynamicGuiList.ContainsKey(GuiInfo.GuiID))
                    DynamicGuiList.Add(GuiInfo.GuiID, DynamicGui);
            }
            return DynamicGuiList;
        }

        /// <summary>
        /// 预警明细是否发布: not when it belongs to a dynamic indicator that has no value (stored as 0)
        /// </summary>
        public static bool IsSirenResultNeedRelease(SortedList<int, EnumKJDynamicGui> UsedDynamicGui, WFPResultDetailInfo ResultDetailInfo)
        {
            // For example, a dynamic indicator with GuiDestValue 0.000001 is withheld, while one
            // with 0.5, or any non-dynamic indicator, is published.
            return !(UsedDynamicGui.ContainsKey(ResultDetailInfo.GuiID) && Math.Abs(ResultDetailInfo.GuiDestValue) < 1.0E-5);
        }
    }
}
