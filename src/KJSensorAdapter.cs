/*
 * Reconciles the sensor points drawn on a mine map with the sensor list received from the KJA
 * monitoring system, saving one SensorUpdateLogInfo record for each difference. The
 * ConvertToSensorUpdateLogInfo overloads copy KJA sensor settings into SensorUpdateLogInfo
 * objects, and the list overload keys them by upper-cased code. CheckSensorUpdate fails unless
 * IsReceiveKJUpdate is true and AllSensorInfoList is non-null, and it looks codes up in that list
 * by their upper-cased form. It walks every feature of the sensor layer, saving deletes for
 * map-only codes and updates for codes whose records differ, then saves adds for KJA-only codes
 * and logs the three counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.MSRP.ZipName;
using IXVOTEC.MSRP.WFPCommon;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// All members are static, so the two fields at the end are shared by every caller in the
    /// process, and CheckSensorUpdate reads whatever was last stored in them.
    /// </summary>
    public static class KJSensorAdapter
    {
        /// <summary>
        /// 将KJA中的传感器对象信息转换为<see cref="SensorUpdateLogInfo"/>
        /// </summary>
        /// <param name="KJASensorInfo">KJA中的传感器对象信息</param>
        /// <param name="KJASensorState">KJA中的传感器状态</param>
        /// <returns>转换后的<see cref="SensorUpdateLogInfo"/>对象</returns>
        public static SensorUpdateLogInfo ConvertToSensorUpdateLogInfo(IXVOTEC.MSRP.KJACommon.KJASensorSettingInfo KJASensorInfo, IXVOTEC.MSRP.KJASystemInfo.SensorState KJASensorState)
        {
            // Any exception, such as a null KJASensorInfo or a value Convert.ToInt16 cannot
            // convert, is swallowed, and the caller gets null instead of a record.
            try
            {
                EnumSensorUpdateReason UpdateReason;
                // Disable gives Sensor_Delete, Enable gives Sensor_Add, and any other state gives
                // Undefine.
                switch (KJASensorState)
                {
                    case KJASystemInfo.SensorState.Disable:
                        {
                            UpdateReason = EnumSensorUpdateReason.Sensor_Delete;
                            break;
                        }
                    case KJASystemInfo.SensorState.Enable:
                        {
                            UpdateReason = EnumSensorUpdateReason.Sensor_Add;
                            break;
                        }
                    default:
                        {
                            UpdateReason = EnumSensorUpdateReason.Undefine;
                            break;
                        }
                }
                SensorUpdateLogInfo LogInfo = new SensorUpdateLogInfo(KJASensorInfo.ProSensorCode, UpdateReason);
                LogInfo.Address = KJASensorInfo.ProSensorAddress;
                Int16 ProType = 0;
                Int16.TryParse(KJASensorInfo.ProSensorType, out ProType);
                // Type comes from SensorTypeCode through Convert.ToInt16, which throws when the
                // value cannot be converted to a 16-bit integer; the catch then turns that into a
                // null result.
                LogInfo.Type = Convert.ToInt16(KJASensorInfo.SensorTypeCode);
                LogInfo.Unit = KJASensorInfo.ProSensorUnit;
                LogInfo.Lc = KJASensorInfo.ProMaxMeasure;
                // Each threshold and alarm value is cast to int before it is stored.
                LogInfo.Upddz = (int)KJASensorInfo.ProUpddz;
                LogInfo.Downddz = (int)KJASensorInfo.ProDownddz;
                LogInfo.Updfz = (int)KJASensorInfo.ProUpdfz;
                LogInfo.Downdfz = (int)KJASensorInfo.ProDowndfz;
                LogInfo.UpAlarm = (int)KJASensorInfo.ProUpAlarm;
                LogInfo.UpAlarmNo = (int)KJASensorInfo.ProUpAlarmNo;
                LogInfo.DownAlarm = (int)KJASensorInfo.ProDownAlarm;
                LogInfo.DownAlarmNo = (int)KJASensorInfo.ProDownAlarmNo;
                // Fields with no KJA counterpart are filled with empty strings and Flag 0, the
                // same in both single-record overloads.
                LogInfo.T0 = "";
                LogInfo.T1 = "";
                LogInfo.T2 = "";
                LogInfo.Ref = "";
                LogInfo.Remark = "";
                LogInfo.Flag = 0;
                LogInfo.ToMineCode = KJASensorInfo.ProMineCode;
                return LogInfo;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 将KJA中的传感器对象信息转换为<see cref="SensorUpdateLogInfo"/>
        /// </summary>
        /// <param name="KJASensorInfo">KJA中的传感器对象信息</param>
        /// <returns>转换后的<see cref="SensorUpdateLogInfo"/>对象</returns>
        public static SensorUpdateLogInfo ConvertToSensorUpdateLogInfo(IXVOTEC.MSRP.KJACommon.KJASensorSettingInfo KJASensorInfo)
        {
            try
            {
                // Unlike the state-based overload, the reason here is always Undefine;
                // CheckSensorUpdate overwrites it with Sensor_Update or Sensor_Add before saving.
                EnumSensorUpdateReason UpdateReason = EnumSensorUpdateReason.Undefine;
                SensorUpdateLogInfo LogInfo = new SensorUpdateLogInfo(KJASensorInfo.ProSensorCode, UpdateReason);
                LogInfo.Address = KJASensorInfo.ProSensorAddress;
                Int16 ProType = 0;
                Int16.TryParse(KJASensorInfo.ProSensorType, out ProType);
                LogInfo.Type = Convert.ToInt16(KJASensorInfo.SensorTypeCode);
                LogInfo.Unit = KJASensorInfo.ProSensorUnit;
                LogInfo.Lc = KJASensorInfo.ProMaxMeasure;
                LogInfo.Upddz = (int)KJASensorInfo.ProUpddz;
                LogInfo.Downddz = (int)KJASensorInfo.ProDownddz;
                LogInfo.Updfz = (int)KJASensorInfo.ProUpdfz;
                LogInfo.Downdfz = (int)KJASensorInfo.ProDowndfz;
                LogInfo.UpAlarm = (int)KJASensorInfo.ProUpAlarm;
                LogInfo.UpAlarmNo = (int)KJASensorInfo.ProUpAlarmNo;
                LogInfo.DownAlarm = (int)KJASensorInfo.ProDownAlarm;
                LogInfo.DownAlarmNo = (int)KJASensorInfo.ProDownAlarmNo;
                LogInfo.T0 = "";
                LogInfo.T1 = "";
                LogInfo.T2 = "";
                LogInfo.Ref = "";
                LogInfo.Remark = "";
                LogInfo.Flag = 0;
                LogInfo.ToMineCode = KJASensorInfo.ProMineCode;
                return LogInfo;
            }
            catch (Exception ex)
            {
               
                return null;
            }
        }

        /// <summary>
        /// 将KJA中的传感器对象信息转换为<see cref="SensorUpdateLogInfo"/>
        /// </summary>
        /// <param name="KJASensorInfoList"></param>
        /// <returns>转换后的<see cref="SensorUpdateLogInfo"/>对象</returns>
        public static SortedList<string, SensorUpdateLogInfo> ConvertToSensorUpdateLogInfo(SortedList<string, IXVOTEC.MSRP.KJACommon.KJASensorSettingInfo> KJASensorInfoList)
        {
            // Built fresh on each call, so the result never shares entries with AllSensorInfoList
            // unless the caller stores it there.
            SortedList<string, SensorUpdateLogInfo> LogInfoList = new SortedList<string, SensorUpdateLogInfo>();
            try
            {
                // The input's own keys are ignored; each entry is re-keyed by its converted Code
                // in upper case, so a code "s01" becomes key "S01".
                foreach (var KJASensorInfo in KJASensorInfoList.Values)
                {
                    SensorUpdateLogInfo LogInfo = ConvertToSensorUpdateLogInfo(KJASensorInfo);
                    // A repeated upper-case code, or a null result from a failed conversion,
                    // throws here.
                    LogInfoList.Add(LogInfo.Code.ToUpper(), LogInfo);
                }
                return LogInfoList;
            }
            catch (Exception ex)
            {
                // Null, not the partial list, so that the sensors not yet converted are not
                // taken for deleted ones.
                return null;
            }
        }

        /// <summary>
        /// 用于与来自监测监控的传感器变化同步数据信息,并返回同步成功或失败.
        /// </summary>
        /// <param name="pMemoryMap">来自KJA的地图</param>
        /// <returns>同步成功/失败</returns>
        public static bool CheckSensorUpdate(IMap pMemoryMap)
        {
            try
            {
                List<string> CheckResultList = new List<string>();
                string SensorLayerFullName = ZipClassName.GetLayerFullName(IXVOTEC.MSRP.ZipName.EnumLayerName.El_Layer_Sensor, EnumGeometryType.Point);
                // A missing layer is turned into an exception, so the catch logs it and the method
                // returns false without touching any record.
                IFeatureLayer pSensorLayer =(IFeatureLayer)IXVOTEC.MSRP.ServerCommon.ServerMapEntity.GetLayerByName(pMemoryMap, SensorLayerFullName, false);
                if (pSensorLayer == null)
                {
                    string ErrorInfo = "传感器图层" + SensorLayerFullName + "为空";
                    throw new Exception(ErrorInfo);
                }
                // A null filter returns every feature, and with recycling off each NextFeature
                // call yields its own feature object.
                IFeatureCursor pSensorFeatureCursor = pSensorLayer.FeatureClass.Search(null, false);
                IFeature pFeature = pSensorFeatureCursor.NextFeature();
                // 如果同步列表为空或没有接收到来自监测监控系统的通知则返回失败,用于避免后续的程序报错.
                if (!IsReceiveKJUpdate || AllSensorInfoList == null)
                    throw new Exception("从KJA数据采样服务器对象所取得的所有传感器列表为空," +
                        "可能是监测系统数据采样服务器对象未启动");
                // Counters only feed the summary message logged at the end.
                int DeleteCount = 0, AddCount = 0, UpdateCount = 0;
                while (pFeature != null)
                {
                    int codeIndex = pFeature.Fields.FindField("CODE");
                    object oCode = pFeature.get_Value(codeIndex);
                    // Upper-casing makes the map code match the keys built by the list overload,
                    // so a map code "s01" finds the KJA key "S01".
                    string code = oCode.ToString().ToUpper();
                    //取得在制图端生成的用于与监测系统对应的SensorUpdateLogInfo实体
                    SensorUpdateLogInfo SensorUpdateInfoForToMonitor = IXVOTEC.MSRP.WFPCommon.SensorUpdateLogInfo.ConvertToSensorUpdateLogInfo(pFeature, EnumSensorUpdateReason.Sensor_Delete);
                    if (!AllSensorInfoList.Keys.Contains(code))
                    {
                        // 图面上有,监测系统没有传感器,将其记录到删除中,用于发送給其它结点.
                        SensorUpdateInfoForToMonitor.SaveToDB();
                        DeleteCount++;
                        // CheckResultList gathers the codes found on the map, so that the add pass
                        // below skips them.
                        if (!CheckResultList.Contains(code))
                            CheckResultList.Add(code);
                    }
                    else
                    {
                        //图面上和KJA中都有传感器信息,对比两者是否一致,如果不一致则更新矿图中的传感器信息
                        SensorUpdateLogInfo AllSensorInfo = AllSensorInfoList[code];
                        // On a difference the KJA record, not the map record, is saved, so the
                        // stored values are the ones the monitoring system reports, and it takes
                        // the feature's RefSensorOID.
                        if (!(AllSensorInfo.Equals(SensorUpdateInfoForToMonitor)))
                        {
                            // The entry in the shared AllSensorInfoList is changed in place, so
                            // its reason stays Sensor_Update after this call returns.
                            AllSensorInfo.UpateReason = EnumSensorUpdateReason.Sensor_Update;
                            AllSensorInfo.RefSensorOID = SensorUpdateInfoForToMonitor.RefSensorOID;
                            AllSensorInfo.SaveToDB();
                            UpdateCount++;
                        }
                        if (!CheckResultList.Contains(code))
                            CheckResultList.Add(code);
                    }
                    // Advancing the cursor last keeps the loop ending only after the final feature
                    // has been checked.
                    pFeature = pSensorFeatureCursor.NextFeature();

                }
               
                //如果监测系统中有矿图编辑器中未添加的传感器则将其添加
                foreach (string code in AllSensorInfoList.Keys)
                {
                    // Example: map codes A and B, KJA codes B and C. A was saved as a delete, B as
                    // an update if unequal, and here only C is saved as an add, giving add 1,
                    // delete 1, update 0 or 1.
                    if (!CheckResultList.Contains(code.ToUpper()))
                    {
                        // Like the update branch, this changes the shared entry in place, so it
                        // keeps the Sensor_Add reason afterwards.
                        SensorUpdateLogInfo AllSensorInfo = AllSensorInfoList[code.ToUpper()];
                        AllSensorInfo.UpateReason = EnumSensorUpdateReason.Sensor_Add;
                        AllSensorInfo.SaveToDB();
                        AddCount++;
                    }
                }
                // The summary asks monitoring staff to confirm the changes in the map editor; the
                // saved records themselves are not applied to the map here.
                string LoggerString = "处理来自监测系统的传感器更新完成," +
                    "其中添加传感器"+AddCount.ToString()+"个,"+
                    "删除传感器"+DeleteCount.ToString()+"个,"+
                    "更新传感器"+UpdateCount.ToString()+"个,"+
                    "请监测部门相关人员进入矿图编辑器进行确认.";
                IXVOTEC.MSRP.SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(LoggerString);
                return true;
            }
            catch (Exception ex)
            {
                // Records saved before a failure stay saved, because nothing here rolls them back;
                // only the exception is logged, not the counts.
                IXVOTEC.MSRP.SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        /// <summary>
        /// 指示是否接收到来自监测监控系统的通知
        /// </summary>
        public static Boolean IsReceiveKJUpdate = false;

        /// <summary>
        /// 用于存储所有来自监测系统的传感器列表
        /// </summary>
        public static SortedList<string, SensorUpdateLogInfo> AllSensorInfoList = new SortedList<string, SensorUpdateLogInfo>();
    }
}
