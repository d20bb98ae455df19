/*
 * Tests the indicator calculation stage on face CF101 for work log 3. It covers loading source
 * values and computing each kind of indicator: bore maximum, formula, predefined function, outer
 * reference and depth-wise. It also covers marking the run's rows and sheet and reading the
 * history. Most tests add catalogue rows or data through Mine.Reset, then read what was written to
 * the face, bore and depth tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class WorkFaceGuiValueCalcTests
    {
        /// <summary>
        /// Values are rounded to 3 decimals, so results such as 7.458 compare exactly despite
        /// floating-point error.
        /// </summary>
        private static Dictionary<int, double> FaceValues()
        {
            return Mine.Query("SELECT GuiID, GuiDestValue FROM TblWFPGuiData WHERE FaceID='CF101' AND OperationLogID=3")
                .ToDictionary(row => (int)row[0], row => Math.Round((double)row[1], 3));
        }

        [Theory]
        [InlineData(EnumWorkFaceAdvanceType.Recovery, new[] { 8, 9 })]
        [InlineData(EnumWorkFaceAdvanceType.Forward, new int[0])]
        public void LoadNewestGuiSourceValueDropsTheLastCalculatedValuesFirst(EnumWorkFaceAdvanceType AdvanceType, int[] LoadedFaceGuiIDs)
        {
            // A value of SMAX calculated by an earlier run of log 3; Forward drops the entered values too.
            Mine.Reset("INSERT INTO TblWFPGuiData (FaceID, GuiID, OperationLogID, GuiSrcValue, GuiDestValue, UseState) VALUES ('CF101', 3, 3, 9, 9, 0);");
            WorkFaceGuiValueCalc pCalc = new WorkFaceGuiValueCalc(Mine.CoalFace, AdvanceType, 3, Mine.MapEntity, Mine.StepType,
                WFPGuiBaseInfo.GetAllGuiInfo(), SampleMine.NewestGeneralRID);

            Assert.True(pCalc.LoadNewestGuiSourceValue());

            Assert.Equal(EnumWorkFaceDataCalcState.LoadedGuiSrcValue, pCalc.DataCalcState);
            // Both sample bores count as valid.
            Assert.Equal(new List<int> { 31, 32 }, pCalc.AllValidBoreInfoList);
            Assert.Equal(LoadedFaceGuiIDs, pCalc.CurWorkFaceGuiDataInfo.WorkFaceGuiDataTable.Rows.Cast<System.Data.DataRow>().Select(row => (int)row["GuiID"]));
            // Recovery keeps the entered indicators 8 and 9 and drops the SMAX row calculated
            // earlier, while Forward keeps no face rows. The count query checks that the dropped
            // rows are gone from the table, not only from the loaded data.
            Assert.Equal(LoadedFaceGuiIDs.Length, Mine.Query("SELECT GuiID FROM TblWFPGuiData").Count);
        }

        [Fact]
        public void CalcGuiDestValueAndSaveStoresEveryKindOfIndicator()
        {
            Mine.Reset();

            WorkFaceGuiValueCalc pCalc = Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Assert.Equal(EnumWorkFaceDataCalcState.CalcGuiDestValueAndSave, pCalc.DataCalcState);
            // 3 MAX(S) over the bores, 4-6 and 10 predefined functions, 7 the seam's thickness, 8 and 9 the entered options' scores.
            Assert.Equal(new Dictionary<int, double> { { 3, 5.8 }, { 4, 0.62 }, { 5, 7.458 }, { 6, 4.1 }, { 7, 4.2 }, { 8, 0 }, { 9, 1 }, { 10, 0 } }, FaceValues());
            // Face indicator 3 is the larger of the two bores' indicator 1 values: max(5.2, 5.8) =
            // 5.8.
            Assert.Equal(new[] { new object[] { 31, 1, 5.2 }, new object[] { 31, 2, 3.1 }, new object[] { 32, 1, 5.8 }, new object[] { 32, 2, 3.6 } },
                Mine.Query("SELECT BoreID, GuiID, GuiDestValue FROM TblBoreGuiData ORDER BY BoreID, GuiID"));
        }

        [Fact]
        public void FormulasRewriteAbsAndStoreWhatIsNoNumberAsZero()
        {
            // With SMAX at 5.8: ABS(5.8 - 7) = 1.2, then 1 - 1.2 = -0.2, ABS gives 0.2, and times
            // 2 is 0.4. SMAX/0 and the incomplete 'SMAX+' yield no number, so both are stored as
            // 0.
            Mine.Reset(Mine.Gui("GuiID, GuiEnName, GuiProcessType, CalcExpression, CalcExpressionPararmGuis", "23, 'ABSD', 2, 'ABS(1-ABS(SMAX-7))*2', 'SMAX'"),
                Mine.Gui("GuiID, GuiEnName, GuiProcessType, CalcExpression, CalcExpressionPararmGuis", "24, 'DIV0', 2, 'SMAX/0', 'SMAX'"),
                Mine.Gui("GuiID, GuiEnName, GuiProcessType, CalcExpression, CalcExpressionPararmGuis", "25, 'BAD', 2, 'SMAX+', 'SMAX'"));

            Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Dictionary<int, double> Values = FaceValues();
            Assert.Equal(0.4, Values[23]);
            Assert.Equal(0, Values[24]);
            Assert.Equal(0, Values[25]);
        }

        [Fact]
        public void ADynamicIndicatorKeepsItsValueAndStoresNoValueAsZero()
        {
            Mine.Reset(Mine.Gui("GuiID, GuiEnName, GuiProcessType, DestineFuncName", "23, 'V30', 3, 'GetWorkFaceV30Value'"),
                Mine.Gui("GuiID, GuiEnName, GuiProcessType, DestineFuncName", "24, 'V60', 3, 'GetWorkFaceV60Value'"));
            // The predefined-function dictionary is keyed by face code; V60 gets no entry, so its
            // value comes out as 0.
            DestineFuncInterface.V30ValueDict[SampleMine.CoalFaceCode] = 40000;

            Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Dictionary<int, double> Values = FaceValues();
            Assert.Equal(40000, Values[23]);
            Assert.Equal(0, Values[24]);
        }

        [Fact]
        public void AnOuterReferenceToAFaceIndicatorFillsEveryBore()
        {
            // HMB is a bore indicator (dimension 1) filled by outer reference type 1 from face
            // indicator HM. Both bores take the face's 4.2, the seam thickness held by indicator
            // 7.
            Mine.Reset(Mine.Gui("GuiID, GuiEnName, GuiChName, GuiDimensionType, GuiProcessType, OuterRefType, OuterRefFieldOrGui",
                "22, 'HMB', '钻孔处煤层厚度', 1, 4, 1, 'HM'"));

            Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Assert.Equal(new[] { new object[] { 31, 4.2 }, new object[] { 32, 4.2 } },
                Mine.Query("SELECT BoreID, GuiDestValue FROM TblBoreGuiData WHERE GuiID=22 ORDER BY BoreID"));
        }

        [Fact]
        public void ComputedDepthIndicatorsTakeTheDepthsEnteredAtEachBore()
        {
            // SD is entered per depth: bore 31 at depths 2 and 4 (2.0 and 3.0), bore 32 at depth 6
            // (5.0). SDK = SD × 1.5 gives 3.0, 4.5 and 7.5 at those depths. QD, outer reference
            // type 2 to Q, copies each bore's Q to every depth of that bore: 3.1 for bore 31 and
            // 3.6 for bore 32, the same numbers as bore indicator 2.
            string strDepthRow = "INSERT INTO TblBoreDepthGuiData (GeneralRID, BoreID, Depth, GuiID, OperationLogID, GuiSrcValue, UseState) VALUES (4, {0}, {1}, 26, 3, {2}, 0);";
            Mine.Reset(Mine.Gui("GuiID, GuiEnName, GuiDimensionType, GuiProcessType", "26, 'SD', 2, 1"),
                Mine.Gui("GuiID, GuiEnName, GuiDimensionType, GuiProcessType, CalcExpression, CalcExpressionPararmGuis", "27, 'SDK', 2, 2, 'SD*1.5', 'SD'"),
                Mine.Gui("GuiID, GuiEnName, GuiDimensionType, GuiProcessType, OuterRefType, OuterRefFieldOrGui", "28, 'QD', 2, 4, 2, 'Q'"),
                string.Format(strDepthRow, 31, 2, 2.0) + string.Format(strDepthRow, 31, 4, 3.0) + string.Format(strDepthRow, 32, 6, 5.0));

            Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Assert.Equal(new[] { new object[] { 27, 31, 2, 3.0 }, new object[] { 27, 31, 4, 4.5 }, new object[] { 27, 32, 6, 7.5 },
                new object[] { 28, 31, 2, 3.1 }, new object[] { 28, 31, 4, 3.1 }, new object[] { 28, 32, 6, 3.6 } },
                Mine.Query("SELECT GuiID, BoreID, Depth, GuiDestValue FROM TblBoreDepthGuiData WHERE GuiID>26 ORDER BY GuiID, BoreID, Depth"));
        }

        [Fact]
        public void UpdateAllGuiDataUseStateMarksTheRowsOfTheRunWithItsStep()
        {
            Mine.Reset();
            WorkFaceGuiValueCalc pCalc = Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Assert.True(pCalc.UpdateAllGuiDataUseState());

            // All 8 face rows and all 4 bore rows of the run share UseState 1 afterwards.
            Assert.Equal(new[] { new object[] { 1, 8 } }, Mine.Query("SELECT UseState, COUNT(*) FROM TblWFPGuiData GROUP BY UseState"));
            Assert.Equal(new[] { new object[] { 1, 4 } }, Mine.Query("SELECT UseState, COUNT(*) FROM TblBoreGuiData GROUP BY UseState"));
        }

        [Fact]
        public void UpdateOutburstSheetStatusFlagsTheSheetAndLinksTheResults()
        {
            // Adds two master rows, 10 and 11, for CF101 with a NULL in the column the test later
            // reads as GeneralRID.
            Mine.Reset("INSERT INTO enumWFPPreMasterRO VALUES (10, NULL, 'CF101', 1, 0); INSERT INTO enumWFPPreMasterRO VALUES (11, NULL, 'CF101', 1, 0);");
            WorkFaceGuiValueCalc pCalc = Mine.Calc(Mine.CoalFace, SampleMine.NewestWorkLogID);

            Assert.True(pCalc.UpdateOutburstSheetStatus(10, 11));

            // The run's sheet, RID 4, is flagged as prewarning and both masters now point at it.
            // With GeneralRID -1 there is no sheet, so the call returns false.
            Assert.Equal(new[] { new object[] { 4, 1 } }, Mine.Query("SELECT RID, IsPrewarning FROM enumWFPGeneralSheetInfoRO WHERE RID=4"));
            Assert.Equal(new[] { new object[] { 10, 4 }, new object[] { 11, 4 } },
                Mine.Query("SELECT PreMasterID, GeneralRID FROM enumWFPPreMasterRO WHERE PreMasterID>=10"));
            // No sheet of this run: nothing to flag.
            Assert.False(new WorkFaceGuiValueCalc(Mine.CoalFace, EnumWorkFaceAdvanceType.Recovery, 3, Mine.MapEntity, Mine.StepType,
                pCalc.AllGuiInfoList, -1).UpdateOutburstSheetStatus(10, 11));
        }

        [Fact]
        public void GetHistoryGuiDestValueTakesTheHighestValueOfTheNewestAutomaticRuns()
        {
            // Run 3 holds a second, higher SMAX; run 9 was not automatic.
            Mine.Reset("INSERT INTO enumWFPPreDetTableRO VALUES (3, 3, 5.9); INSERT INTO enumWFPPreMasterRO VALUES (9, NULL, 'CF101', 1, 1);" +
                "INSERT INTO enumWFPPreDetTableRO VALUES (9, 3, 8);");

            // Asks for indicator 3 over the last 2 runs. Run 9 is skipped as not automatic, and
            // run 3 reports 5.9, the larger of its two SMAX rows; the keys are run IDs in
            // ascending order.
            SortedList<int, double> History = WorkFaceGuiValueCalc.GetHistoryGuiDestValue(SampleMine.CoalFaceCode, 3, 2);

            Assert.Equal(new[] { 2, 3 }, History.Keys);
            Assert.Equal(new[] { 5.6, 5.9 }, History.Values);
        }
    }
}
