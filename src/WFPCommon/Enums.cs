namespace IXVOTEC.MSRP.WFPCommon
{
    /// <summary>
    /// 掘进工作面甲烷传感器
    /// </summary>
    public enum EnumDugFaceSensorType
    {
        T1CH4Sensor,
        T2CH4Sensor
    }

    /// <summary>
    /// 采煤工作面甲烷传感器
    /// </summary>
    public enum EnumCoalFaceSensorType
    {
        WorkFaceCH4Sensor,
        TailroadsideCH4Sensor,
        RoadsideAirflowCH4Sensor
    }

    /// <summary>
    /// 京矿式动态指标: 回风波峰、波宽、瓦斯浓度(KV)、V30、V60
    /// </summary>
    public enum EnumKJDynamicGui
    {
        WaveCrest,
        WaveWidth,
        Gas,
        V30,
        V60
    }

    /// <summary>
    /// 临时预警等级
    /// </summary>
    public enum EnumSirenSynGrade
    {
        正常,
        临界,
        字典超限,
        回风瓦斯超限
    }

    /// <summary>
    /// 趋势预警等级: 绿色、橙色、红色
    /// </summary>
    public enum EnumForecastSynGrade
    {
        Green,
        Yellow,
        Red
    }

    /// <summary>
    /// 传感器更新原因
    /// </summary>
    public enum EnumSensorUpdateReason
    {
        Undefine,
        Sensor_Add,
        Sensor_Delete,
        Sensor_Update
    }
}
