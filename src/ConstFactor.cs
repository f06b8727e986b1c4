namespace GarroRa
{
    /// <summary>
    /// 常用系数
    /// </summary>
    public enum ConstFactor
    {
        /// <summary>
        /// 剖面个数（X、X'、Y、Y'）
        /// </summary>
        Profile_count = 4,
        /// <summary>
        /// 千（mm 与 m、kHz 与 Hz 之比）
        /// </summary>
        Kilo = 1000
    }
}
