/*
 * Checks the forecast stage from start to finish. Each test rebuilds the sample mine, optionally
 * altered by SQL, calculates the indicators of a face for one work log, hands them to a forecast,
 * and reads the grade and wording of the result. The theory covers one red and one orange case for
 * each indicator group: raw data, time, spatial and qualitative. The last test calls the static
 * scoring helper directly on a hand-built data set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
            // The sample face's cuttings stay above 90% of their limit over three runs, and the
            // expected wording reports this as the red trigger.
            Mine.Reset();
            WorkFaceForecast pForecast = Mine.Forecast(Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID));

            WFForecastResultInfo pResult = pForecast.DoForecast();

            Assert.Equal(EnumForecastSynGrade.Red, pResult.SynGrade);
            Assert.Equal("最大钻屑量值虽未超过其临界值，但其连续3个预测循环均超过其临界值的90.00％，煤炮声小，" +
                "根据上述状况本系统判断该工作面发生突出危险的趋势较强，趋势预警的结果为红色警报，应重点加以关注！", pResult.ResultDescription);
            // DoForecast also keeps its result on the forecast object, and the test expects that
            // same instance.
            Assert.Same(pResult, pForecast.CurForecastResultInfo);
        }

        private const string CDistanceGui = "INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, GuiEffectType, DestineFuncName) " +
            "VALUES (20, 'DZ', '距突出危险区', 3, 1, 'GetDistToOutburstDanagerAreaIn');";
        private const string CTimeGui = "INSERT INTO WFPGuiCatalog (GuiID, GuiEnName, GuiChName, GuiProcessType, GuiEffectType) " +
            "VALUES (21, 'T', '钻孔瓦斯衰减', 1, 2); INSERT INTO WFPQunGuiValue (GuiID, CriticalValue) VALUES (21, 10);";
        private const string CRedPostfix = "，本系统判断该工作面发生突出危险的趋势较强";
        private const string COrangePostfix = "，本系统判断该工作面有发生突出危险的趋势";

        /// <summary>
        /// In the raw-data case, GuiDestValue = 5.3 - 0.1 × PreMasterID falls with each later run;
        /// for PreMasterIDs 1 to 4 it lies between 4.8 (80% of 6) and 5.4 (90%), so the grade is
        /// orange, shown as Yellow. In the time cases the limit is 10: 9.5, 9.6, 9.7 all pass 9.0
        /// and give Red; 8.5, 8.2, 8.1 pass 8.0 and never rise, so orange; 8.5, 8.1, 8.3 rises at
        /// the last step and gives Green with no wording.
        /// </summary>
        [Theory]
        // raw data: the sample's SMAX (limit 6) over 80% of it, not over 90%, and not rising, three runs running
        [InlineData("CF101", 3, "UPDATE enumWFPPreDetTableRO SET GuiDestValue=5.3-PreMasterID*0.1 WHERE GuiID=3;", "", EnumForecastSynGrade.Yellow,
            "最大钻屑量值虽未超过其临界值，但其连续3个预测循环均超过其临界值的80.00％，煤炮声小，根据上述状况")]
        // time: T (limit 10) over 90%, or over 80% and not rising from one run to the next, three runs running
        [InlineData("DF201", 13, CTimeGui, "9.5 9.6 9.7", EnumForecastSynGrade.Red,
            "钻孔瓦斯衰减值虽未超过其临界值，但其连续3个预测循环均超过其临界值的90.00％" + CRedPostfix)]
        [InlineData("DF201", 13, CTimeGui, "8.5 8.2 8.1", EnumForecastSynGrade.Yellow,
            "钻孔瓦斯衰减值虽未超过其临界值，但其连续3个预测循环均超过其临界值的80.00％" + COrangePostfix)]
        [InlineData("DF201", 13, CTimeGui, "8.5 8.1 8.3", EnumForecastSynGrade.Green, "")]
        // spatial: DF201 is 15 m from the outburst danger area after log 14 (red under 20 m), 30 m after log 13 (orange 20..50 m)
        [InlineData("DF201", 14, CDistanceGui + "INSERT INTO WFPDugLog VALUES (14, 'DF201', 15);", "", EnumForecastSynGrade.Red,
            "\"距突出危险区\"为15.00米" + CRedPostfix)]
        [InlineData("DF201", 13, CDistanceGui, "", EnumForecastSynGrade.Yellow, "\"距突出危险区\"为30.00米" + COrangePostfix)]
        // qualitative: 喷孔 有 (score 2) and 煤炮声 小 (1) are red by rule 10; 煤炮声 小 alone is orange by rule 12
        [InlineData("CF101", 3, "DELETE FROM enumWFPPreDetTableRO WHERE GuiID=3; UPDATE TblWFPGuiData SET GuiSrcValue=2 WHERE GuiID=8;", "",
            EnumForecastSynGrade.Red, "有喷孔现象，煤炮声小，根据上述状况本系统判断该工作面发生突出危险的趋势较强")]
        [InlineData("CF101", 3, "DELETE FROM enumWFPPreDetTableRO WHERE GuiID=3;", "", EnumForecastSynGrade.Yellow, "煤炮声小" + COrangePostfix)]
        public void EachGroupHasItsRedAndOrangeRule(string FaceCode, int WorkLogID, string Sql, string TimeGuiHistory,
            EnumForecastSynGrade Expected, string DescriptionStart)
        {
            double[] History = TimeGuiHistory.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(double.Parse).ToArray();
            // The history series belongs to indicator 21, the T indicator that CTimeGui inserts.
            Mine.Reset(Sql, Mine.History(FaceCode, 5, 21, History));
            // CF101 and DF201 are the only face codes in the data, so any code other than CF101
            // selects the dug face.
            WorkFaceBaseInfo pFace = FaceCode == "CF101" ? Mine.CoalFace : Mine.DugFace;

            WFForecastResultInfo pResult = Mine.Forecast(Mine.Calc(pFace, WorkLogID)).DoForecast();

            Assert.Equal(Expected, pResult.SynGrade);
            Assert.StartsWith(DescriptionStart, pResult.ResultDescription);
        }

        [Fact]
        public void SpatialAlertsAreWordedInTheirOwnGroupAfterTheTimeGroup()
        {
            // DF201 is 30 m from the outburst danger area (orange band 20..50 m); T was above 90% of its limit three runs running.
            Mine.Reset(CDistanceGui, CTimeGui, Mine.History("DF201", 5, 21, 9.5, 9.6, 9.7));

            // The red from T and the orange from the distance (30 m, inside the 20..50 m band)
            // must combine into a single Red grade.
            WFForecastResultInfo pResult = Mine.Forecast(Mine.Calc(Mine.DugFace, 13)).DoForecast();

            Assert.Equal(EnumForecastSynGrade.Red, pResult.SynGrade);
            // The expected text puts the T sentence first and the distance sentence straight after
            // it, with no separator, followed by one shared conclusion.
            Assert.StartsWith("钻孔瓦斯衰减值虽未超过其临界值，但其连续3个预测循环均超过其临界值的90.00％\"距突出危险区\"为30.00米，根据上述状况", pResult.ResultDescription);
        }

        [Fact]
        public void GetGuiInfoByEffectTypeCountsBoreAndBoreDepthRowsOnce()
        {
            // Bore 31 gets value 1 for bore indicator 30 and value 2 at depth 4 for depth
            // indicator 31, and both rows belong to work log 3, the log passed to the data set
            // below.
            Mine.Reset("INSERT INTO TblBoreGuiData (BoreID, GuiID, OperationLogID, GuiDestValue, UseState) VALUES (31, 30, 3, 1, 0);" +
                "INSERT INTO TblBoreDepthGuiData (BoreID, Depth, GuiID, OperationLogID, GuiDestValue, UseState) VALUES (31, 4, 31, 3, 2, 0);");
            List<WFPGuiBaseInfo> AllGuiInfo = new List<WFPGuiBaseInfo>
            {
                new QulGuiInfo { GuiID = 30, GuiEnName = "B", GuiDimensionType = EnumGuiDimensionType.BoreGui, GuiEffectType = EnumGuiEffectType.Qualitive },
                new QulGuiInfo { GuiID = 31, GuiEnName = "D", GuiDimensionType = EnumGuiDimensionType.BoreDepthGui, GuiEffectType = EnumGuiEffectType.Qualitive }
            };
            // Bore 31 is the only valid bore given to the data set.
            WorkFaceGuiDataInfo pData = new WorkFaceGuiDataInfo(Mine.CoalFace, EnumWorkFaceAdvanceType.Recovery, Mine.StepType, 3, AllGuiInfo,
                new List<int> { 31 }, SampleMine.NewestGeneralRID);
            Assert.True(pData.LoadGuiSourceValue());

            int nCount, nScoreSum;
            Dictionary<EnumQulGuiScore, int> ScoreList;
            Dictionary<EnumQulGuiScore, List<int>> GuiIDList;
            Assert.True(WorkFaceForecast.GetGuiInfoByEffectType(AllGuiInfo, pData, EnumGuiEffectType.Qualitive,
                out nCount, out nScoreSum, out ScoreList, out GuiIDList));

            // The two indicators score 1 and 2, so the count is 2 and the sum is 1 + 2 = 3. Each
            // lands in its own bucket: Weak for 1, Medium for 2.
            Assert.Equal(2, nCount);
            Assert.Equal(3, nScoreSum);
            Assert.Equal(new[] { 30 }, GuiIDList[EnumQulGuiScore.Weak]);
            Assert.Equal(new[] { 31 }, GuiIDList[EnumQulGuiScore.Medium]);
        }
    }
}
