namespace GarroRa
{
    /// <summary>
    /// 轴线的朝向
    /// </summary>
    public enum StaffOrientation
    {
        /// <summary>
        /// 轴线是水平方向的
        /// </summary>
        Horizontal,
        /// <summary>
        /// 轴线是垂直方向的
        /// </summary>
        Vertocal
    }
}
