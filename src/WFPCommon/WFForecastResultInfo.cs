/*
 * Specializes the shared work-face result with the three-level forecast grade and adds no members;
 * each constructor argument passes unchanged to WFResultInfo.
 */
using System;
using IXVOTEC.MSRP.MetadataLib;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 趋势预警结果
    /// </summary>
    public class WFForecastResultInfo : WFResultInfo<EnumForecastSynGrade>
    {
        public WFForecastResultInfo(WorkFaceBaseInfo WorkFaceInfo, EnumForecastSynGrade SynGrade, EnumPrewarningStepType StepType, int WorkLogID,
            DateTime ResultTime, EnumWorkFaceAdvanceType AdvanceType, DateTime GatherTime)
            : base(WorkFaceInfo, SynGrade, StepType, WorkLogID, ResultTime, AdvanceType, GatherTime)
        {
        }
    }
}
