/*
 * Base for work-face warning results, generic over the grade type; the siren and forecast results
 * fix it to their own grade enums. All values except the description are set once by the
 * constructor, and ResultDescription stays null until a caller assigns it.
 */
using System;
using IXVOTEC.MSRP.MetadataLib;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 工作面预警结果
    /// </summary>
    public abstract class WFResultInfo<TSynGrade>
    {
        protected WFResultInfo(WorkFaceBaseInfo WorkFaceInfo, TSynGrade SynGrade, EnumPrewarningStepType StepType, int WorkLogID,
            DateTime ResultTime, EnumWorkFaceAdvanceType AdvanceType, DateTime GatherTime)
        {
            this.WorkFaceInfo = WorkFaceInfo;
            this.SynGrade = SynGrade;
            this.StepType = StepType;
            this.WorkLogID = WorkLogID;
            this.ResultTime = ResultTime;
            this.AdvanceType = AdvanceType;
            // ResultTime marks when the result was produced and GatherTime when the indicators
            // were collected; both are stored as given, with no check on their order.
            this.GatherTime = GatherTime;
        }

        public WorkFaceBaseInfo WorkFaceInfo { get; private set; }
        /// <summary>
        /// 预警等级
        /// </summary>
        public TSynGrade SynGrade { get; private set; }
        public EnumPrewarningStepType StepType { get; private set; }
        public int WorkLogID { get; private set; }
        /// <summary>
        /// 预警时间
        /// </summary>
        public DateTime ResultTime { get; private set; }
        public EnumWorkFaceAdvanceType AdvanceType { get; private set; }
        /// <summary>
        /// 指标采集时间
        /// </summary>
        public DateTime GatherTime { get; private set; }
        /// <summary>
        /// 预警说明
        /// </summary>
        public string ResultDescription { get; set; }
    }
}
