/*
 * Works out a trend warning grade (green, yellow or red) for one work face and writes a text
 * description of why. The constructor stores the work face's data, its Gui definitions and the
 * current data, and builds two lookups keyed by GuiID. DoForecast sorts the Guis by effect type
 * and grades four groups in turn: raw data and time (from recent history values), spatial (current
 * distances) and qualitative (score counts). The worst group grade becomes the overall grade, and
 * the finding texts gathered along the way become the description. GetGuiInfoByEffectType and
 * GetSpatialDistanceGuiDirect are static helpers that DoForecast calls for the qualitative and
 * spatial steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using IXVOTEC.MSRP.WFPServer;
using System.Collections;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.SubSystemManager;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.GAPCommon;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// An instance is bound to one set of inputs. Each DoForecast call grades those stored inputs
    /// again from scratch and replaces the cached result only when it succeeds.
    /// </summary>
    public class WorkFaceForecast
    {
        private WorkFaceBaseInfo m_CurWorkFaceInfo = null;

        /// <summary>
        /// This value, m_NewestWorkLogID, m_PrewarningBurstType and m_GuiGatherTime are passed
        /// unchanged into the result object; none of them affects the grading.
        /// </summary>
        private EnumPrewarningStepType m_CurPrewarningStepType;

        private List<int> m_AllValidBoreInfo;

        /// <summary>
        /// DoForecast reads Gui definitions, current destination values and the source values of
        /// depended-on Guis from this object, and GetGuiInfoByEffectType walks its three data
        /// tables.
        /// </summary>
        private WorkFaceGuiDataInfo m_CurWorkFaceGuiDataInfo;

        /// <summary>
        /// GuiID to the QunGuiValueInfo list that CheckQunGuiValueOverflow tests against. Every
        /// raw-data and time Gui needs an entry: a missing key throws KeyNotFoundException, and
        /// DoForecast turns that into a null result.
        /// </summary>
        private Dictionary<int, List<QunGuiValueInfo>> m_AllQunGuiValueInfoDict;

        private EnumWorkFaceAdvanceType m_PrewarningBurstType = EnumWorkFaceAdvanceType.none;

        private DateTime m_GuiGatherTime = DateTime.Now;

        private int m_NewestWorkLogID = -1;

        /// <summary>
        /// Suffixes for the red description. The Single form is used when exactly one finding is
        /// listed, the Multi form (which adds a lead-in phrase) when there are several. The two
        /// Yellow constants below work the same way for the orange result.
        /// </summary>
        private const string CSingleRedAlertPostfix = "，本系统判断该工作面发生突出危险的趋势较强，趋势预警的结果为红色警报，应重点加以关注！";
        private const string CMultiRedAlertPostfix = "，根据上述状况本系统判断该工作面发生突出危险的趋势较强，趋势预警的结果为红色警报，应重点加以关注！";
        private const string CSingleYellowAlertPostfix = "，本系统判断该工作面有发生突出危险的趋势，趋势预警的结果为橙色警报，应加以关注！";
        private const string CMultiYellowAlertPostfix = "，根据上述状况本系统判断该工作面有发生突出危险的趋势，趋势预警的结果为橙色警报，应加以关注！";

        /// <summary>
        /// A fixed display name that does not depend on the work face.
        /// </summary>
        public override string ToString()
        {
            return "工作面趋势预警";
        }

        /// <summary>
        /// DoForecast groups these definitions by GuiEffectType, and the constructor indexes the
        /// QulGuiInfo ones into m_AllQulGuiValueNameList.
        /// </summary>
        private List<WFPGuiBaseInfo> m_AllGuiInfoList = null;

        /// <summary>
        /// GuiID to that QulGuiInfo's table from score to value name. DoForecast uses it to write
        /// qualitative findings as text.
        /// </summary>
        private SortedList<int, SortedList<EnumQulGuiScore, string>> m_AllQulGuiValueNameList = new SortedList<int, SortedList<EnumQulGuiScore, string>>();

        private WFForecastResultInfo m_CurForecastResultInfo = null;

        /// <summary>
        /// Stores the inputs and builds both lookups up front. AllGuiInfoList must not be null.
        /// SortedList.Add throws if two QulGuiInfo entries share a GuiID, so construction itself
        /// can fail and is not protected by a catch.
        /// </summary>
        public WorkFaceForecast
        (
            WorkFaceBaseInfo CurWorkFaceInfo,
            EnumPrewarningStepType PrewarningStepType,
            int NewestWorkLogID, 
            List<WFPGuiBaseInfo> AllGuiInfoList,
            List<int> AllValidBoreInfo,
            WorkFaceGuiDataInfo CurWorkFaceGuiDataInfo,
            EnumWorkFaceAdvanceType PrewarningBurstType,
            DateTime GuiGatherTime
        )
        {
            m_CurWorkFaceInfo = CurWorkFaceInfo;
            m_CurPrewarningStepType = PrewarningStepType;
            m_NewestWorkLogID = NewestWorkLogID;
            m_AllGuiInfoList = AllGuiInfoList;
            m_AllValidBoreInfo = AllValidBoreInfo;
            m_CurWorkFaceGuiDataInfo = CurWorkFaceGuiDataInfo;
            m_GuiGatherTime = GuiGatherTime;
            m_PrewarningBurstType = PrewarningBurstType;

            // Only QulGuiInfo entries get a value-name table. The qualitative message code in
            // DoForecast indexes this list, so any qualitative Gui that is scored must be a
            // QulGuiInfo in AllGuiInfoList.
            foreach (WFPGuiBaseInfo CurWFPGuiBaseInfo in m_AllGuiInfoList)
            {
                if (CurWFPGuiBaseInfo is QulGuiInfo)
                {
                    SortedList<EnumQulGuiScore, string> CurQulGuiValueNameList =
                        QulGuiInfo.GetQulGuiValueList((QulGuiInfo)CurWFPGuiBaseInfo);
                    m_AllQulGuiValueNameList.Add(CurWFPGuiBaseInfo.GuiID, CurQulGuiValueNameList);
                }
            }

            //添加所有的群孔指标的取值信息
            m_AllQunGuiValueInfoDict = QunGuiValueInfo.GetAllQunGuiValueInfo(
                m_AllGuiInfoList, m_CurWorkFaceInfo.WorkFaceCode
            );
        }
        
        /// <summary>
        /// 处理工作面趋势预警的主程序 
        /// </summary>
        /// <returns></returns>
        public WFForecastResultInfo DoForecast()
        {
            // Any exception during grading, including a missing dictionary key or a duplicate Add,
            // ends up in the catch at the bottom. It is logged and the method returns null,
            // leaving the cached result unchanged.
            try
            {
                //以GuiEffectType为划分对分级判断有影响的指标
                ForecastRuleControl myForecastRuleControl = new ForecastRuleControl();
                // Per effect type, a list of GuiID to finding text. These texts make up the
                // description, and their total count chooses the single or multi suffix.
                Dictionary<EnumGuiEffectType, SortedList<int, string>> EnumGuiEffectTypeGuiNameList =
                    new Dictionary<EnumGuiEffectType, SortedList<int, string>>();
                EnumGuiEffectTypeGuiNameList.Add(EnumGuiEffectType.RawData, new SortedList<int, string>());
                EnumGuiEffectTypeGuiNameList.Add(EnumGuiEffectType.Spatial, new SortedList<int, string>());
                EnumGuiEffectTypeGuiNameList.Add(EnumGuiEffectType.Time, new SortedList<int, string>());
                EnumGuiEffectTypeGuiNameList.Add(EnumGuiEffectType.Qualitive, new SortedList<int, string>());

                // Holds the first Gui definition seen for each ID. The qualitative message loop
                // casts these entries to QulGuiInfo.
                SortedList<int, WFPGuiBaseInfo> CurGuiInfoDict = new SortedList<int, WFPGuiBaseInfo>();
                Dictionary<EnumGuiEffectType, List<int>> EnumGuiEffectTypeGuiIDList =
                    new Dictionary<EnumGuiEffectType, List<int>>();
                EnumGuiEffectTypeGuiIDList.Add(EnumGuiEffectType.RawData, new List<int>());
                EnumGuiEffectTypeGuiIDList.Add(EnumGuiEffectType.Spatial, new List<int>());
                EnumGuiEffectTypeGuiIDList.Add(EnumGuiEffectType.Time, new List<int>());
                EnumGuiEffectTypeGuiIDList.Add(EnumGuiEffectType.Qualitive, new List<int>());
                // Guis whose GuiEffectType is not one of the four keys are ignored. A GuiID that
                // appears twice in the input is listed twice in its ID list, which is why every
                // message Add below checks ContainsKey first.
                foreach (WFPGuiBaseInfo myGui in m_AllGuiInfoList)
                {
                    if (EnumGuiEffectTypeGuiIDList.ContainsKey(myGui.GuiEffectType))
                    {
                        EnumGuiEffectTypeGuiIDList[myGui.GuiEffectType].Add(myGui.GuiID);
                        if (!CurGuiInfoDict.ContainsKey(myGui.GuiID))
                            CurGuiInfoDict.Add(myGui.GuiID, myGui);
                    }
                }

                //分级：原始数据    绿色：0 黄色：1 红色：2
                EnumForecastSynGrade EnumForecastSynGradeRawData = EnumForecastSynGrade.Green;
                //分级：时间影响量    绿色：0 黄色：1 红色：2
                EnumForecastSynGrade EnumForecastSynGradeTime = EnumForecastSynGrade.Green;
                //分级：空间影响量    绿色：0 黄色：1 红色：2
                EnumForecastSynGrade EnumForecastSynGradeSpatial = EnumForecastSynGrade.Green;
                //分级：定性判断    绿色：0 黄色：1 红色：2
                EnumForecastSynGrade EnumForecastSynGradeQulitive = EnumForecastSynGrade.Green;

                //对原始数据的每个钻孔指标的历史值是否连续N次超过临界值进行判断
                int nMaxCheckLoopCount1 = Convert.ToInt32(myForecastRuleControl.AllRuleInfo[1].Param2Value);
                // Rule 1 holds the red-stage settings for raw data: Param2Value is the number N of
                // history values requested and Param1Value is the ratio each value is divided by.
                // The same ratio is shown as a percentage in the finding text.
                double CritialValueRatio1 = myForecastRuleControl.AllRuleInfo[1].Param1Value;
                foreach (int myGuiID in EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.RawData])
                {
                    // Each Gui starts as Red and drops to Green at the first history value that
                    // fails. Red therefore needs every returned value to pass the check.
                    EnumForecastSynGrade EnumForecastSynCurGradeGui = EnumForecastSynGrade.Red;
                    WFPGuiBaseInfo myGui = m_CurWorkFaceGuiDataInfo.GetGuiInfo(myGuiID);
                    // Values come out in ascending key order of the returned SortedList. N is only
                    // the count that was asked for. This stage uses whatever comes back, while the
                    // yellow stage needs exactly N.
                    SortedList<int, double> CurGuiDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, myGui.GuiID, nMaxCheckLoopCount1);
                    foreach (double myGuiDestValue in CurGuiDestValue.Values)
                    {
                        //对当前群孔的当前取值进行处理
                        List<QunGuiValueInfo> AllQunGuiValueInfo = m_AllQunGuiValueInfoDict[myGuiID];
                        // DependRefID maps to the current source value of the Gui it refers to.
                        // The value is read from m_CurWorkFaceGuiDataInfo with no history index,
                        // so every history value is checked against the same dependency inputs.
                        Dictionary<int, double> DependOtherGuiQunGuiValueInfo = new Dictionary<int, double>();
                        foreach (QunGuiValueInfo myQunGuiValueInfo in AllQunGuiValueInfo)
                        {
                            if (myQunGuiValueInfo.IsDependOtherGui)
                            {
                                if (myQunGuiValueInfo.ValueDependInfo != null)
                                {
                                    int DependRefID = myQunGuiValueInfo.ValueDependInfo.DependRefID;
                                    int DependGuiID = myQunGuiValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                    double DependGuiSourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(DependGuiID);
                                    // Dictionary.Add throws if two QunGuiValueInfo entries of this
                                    // Gui share a DependRefID, which aborts the whole forecast
                                    // through the outer catch.
                                    DependOtherGuiQunGuiValueInfo.Add(DependRefID, DependGuiSourceValue);
                                }
                            }
                        }
                        // The check is applied to the scaled value: 9 with a ratio of 0.8 is
                        // tested as 11.25. A scaled value at or below 0.00001, meaning zero or
                        // negative history, counts as a failure and ends the scan.
                        if (myGuiDestValue / CritialValueRatio1 > 0.00001)
                        {
                            if (QunGuiValueInfo.CheckQunGuiValueOverflow(
                                AllQunGuiValueInfo, myGuiDestValue / CritialValueRatio1, DependOtherGuiQunGuiValueInfo))
                            {
                                EnumForecastSynCurGradeGui = EnumForecastSynGrade.Red;
                            }
                            else
                            {
                                EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                                break;
                            }                        
                        }
                        else
                        {
                            EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                            break;
                        }
                    }
                    // The Count > 0 guard is needed because an empty history never leaves the
                    // starting Red, so without it a Gui with no history would raise an alarm. A
                    // history shorter than N still qualifies at this stage.
                    if ((CurGuiDestValue.Count > 0) && (EnumForecastSynCurGradeGui == EnumForecastSynGrade.Red))
                    {
                        EnumForecastSynGradeRawData = EnumForecastSynGrade.Red;
                        // For example, a ratio of 0.8 gives 80, written as "80.00" in the finding
                        // text together with the requested count N.
                        double CritialValuePercentage1 = 100f * CritialValueRatio1;
                        string RedAlertInfo1 = myGui.GuiChName + "值虽未超过其临界值，但其连续" + nMaxCheckLoopCount1.ToString() + "个预测循环均超过其临界值的" + CritialValuePercentage1.ToString("0.00") + "％";
                        SortedList<int, string> RedRawDataGuiNameList = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.RawData];
                        if (!RedRawDataGuiNameList.ContainsKey(myGuiID))
                            RedRawDataGuiNameList.Add(myGuiID, RedAlertInfo1);
                    }
                }
                // The yellow stage runs only when no raw-data Gui turned red. The raw-data finding
                // list therefore holds either red findings or yellow findings, never both.
                if (EnumForecastSynGradeRawData != EnumForecastSynGrade.Red)
                {
                    int nMaxCheckLoopCount2 = Convert.ToInt32(myForecastRuleControl.AllRuleInfo[2].Param2Value);
                    double CritialValueRatio2 = myForecastRuleControl.AllRuleInfo[2].Param1Value;
                    //对原始数据的每个钻孔指标的历史值是否连续N次超过临界值进行判断
                    foreach (int myGuiID in EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.RawData])
                    {
                        // Each Gui starts as Yellow. Only a failing value or a non-positive scaled
                        // value lowers it, and the trend and history-length tests are applied
                        // afterwards.
                        EnumForecastSynGrade EnumForecastSynCurGradeGui = EnumForecastSynGrade.Yellow;
                        WFPGuiBaseInfo myGui = m_CurWorkFaceGuiDataInfo.GetGuiInfo(myGuiID);

                        SortedList<int, double> CurGuiDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, myGui.GuiID, nMaxCheckLoopCount2);
                        // The flag stays true while each value is no greater than the one before
                        // it in key order. [6, 5, 5] keeps it true, while [5, 6] clears it at 6. A
                        // value at or below 0.00001 resets the comparison, so the next value is
                        // not compared with it.
                        bool IsIncream = true;
                        double LastGuiDestValue = 0f;
                        foreach (double myGuiDestValue in CurGuiDestValue.Values)
                        {
                            if (LastGuiDestValue > 0.00001)
                            {
                                if (LastGuiDestValue < myGuiDestValue)
                                    IsIncream = false;
                                LastGuiDestValue = myGuiDestValue;
                            }
                            else 
                            {
                                if (IsIncream)
                                    LastGuiDestValue = myGuiDestValue;
                            }

                            //对当前群孔的当前取值进行处理
                            List<QunGuiValueInfo> AllQunGuiValueInfo = m_AllQunGuiValueInfoDict[myGuiID];
                            Dictionary<int, double> DependOtherGuiQunGuiValueInfo = new Dictionary<int, double>();
                            foreach (QunGuiValueInfo myQunGuiValueInfo in AllQunGuiValueInfo)
                            {
                                if (myQunGuiValueInfo.IsDependOtherGui)
                                {
                                    if (myQunGuiValueInfo.ValueDependInfo != null)
                                    {
                                        int DependRefID = myQunGuiValueInfo.ValueDependInfo.DependRefID;
                                        int DependGuiID = myQunGuiValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                        double DependGuiSourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(DependGuiID);
                                        DependOtherGuiQunGuiValueInfo.Add(DependRefID, DependGuiSourceValue);
                                    }
                                }
                            }
                            // Only a failing check is acted on here. A passing value leaves the
                            // Gui Yellow and the scan continues with the next one.
                            if (myGuiDestValue / CritialValueRatio2 > 0.00001)
                            {
                                if (!QunGuiValueInfo.CheckQunGuiValueOverflow(
                                    AllQunGuiValueInfo, myGuiDestValue / CritialValueRatio2, DependOtherGuiQunGuiValueInfo))
                                {
                                    EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                                    break;
                                }
                            }
                            else
                            {
                                EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                                break;
                            }
                        }
                        // Yellow needs exactly N returned values, the non-increasing trend and
                        // every value passing. Two passing values when N is 3 stay Green.
                        if (((CurGuiDestValue.Count == nMaxCheckLoopCount2) && IsIncream) && (EnumForecastSynCurGradeGui == EnumForecastSynGrade.Yellow))
                        {
                            EnumForecastSynGradeRawData = EnumForecastSynGrade.Yellow;
                            double CritialValuePercentage2 = 100f * CritialValueRatio2;
                            // This uses the same text template as the red stage, filled with rule
                            // 2's count and percentage.
                            string YellowAlertInfo2 = myGui.GuiChName + "值虽未超过其临界值，但其连续" + nMaxCheckLoopCount2.ToString() + "个预测循环均超过其临界值的" + CritialValuePercentage2.ToString("0.00") + "％";
                            SortedList<int, string> YellowRawDataGuiNameList = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.RawData];
                            if (!YellowRawDataGuiNameList.ContainsKey(myGuiID))
                                YellowRawDataGuiNameList.Add(myGuiID, YellowAlertInfo2);
                        }
                    }
                }

                //==========原始数据指标处理result.==========

                int nMaxCheckLoopCount3 = Convert.ToInt32(myForecastRuleControl.AllRuleInfo[3].Param2Value);
                // Time Guis are graded exactly like raw data. Rule 3 drives the red stage and rule
                // 4 the yellow stage, and the results go to the time grade and the time finding
                // list.
                double CritialValueRatio3 = myForecastRuleControl.AllRuleInfo[3].Param1Value;
                foreach (int myGuiID in EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.Time])
                {
                    // Starts as Red and needs every returned history value to pass. An empty
                    // history is blocked by the Count > 0 test below.
                    EnumForecastSynGrade EnumForecastSynCurGradeGui = EnumForecastSynGrade.Red;
                    WFPGuiBaseInfo myGui = m_CurWorkFaceGuiDataInfo.GetGuiInfo(myGuiID);
                    SortedList<int, double> CurGuiDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, myGui.GuiID, nMaxCheckLoopCount3);
                    foreach (double myGuiDestValue in CurGuiDestValue.Values)
                    {
                        //对当前群孔的当前取值进行处理
                        List<QunGuiValueInfo> AllQunGuiValueInfo = m_AllQunGuiValueInfoDict[myGuiID];
                        Dictionary<int, double> DependOtherGuiQunGuiValueInfo = new Dictionary<int, double>();
                        foreach (QunGuiValueInfo myQunGuiValueInfo in AllQunGuiValueInfo)
                        {
                            if (myQunGuiValueInfo.IsDependOtherGui)
                            {
                                if (myQunGuiValueInfo.ValueDependInfo != null)
                                {
                                    int DependRefID = myQunGuiValueInfo.ValueDependInfo.DependRefID;
                                    int DependGuiID = myQunGuiValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                    double DependGuiSourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(DependGuiID);
                                    DependOtherGuiQunGuiValueInfo.Add(DependRefID, DependGuiSourceValue);
                                }
                            }
                        }
                        if (myGuiDestValue / CritialValueRatio3 > 0.00001)
                        {
                            if (QunGuiValueInfo.CheckQunGuiValueOverflow(
                                AllQunGuiValueInfo, myGuiDestValue / CritialValueRatio3, DependOtherGuiQunGuiValueInfo))
                            {
                                EnumForecastSynCurGradeGui = EnumForecastSynGrade.Red;
                            }
                            else
                            {
                                EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                                break;
                            }
                        }
                        else
                        {
                            EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                            break;
                        }
                    }
                    // As with raw data, a history shorter than N can still make a time Gui red,
                    // provided at least one value came back.
                    if ((CurGuiDestValue.Count > 0) && (EnumForecastSynCurGradeGui == EnumForecastSynGrade.Red))
                    {
                        EnumForecastSynGradeTime = EnumForecastSynGrade.Red;
                        double CritialValuePercentage3 = 100f * CritialValueRatio3;
                        string RedAlertInfo3 = myGui.GuiChName + "值虽未超过其临界值，但其连续" + nMaxCheckLoopCount3.ToString() + "个预测循环均超过其临界值的" + CritialValuePercentage3.ToString("0.00") + "％";
                        SortedList<int, string> RedTimeGuiNameList = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Time];
                        if (!RedTimeGuiNameList.ContainsKey(myGuiID))
                            RedTimeGuiNameList.Add(myGuiID, RedAlertInfo3);
                    }
                }
                // This runs only if no time Gui is red, so the time finding list never mixes red
                // and yellow findings.
                if (EnumForecastSynGradeTime != EnumForecastSynGrade.Red)
                {
                    int nMaxCheckLoopCount4 = Convert.ToInt32(myForecastRuleControl.AllRuleInfo[4].Param2Value);
                    double CritialValueRatio4 = myForecastRuleControl.AllRuleInfo[4].Param1Value;
                    foreach (int myGuiID in EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.Time])
                    {
                        EnumForecastSynGrade EnumForecastSynCurGradeGui = EnumForecastSynGrade.Yellow;
                        WFPGuiBaseInfo myGui = m_CurWorkFaceGuiDataInfo.GetGuiInfo(myGuiID);
                        SortedList<int, double> CurGuiDestValue = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(m_CurWorkFaceInfo.WorkFaceCode, myGui.GuiID, nMaxCheckLoopCount4);

                        // Same trend test as the raw-data yellow stage: each value must be no
                        // greater than the one before it in key order.
                        bool IsIncream = true;
                        double LastGuiDestValue = 0;
                        foreach (double myGuiDestValue in CurGuiDestValue.Values)
                        {
                            if (LastGuiDestValue > 0.00001)
                            {
                                if (LastGuiDestValue < myGuiDestValue)
                                    IsIncream = false;
                                LastGuiDestValue = myGuiDestValue;
                            }
                            else
                            {
                                if (IsIncream)
                                    LastGuiDestValue = myGuiDestValue;
                            }

                            //对当前群孔的当前取值进行处理
                            List<QunGuiValueInfo> AllQunGuiValueInfo = m_AllQunGuiValueInfoDict[myGuiID];
                            Dictionary<int, double> DependOtherGuiQunGuiValueInfo = new Dictionary<int, double>();
                            foreach (QunGuiValueInfo myQunGuiValueInfo in AllQunGuiValueInfo)
                            {
                                if (myQunGuiValueInfo.IsDependOtherGui)
                                {
                                    if (myQunGuiValueInfo.ValueDependInfo != null)
                                    {
                                        int DependRefID = myQunGuiValueInfo.ValueDependInfo.DependRefID;
                                        int DependGuiID = myQunGuiValueInfo.ValueDependInfo.DependGuiInfo.GuiID;
                                        double DependGuiSourceValue = m_CurWorkFaceGuiDataInfo.GetGuiSourceValue(DependGuiID);
                                        DependOtherGuiQunGuiValueInfo.Add(DependRefID, DependGuiSourceValue);
                                    }
                                }
                            }
                            if (myGuiDestValue / CritialValueRatio4 > 0.00001)
                            {
                                if (!QunGuiValueInfo.CheckQunGuiValueOverflow(
                                    AllQunGuiValueInfo, myGuiDestValue / CritialValueRatio4, DependOtherGuiQunGuiValueInfo))
                                {
                                    EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                                    break;
                                }
                            }
                            else
                            {
                                EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;
                                break;
                            }
                        }
                        // Needs all N requested values, the non-increasing trend and every value
                        // passing the check.
                        if (((CurGuiDestValue.Count == nMaxCheckLoopCount4) && IsIncream) && (EnumForecastSynCurGradeGui == EnumForecastSynGrade.Yellow))
                        {
                            EnumForecastSynGradeTime = EnumForecastSynGrade.Yellow;
                            double CritialValuePercentage4 = 100f * CritialValueRatio4;
                            string YellowAlertInfo4 = myGui.GuiChName + "值虽未超过其临界值，但其连续" + nMaxCheckLoopCount4.ToString() + "个预测循环均超过其临界值的" + CritialValuePercentage4.ToString("0.00") + "％";
                            SortedList<int, string> YellowTimeGuiNameList = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Time];
                            if (!YellowTimeGuiNameList.ContainsKey(myGuiID))
                                YellowTimeGuiNameList.Add(myGuiID, YellowAlertInfo4);
                        }
                    }
                }

                //==========时间影响量指标处理result.==========
                double nMinSpatialDistanceRed1 = myForecastRuleControl.AllRuleInfo[5].Param1Value;
                // Rules 5 and 6 give the red upper limits for IN and OUT distances. Rules 7 and 8
                // give the yellow range [Param1Value, Param2Value) for IN and OUT respectively.
                double nMinSpatialDistanceRed2 = myForecastRuleControl.AllRuleInfo[6].Param1Value;
                double nMinSpatialDistanceYellow1 = myForecastRuleControl.AllRuleInfo[7].Param1Value;
                double nMaxSpatialDistanceYellow1 = myForecastRuleControl.AllRuleInfo[7].Param2Value;
                double nMinSpatialDistanceYellow2 = myForecastRuleControl.AllRuleInfo[8].Param1Value;
                double nMaxSpatialDistanceYellow2 = myForecastRuleControl.AllRuleInfo[8].Param2Value;

                foreach (int myGuiID in EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.Spatial])
                {
                    // A spatial Gui stays Green unless it is a SpatialDistance Gui whose
                    // DestineFuncName ends in IN or OUT and whose current value falls in a red or
                    // yellow band.
                    EnumForecastSynGrade EnumForecastSynCurGradeGui = EnumForecastSynGrade.Green;

                    WFPGuiBaseInfo myGui = m_CurWorkFaceGuiDataInfo.GetGuiInfo(myGuiID);
                    double CurGuiDestValue = m_CurWorkFaceGuiDataInfo.GetGuiDestValue(myGuiID);

                    // A current value within 0.00001 of 32767 is not graded and the Gui stays
                    // Green. Zero and negative values are skipped by the next test.
                    if (Math.Abs(CurGuiDestValue - 32767) > 0.00001)
                    {
                        if (CurGuiDestValue > 0.00001)
                        {
                            bool IsEnter = false;
                            // IsEnter is only meaningful when this returns true. Otherwise the Gui
                            // is left Green whatever its value.
                            bool bIsSpatialDistanceGuiDirect = GetSpatialDistanceGuiDirect(myGui, out IsEnter);
                            if (bIsSpatialDistanceGuiDirect)
                            {
                                if (IsEnter)
                                {
                                    // With rule 5 = 20 and rule 7 = [20, 50), a value of 15 is
                                    // Red, 30 is Yellow and 60 is Green. If the yellow range does
                                    // not start at the red limit, values in the gap stay Green.
                                    if (CurGuiDestValue < nMinSpatialDistanceRed1)
                                        EnumForecastSynCurGradeGui = EnumForecastSynGrade.Red;
                                    else
                                    {
                                        if ((CurGuiDestValue >= nMinSpatialDistanceYellow1) && (CurGuiDestValue < nMaxSpatialDistanceYellow1))
                                            EnumForecastSynCurGradeGui = EnumForecastSynGrade.Yellow;
                                    }
                                }
                                else
                                {
                                    // OUT distances use the same pattern with rule 6 as the red
                                    // limit and rule 8 as the yellow range.
                                    if (CurGuiDestValue < nMinSpatialDistanceRed2)
                                        EnumForecastSynCurGradeGui = EnumForecastSynGrade.Red;
                                    else
                                    {
                                        if ((CurGuiDestValue >= nMinSpatialDistanceYellow2) && (CurGuiDestValue < nMaxSpatialDistanceYellow2))
                                            EnumForecastSynCurGradeGui = EnumForecastSynGrade.Yellow;                                
                                    }
                                }
                            }
                        }                        
                    }

                    // The group grade can be raised to Red at any point but never lowered from
                    // Red. A later Yellow Gui leaves an earlier Red in place, while a later Red
                    // replaces an earlier Yellow.
                    if ((EnumForecastSynCurGradeGui == EnumForecastSynGrade.Red) || (EnumForecastSynCurGradeGui == EnumForecastSynGrade.Yellow))
                    {
                        if (EnumForecastSynGradeSpatial != EnumForecastSynGrade.Red)
                            EnumForecastSynGradeSpatial = EnumForecastSynCurGradeGui;
                        // The finding gives the Gui name in quotes and the distance to two
                        // decimals in metres. It is added for yellow Guis as well as red ones.
                        string RedAlertInfo5 = "\"" + myGui.GuiChName + "\"为" + CurGuiDestValue.ToString("0.00") + "米";
                        SortedList<int, string> RedSpatialGuiNameList = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Spatial];
                        if (!RedSpatialGuiNameList.ContainsKey(myGuiID))
                            RedSpatialGuiNameList.Add(myGuiID, RedAlertInfo5);
                    }
                }

                //==========空间影响量指标处理result.==========
                int nQualitiveGuiCount = 0;
                int nQualitiveGuiScoreSum = 0;

                Dictionary<EnumQulGuiScore, int> QualitiveGuiScoreList;
                Dictionary<EnumQulGuiScore, List<int>> QualitiveGuiIDList;

                // If the helper returns false, the qualitative grade stays Green.
                // QualitiveGuiIDList is still non-null because the helper fills it in before its
                // try block.
                if (GetGuiInfoByEffectType(m_AllGuiInfoList, m_CurWorkFaceGuiDataInfo, EnumGuiEffectType.Qualitive, out nQualitiveGuiCount, out nQualitiveGuiScoreSum, out QualitiveGuiScoreList, out QualitiveGuiIDList))
                {
                    // The (int) casts truncate, so a Param1Value of 2.9 becomes 2. The ratio
                    // parameters stay doubles.
                    int nQuaMoreBadCountThred1 = (int)myForecastRuleControl.AllRuleInfo[9].Param1Value;
                    int nQuaLittleBadCountThred1 = (int)myForecastRuleControl.AllRuleInfo[10].Param1Value;
                    int nQuaLittleBadCountThred2 = (int)myForecastRuleControl.AllRuleInfo[10].Param2Value;
                    double nQuaLittleBadGuiCountRatioThred1 = myForecastRuleControl.AllRuleInfo[10].Param3Value;
                    int nQuaLittleBadCountThred3 = (int)myForecastRuleControl.AllRuleInfo[11].Param1Value;
                    int nQuaLittleBadCountThred4 = (int)myForecastRuleControl.AllRuleInfo[11].Param2Value;
                    double nQuaLittleBadGuiCountRatioThred2 = myForecastRuleControl.AllRuleInfo[11].Param3Value;
                    int nQuaLittleBadCountThred5 = (int)myForecastRuleControl.AllRuleInfo[12].Param1Value;
                    int nQuaLittleBadCountThred6 = (int)myForecastRuleControl.AllRuleInfo[12].Param2Value;
                    double nQuaLittleBadGuiCountRatioThred3 = myForecastRuleControl.AllRuleInfo[12].Param3Value;
                    // With no scored rows the group is Green. This also protects the thresholds
                    // below, which all multiply by the row count.
                    if (nQualitiveGuiCount == 0)
                        EnumForecastSynGradeQulitive = EnumForecastSynGrade.Green;
                    else
                    {
                        // Reaching the Medium-count threshold of rule 9 gives Red on its own,
                        // whatever the score sum.
                        if (QualitiveGuiScoreList[EnumQulGuiScore.Medium] >= nQuaMoreBadCountThred1)
                            EnumForecastSynGradeQulitive = EnumForecastSynGrade.Red;
                        else
                        {
                            // Rules 10 and 11 require an exact Medium count plus a large enough
                            // score sum. Example with rule 10 = (1, 2, 0.5): four scored rows, one
                            // Medium, score sum 4; 4 × 2 × 0.5 = 4 and 4 ≥ 4, so the result is
                            // Red.
                            if (((QualitiveGuiScoreList[EnumQulGuiScore.Medium] == nQuaLittleBadCountThred1) && (nQualitiveGuiScoreSum >= (nQualitiveGuiCount * nQuaLittleBadCountThred2 * nQuaLittleBadGuiCountRatioThred1))) ||
                                ((QualitiveGuiScoreList[EnumQulGuiScore.Medium] == nQuaLittleBadCountThred3) && (nQualitiveGuiScoreSum >= (nQualitiveGuiCount * nQuaLittleBadCountThred4 * nQuaLittleBadGuiCountRatioThred2))))
                                EnumForecastSynGradeQulitive = EnumForecastSynGrade.Red;
                            else
                            {
                                // Rule 12 uses the same form as rules 10 and 11 but gives Yellow.
                                // Any other combination is Green.
                                if ((QualitiveGuiScoreList[EnumQulGuiScore.Medium] == nQuaLittleBadCountThred5) && (nQualitiveGuiScoreSum >= (nQualitiveGuiCount * nQuaLittleBadCountThred6 * nQuaLittleBadGuiCountRatioThred3)))
                                    EnumForecastSynGradeQulitive = EnumForecastSynGrade.Yellow;
                                else
                                    EnumForecastSynGradeQulitive = EnumForecastSynGrade.Green;
                            }
                        }
                    }
                }

                // Findings are written for red and yellow alike. Every Gui with a Medium or Weak
                // score is listed, not only the ones that decided the grade.
                if (EnumForecastSynGradeQulitive != EnumForecastSynGrade.Green)
                {
                    // Medium runs before Weak. Because the Weak loop only adds IDs that are
                    // missing, a Gui scored Medium in one row and Weak in another keeps its Medium
                    // text.
                    foreach (int myGuiID in QualitiveGuiIDList[EnumQulGuiScore.Medium])
                    {
                        // This filters out IDs that the data tables know but m_AllGuiInfoList does
                        // not. Without it, the CurGuiInfoDict and m_AllQulGuiValueNameList lookups
                        // would throw for such IDs.
                        if (EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.Qualitive].Contains(myGuiID))
                        {
                            QulGuiInfo myQulGuiInfo = (QulGuiInfo)CurGuiInfoDict[myGuiID];
                            SortedList<EnumQulGuiScore, string> AllCurQulGuiValueNameList = m_AllQulGuiValueNameList[myGuiID];
                            string CurQulGuiValueName = AllCurQulGuiValueNameList[EnumQulGuiScore.Medium];
                            string RedAlertInfo7 = string.Empty;
                            // For these two value names, the value name goes before the Gui name
                            // and a fixed suffix is added. Any other value name is placed after
                            // the Gui name.
                            if ((CurQulGuiValueName == "有") || (CurQulGuiValueName == "无"))
                                RedAlertInfo7 = CurQulGuiValueName + myQulGuiInfo.GuiChName + "现象";
                            else
                                RedAlertInfo7 = myQulGuiInfo.GuiChName + CurQulGuiValueName;

                            SortedList<int, string> RedQualGuiNameList = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Qualitive];
                            if (!RedQualGuiNameList.ContainsKey(myGuiID))
                                RedQualGuiNameList.Add(myGuiID, RedAlertInfo7);
                            else
                            {
                                string CurRedQualGuiValueName = RedQualGuiNameList[myGuiID];
                                if (CurRedQualGuiValueName.Contains(AllCurQulGuiValueNameList[EnumQulGuiScore.Weak]))
                                    RedQualGuiNameList[myGuiID] = RedAlertInfo7;
                            }
                        }
                    }
                    // Weak-scored Guis get the same wording, using the value name stored for the
                    // Weak score.
                    foreach (int myGuiID in QualitiveGuiIDList[EnumQulGuiScore.Weak])
                    {
                        if (EnumGuiEffectTypeGuiIDList[EnumGuiEffectType.Qualitive].Contains(myGuiID))
                        {
                            QulGuiInfo myQulGuiInfo = (QulGuiInfo)CurGuiInfoDict[myGuiID];
                            SortedList<EnumQulGuiScore, string> AllCurQulGuiValueNameList = m_AllQulGuiValueNameList[myGuiID];
                            string CurQulGuiValueName = AllCurQulGuiValueNameList[EnumQulGuiScore.Weak];
                            string RedAlertInfo7 = string.Empty;
                            if (CurQulGuiValueName == "有" || CurQulGuiValueName == "无")
                                RedAlertInfo7 = CurQulGuiValueName + myQulGuiInfo.GuiChName + "现象";
                            else
                                RedAlertInfo7 = myQulGuiInfo.GuiChName + CurQulGuiValueName;

                            SortedList<int, string> RedQualGuiNameList7 = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Qualitive];
                            // An ID already written by the Medium loop is left as it is.
                            if (!RedQualGuiNameList7.ContainsKey(myGuiID))
                                RedQualGuiNameList7.Add(myGuiID, RedAlertInfo7);
                        }
                    }
                }

                //==========定性指标处理result.==========
                EnumForecastSynGrade CurForecastSynGrade = EnumForecastSynGrade.Green;
                // The overall grade is the worst of the four group grades: any Red gives Red,
                // otherwise any Yellow gives Yellow.
                if ((EnumForecastSynGradeRawData == EnumForecastSynGrade.Red) ||
                    (EnumForecastSynGradeTime == EnumForecastSynGrade.Red) ||
                    (EnumForecastSynGradeSpatial == EnumForecastSynGrade.Red) || 
                    (EnumForecastSynGradeQulitive == EnumForecastSynGrade.Red))
                    CurForecastSynGrade = EnumForecastSynGrade.Red;
                else
                {
                    if ((EnumForecastSynGradeRawData == EnumForecastSynGrade.Yellow) ||
                        (EnumForecastSynGradeTime == EnumForecastSynGrade.Yellow) ||
                        (EnumForecastSynGradeSpatial == EnumForecastSynGrade.Yellow) ||
                        (EnumForecastSynGradeQulitive == EnumForecastSynGrade.Yellow))
                        CurForecastSynGrade = EnumForecastSynGrade.Yellow;
                    else
                        CurForecastSynGrade = EnumForecastSynGrade.Green;
                }

                // This counts findings across all four lists. A single finding selects the Single
                // suffix and two or more select the Multi suffix.
                int nTotalCount = EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.RawData].Count +
                    EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Time].Count +
                    EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Spatial].Count + 
                    EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Qualitive].Count;

                string Format_ResultDescription = string.Empty;
                // A green result uses a fixed sentence and ignores the finding lists, even if the
                // spatial or qualitative steps added entries.
                if (CurForecastSynGrade == EnumForecastSynGrade.Green)
                    Format_ResultDescription = "系统预警为绿色警报.";
                else
                {
                    if (CurForecastSynGrade == EnumForecastSynGrade.Red)
                    {
                        string AllPrewarningExceptionDescription = string.Empty;
                        // Raw-data, time and spatial findings are joined with no separator between
                        // them.
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.RawData].Values)
                        {
                            AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Time].Values)
                        {
                            AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Spatial].Values)
                        {
                            AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        // Each qualitative finding gets a full-width comma in front of it if text
                        // already precedes it, so the first qualitative finding in an empty
                        // description gets none.
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Qualitive].Values)
                        {
                            if (!string.IsNullOrEmpty(AllPrewarningExceptionDescription))
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + "，" + myStr;
                            else
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        // If the grade is not green but no finding was listed (for example when
                        // the qualitative thresholds allow Red with no Medium rows), the
                        // description is empty and has no suffix.
                        if (nTotalCount == 0)
                            AllPrewarningExceptionDescription = string.Empty;
                        else
                        {
                            if (nTotalCount == 1)
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + CSingleRedAlertPostfix;
                            else
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + CMultiRedAlertPostfix;
                        }
                        Format_ResultDescription = AllPrewarningExceptionDescription;
                    }
                    else
                    {
                        // The yellow branch builds its text the same way as the red one and
                        // differs only in the suffix pair.
                        string AllPrewarningExceptionDescription = string.Empty;
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.RawData].Values)
                        {
                            AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Time].Values)
                        {
                            AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Spatial].Values)
                        {
                            AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        foreach (string myStr in EnumGuiEffectTypeGuiNameList[EnumGuiEffectType.Qualitive].Values)
                        {
                            if (!string.IsNullOrEmpty(AllPrewarningExceptionDescription))
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + "，" + myStr;
                            else
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + myStr;
                        }
                        if (nTotalCount == 0)
                            AllPrewarningExceptionDescription = string.Empty;
                        else
                        {
                            if (nTotalCount == 1)
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + CSingleYellowAlertPostfix;
                            else
                                AllPrewarningExceptionDescription = AllPrewarningExceptionDescription + CMultiYellowAlertPostfix;
                        }
                        Format_ResultDescription = AllPrewarningExceptionDescription;
                    }
                }

                // The creation time is taken here as DateTime.Now, separate from the stored Gui
                // gather time.
                WFForecastResultInfo CurWFForecastResultInfo = new WFForecastResultInfo(
                    m_CurWorkFaceInfo,
                    CurForecastSynGrade,
                    m_CurPrewarningStepType,
                    m_NewestWorkLogID,
                    DateTime.Now,
                    m_PrewarningBurstType,
                    m_GuiGatherTime
                );
                CurWFForecastResultInfo.ResultDescription = Format_ResultDescription;
                // The result is cached only on this success path, so CurForecastResultInfo still
                // holds the previous result after a failed call.
                m_CurForecastResultInfo = CurWFForecastResultInfo;
                return CurWFForecastResultInfo;
            }
            catch (Exception e)
            {
                // Failures are logged and returned as null rather than thrown, so callers must
                // check for null.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);
                return null;
            }
        }

        /// <summary>
        /// The result of the last DoForecast that completed; null before the first.
        /// </summary>
        public WFForecastResultInfo CurForecastResultInfo
        {
            get { return m_CurForecastResultInfo; }
        }

#region GUI专题信息处理

        /// <summary>
        /// 根据工作面的指标信息，获得当前工作面的原始定性指标情况
        /// </summary>
        /// <param name="AllGuiInfo"></param>
        /// <param name="CurGuiDataInfo"></param>
        /// <returns></returns>
        public static bool GetGuiInfoByEffectType(
            List<WFPGuiBaseInfo> AllGuiInfo, WorkFaceGuiDataInfo CurGuiDataInfo, 
            EnumGuiEffectType CurEffectType, out int nEffectGuiCount, out int nEffectGuiScoreSum,
            out Dictionary<EnumQulGuiScore, int> EffectGuiScoreList, out Dictionary<EnumQulGuiScore, List<int>> EffectGuiIDList
        )
        {
            // The outputs are set before the try block, so even a false return leaves both
            // dictionaries non-null, with keys None, Weak and Medium, possibly partly filled.
            nEffectGuiCount = 0;
            nEffectGuiScoreSum = 0;            
            EffectGuiScoreList = new Dictionary<EnumQulGuiScore, int>();
            EffectGuiScoreList.Add(EnumQulGuiScore.None, 0);
            EffectGuiScoreList.Add(EnumQulGuiScore.Weak, 0);
            EffectGuiScoreList.Add(EnumQulGuiScore.Medium, 0);
            EffectGuiIDList = new Dictionary<EnumQulGuiScore, List<int>>();
            EffectGuiIDList.Add(EnumQulGuiScore.None, new List<int>());
            EffectGuiIDList.Add(EnumQulGuiScore.Weak, new List<int>());
            EffectGuiIDList.Add(EnumQulGuiScore.Medium, new List<int>());

            try
            {
                // The work-face, bore and bore-depth tables are scanned in the same way. Their
                // counts add together, so one GuiID can be counted once per row it has across the
                // tables.
                foreach (DataRow CurRow in CurGuiDataInfo.WorkFaceGuiDataTable.Rows)
                {
                    // The unboxing cast needs the column to hold a boxed int. DBNull or another
                    // numeric type throws, and the catch below turns that into false.
                    int GuiID = (int)CurRow["GuiID"];
                    WFPGuiBaseInfo CurWFPGuiBaseInfo = CurGuiDataInfo.GetGuiInfo(GuiID);
                    if (CurWFPGuiBaseInfo.GuiEffectType == CurEffectType)
                    {
                        // The cast truncates toward zero, so 2.9 counts as 2 and −0.4 counts as 0,
                        // while 3.0 and −1.0 fall outside 0–2 and are skipped.
                        int CurScore = (int)CurGuiDataInfo.GetGuiDestValue(CurRow);
                        if ((CurScore >= 0) && (CurScore <= 2))
                        {
                            nEffectGuiCount = nEffectGuiCount + 1;
                            nEffectGuiScoreSum = nEffectGuiScoreSum + CurScore;
                            // The score is cast straight to EnumQulGuiScore. The lookups therefore
                            // work only if 0, 1 and 2 are the values of the None, Weak and Medium
                            // keys; any other mapping throws KeyNotFoundException, which is caught
                            // below.
                            EffectGuiScoreList[(EnumQulGuiScore)CurScore] = EffectGuiScoreList[(EnumQulGuiScore)CurScore] + 1;
                            // The ID list holds each GuiID once per score, while the count and the
                            // sum above grow with every row.
                            if (!EffectGuiIDList[(EnumQulGuiScore)CurScore].Contains(CurWFPGuiBaseInfo.GuiID))
                                EffectGuiIDList[(EnumQulGuiScore)CurScore].Add(CurWFPGuiBaseInfo.GuiID);
                        }
                    }
                }
                foreach (DataRow CurRow in CurGuiDataInfo.BoreGuiDataTable.Rows)
                {
                    int GuiID = (int)CurRow["GuiID"];
                    WFPGuiBaseInfo CurWFPGuiBaseInfo = CurGuiDataInfo.GetGuiInfo(GuiID);
                    if (CurWFPGuiBaseInfo.GuiEffectType == CurEffectType)
                    {
                        int CurScore = (int)CurGuiDataInfo.GetGuiDestValue(CurRow);
                        if ((CurScore >= 0) && (CurScore <= 2))
                        {
                            nEffectGuiCount = nEffectGuiCount + 1;
                            nEffectGuiScoreSum = nEffectGuiScoreSum + CurScore;
                            EffectGuiScoreList[(EnumQulGuiScore)CurScore] = EffectGuiScoreList[(EnumQulGuiScore)CurScore] + 1;
                            if (!EffectGuiIDList[(EnumQulGuiScore)CurScore].Contains(CurWFPGuiBaseInfo.GuiID))
                                EffectGuiIDList[(EnumQulGuiScore)CurScore].Add(CurWFPGuiBaseInfo.GuiID);
                        }                                
                    }
                }
        
                foreach (DataRow CurRow in CurGuiDataInfo.BoreDepthGuiDataTable.Rows)
                {
                    int GuiID = (int)CurRow["GuiID"];
                    WFPGuiBaseInfo CurWFPGuiBaseInfo = CurGuiDataInfo.GetGuiInfo(GuiID);
                    if (CurWFPGuiBaseInfo.GuiEffectType == CurEffectType)
                    {
                        int CurScore = (int)CurGuiDataInfo.GetGuiDestValue(CurRow);
                        if ((CurScore >= 0) && (CurScore <= 2))
                        {
                            nEffectGuiCount = nEffectGuiCount + 1;
                            nEffectGuiScoreSum = nEffectGuiScoreSum + CurScore;
                            EffectGuiScoreList[(EnumQulGuiScore)CurScore] = EffectGuiScoreList[(EnumQulGuiScore)CurScore] + 1;
                            if (!EffectGuiIDList[(EnumQulGuiScore)CurScore].Contains(CurWFPGuiBaseInfo.GuiID))
                                EffectGuiIDList[(EnumQulGuiScore)CurScore].Add(CurWFPGuiBaseInfo.GuiID);
                        }
                    }
                }
                // True means all three tables were scanned. The counts can still be zero if no row
                // matched the effect type.
                return true;
            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);
                return false;
            }  
        }

        /// <summary>
        /// Returns true only for SpatialDistance Guis whose DestineFuncName ends in IN or OUT, in
        /// any letter case; IsEnter then tells the two apart. Every other case returns false and
        /// leaves IsEnter true.
        /// </summary>
        public static bool GetSpatialDistanceGuiDirect(WFPGuiBaseInfo CurGuiInfo, out bool IsEnter)
        {
            IsEnter = true;

            try
            {
                if (CurGuiInfo.GuiProcessType != EnumGuiProcessType.SpatialDistance)
                    return false;

                if (string.IsNullOrEmpty(CurGuiInfo.DestineFuncName))
                    return false;

                // IN is tested first. A name ending in OUT cannot also end in IN, so the order
                // does not change the outcome.
                if (CurGuiInfo.DestineFuncName.ToUpper().EndsWith("IN"))
                {
                    IsEnter = true;
                    return true;
                }

                if (CurGuiInfo.DestineFuncName.ToUpper().EndsWith("OUT"))
                {
                    IsEnter = false;
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // An exception, such as one from a null CurGuiInfo, is treated as "not a direction
                // Gui" and is not logged.
                return false;
            }
        }

#endregion
    }
}
