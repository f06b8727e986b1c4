namespace GarroRa
{
    /// <summary>
    /// 刷新类中的属性数据的选项
    /// </summary>
    public enum RefreshStaffMetadataOptions
    {
        /// <summary>
        /// 则不进行任何操作（为默认值）
        /// </summary>
        None,
        /// <summary>
        /// 只是将mintly 和 bitmap作废
        /// </summary>
        OnlyInvalidate,
        /// <summary>
        /// 从当前的视图部分重新获取
        /// </summary>
        OverridePart,
          /// <summary>
        /// 从文件全部重新导入
        /// </summary>
        OverrideAll
    }
}
