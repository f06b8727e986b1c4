namespace GarroRa
{
    /// <summary>
    /// 标尺刻度值所朝向的方向
    /// </summary>
    public enum RulerValueOrientation
    {
        /// <summary>
        /// 按照值从小到大的顺序排列
        /// </summary>
        Asc=0,
        /// <summary>
        /// 按照值从大到小排列
        /// </summary>
        Des=1

    }
}
