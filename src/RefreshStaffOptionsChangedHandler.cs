namespace GarroRa
{
    /// <summary>
    /// 刷新类中的属性数据的选项改变的委托定义
    /// </summary>
    /// <param name="options"></param>
    public delegate void RefreshStaffOptionsChangedHandler(RefreshStaffMetadataOptions options);
}
