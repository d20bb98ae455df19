namespace IXVOTEC.MSRP.MetadataLib
{
    /// <summary>
    /// 指标层次: 工作面(环境或其他)、钻孔、钻孔深度
    /// </summary>
    public enum EnumGuiDimensionType
    {
        EnvironmentOrOtherGui,
        BoreGui,
        BoreDepthGui,
        Common = EnvironmentOrOtherGui,
        BoreHole = BoreGui,
        钻孔 = BoreGui,
        BoreScreen = BoreDepthGui,
        钻孔深度 = BoreDepthGui
    }

    /// <summary>
    /// 指标属性: 数值、有限选择
    /// </summary>
    public enum EnumGuiPropertyType
    {
        Quantitative,
        LimitedChoose,
        数值 = Quantitative
    }

    /// <summary>
    /// 指标值的处理方式
    /// </summary>
    public enum EnumGuiProcessType
    {
        NoProcess,
        UserInput,
        CustomFunc,
        DestineFunc,
        OutReference,
        SpatialDistance = DestineFunc,
        eManual = UserInput,
        eExcelManual = NoProcess
    }

    /// <summary>
    /// 指标的影响类型
    /// </summary>
    public enum EnumGuiEffectType
    {
        RawData,
        Spatial,
        Time,
        Qualitive,
        软分层厚度,
        地质构造带,
        初始煤岩温差,
        开采范围受断层带影响,
        其他八种影响因素中的一种,
        钻孔方向角
    }

    /// <summary>
    /// 工作面类型: 采煤、掘进、石门揭煤
    /// </summary>
    public enum EnumWorkFaceType
    {
        Coal,
        Dug,
        Cross,
        Coalface = Coal
    }

    /// <summary>
    /// 工作面推进类型
    /// </summary>
    public enum EnumWorkFaceAdvanceType
    {
        none,
        Forward,
        Stop,
        Recovery,
        要素没有进尺 = none
    }

    /// <summary>
    /// 预警步骤类型; its number is written to UseState, where 0 means not used yet
    /// </summary>
    public enum EnumPrewarningStepType
    {
        EnumCalcBaseOnAdvanced = 1
    }

    /// <summary>
    /// 预警执行方式
    /// </summary>
    public enum EnumPrewarningCalcType
    {
        EnumPrewarningCalcAutoExecute
    }

    /// <summary>
    /// 有限选择指标的输入方式: RadioY takes the entered value as it is, a choice maps it to its option's score
    /// </summary>
    public enum EnumGuiInputType
    {
        RadioY,
        Choice
    }

    /// <summary>
    /// 外部引用类型
    /// </summary>
    public enum EnumGuiValueOuterRefType
    {
        CoalSeamRC,
        LastCommonGui,
        LastBoreHoleGui
    }

    /// <summary>
    /// 定性指标得分
    /// </summary>
    public enum EnumQulGuiScore
    {
        None = 0,
        Weak = 1,
        Medium = 2
    }
}
