/*
 * Holds what was measured at one depth on a hole-wall line: the first-arrival and corrected sample
 * points, the wall distance, the mud sound speed, the amplitude and a validity flag. CloneTo hands
 * out an independent copy.
 */
namespace GarroRa
{
    /// <summary>
    /// 孔壁线上的一个点（一个深度）
    /// </summary>
    public class HoleLineData
    {
        public HoleLineData()
        {
        }

        /// <summary>深度值</summary>
        public float DeepValue { get; set; }

        /// <summary>深度序号</summary>
        public int Num { get; set; }

        /// <summary>是否有效</summary>
        public bool IsVaild { get; set; }

        /// <summary>首波到达点（采样点）</summary>
        public float HolelineT { get; set; }

        /// <summary>声时修正点（采样点）</summary>
        public float HoleLineTA { get; set; }

        /// <summary>孔壁距离</summary>
        public float HoleLineM { get; set; }

        /// <summary>泥浆声速</summary>
        public float MudVoiceSpeed { get; set; }

        /// <summary>测试时间间隔</summary>
        public ushort TestTimeSpan { get; set; }

        /// <summary>首波幅值</summary>
        public float Amplitude { get; set; }

        /// <summary>
        /// copy 一个HoleLineData
        /// </summary>
        public HoleLineData CloneTo()
        {
            // Every property is a value type, so the shallow MemberwiseClone already gives a copy
            // whose changes do not reach the original.
            return (HoleLineData)this.MemberwiseClone();
        }
    }
}
