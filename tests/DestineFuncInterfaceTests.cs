using System;
using System.Collections.Generic;
using IXVOTEC.MSRP.MetadataLib;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class DestineFuncInterfaceTests
    {
        private static readonly DestineFuncInterface Funcs = new DestineFuncInterface(Mine.Map, SampleMine.GroupCode, SampleMine.MineCode);

        /// <summary>
        /// A predefined function called as WorkFaceGuiValueCalc calls it, by its name.
        /// </summary>
        private static double Call(string FuncName, WorkFaceBaseInfo Face, int WorkLogID)
        {
            return (double)typeof(DestineFuncInterface).GetMethod(FuncName).Invoke(Funcs, new object[] { Face, WorkLogID, Mine.StepType, "", "" });
        }

        [Fact]
        public void MiningHeightAndSeamElevationAreTakenAtTheBoresElseAlongTheFaceLine()
        {
            Mine.Reset();
            // Bores 31 (200, 40) and 32 (200, 110): mining took 3 + 0.01 Y off the seam floor -300 + 0.05 Y - 0.02 X.
            Assert.Equal(4.1, Call("GetCurPosH", Mine.CoalFace, 3), 6);
            Assert.Equal(-302, Call("GetCurPosZ", Mine.CoalFace, 3), 6);
            Assert.Equal(6.1, Call("GetCurPosH", Mine.DugFace, 13), 6);
            Assert.Equal(-287.9, Call("GetCurPosZ", Mine.DugFace, 13), 6);

            // Without bores the face line (200, 0)-(200, 150) is sampled; the grid is flat in its outer 25 m.
            Mine.Execute("DELETE FROM TblPrewarningInfo;");
            Assert.Equal(4.5, Call("GetCurPosH", Mine.CoalFace, 3), 6);
            Assert.Equal(-302.75, Call("GetCurPosZ", Mine.CoalFace, 3), 6);
        }

        [Fact]
        public void GasPressureAndContentAreTheHighestForecastsAlongTheFaceLine()
        {
            Mine.Reset();
            // Pressure: the latest value measured in each geo cell the line crosses (0.45 in cell 2; 0.58, then 0.62 in cell 7).
            Assert.Equal(0.62, Call("GetCurPosGasP", Mine.CoalFace, 3));
            // Content: the weighted mean of the values measured around each point.
            Assert.Equal(7.458, Call("GetCurPosGasC", Mine.CoalFace, 3), 3);
        }

        [Fact]
        public void OutburstDangerAreaDistancesAndFlag()
        {
            Mine.Reset();
            // DF201's face (170, 310) is 30 m from the grade 2 area, its roadway outside every area; the grade 1 area 14 m away does not count.
            Assert.Equal(30, Call("GetDistToOutburstDanagerAreaIn", Mine.DugFace, 13), 6);
            Assert.Equal(30, Call("GetDistToOutburstDanagerAreaOut", Mine.DugFace, 13), 6);
            Assert.Equal(0, Call("IsInOutburstDanagerArea", Mine.DugFace, 13));
            // DF202's face (330, 310) lies in the layer's last area, 20 m from its edge; its roadway crosses the grade 2 area.
            Assert.Equal(20, Call("GetDistToOutburstDanagerAreaIn", Mine.Face("DF202", EnumWorkFaceType.Dug), 31), 6);
            Assert.Equal(32767, Call("GetDistToOutburstDanagerAreaOut", Mine.Face("DF202", EnumWorkFaceType.Dug), 31));
            Assert.Equal(1, Call("IsInOutburstDanagerArea", Mine.Face("DF202", EnumWorkFaceType.Dug), 31));
            // CF101's face line (200, 0)-(200, 150) and goaf lie 140 m south of the grade 2 area.
            Assert.Equal(140, Call("GetDistToOutburstDanagerAreaIn", Mine.CoalFace, 3), 6);
            Assert.Equal(140, Call("GetDistToOutburstDanagerAreaOut", Mine.CoalFace, 3), 6);
            Assert.Equal(0, Call("IsInOutburstDanagerArea", Mine.CoalFace, 3));
        }

        [Fact]
        public void TectonicBoundDistancesAndFlag()
        {
            Mine.Reset();
            // DF201's face (170, 310) is 60 m north of the first bound, its roadway outside both.
            Assert.Equal(60, Call("GetDistToTetocEffectBoundIn", Mine.DugFace, 13), 6);
            Assert.Equal(60, Call("GetDistToTetocEffectBoundOut", Mine.DugFace, 13), 6);
            Assert.Equal(0, Call("IsInTetocEffectBound", Mine.DugFace, 13));
            // DF202's face (330, 310) lies in the second bound.
            Assert.Equal(1, Call("IsInTetocEffectBound", Mine.Face("DF202", EnumWorkFaceType.Dug), 31));
            // CF101's face line (200, 0)-(200, 150): its goaf meets the first bound; the nearest vertex is 50 m from its edge.
            Assert.Equal(50, Call("GetDistToTetocEffectBoundIn", Mine.CoalFace, 3), 6);
            Assert.Equal(32767, Call("GetDistToTetocEffectBoundOut", Mine.CoalFace, 3));
            Assert.Equal(0, Call("IsInTetocEffectBound", Mine.CoalFace, 3));
        }

        [Fact]
        public void GetDistFromCrossFaceToCoalSeamMeasuresToTheNearestSeam()
        {
            Mine.Reset();
            // XC301's face (350, 210, -317) lies 20.5 m under the seam floor, which slopes 0.05 north and 0.02 west.
            Assert.Equal(20.5 / Math.Sqrt(1 + 0.05 * 0.05 + 0.02 * 0.02), Call("GetDistFromCrossFaceToCoalSeam", Mine.CrossFace, 21), 0.01);
        }

        [Fact]
        public void MonitoringValuesAreTheHostsOrNone()
        {
            Mine.Reset();
            SortedList<int, EnumKJDynamicGui> UsedDynamicGui = new SortedList<int, EnumKJDynamicGui> { { 1, EnumKJDynamicGui.WaveCrest }, { 2, EnumKJDynamicGui.V60 } };
            DestineFuncInterface.WaveCrestValueDict[SampleMine.CoalFaceCode] = 0;
            Assert.True(DestineFuncInterface.IsAllKJDynamicGuiValueEmpty(SampleMine.CoalFaceCode, UsedDynamicGui));

            string[] FuncNames = { "GetWaveCrestValue", "GetWaveWidthValue", "GetWorkFaceKVValue", "GetWorkFaceV30Value", "GetWorkFaceV60Value" };
            Dictionary<string, double>[] Values = { DestineFuncInterface.WaveCrestValueDict, DestineFuncInterface.WaveWidthValueDict,
                DestineFuncInterface.KVValueDict, DestineFuncInterface.V30ValueDict, DestineFuncInterface.V60ValueDict };
            for (int i = 0; i < FuncNames.Length; i++)
            {
                Values[i][SampleMine.CoalFaceCode] = i + 0.5;
                Assert.Equal(i + 0.5, Call(FuncNames[i], Mine.CoalFace, 3));
                Assert.Equal(32767, Call(FuncNames[i], Mine.DugFace, 13));
            }
            Assert.False(DestineFuncInterface.IsAllKJDynamicGuiValueEmpty(SampleMine.CoalFaceCode, UsedDynamicGui));
        }

        [Theory]
        [InlineData(EnumWorkFaceType.Coal, 0, 12.3, 1, "工作面瓦斯浓度超过10%")]
        [InlineData(EnumWorkFaceType.Coal, 0, 1.2, 30, "工作面瓦斯浓度持续30分钟超过1%")]
        [InlineData(EnumWorkFaceType.Coal, 0, 1.2, 29, "")]
        [InlineData(EnumWorkFaceType.Coal, 2, 1.1, 1, "工作面进风瓦斯浓度超过1%或回风瓦斯浓度持续30分钟超过1%")]
        [InlineData(EnumWorkFaceType.Dug, 0, 10, 1, "碛头瓦斯浓度超过10%")]
        [InlineData(EnumWorkFaceType.Dug, 1, 1.1, 30, "工作面瓦斯或回风瓦斯浓度持续30分钟超过1%")]
        public void CheckWorkFaceCH4ValueIsOverNamesTheFirstLimitPassed(EnumWorkFaceType FaceType, int Sensor, double Value, int Minutes, string Expected)
        {
            Mine.Reset();
            WFPCoalFaceSensorInfo pCoalFaceValues = new WFPCoalFaceSensorInfo();
            WFPDugFaceSensorInfo pDugFaceValues = new WFPDugFaceSensorInfo();
            for (int i = 0; i < Minutes; i++)
            {
                pCoalFaceValues.AddSensorValue((EnumCoalFaceSensorType)Sensor, Value);
                pDugFaceValues.AddSensorValue((EnumDugFaceSensorType)Sensor, Value);
            }
            DestineFuncInterface.CoalFaceSensorValueList["F"] = pCoalFaceValues;
            DestineFuncInterface.DugFaceSensorValueList["F"] = pDugFaceValues;

            string Description;
            Assert.Equal(Expected != "", DestineFuncInterface.CheckWorkFaceCH4ValueIsOver(Mine.Face("F", FaceType), out Description));
            Assert.Equal(Expected, Description);
        }

        [Theory]
        [InlineData("GetCurPosH", "CF101", EnumWorkFaceType.Coal, "M9", 3, 0)]
        [InlineData("GetCurPosGasP", "CF101", EnumWorkFaceType.Coal, "M9", 3, 0)]
        [InlineData("GetCurPosGasP", "DF201", EnumWorkFaceType.Dug, "M3", 13, 32767)]
        [InlineData("GetCurPosGasC", "DF201", EnumWorkFaceType.Dug, "M3", 99, 32767)]
        [InlineData("GetDistToOutburstDanagerAreaIn", "DF201", EnumWorkFaceType.Dug, "M9", 13, 32767)]
        [InlineData("IsInOutburstDanagerArea", "DF201", EnumWorkFaceType.Dug, "M9", 13, 0)]
        [InlineData("GetDistToTetocEffectBoundIn", "CF101", EnumWorkFaceType.Coal, "M9", 3, 32767)]
        [InlineData("GetDistToTetocEffectBoundOut", "XX", EnumWorkFaceType.Dug, "M3", 13, 32767)]
        [InlineData("GetDistFromCrossFaceToCoalSeam", "XC301", EnumWorkFaceType.Cross, "M3", 99, 0)]
        [InlineData("GetDistFromCrossFaceToCoalSeam", "DF201", EnumWorkFaceType.Dug, "M3", 13, 32767)]
        public void AMissingLayerOrRecordGivesTheFunctionsNoValue(string FuncName, string FaceCode, EnumWorkFaceType FaceType, string SeamCode,
            int WorkLogID, double Expected)
        {
            Mine.Reset();
            Assert.Equal(Expected, Call(FuncName, Mine.Face(FaceCode, FaceType, SeamCode), WorkLogID));
        }
    }
}
