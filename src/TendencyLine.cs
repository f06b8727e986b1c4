/*
 * Stores two X positions and an integer flag, all set together by the constructor and changeable
 * afterwards.
 */
namespace GarroRa
{
    /// <summary>
    ///     趋势线
    /// </summary>
    public class TendencyLine
    {
        public TendencyLine(double x1, double x2, int flag)
        {
            X1 = x1;
            X2 = x2;
            TendencyFlag = flag;
        }

        public double X1 { get; set; }

        public double X2 { get; set; }

        public int TendencyFlag { get; set; }
    }
}
