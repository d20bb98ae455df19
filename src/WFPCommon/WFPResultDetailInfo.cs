namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 预警结果明细: one indicator value (of the face, a bore, or a bore depth) and its grade
    /// </summary>
    public class WFPResultDetailInfo
    {
        public WFPResultDetailInfo(int GuiID, double GuiSrcValue, double GuiDestValue, EnumSirenSynGrade SirenSynGrade)
            : this(GuiID, -1, -1, GuiSrcValue, GuiDestValue, SirenSynGrade)
        {
        }

        public WFPResultDetailInfo(int GuiID, int BoreID, double GuiSrcValue, double GuiDestValue, EnumSirenSynGrade SirenSynGrade)
            : this(GuiID, BoreID, -1, GuiSrcValue, GuiDestValue, SirenSynGrade)
        {
        }

        public WFPResultDetailInfo(int GuiID, int BoreID, int Depth, double GuiSrcValue, double GuiDestValue, EnumSirenSynGrade SirenSynGrade)
        {
            this.GuiID = GuiID;
            this.BoreID = BoreID;
            this.Depth = Depth;
            this.GuiSrcValue = GuiSrcValue;
            this.GuiDestValue = GuiDestValue;
            this.SirenSynGrade = SirenSynGrade;
        }

        public int GuiID { get; private set; }
        /// <summary>
        /// 钻孔编号, -1 for a face indicator
        /// </summary>
        public int BoreID { get; private set; }
        /// <summary>
        /// 钻孔深度, -1 unless a depth indicator
        /// </summary>
        public int Depth { get; private set; }
        public double GuiSrcValue { get; private set; }
        public double GuiDestValue { get; private set; }
        public EnumSirenSynGrade SirenSynGrade { get; private set; }
    }
}
