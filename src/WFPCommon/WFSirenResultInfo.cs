/*
 * Specializes the work-face result with the immediate warning grade and carries the per-indicator
 * details behind it.
 */
using System;
using System.Collections.Generic;
using IXVOTEC.MSRP.MetadataLib;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 临时预警结果
    /// </summary>
    public class WFSirenResultInfo : WFResultInfo<EnumSirenSynGrade>
    {
        /// <summary>
        /// Leaves ResultDetailInfo null; callers assign the list after construction.
        /// </summary>
        public WFSirenResultInfo(WorkFaceBaseInfo WorkFaceInfo, EnumSirenSynGrade SynGrade, EnumPrewarningStepType StepType, int WorkLogID,
            DateTime ResultTime, EnumWorkFaceAdvanceType AdvanceType, DateTime GatherTime)
            : base(WorkFaceInfo, SynGrade, StepType, WorkLogID, ResultTime, AdvanceType, GatherTime)
        {
        }

        /// <summary>
        /// 预警明细
        /// </summary>
        public List<WFPResultDetailInfo> ResultDetailInfo { get; set; }
    }
}
