using System;
using System.Collections.Generic;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class WorkFaceForecastTests
    {
        [Fact]
        public void DoForecastGradesTheSampleFaceRedAndKeepsItsResult()
        {
            Mine.Reset();
            WorkFaceForecast pForecast = Mine.Forecast(Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID));

            WFForecastResultInfo pResult = pForecast.DoForecast();

            Assert.Equal(EnumForecastSynGrade.Red, pResult.SynGrade);
            Assert.Equal("最大钻屑量值虽未超过其临界值，但其连续3个预测循环均超过其临界值的90.00％，煤炮声小，" +
                "根据上述状况本系统判断该工作面发生突出危险的趋势较强，趋势预警的结果为红色警报，应重点加以关注！", pResult.ResultDescription);
            Assert.Same(pResult, pForecast.CurForecastResultInfo);
        }

        [Fact]
        public void SpatialAlertsAreWordedInTheirOwnGroupAfterTheTimeGroup()
        {
            // DF201 is 30 m from the outburst danger area (orange band 20..50 m); T was above 90% of its limit three runs running.
            Mine.Reset(Mine.Gui("GuiID, GuiEnName, GuiChName, GuiProcessType, GuiEffectType, DestineFuncName",
                    "20, 'DZ', '距突出危险区', 3, 1, 'GetDistToOutburstDanagerAreaIn'"),
                Mine.Gui("GuiID, GuiEnName, GuiChName, GuiProcessType, GuiEffectType", "21, 'T', '钻孔瓦斯衰减', 1, 2"),
                "INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (21, 10);", Mine.History("DF201", 5, 21, 9.5, 9.6, 9.7));

            WFForecastResultInfo pResult = Mine.Forecast(Mine.Calc(Mine.DugFace, 13)).DoForecast();

            Assert.Equal(EnumForecastSynGrade.Red, pResult.SynGrade);
            Assert.StartsWith("钻孔瓦斯衰减值虽未超过其临界值，但其连续3个预测循环均超过其临界值的90.00％\"距突出危险区\"为30.00米，根据上述状况", pResult.ResultDescription);
        }

        [Fact]
        public void GetGuiInfoByEffectTypeCountsBoreAndBoreDepthRowsOnce()
        {
            Mine.Reset("INSERT INTO TblBoreGuiData (BoreID, GuiID, OperationLogID, GuiDestValue, UseState) VALUES (31, 30, 3, 1, 0);" +
                "INSERT INTO TblBoreDepthGuiData (BoreID, Depth, GuiID, OperationLogID, GuiDestValue, UseState) VALUES (31, 4, 31, 3, 2, 0);");
            List<WFPGuiBaseInfo> AllGuiInfo = new List<WFPGuiBaseInfo>
            {
                new QulGuiInfo { GuiID = 30, GuiEnName = "B", GuiDimensionType = EnumGuiDimensionType.BoreGui, GuiEffectType = EnumGuiEffectType.Qualitive },
                new QulGuiInfo { GuiID = 31, GuiEnName = "D", GuiDimensionType = EnumGuiDimensionType.BoreDepthGui, GuiEffectType = EnumGuiEffectType.Qualitive }
            };
            WorkFaceGuiDataInfo pData = new WorkFaceGuiDataInfo(Mine.CoalFace, EnumWorkFaceAdvanceType.Recovery, Mine.StepType, 3, AllGuiInfo,
                new List<int> { 31 }, SampleMine.NewestGeneralRID);
            Assert.True(pData.LoadGuiSourceValue());

            int nCount, nScoreSum;
            Dictionary<EnumQulGuiScore, int> ScoreList;
            Dictionary<EnumQulGuiScore, List<int>> GuiIDList;
            Assert.True(WorkFaceForecast.GetGuiInfoByEffectType(AllGuiInfo, pData, EnumGuiEffectType.Qualitive,
                out nCount, out nScoreSum, out ScoreList, out GuiIDList));

            Assert.Equal(2, nCount);
            Assert.Equal(3, nScoreSum);
            Assert.Equal(new[] { 30 }, GuiIDList[EnumQulGuiScore.Weak]);
            Assert.Equal(new[] { 31 }, GuiIDList[EnumQulGuiScore.Medium]);
        }
    }
}
