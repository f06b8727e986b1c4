namespace GarroRa
{
    /// <summary>
    /// MainWindow.UpdateView 的刷新参数（2：波形数据重新处理后，3：深度改变后）
    /// </summary>
    public enum enumUpdateParm
    {
        /// <summary>
        /// 仅截取了波形数据的深度范围
        /// </summary>
        enumUpdatePara_OnlyWaveDataInterception = 4
    }
}
