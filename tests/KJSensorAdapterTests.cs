/*
 * Exercises two things: turning the monitoring system's sensor settings into update-log entries,
 * and the comparison that logs where the map's sensor layer differs from those settings. The
 * comparison tests call Mine.Reset, then set AllSensorInfoList and IsReceiveKJUpdate before
 * calling CheckSensorUpdate. They read the logged rows back through Mine.Query.
 */
using System.Collections.Generic;
using IXVOTEC.MSRP.KJACommon;
using IXVOTEC.MSRP.KJASystemInfo;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class KJSensorAdapterTests
    {
        /// <summary>
        /// A methane sensor set as the map's sensors are (cut off at 1 and 0, restored at 1 and 1).
        /// </summary>
        private static KJASensorSettingInfo Setting(string Code, string Address)
        {
            // These values match the sensor features Mine puts on the map (type 1, unit %, 4, then
            // 1, 0, 1, 1), so a setting left as built logs nothing.
            return new KJASensorSettingInfo
            {
                ProSensorCode = Code, ProSensorAddress = Address, ProSensorType = "1", SensorTypeCode = "1", ProSensorUnit = "%",
                ProMaxMeasure = 4, ProUpddz = 1, ProDownddz = 0, ProUpdfz = 1, ProDowndfz = 1, ProMineCode = SampleMine.MineCode
            };
        }

        [Fact]
        public void ConvertingOneSensorTakesItsStateAsTheReason()
        {
            KJASensorSettingInfo pSetting = Setting("T201", "201掘进头");
            Assert.Equal(EnumSensorUpdateReason.Sensor_Add, KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting, SensorState.Enable).UpateReason);
            Assert.Equal(EnumSensorUpdateReason.Sensor_Delete, KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting, SensorState.Disable).UpateReason);
            Assert.Equal(EnumSensorUpdateReason.Undefine, KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting).UpateReason);
            pSetting.SensorTypeCode = "甲烷";
            // With this type code the conversion gives null instead of an entry.
            Assert.Null(KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting));
        }

        [Fact]
        public void BothSingleSensorConversionsTakeTheLowerCutOffFromItsOwnSetting()
        {
            KJASensorSettingInfo pSetting = Setting("T201", "201掘进头");
            pSetting.ProDownddz = 2;
            pSetting.ProDowndfz = 3;
            foreach (SensorUpdateLogInfo LogInfo in new[] { KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting),
                KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting, SensorState.Enable) })
            {
                // Downddz and Downdfz come from ProDownddz and ProDowndfz (2 and 3 here),
                // whichever overload converts.
                Assert.Equal(2, LogInfo.Downddz);
                Assert.Equal(3, LogInfo.Downdfz);
            }
        }

        [Fact]
        public void ASensorThatFailsToConvertLeavesNoListSoNoMapSensorIsTakenForDeleted()
        {
            Mine.Reset();
            KJASensorSettingInfo pBad = Setting("T201", "201掘进头");
            pBad.SensorTypeCode = "甲烷";
            KJSensorAdapter.AllSensorInfoList = KJSensorAdapter.ConvertToSensorUpdateLogInfo(new SortedList<string, KJASensorSettingInfo>
            {
                { "1", Setting("T101", "101回风") }, { "2", pBad }
            });
            KJSensorAdapter.IsReceiveKJUpdate = true;

            // One entry failing to convert makes the whole list null. CheckSensorUpdate then has
            // nothing to compare and writes no SensorUpdateLog rows.
            Assert.Null(KJSensorAdapter.AllSensorInfoList);
            Assert.False(KJSensorAdapter.CheckSensorUpdate(Mine.Map));
            Assert.Empty(Mine.Query("SELECT Code FROM SensorUpdateLog"));
        }

        [Fact]
        public void CheckSensorUpdateLogsTheMapsSensorsThatDifferFromTheMonitoringSystems()
        {
            Mine.Reset();
            // The state Mine.Reset leaves (an empty list, IsReceiveKJUpdate false) is expected to
            // find no update.
            Assert.False(KJSensorAdapter.CheckSensorUpdate(Mine.Map));

            // The map has t101 (as set), T201 (set otherwise) and T202 (gone); t301 is new.
            KJASensorSettingInfo pChanged = Setting("T201", "201掘进头");
            pChanged.ProUpddz = 2;
            KJSensorAdapter.AllSensorInfoList = KJSensorAdapter.ConvertToSensorUpdateLogInfo(new SortedList<string, KJASensorSettingInfo>
            {
                { "1", Setting("T101", "101回风") }, { "2", pChanged }, { "3", Setting("t301", "301回风") }
            });
            KJSensorAdapter.IsReceiveKJUpdate = true;

            Assert.True(KJSensorAdapter.CheckSensorUpdate(Mine.Map));

            // After the check the list is keyed by code in upper case, so t301 appears as T301.
            Assert.Equal(new[] { "T101", "T201", "T301" }, KJSensorAdapter.AllSensorInfoList.Keys);
            // The map's t101 matches T101 without regard to case, so it gets no row. T201 differs
            // in ProUpddz and T202 is missing; each is logged with its map feature's OID, 2 and 3.
            // t301 has no feature, hence -1, and keeps its case. The stub returns these columns as
            // Int32.
            Assert.Equal(new[]
            {
                new object[] { "T201", (int)EnumSensorUpdateReason.Sensor_Update, 2 },
                new object[] { "T202", (int)EnumSensorUpdateReason.Sensor_Delete, 3 },
                new object[] { "t301", (int)EnumSensorUpdateReason.Sensor_Add, -1 }
            }, Mine.Query("SELECT Code, UpdateReason, RefSensorOID FROM SensorUpdateLog ORDER BY LogID"));
        }
    }
}
