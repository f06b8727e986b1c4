/*
 * Holds five float statistics of a measured series (maximum, minimum, average, mean-square
 * deviation and dispersion) as plain settable properties, with no calculation or range checks.
 */
namespace GarroRa
{
    public class AnalysisData
    {
        public AnalysisData()
        {
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public float MaxValue
        {
            get;
            set;
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public float MinValue
        {
            get;
            set;
        }

        /// <summary>
        /// 平均值
        /// </summary>
        public float AvgValue
        {
            get;
            set;
        }

        /// <summary>
        /// 均方差
        /// </summary>
        public float DevValue
        {
            get;
            set;
        }

        /// <summary>
        /// 离散度
        /// </summary>
        public float Dispersion
        {
            // No relation to the other four values is enforced, so callers must fill it
            // consistently.
            get;
            set;
        }
    }
}
