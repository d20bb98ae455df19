/*
 * Tests the siren stage, which grades the freshly calculated indicators of the sample coal face
 * against their limits and history. The DoSiren helper resets the sample with the given SQL,
 * calculates the newest work log and returns the siren result.
 */
using System.Linq;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class WorkFaceSirenTests
    {
        private static WFSirenResultInfo DoSiren(params string[] Sql)
        {
            Mine.Reset(Sql);
            return Mine.Siren(Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID)).DoSiren();
        }

        /// <summary>
        /// Single fails the test if the indicator has no detail or more than one.
        /// </summary>
        private static EnumSirenSynGrade DetailGrade(WFSirenResultInfo pResult, int GuiID)
        {
            return pResult.ResultDetailInfo.Single(d => d.GuiID == GuiID).SirenSynGrade;
        }

        [Fact]
        public void DoSirenWarnsOfTheSampleFacesCuttingsAboveNinetyPercentThreeRunsRunning()
        {
            Mine.Reset();
            WorkFaceSiren pSiren = Mine.Siren(Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID));

            WFSirenResultInfo pResult = pSiren.DoSiren();

            Assert.Equal(EnumSirenSynGrade.临界, pResult.SynGrade);
            Assert.Equal("\"最大钻屑量\"值连续三个循环超过临界值的90%,\"最大钻屑量\"指标值上个预测循环超标", pResult.ResultDescription);
            // Face indicators 3, 4 and 5 come first, then bore indicators 1 and 2 once for each of
            // the two bores; only indicator 3 is graded other than 正常.
            Assert.Equal(new[] { 3, 4, 5, 1, 2, 1, 2 }, pResult.ResultDetailInfo.Select(d => d.GuiID));
            Assert.Equal(new[] { EnumSirenSynGrade.临界 }, pResult.ResultDetailInfo.Select(d => d.SirenSynGrade).Where(g => g != EnumSirenSynGrade.正常));
            Assert.Same(pResult, pSiren.CurSirenResultInfo);
        }

        [Fact]
        public void AValueReachingItsLimitOverflowsTheDictionary()
        {
            // The gas pressure value is 0.62, so a limit of exactly 0.62 is reached and counts as
            // overflowing.
            WFSirenResultInfo pResult = DoSiren("UPDATE WFPQunGuiValue SET CriticalValue=0.62 WHERE GuiID=4;");

            Assert.Equal(EnumSirenSynGrade.字典超限, pResult.SynGrade);
            Assert.Equal(EnumSirenSynGrade.字典超限, DetailGrade(pResult, 4));
        }

        [Fact]
        public void OnlyTheLastRunAboveNinetyPercentMarksTheValueAndTheFace()
        {
            // Earlier runs at 5.0 stay under 5.4 (90% of the limit 6), so the three-run remark
            // disappears and only the last-run remark remains.
            WFSirenResultInfo pResult = DoSiren("UPDATE enumWFPPreDetTableRO SET GuiDestValue=5.0 WHERE GuiID=3 AND PreMasterID<3;");

            Assert.Equal(EnumSirenSynGrade.临界, pResult.SynGrade);
            Assert.Equal(EnumSirenSynGrade.临界, DetailGrade(pResult, 3));
            Assert.Equal("\"最大钻屑量\"指标值上个预测循环超标", pResult.ResultDescription);
        }

        [Fact]
        public void AGeologicalZoneIndicatorOutsideEveryZoneGivesNoDetail()
        {
            // 喷孔 (entered 无, 0) taken as a geological zone indicator (effect 5) that warns directly.
            WFSirenResultInfo pResult = DoSiren("UPDATE WFPGuiCatalog SET GuiEffectType=5, IsDirectPrewarning=1 WHERE GuiID=8;");

            // The face still grades 临界 because of SMAX.
            Assert.Equal(EnumSirenSynGrade.临界, pResult.SynGrade);
            Assert.DoesNotContain(pResult.ResultDetailInfo, d => d.GuiID == 8);
        }

        [Fact]
        public void MethaneOverTheLimitTakesOverTheResult()
        {
            Mine.Reset();
            WorkFaceSiren pSiren = Mine.Siren(Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID));
            WFPCoalFaceSensorInfo pSensorValues = SampleMine.CreateCoalFaceSensorValues();
            // 12.3 is above the 10% methane limit named in the expected text; the sensor values
            // are looked up by face code.
            pSensorValues.AddSensorValue(EnumCoalFaceSensorType.WorkFaceCH4Sensor, 12.3);
            DestineFuncInterface.CoalFaceSensorValueList[SampleMine.CoalFaceCode] = pSensorValues;

            WFSirenResultInfo pResult = pSiren.DoSiren();

            // The methane grade replaces the indicator grading entirely and leaves no details.
            Assert.Equal(EnumSirenSynGrade.回风瓦斯超限, pResult.SynGrade);
            Assert.Equal("工作面瓦斯浓度超过10%", pResult.ResultDescription);
            Assert.Empty(pResult.ResultDetailInfo);
        }

        [Theory]
        [InlineData(0.5, 0.6, EnumSirenSynGrade.字典超限)]
        [InlineData(0.6, 0.7, EnumSirenSynGrade.正常)]
        public void ADependentLimitAppliesOnlyInItsRangeOfTheOtherIndicator(double LimitBelowH4, double LimitFromH4, EnumSirenSynGrade Expected)
        {
            // The gas pressure's (0.62) limit depends on the mining height H, 4.1 here.
            WFSirenResultInfo pResult = DoSiren("DELETE FROM WFPQunGuiValue WHERE GuiID=4;" +
                "INSERT INTO WFPQunGuiValue (GuiID, CriticalValue, DependGuiID, DependMaxValue) VALUES (4, " + LimitBelowH4 + ", 6, 4);" +
                "INSERT INTO WFPQunGuiValue (GuiID, CriticalValue, DependGuiID, DependMinValue) VALUES (4, " + LimitFromH4 + ", 6, 4);");

            Assert.Equal(Expected, DetailGrade(pResult, 4));
        }
    }
}
