namespace GarroRa
{
    /// <summary>
    /// 波形显示方式（与 DisplayType 互相转换，见 WaveModeToDisplayTypeConvert）
    /// </summary>
    public enum WaveMode
    {
        FanDisk,
        Curve,
        Gray,
        MultiColor,
        CompassLog
    }

    /// <summary>
    /// 报表图形类型（4：灰度图）
    /// </summary>
    public enum GraphType
    {
        Style4 = 4
    }
}
