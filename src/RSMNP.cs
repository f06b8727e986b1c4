/*
 * Holds working state for a row-by-row shape reconstruction: two 11-element float arrays, three
 * 9-element arrays of values, maxima and their indices, plus counters, a zero flag and two float
 * aggregates. It contains no algorithm; other code reads and writes the public fields and
 * properties directly.
 */
namespace GarroRa
{
    /// <summary>
    /// receive(处理完后的每一行数据，形状重建中的变量)
    /// service(重建形状的算法)
    /// </summary>
    public class RSMNP
    {
        public RSMNP()
        {

        }

        /// <summary>
        /// Zeroes counters, aggregates and every array element. The loop runs to 11 for Z0 and Z1
        /// and guards the 9-element arrays with i &lt; 9. NowIsZero is left unchanged.
        /// </summary>
        private void Initialize()
        {
            FNum = 0;
            integer = 0;
            BNum = 0;
            DNum = 0;
            DAve = 0;
            DVry = 0;
            for (int i = 0; i < 11; i++)
            {
                Z0[i] = 0;
                Z1[i] = 0;
                if (i < 9)
                {
                    D[i] = 0;
                    Max[i] = 0;
                    MaxI[i] = 0;
                }
            }
        }

        public float[] Z0 = new float[11];
        public float[] Z1 = new float[11];
        public float[] D = new float[9];

        public float[] Max = new float[9];
        public int[] MaxI = new int[9];

        public int FNum
        {
            set;
            get;
        }

        public int integer
        {
            set;
            get;
        }

        public int BNum
        {
            set;
            get;
        }

        /// <summary>
        /// 当前位置是否为0
        /// </summary>
        public bool NowIsZero
        {
            set;
            get;
        }

        /// <summary>
        /// 角度支数
        /// </summary>
        public int DNum
        {
            set;
            get;
        }

        public float DAve
        {
            set;
            get;
        }

        public float DVry
        {
            set;
            get;
        }
    }
}
