namespace GarroRa.Control.Report
{
    /// <summary>
    /// 是否执行格式化回调
    /// </summary>
    public delegate void NotifyFinishedTableHeaderSettingHandler();
}
