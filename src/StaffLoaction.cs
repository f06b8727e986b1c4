/*
 * Names four sides at which a child item sits within a view.
 */
namespace GarroRa
{
    /// <summary>
    ///用于ScollView视图的子项指导在视图的位置
    /// </summary>
   public enum StaffLoaction
    {
        left,
        right,
        top,
        bottom
    }
}
