/*
 * Captures one sensor's settings together with the reason for an update and appends them as a row
 * to SensorUpdateLog. The settings come either from a sensor feature on the mine map or from
 * property-by-property assignment. ConvertToSensorUpdateLogInfo reads each field by name through
 * GetFieldValue, where a missing field or a DBNull value yields the type's default. Equals
 * compares the code without regard to case, plus the address, type, unit, range, power-off and
 * power-restore limits and alarm values. It ignores the T0-T2, reference, remark, flag, mine and
 * reason fields. GetHashCode hashes only the upper-cased code, so equal objects hash alike.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 传感器更新记录: a sensor's settings and why it changes, logged in SensorUpdateLog for the other nodes
    /// </summary>
    public class SensorUpdateLogInfo
    {
        public SensorUpdateLogInfo(string Code, EnumSensorUpdateReason UpdateReason)
        {
            this.Code = Code;
            UpateReason = UpdateReason;
            // -1 stands for no linked map feature until ConvertToSensorUpdateLogInfo stores the
            // feature's OID.
            RefSensorOID = -1;
        }

        public string Code { get; private set; }
        public string Address { get; set; }
        public short Type { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// 量程
        /// </summary>
        public double Lc { get; set; }
        /// <summary>
        /// 上限断电值
        /// </summary>
        public int Upddz { get; set; }
        /// <summary>
        /// 下限断电值
        /// </summary>
        public int Downddz { get; set; }
        /// <summary>
        /// 上限复电值
        /// </summary>
        public int Updfz { get; set; }
        /// <summary>
        /// 下限复电值
        /// </summary>
        public int Downdfz { get; set; }
        public int UpAlarm { get; set; }
        public int UpAlarmNo { get; set; }
        public int DownAlarm { get; set; }
        public int DownAlarmNo { get; set; }
        public string T0 { get; set; }
        public string T1 { get; set; }
        public string T2 { get; set; }
        public string Ref { get; set; }
        public string Remark { get; set; }
        public int Flag { get; set; }
        public string ToMineCode { get; set; }
        /// <summary>
        /// Saved as its integer value in the UpdateReason column.
        /// </summary>
        public EnumSensorUpdateReason UpateReason { get; set; }
        /// <summary>
        /// 矿图上传感器要素的OBJECTID, -1 when none
        /// </summary>
        public int RefSensorOID { get; set; }

        public void SaveToDB()
        {
            // RcdTime comes from the database server's clock through GETDATE, not from this
            // process; null strings reach the table as NULL through MSRPDBHelper.
            MSRPDBHelper.Execute("INSERT INTO SensorUpdateLog(Code,Address,Type,Unit,Lc,Upddz,Downddz,Updfz,Downdfz,UpAlarm,UpAlarmNo," +
                "DownAlarm,DownAlarmNo,T0,T1,T2,Ref,Remark,Flag,ToMineCode,UpdateReason,RefSensorOID,RcdTime) VALUES(@Code,@Address,@Type," +
                "@Unit,@Lc,@Upddz,@Downddz,@Updfz,@Downdfz,@UpAlarm,@UpAlarmNo,@DownAlarm,@DownAlarmNo,@T0,@T1,@T2,@Ref,@Remark,@Flag," +
                "@ToMineCode,@UpdateReason,@RefSensorOID,GETDATE())",
                "@Code", Code, "@Address", Address, "@Type", Type, "@Unit", Unit, "@Lc", Lc, "@Upddz", Upddz, "@Downddz", Downddz,
                "@Updfz", Updfz, "@Downdfz", Downdfz, "@UpAlarm", UpAlarm, "@UpAlarmNo", UpAlarmNo, "@DownAlarm", DownAlarm,
                "@DownAlarmNo", DownAlarmNo, "@T0", T0, "@T1", T1, "@T2", T2, "@Ref", Ref, "@Remark", Remark, "@Flag", Flag,
                "@ToMineCode", ToMineCode, "@UpdateReason", (int)UpateReason, "@RefSensorOID", RefSensorOID);
        }

        /// <summary>
        /// 传感器设置是否一致(编码不区分大小写)
        /// </summary>
        public override bool Equals(object obj)
        {
            SensorUpdateLogInfo other = obj as SensorUpdateLogInfo;
            // A null Address or Unit counts as empty, so null and "" match; Lc uses exact double
            // equality.
            return other != null && string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase) &&
                (Address ?? "") == (other.Address ?? "") && Type == other.Type && (Unit ?? "") == (other.Unit ?? "") &&
                Lc == other.Lc && Upddz == other.Upddz && Downddz == other.Downddz && Updfz == other.Updfz && Downdfz == other.Downdfz &&
                UpAlarm == other.UpAlarm && UpAlarmNo == other.UpAlarmNo && DownAlarm == other.DownAlarm && DownAlarmNo == other.DownAlarmNo;
        }

        public override int GetHashCode()
        {
            // Invariant upper-casing fits the case-insensitive code test in Equals: "ch4-01" and
            // "CH4-01" hash the same, and a null code hashes like "".
            return (Code ?? "").ToUpperInvariant().GetHashCode();
        }

        /// <summary>
        /// 由矿图传感器图层的要素生成(字段 CODE, ADDRESS, TYPE, UNIT, LC, UPDDZ, DOWNDDZ, UPDFZ, DOWNDFZ, UPALARM, UPALARMNO,
        /// DOWNALARM, DOWNALARMNO, MINECODE; a missing field gives the default)
        /// </summary>
        public static SensorUpdateLogInfo ConvertToSensorUpdateLogInfo(IFeature pFeature, EnumSensorUpdateReason UpdateReason)
        {
            SensorUpdateLogInfo LogInfo = new SensorUpdateLogInfo(GetFieldValue<string>(pFeature, "CODE"), UpdateReason);
            LogInfo.Address = GetFieldValue<string>(pFeature, "ADDRESS");
            LogInfo.Type = GetFieldValue<short>(pFeature, "TYPE");
            LogInfo.Unit = GetFieldValue<string>(pFeature, "UNIT");
            LogInfo.Lc = GetFieldValue<double>(pFeature, "LC");
            LogInfo.Upddz = GetFieldValue<int>(pFeature, "UPDDZ");
            LogInfo.Downddz = GetFieldValue<int>(pFeature, "DOWNDDZ");
            LogInfo.Updfz = GetFieldValue<int>(pFeature, "UPDFZ");
            LogInfo.Downdfz = GetFieldValue<int>(pFeature, "DOWNDFZ");
            LogInfo.UpAlarm = GetFieldValue<int>(pFeature, "UPALARM");
            LogInfo.UpAlarmNo = GetFieldValue<int>(pFeature, "UPALARMNO");
            LogInfo.DownAlarm = GetFieldValue<int>(pFeature, "DOWNALARM");
            LogInfo.DownAlarmNo = GetFieldValue<int>(pFeature, "DOWNALARMNO");
            LogInfo.ToMineCode = GetFieldValue<string>(pFeature, "MINECODE");
            // Keeps the feature's OID so the record can be traced back to the map feature.
            LogInfo.RefSensorOID = pFeature.OID;
            return LogInfo;
        }

        private static T GetFieldValue<T>(IFeature pFeature, string FieldName)
        {
            int nIndex = pFeature.Fields.FindField(FieldName);
            object Value = nIndex < 0 ? null : pFeature.get_Value(nIndex);
            // default(T) is null for strings and 0 for numbers. Convert.ChangeType converts across
            // numeric types, for example a stored 3.0 in TYPE becomes short 3, and it throws when
            // a value cannot be converted.
            return Value == null || Value == DBNull.Value ? default(T) : (T)Convert.ChangeType(Value, typeof(T));
        }
    }
}
