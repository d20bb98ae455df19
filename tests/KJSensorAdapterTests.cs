using IXVOTEC.MSRP.KJACommon;
using IXVOTEC.MSRP.KJASystemInfo;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.WFPServer.Example;
using Xunit;

namespace IXVOTEC.MSRP.WFPServer.Tests
{
    public class KJSensorAdapterTests
    {
        private static KJASensorSettingInfo Setting(string Code)
        {
            return new KJASensorSettingInfo
            {
                ProSensorCode = Code, ProSensorAddress = "201掘进头", ProSensorType = "1", SensorTypeCode = "1", ProSensorUnit = "%",
                ProMaxMeasure = 4, ProUpddz = 1, ProDownddz = 0, ProUpdfz = 1, ProDowndfz = 0, ProMineCode = SampleMine.MineCode
            };
        }

        [Fact]
        public void BothSingleSensorConversionsTakeTheLowerCutOffFromItsOwnSetting()
        {
            KJASensorSettingInfo pSetting = Setting("T201");
            pSetting.ProDownddz = 2;
            pSetting.ProDowndfz = 3;
            foreach (SensorUpdateLogInfo LogInfo in new[] { KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting),
                KJSensorAdapter.ConvertToSensorUpdateLogInfo(pSetting, SensorState.Enable) })
            {
                Assert.Equal(2, LogInfo.Downddz);
                Assert.Equal(3, LogInfo.Downdfz);
            }
        }
    }
}
