using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class WorkFaceGuiValueCalcTests
    {
        [Fact]
        public void AnOuterReferenceToAFaceIndicatorFillsEveryBore()
        {
            Mine.Reset(Mine.Gui("GuiID, GuiEnName, GuiChName, GuiDimensionType, GuiProcessType, OuterRefType, OuterRefFieldOrGui",
                "22, 'HMB', '钻孔处煤层厚度', 1, 4, 1, 'HM'"));

            Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Assert.Equal(new[] { new object[] { 31, 4.2 }, new object[] { 32, 4.2 } },
                Mine.Query("SELECT BoreID, GuiDestValue FROM TblBoreGuiData WHERE GuiID=22 ORDER BY BoreID"));
        }
    }
}
