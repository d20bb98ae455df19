/*
 * Grades the warning state of one work face from its current indicator values and returns a
 * WFSirenResultInfo. The constructor stores the face, the gui lists and the current data tables,
 * and builds per-gui bound lists that the history checks in DoSiren reuse. DoSiren first runs the
 * return-air methane check, and if that is over the limit it skips every indicator check.
 * Otherwise it walks face rows, borehole rows, borehole dynamic guis, depth rows and depth dynamic
 * guis in that order, raising one shared face grade, collecting detail records and appending
 * warning text. An exception is logged and gives a null result, and the previous result stays in
 * CurSirenResultInfo.
 */
using System;
using System.Collections.Generic;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.SubSystemManager;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// 工作面临时预警
    /// </summary>
    public class WorkFaceSiren
    {
        /// <summary>
        /// 工作面临时预警
        /// </summary>
        /// <param name="CurWorkFaceInfo"></param>
        /// <param name="PrewarningStepType"></param>
        /// <param name="NewestWorkLogID"></param>
        /// <param name="AllGuiInfo"></param>
        /// <param name="AllValidBoreInfo"></param>
        /// <param name="CurWorkFaceGuiDataInfo"></param>
        /// <param name="PrewarningBurstType"></param>
        /// <param name="GuiGatherTime"></param>
        public WorkFaceSiren(WorkFaceBaseInfo CurWorkFaceInfo, EnumPrewarningStepType PrewarningStepType, 
            int NewestWorkLogID,
            List<WFPGuiBaseInfo> AllGuiInfo, List<int> AllValidBoreInfo, WorkFaceGuiDataInfo CurWorkFaceGuiDataInfo,
            EnumWorkFaceAdvanceType PrewarningBurstType, DateTime GuiGatherTime)
        {
            // The constructor only stores its arguments and checks none of them for null. The
            // lists are held by reference, so changes a caller makes to them later are seen by
            // DoSiren.
            m_CurWorkFaceInfo = CurWorkFaceInfo;
            m_CurPrewarningStepType = PrewarningStepType;
            m_NewestWorkLogID = NewestWorkLogID;
            m_AllGuiInfoList = AllGuiInfo;
            m_AllValidBoreInfoList = AllValidBoreInfo;
            m_CurWorkFaceGuiDataInfo = CurWorkFaceGuiDataInfo;
            m_PrewarningBurstType = PrewarningBurstType;
            m_GuiGatherTime = GuiGatherTime;

            // Built once here and indexed by GuiID in the history checks of DoSiren. A null
            // CurWorkFaceInfo throws here because WorkFaceCode is read from it.
            m_AllQunGuiValueInfoDict = QunGuiValueInfo.GetAllQunGuiValueInfo(m_AllGuiInfoList, m_CurWorkFaceInfo.WorkFaceCode);
        }

        #region 字段

        /// <summary>
        /// The initial values on these fields are always overwritten by the constructor, so the
        /// DateTime.Now default and the -1 log ID never reach a result.
        /// </summary>
        private WorkFaceBaseInfo m_CurWorkFaceInfo = null;
        private EnumPrewarningStepType m_CurPrewarningStepType;
        private EnumWorkFaceAdvanceType m_PrewarningBurstType = EnumWorkFaceAdvanceType.要素没有进尺;
        private DateTime m_GuiGatherTime = DateTime.Now;
        private int m_NewestWorkLogID = -1;
        private List<WFPGuiBaseInfo> m_AllGuiInfoList;
        private List<int> m_AllValidBoreInfoList;
        private WorkFaceGuiDataInfo m_CurWorkFaceGuiDataInfo;
        /// <summary>
        /// Null until DoSiren first builds a result. A later call that throws before a new result
        /// is built leaves the previous one here.
        /// </summary>
        private WFSirenResultInfo m_CurSirenResultInfo = null;
        /// <summary>
        /// Bound lists keyed by GuiID, used only by the three-cycle and last-cycle history checks;
        /// the checks on current values fetch a fresh list instead. A GuiID with no entry makes the
        /// indexer throw KeyNotFoundException, which the catch in DoSiren turns into a null result.
        /// </summary>
        private Dictionary<int, List<QunGuiValueInfo>> m_AllQunGuiValueInfoDict;
        #endregion

        #region 方法

        /// <summary>
        /// 执行预警处理
        /// </summary>
        public WFSirenResultInfo DoSiren()
        {
            // Every failure inside, such as a badly typed DataRow column, a missing dictionary key
            // or a repeated dependency key, is logged and gives null, so callers must test the
            // result for null.
            try
            {
                // The face grade starts at 正常 and no step below lowers it. Each step either tests
                // for 正常 first, tests for anything but 字典超限, or sets 字典超限 outright.
                EnumSirenSynGrade workFaceSynGrade = EnumSirenSynGrade.正常;
                List<WFPResultDetailInfo> detailResultInfoList = new List<WFPResultDetailInfo>();
                string workFaceMessage = string.Empty;
                string precuationMessage = string.Empty;
                bool isCH4ValueOver = false;
                // Used only by IsSirenResultNeedRelease to decide whether numeric details join the
                // list. The grade such a detail set is kept even when the detail is left out.
                SortedList<int, EnumKJDynamicGui> gui2Dimension =
                    WFPDynamicGuiProcess.GetWorkFaceUsedDynamicGui(m_AllGuiInfoList);

                // 检查工作面回风瓦斯是否超标
                isCH4ValueOver = DestineFuncInterface.CheckWorkFaceCH4ValueIsOver(m_CurWorkFaceInfo, out workFaceMessage);

                // With methane over the limit every indicator check is skipped, so the result has
                // an empty detail list and carries only the methane message.
                if (!isCH4ValueOver)
                {
                    // 正常常规要素与钻孔要素判别
                    foreach (System.Data.DataRow curRow in m_CurWorkFaceGuiDataInfo.WorkFaceGuiDataTable.Rows)
                    {
                        // The (int) casts unbox the column values, so a GuiID stored as anything
                        // but Int32, or as DBNull, throws InvalidCastException and the whole call
                        // returns null.
                        int guiID = (int)curRow["GuiID"];
                        WFPGuiBaseInfo curGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(guiID);
                        // Rows whose gui is unknown or not marked for direct prewarning add no
                        // detail and leave the grade unchanged.
                        if (curGuiInfo == null || curGuiInfo.IsDirectPrewarning == false)
                            continue;
                        // Only the dest value is graded. The source value is just carried into the
                        // detail record.
                        double sourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(curRow);
                        double destValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(curRow);
                        // NaN values become 0, so a missing dest value falls below the 1e-05
                        // threshold and is graded 正常.
                        if (double.IsNaN(sourceValue))
                            sourceValue = 0;
                        if (double.IsNaN(destValue))
                            destValue = 0;
                        WFPResultDetailInfo guiResultDetailInfo = null;
                        // Numeric guis other than soft-layer thickness come here. A numeric
                        // soft-layer-thickness gui fails this test and falls through to its own
                        // branch below, which grades an overflow only as 临界.
                        if (curGuiInfo.GuiPropertyType == EnumGuiPropertyType.数值 && curGuiInfo.GuiEffectType != EnumGuiEffectType.软分层厚度)
                        {
                            QunGuiInfo qunGuiInfo = curGuiInfo as QunGuiInfo;
                            List<QunGuiValueInfo> qunGuiValueList = QunGuiValueInfo.GetWorkFaceQunGuiValueInfo(m_CurWorkFaceInfo.WorkFaceCode, qunGuiInfo, true);
                            // Maps each DependRefID to the current source value of the gui it
                            // depends on, so that a bound tied to another gui can be checked.
                            // Dictionary.Add throws on a repeated DependRefID, and the call then
                            // ends with null.
                            Dictionary<int, double> qunGuiValueDict = new Dictionary<int, double>();
                            foreach (QunGuiValueInfo qunValueInfo in qunGuiValueList)
                            {
                                if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                {
                                    int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                    int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                    double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                    qunGuiValueDict.Add(dependRefID, dependGuiValue);
                                }
                            }

                            // Values at or below 1e-05, including zero, negatives and former NaN,
                            // skip the range check and are graded 正常.
                            if (destValue > 1e-05)
                            {
                                if (QunGuiValueInfo.CheckQunGuiValueOverflow(qunGuiValueList, destValue, qunGuiValueDict))
                                {
                                    // Here 字典超限 is set outright, so it also replaces a 临界 grade
                                    // that earlier rows set.
                                    workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.字典超限);
                                }
                                else
                                {
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.正常);
                                }
                            }
                            else 
                            {
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.正常);
                            }

                            //预测值大于等于临界90% 预警.
                            if (guiResultDetailInfo.SirenSynGrade != EnumSirenSynGrade.字典超限)
                            {
                                // Up to three past dest values are fetched, and each is divided by
                                // 0.9 before its range check, so a past value of 0.45 is tested as
                                // 0.5. The grade stays 临界 only if every value overflows. The first
                                // value that does not overflow, or that is at or below 1e-05 after
                                // scaling, sets 正常 and ends the loop.
                                SortedList<int, double> hisDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, curGuiInfo.GuiID, 3);
                                EnumSirenSynGrade hisSynGrade = EnumSirenSynGrade.临界;
                                foreach (double item in hisDestValue.Values)
                                {
                                    double criticalDestValue = item / 0.9;
                                    // The bounds come from the constructor's dictionary, but the
                                    // dependency values are still the current cycle's source
                                    // values, not those of the past cycle being tested.
                                    List<QunGuiValueInfo> tempQunGuiValueList = m_AllQunGuiValueInfoDict[curGuiInfo.GuiID];
                                    Dictionary<int, double> tempDict = new Dictionary<int, double>();
                                    foreach (QunGuiValueInfo qunValueInfo in tempQunGuiValueList)
                                    {
                                        if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                        {
                                            int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                            int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                            double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                            tempDict.Add(dependRefID, dependGuiValue);
                                        }
                                    }
                                    if (criticalDestValue > 1e-05)
                                    {
                                        bool isOverflow = QunGuiValueInfo.CheckQunGuiValueOverflow(tempQunGuiValueList, criticalDestValue, tempDict);
                                        if (!isOverflow)
                                        {
                                            hisSynGrade = EnumSirenSynGrade.正常;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        hisSynGrade = EnumSirenSynGrade.正常;
                                        break;
                                    }
                                }
                                // A short history leaves hisSynGrade at 临界 for lack of a value under 90%,
                                // so the count test is what stops a face with fewer than three past
                                // cycles from warning, as the borehole check does.
                                if (hisDestValue.Count == 3 && hisSynGrade == EnumSirenSynGrade.临界)
                                {
                                    // Raises the face grade only from 正常, so a 字典超限 from an
                                    // earlier row is kept.
                                    if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                        workFaceSynGrade = EnumSirenSynGrade.临界;
                                    // Replaces the 正常 detail built above with a 临界 one for the
                                    // same values.
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.临界);
                                    precuationMessage += "\"" + curGuiInfo.GuiChName + "\"值连续三个循环超过临界值的90%,";
                                }
                            }

                            // This last-cycle check runs even when the three-cycle check above
                            // already set 临界. It replaces the detail record, adds a second
                            // message and raises the face grade from 正常, as that check does.
                            if (guiResultDetailInfo.SirenSynGrade != EnumSirenSynGrade.字典超限)
                            {
                                // Only one past value is requested. Values[0] is the entry with
                                // the lowest key in the SortedList.
                                SortedList<int, double> hisDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, curGuiInfo.GuiID, 1);
                                if (hisDestValue.Count > 0)
                                {
                                    EnumSirenSynGrade hisSynGrade = EnumSirenSynGrade.临界;
                                    // A past value of 0.9, for example, is tested as 1.0.
                                    double criticalDestValue = hisDestValue.Values[0] / 0.9;
                                    List<QunGuiValueInfo> tempQunGuiValueList = m_AllQunGuiValueInfoDict[curGuiInfo.GuiID];
                                    Dictionary<int, double> tempDict = new Dictionary<int, double>();
                                    foreach (QunGuiValueInfo qunValueInfo in tempQunGuiValueList)
                                    {
                                        if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                        {
                                            int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                            int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                            double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                            tempDict.Add(dependRefID, dependGuiValue);
                                        }
                                    }
                                    if (criticalDestValue > 1e-05)
                                    {
                                        // Here one past value that overflows after scaling is
                                        // enough for 临界, where the check above needs all three.
                                        bool isOverflow = QunGuiValueInfo.CheckQunGuiValueOverflow(tempQunGuiValueList, criticalDestValue, tempDict);
                                        if (isOverflow)
                                            hisSynGrade = EnumSirenSynGrade.临界;
                                        else hisSynGrade = EnumSirenSynGrade.正常;

                                        //上一循环超标.
                                        if (hisSynGrade == EnumSirenSynGrade.临界)
                                        {
                                            if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                                workFaceSynGrade = EnumSirenSynGrade.临界;
                                            guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.临界);
                                            precuationMessage += "\"" + curGuiInfo.GuiChName + "\"指标值上个预测循环超标,";
                                        }
                                    }
                                    else hisSynGrade = EnumSirenSynGrade.正常;
                                }
                            }

                            // Details from this numeric branch and from the numeric borehole and
                            // depth branches pass through the release filter. The other branches
                            // add their details directly.
                            if (WFPDynamicGuiProcess.IsSirenResultNeedRelease(gui2Dimension, guiResultDetailInfo))
                                detailResultInfoList.Add(guiResultDetailInfo);
                        }

                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.地质构造带)
                        {
                            // Convert.ToInt32 rounds to the nearest integer with ties to even, so
                            // 1.5 and 2.5 both count as 2 and 0.5 counts as 0. A value of 2 sets
                            // 字典超限 outright, while 1 raises the grade only from 正常.
                            if (Convert.ToInt32(destValue) == 2)
                            {
                                workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.字典超限);
                            }
                            else if (Convert.ToInt32(destValue) == 1)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.临界;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.临界);
                            }
                            // guiResultDetailInfo is null when the value is neither 1 nor 2, and
                            // then nothing is added.
                            if (guiResultDetailInfo != null) detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.初始煤岩温差 || curGuiInfo.GuiEffectType == EnumGuiEffectType.开采范围受断层带影响)
                        {
                            // Either value 1 or 2 raises the face grade to 字典超限 but stores the
                            // detail as 临界, so the face grade and the detail grade differ here.
                            // With any other value the detail stays null and nothing is added to
                            // the list.
                            if (Convert.ToInt32(destValue) == 2 || Convert.ToInt32(destValue) == 1)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.临界);
                            }
                            if (guiResultDetailInfo != null) detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.软分层厚度)
                        {
                            // Soft-layer thickness uses the same range check as the numeric guis.
                            // An overflow is graded only 临界, there are no history checks, and the
                            // detail is added without the release filter.
                            QunGuiInfo qunGuiInfo = curGuiInfo as QunGuiInfo;
                            List<QunGuiValueInfo> qunGuiValueList = QunGuiValueInfo.GetWorkFaceQunGuiValueInfo(m_CurWorkFaceInfo.WorkFaceCode, qunGuiInfo, true);
                            Dictionary<int, double> qunGuiValueDict = new Dictionary<int, double>();
                            foreach (QunGuiValueInfo qunValueInfo in qunGuiValueList)
                            {
                                if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                {
                                    int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                    int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                    double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                    qunGuiValueDict.Add(dependRefID, dependGuiValue);
                                }
                            }
                            if (destValue > 1e-05)
                            {
                                if (QunGuiValueInfo.CheckQunGuiValueOverflow(qunGuiValueList, destValue, qunGuiValueDict))
                                {
                                    if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                        workFaceSynGrade = EnumSirenSynGrade.临界;
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.临界);
                                }
                                else
                                {
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.正常);
                                }
                            }
                            else
                            {
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.正常);
                            }

                            detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.其他八种影响因素中的一种)
                        {
                            // Convert.ToBoolean treats any nonzero value as true, so 1 or 0.3 both
                            // give a 临界 detail. This branch never changes the face grade, so such
                            // a warning appears only in the details.
                            if (Convert.ToBoolean(destValue))
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.临界);
                            else
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, sourceValue, destValue, EnumSirenSynGrade.正常);
                            detailResultInfoList.Add(guiResultDetailInfo);
                        }
                    }

                    // 钻孔要素
                    foreach (System.Data.DataRow boreRow in m_CurWorkFaceGuiDataInfo.BoreGuiDataTable.Rows)
                    {
                        // Borehole rows repeat the face-row rules with the bore ID on each detail.
                        // The numeric branch has no history checks and no soft-layer exclusion,
                        // and only face rows handle soft-layer thickness as its own type and the
                        // 其他八种影响因素中的一种 type.
                        WFPResultDetailInfo guiResultDetailInfo = null;
                        int guiID = (int)boreRow["GuiID"];
                        WFPGuiBaseInfo curGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(guiID);
                        // BoreID is unboxed before the skip test, so a badly typed column fails
                        // the call even for a row that would be skipped.
                        int boreID = (int)boreRow["BoreID"];
                        if (curGuiInfo == null || curGuiInfo.IsDirectPrewarning == false)
                            continue;
                        double sourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(boreRow);
                        double destValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(boreRow);
                        if (double.IsNaN(sourceValue))
                            sourceValue = 0;
                        if (double.IsNaN(destValue))
                            destValue = 0;
                        if (curGuiInfo.GuiPropertyType == EnumGuiPropertyType.数值)
                        {
                            QunGuiInfo qunGuiInfo = curGuiInfo as QunGuiInfo;
                            List<QunGuiValueInfo> qunGuiValueList = QunGuiValueInfo.GetWorkFaceQunGuiValueInfo(m_CurWorkFaceInfo.WorkFaceCode, qunGuiInfo, true);
                            Dictionary<int, double> qunGuiValueDict = new Dictionary<int, double>();
                            foreach (QunGuiValueInfo qunValueInfo in qunGuiValueList)
                            {
                                if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                {
                                    int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                    int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                    double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                    qunGuiValueDict.Add(dependRefID, dependGuiValue);
                                }
                            }

                            if (destValue > 1e-05)
                            {
                                if (QunGuiValueInfo.CheckQunGuiValueOverflow(qunGuiValueList, destValue, qunGuiValueDict))
                                {
                                    // Unlike the face rows, an overflow here raises the face grade
                                    // only from 正常. A face already at 临界 therefore stays 临界 while
                                    // this detail records 字典超限.
                                    if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                        workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, sourceValue, destValue, EnumSirenSynGrade.字典超限);
                                }
                                else
                                {
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, sourceValue, destValue, EnumSirenSynGrade.正常);
                                }
                            }
                            else
                            {
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, sourceValue, destValue, EnumSirenSynGrade.正常);
                            }
                            if (WFPDynamicGuiProcess.IsSirenResultNeedRelease(gui2Dimension, guiResultDetailInfo))
                                detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.地质构造带)
                        {
                            if (Convert.ToInt32(destValue) == 2)
                            {
                                // A value of 2 sets 字典超限 outright, as on the face rows.
                                workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, sourceValue, destValue, EnumSirenSynGrade.字典超限);
                            }
                            else if (Convert.ToInt32(destValue) == 1)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.临界;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, sourceValue, destValue, EnumSirenSynGrade.临界);
                            }
                            if (guiResultDetailInfo != null) detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.初始煤岩温差 || curGuiInfo.GuiEffectType == EnumGuiEffectType.开采范围受断层带影响)
                        {
                            // The temperature-difference and fault-zone rules match the face rows:
                            // face grade 字典超限, detail 临界, and no detail for other values.
                            if (Convert.ToInt32(destValue) == 2 || Convert.ToInt32(destValue) == 1)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, sourceValue, destValue, EnumSirenSynGrade.临界);
                            }
                            if (guiResultDetailInfo != null) detailResultInfoList.Add(guiResultDetailInfo);
                        }
                    }
                    #region 处理钻孔动态要素
                    // Runs the history checks once per gui listed under the 钻孔 dimension, not once
                    // per bore. These checks add no detail records; they only raise the grade and
                    // append messages.
                    foreach (int guiID in m_CurWorkFaceGuiDataInfo.GuiIDBydimensionList[EnumGuiDimensionType.钻孔])
                    {
                        bool existGuiIDInResult = false;
                        // A gui that already has any 字典超限 detail, from face or borehole rows, is
                        // skipped. The scan does not stop at the first match, but the outcome is
                        // the same.
                        foreach (WFPResultDetailInfo detailResult in detailResultInfoList)
                        {
                            if (detailResult.GuiID == guiID && detailResult.SirenSynGrade == EnumSirenSynGrade.字典超限)
                                existGuiIDInResult = true;
                        }
                        if (existGuiIDInResult)
                            continue;
                        WFPGuiBaseInfo curGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(guiID);
                        // Unlike the row loops, no IsDirectPrewarning test is made here. Only guis
                        // of the 钻孔方向角 type are checked, and guis of any other type are passed
                        // over.
                        if (curGuiInfo.GuiEffectType == EnumGuiEffectType.钻孔方向角)
                        {
                            Dictionary<int, double> qunGuiValueDict = null;
                            // Follows the same three-cycle rule as the face rows: every past value
                            // divided by 0.9 must overflow for the grade to stay 临界.
                            SortedList<int, double> hisDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, curGuiInfo.GuiID, 3);
                            EnumSirenSynGrade hisSynGrade = EnumSirenSynGrade.临界;
                            foreach (double item in hisDestValue.Values)
                            {
                                double criticalDestValue = item / 0.9;
                                List<QunGuiValueInfo> tempQunGuiValueList = m_AllQunGuiValueInfoDict[curGuiInfo.GuiID];
                                qunGuiValueDict = new Dictionary<int, double>();
                                foreach (QunGuiValueInfo qunValueInfo in tempQunGuiValueList)
                                {
                                    if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                    {
                                        int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                        int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                        double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                        qunGuiValueDict.Add(dependRefID, dependGuiValue);
                                    }
                                }
                                if (criticalDestValue > 1e-05)
                                {
                                    bool isOverflow = QunGuiValueInfo.CheckQunGuiValueOverflow(tempQunGuiValueList, criticalDestValue, qunGuiValueDict);
                                    if (!isOverflow)
                                    {
                                        hisSynGrade = EnumSirenSynGrade.正常;
                                        break;
                                    }
                                }
                                else
                                {
                                    hisSynGrade = EnumSirenSynGrade.正常;
                                    break;
                                }
                            }
                            // Boreholes need exactly three history cycles, not just any. With
                            // fewer cycles, hisSynGrade is forced to 正常 so the last-cycle check below still
                            // runs.
                            if (hisDestValue.Count == 3 && hisSynGrade == EnumSirenSynGrade.临界)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.临界;
                                precuationMessage += "\"" + curGuiInfo.GuiChName + "\"值连续三个循环超过临界值的90%,";
                            }
                            else hisSynGrade = EnumSirenSynGrade.正常;

                            if (hisSynGrade != EnumSirenSynGrade.临界)
                            {
                                // Runs only when the three-cycle check did not fire, so a borehole
                                // gui gets at most one of the two messages. On face rows both
                                // messages can be added.
                                SortedList<int, double> curBoreRoundHisDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, curGuiInfo.GuiID, 1);
                                if (curBoreRoundHisDestValue.Count > 0)
                                {
                                    // Treated as 临界 until the range check, or a scaled past value
                                    // at or below 1e-05, sets it back to 正常.
                                    hisSynGrade = EnumSirenSynGrade.临界;
                                    double criticalDestValue = curBoreRoundHisDestValue.Values[0] / 0.9;
                                    List<QunGuiValueInfo> tempQunGuiValueList = m_AllQunGuiValueInfoDict[curGuiInfo.GuiID];
                                    Dictionary<int, double> tempDict = new Dictionary<int, double>();
                                    foreach (QunGuiValueInfo qunValueInfo in tempQunGuiValueList)
                                    {
                                        if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                        {
                                            int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                            int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                            double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                            tempDict.Add(dependRefID, dependGuiValue);
                                        }
                                    }
                                    if (criticalDestValue > 1e-05)
                                    {
                                        bool isOverflow = QunGuiValueInfo.CheckQunGuiValueOverflow(tempQunGuiValueList, criticalDestValue, tempDict);
                                        if (!isOverflow)
                                            hisSynGrade = EnumSirenSynGrade.正常;
                                    }
                                    else hisSynGrade = EnumSirenSynGrade.正常;
                                    if (hisSynGrade == EnumSirenSynGrade.临界)
                                    {
                                        // Testing against 字典超限 has the same effect as the 正常 test
                                        // used elsewhere, because only 正常, 临界 and 字典超限 can be set
                                        // at this point.
                                        if (workFaceSynGrade != EnumSirenSynGrade.字典超限)
                                            workFaceSynGrade = EnumSirenSynGrade.临界;
                                        precuationMessage += "\"" + curGuiInfo.GuiChName + "\"指标值上个预测循环超标,";
                                    }
                                }

                            }
                        }
                    }
                    #endregion
                    #region 钻孔深度
                    // Depth rows follow the borehole-row rules with the depth added to each
                    // detail. Of the two fault-type rules only 开采范围受断层带影响 is handled here, so a
                    // non-numeric 初始煤岩温差 depth row adds nothing.
                    foreach (System.Data.DataRow boreRow in m_CurWorkFaceGuiDataInfo.BoreDepthGuiDataTable.Rows)
                    {
                        WFPResultDetailInfo guiResultDetailInfo = null;
                        int guiID = (int)boreRow["GuiID"];
                        WFPGuiBaseInfo curGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(guiID);
                        if (curGuiInfo == null || curGuiInfo.IsDirectPrewarning == false)
                            continue;
                        int boreID = (int)boreRow["BoreID"];
                        // Depth is unboxed as int too, so its column must hold Int32 values.
                        int depth = (int)boreRow["Depth"];
                        double sourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(boreRow);
                        double destValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(boreRow);
                        if (double.IsNaN(sourceValue))
                            sourceValue = 0;
                        if (double.IsNaN(destValue))
                            destValue = 0;
                        if (curGuiInfo.GuiPropertyType == EnumGuiPropertyType.数值)
                        {
                            QunGuiInfo qunGuiInfo = curGuiInfo as QunGuiInfo;
                            List<QunGuiValueInfo> qunGuiValueList = QunGuiValueInfo.GetWorkFaceQunGuiValueInfo(m_CurWorkFaceInfo.WorkFaceCode, qunGuiInfo, true);
                            Dictionary<int, double> qunGuiValueDict = new Dictionary<int, double>();
                            foreach (QunGuiValueInfo qunValueInfo in qunGuiValueList)
                            {
                                if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                {
                                    int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                    int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                    double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                    qunGuiValueDict.Add(dependRefID, dependGuiValue);
                                }
                            }

                            if (destValue > 1e-05)
                            {
                                if (QunGuiValueInfo.CheckQunGuiValueOverflow(qunGuiValueList, destValue, qunGuiValueDict))
                                {
                                    if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                        workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, depth, sourceValue, destValue, EnumSirenSynGrade.字典超限);
                                }
                                else
                                {
                                    guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, depth, sourceValue, destValue, EnumSirenSynGrade.正常);
                                }
                            }
                            else
                            {
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, depth, sourceValue, destValue, EnumSirenSynGrade.正常);
                            }
                            if (WFPDynamicGuiProcess.IsSirenResultNeedRelease(gui2Dimension, guiResultDetailInfo))
                                detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.地质构造带)
                        {
                            if (Convert.ToInt32(destValue) == 2)
                            {
                                // A value of 2 sets 字典超限 outright. A value of 1 raises the grade
                                // to 临界 only from 正常.
                                workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, depth, sourceValue, destValue, EnumSirenSynGrade.字典超限);
                            }
                            else if (Convert.ToInt32(destValue) == 1)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.临界;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, depth, sourceValue, destValue, EnumSirenSynGrade.临界);
                            }
                            if (guiResultDetailInfo != null) detailResultInfoList.Add(guiResultDetailInfo);
                        }
                        else if (curGuiInfo.GuiEffectType == EnumGuiEffectType.开采范围受断层带影响)
                        {
                            if (Convert.ToInt32(destValue) == 2 || Convert.ToInt32(destValue) == 1)
                            {
                                // As in the other rows, the face grade becomes 字典超限 while the
                                // detail records 临界.
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.字典超限;
                                guiResultDetailInfo = new WFPResultDetailInfo(guiID, boreID, depth, sourceValue, destValue, EnumSirenSynGrade.临界);
                            }
                            if (guiResultDetailInfo != null) detailResultInfoList.Add(guiResultDetailInfo);
                        }
                    }
                    #region 处理钻孔深度动态要素
                    // Repeats the borehole dynamic check for the guis listed under the 钻孔深度
                    // dimension, with the same skip for a gui that already has a 字典超限 detail.
                    foreach (int guiID in m_CurWorkFaceGuiDataInfo.GuiIDBydimensionList[EnumGuiDimensionType.钻孔深度])
                    {
                        bool existGuiIDInResult = false;
                        foreach (WFPResultDetailInfo detailResult in detailResultInfoList)
                        {
                            if (detailResult.GuiID == guiID && detailResult.SirenSynGrade == EnumSirenSynGrade.字典超限)
                                existGuiIDInResult = true;
                        }
                        if (existGuiIDInResult)
                            continue;
                        WFPGuiBaseInfo curGuiInfo = m_CurWorkFaceGuiDataInfo.GetGuiInfo(guiID);
                        if (curGuiInfo.GuiEffectType == EnumGuiEffectType.钻孔方向角)
                        {
                            Dictionary<int, double> qunGuiValueDict = null;
                            SortedList<int, double> hisDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, curGuiInfo.GuiID, 3);
                            EnumSirenSynGrade hisSynGrade = EnumSirenSynGrade.临界;
                            foreach (double item in hisDestValue.Values)
                            {
                                double criticalDestValue = item / 0.9;
                                List<QunGuiValueInfo> tempQunGuiValueList = m_AllQunGuiValueInfoDict[curGuiInfo.GuiID];
                                qunGuiValueDict = new Dictionary<int, double>();
                                foreach (QunGuiValueInfo qunValueInfo in tempQunGuiValueList)
                                {
                                    if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                    {
                                        int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                        int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                        double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                        qunGuiValueDict.Add(dependRefID, dependGuiValue);
                                    }
                                }
                                if (criticalDestValue > 1e-05)
                                {
                                    bool isOverflow = QunGuiValueInfo.CheckQunGuiValueOverflow(tempQunGuiValueList, criticalDestValue, qunGuiValueDict);
                                    if (!isOverflow)
                                    {
                                        hisSynGrade = EnumSirenSynGrade.正常;
                                        break;
                                    }
                                }
                                else
                                {
                                    hisSynGrade = EnumSirenSynGrade.正常;
                                    break;
                                }
                            }
                            // With fewer than three past values the grade is forced to 正常, so the
                            // last-cycle check below still runs.
                            if (hisDestValue.Count == 3 && hisSynGrade == EnumSirenSynGrade.临界)
                            {
                                if (workFaceSynGrade == EnumSirenSynGrade.正常)
                                    workFaceSynGrade = EnumSirenSynGrade.临界;
                                precuationMessage += "\"" + curGuiInfo.GuiChName + "\"值连续三个循环超过临界值的90%,";
                            }
                            else hisSynGrade = EnumSirenSynGrade.正常;

                            if (hisSynGrade != EnumSirenSynGrade.临界)
                            {
                                SortedList<int, double> curBoreRoundHisDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, curGuiInfo.GuiID, 1);
                                if (curBoreRoundHisDestValue.Count > 0)
                                {
                                    hisSynGrade = EnumSirenSynGrade.临界;
                                    double criticalDestValue = curBoreRoundHisDestValue.Values[0] / 0.9;
                                    List<QunGuiValueInfo> tempQunGuiValueList = m_AllQunGuiValueInfoDict[curGuiInfo.GuiID];
                                    Dictionary<int, double> tempDict = new Dictionary<int, double>();
                                    foreach (QunGuiValueInfo qunValueInfo in tempQunGuiValueList)
                                    {
                                        if (qunValueInfo.IsDependOtherGui && qunValueInfo.ValueDependInfo != null)
                                        {
                                            int dependRefID = qunValueInfo.ValueDependInfo.DependRefID;
                                            int dependGuiID = qunValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                            double dependGuiValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(dependGuiID);
                                            tempDict.Add(dependRefID, dependGuiValue);
                                        }
                                    }
                                    if (criticalDestValue > 1e-05)
                                    {
                                        bool isOverflow = QunGuiValueInfo.CheckQunGuiValueOverflow(tempQunGuiValueList, criticalDestValue, tempDict);
                                        if (!isOverflow)
                                            hisSynGrade = EnumSirenSynGrade.正常;
                                    }
                                    else hisSynGrade = EnumSirenSynGrade.正常;
                                    // Only this depth check also needs a non-empty bound list
                                    // before it warns. A gui with no bounds gives no last-cycle
                                    // message here, whatever the overflow check returns.
                                    if (tempQunGuiValueList.Count > 0 && hisSynGrade == EnumSirenSynGrade.临界)
                                    {
                                        if (workFaceSynGrade != EnumSirenSynGrade.字典超限)
                                            workFaceSynGrade = EnumSirenSynGrade.临界;
                                        precuationMessage += "\"" + curGuiInfo.GuiChName + "\"指标值上个预测循环超标,";
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #endregion
                }

                //特殊处理
                if (isCH4ValueOver)
                {
                    // Reached only when the indicator checks were skipped. The grade and message
                    // therefore come from the methane check alone, and the detail list stays
                    // empty.
                    workFaceSynGrade = EnumSirenSynGrade.回风瓦斯超限;
                    precuationMessage = workFaceMessage;
                }
                // The result time is taken now, while the gathering time is the one passed to the
                // constructor.
                m_CurSirenResultInfo = new WFPCommon.WFSirenResultInfo(m_CurWorkFaceInfo, workFaceSynGrade, m_CurPrewarningStepType, m_NewestWorkLogID, DateTime.Now, m_PrewarningBurstType, m_GuiGatherTime);
                m_CurSirenResultInfo.ResultDetailInfo = detailResultInfoList;
                // Every appended warning ends with a comma, so the last comma is removed; the methane
                // message has none, and an empty message is left as it is.
                if (precuationMessage.EndsWith(","))
                    precuationMessage = precuationMessage.Substring(0, precuationMessage.Length - 1);
                m_CurSirenResultInfo.ResultDescription = precuationMessage;
                // The same result is also kept in the field read by CurSirenResultInfo.
                return m_CurSirenResultInfo;
            }
            catch (Exception ex)
            {
                // The exception goes to the first event logger and the caller gets null. The field
                // keeps whatever result it held before.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Returns a fixed display name, the same for every instance.
        /// </summary>
        public override string ToString()
        {
            return "工作面临时预警";
        }

        /// <summary>
        /// 当前预警结果
        /// </summary>
        public WFSirenResultInfo CurSirenResultInfo
        {
            // Returns the last result built by DoSiren, or null until a call has built one.
            get { return m_CurSirenResultInfo; }
        }
    }
}
