using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class DestineFuncInterfaceTests
    {
        private static readonly DestineFuncInterface Funcs = new DestineFuncInterface(Mine.Map, SampleMine.GroupCode, SampleMine.MineCode);

        [Fact]
        public void TectonicBoundDistancesAndFlag()
        {
            Mine.Reset();
            // DF201's face (170, 310) is 60 m north of the bound's polygon, its roadway outside it.
            Assert.Equal(60, Funcs.GetDistToTetocEffectBoundIn(Mine.DugFace, 13, Mine.StepType, "", ""), 6);
            Assert.Equal(32767, Funcs.GetDistToTetocEffectBoundOut(Mine.DugFace, 13, Mine.StepType, "", ""));
            Assert.Equal(1, Funcs.IsInTetocEffectBound(Mine.DugFace, 13, Mine.StepType, "", ""));
            // CF101's face line (200, 0)-(200, 150): its goaf meets the polygon; the nearest vertex is 50 m from its edge.
            Assert.Equal(0, Funcs.GetDistToTetocEffectBoundIn(Mine.CoalFace, 3, Mine.StepType, "", ""));
            Assert.Equal(50, AOMapSupport.GetCoalFaceToTetocBoundDist(Mine.Map, SampleMine.CoalFaceCode, SampleMine.CoalSeamCode, 3,
                EnumSpatialGuiDirect.WithinArea), 6);
            Assert.Equal(0, Funcs.IsInTetocEffectBound(Mine.CoalFace, 3, Mine.StepType, "", ""));
        }
    }
}
