/*
 * Tests how the face data set edits and saves source values on the sample coal face, with bores 31
 * and 32 counted as valid.
 */
using System.Collections.Generic;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class WorkFaceGuiDataInfoTests
    {
        /// <summary>
        /// Shared setup: a fresh sample, every catalogue indicator, and source values loaded for
        /// the newest work log; the load must succeed.
        /// </summary>
        private static WorkFaceGuiDataInfo LoadSampleFace()
        {
            Mine.Reset();
            WorkFaceGuiDataInfo pData = new WorkFaceGuiDataInfo(Mine.CoalFace, EnumWorkFaceAdvanceType.Recovery, Mine.StepType, SampleMine.NewestWorkLogID,
                WFPGuiBaseInfo.GetAllGuiInfo(), new List<int> { 31, 32 }, SampleMine.NewestGeneralRID);
            Assert.True(pData.LoadGuiSourceValue());
            return pData;
        }

        [Fact]
        public void AddNewGuiValueTakesOnlyWholeIDsOfTheIndicatorsDimension()
        {
            WorkFaceGuiDataInfo pData = LoadSampleFace();

            // The face's IDs are 3..10: bore indicator 1 is none of them, though "10" holds its digit.
            Assert.False(pData.AddNewGuiValue(1, 5.0));
            // Indicator 3 is one of the face's IDs, so the value is accepted.
            Assert.True(pData.AddNewGuiValue(3, 5.0));
        }

        [Fact]
        public void AValueAddedAndSavedIsUpdatedByTheNextSave()
        {
            WorkFaceGuiDataInfo pData = LoadSampleFace();
            Assert.True(pData.AddNewGuiValue(3, 5.0));
            Assert.True(pData.SaveToDB());

            // After the first save the row already exists, so the second save must update it in
            // place: the query finds exactly one row for indicator 3, holding 6.0.
            Assert.True(pData.UpdateGuiDestValue(3, 6.0));
            Assert.True(pData.SaveToDB());

            Assert.Equal(new[] { new object[] { 6.0 } }, Mine.Query("SELECT GuiDestValue FROM TblWFPGuiData WHERE GuiID=3"));
        }
    }
}
