namespace IXVOTEC.MSRP.WFPServer
{
    /// <summary>
    /// 空间定位指引方式
    /// </summary>
    public enum EnumSpatialGuiDirect
    {
        /// <summary>
        /// 定位方向：面是否存在于区域范围内？
        /// </summary>
        InArea,

        /// <summary>
        /// 定位方向：面是否存在于区域范围外？
        /// </summary>
        OutArea,

        /// <summary>
        /// 定位方向：面是否只存在于区域范围内？
        /// </summary>
        WithinArea
    }

    /// <summary>
    /// 作业面-空间定位指引-属性值计算状态
    /// </summary>
    public enum EnumWorkFaceDataCalcState
    {
        /// <summary>
        /// 未导入指引数据
        /// </summary>
        NotLoadGuiSrcValue,

        /// <summary>
        /// 已导入指引数据
        /// </summary>
        LoadedGuiSrcValue,

        /// <summary>
        /// 已计算指引数据
        /// </summary>
        CalcGuiDestValueAndSave
    }
}
