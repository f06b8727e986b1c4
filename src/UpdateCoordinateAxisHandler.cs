namespace GarroRa
{
    /// <summary>
    /// 更新坐标轴的委托定义
    /// </summary>
    /// <param name="iStaffNumber">坐标轴序号</param>
    /// <param name="bHor">是否重新刷新的方向（true代表横向的坐标，false代表纵向的坐标）</param>
    public delegate void UpdateCoordinateAxisHandler(int iStaffNumber, bool bHor);
}
