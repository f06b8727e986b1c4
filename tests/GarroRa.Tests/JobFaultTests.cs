using System;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// Rules of the processing commands, run through the records as the commands reach them.
    /// </summary>
    public class JobFaultTests
    {
        [Fact]
        public void AutoGain_RaisesTheWeakHoleEchoToTheStrongestPeak()
        {
            // A direct wave at 40, an echo of 800 at 250 and a weaker hole echo of 300 at 600,
            // each a decaying 0.1-cycle burst.
            short[] record = new short[1024];
            for (int i = 0; i < record.Length; i++)
            {
                double s = 0;
                foreach (double[] b in new[] { new double[] { 40, 1800, 25 }, new double[] { 250, 800, 30 }, new double[] { 600, 300, 30 } })
                {
                    s += i >= b[0] ? b[1] * Math.Exp(-(i - b[0]) / b[2]) * Math.Sin(2 * Math.PI * 0.1 * (i - b[0])) : 0;
                }
                record[i] = (short)(2048 + s);
            }
            DataElement ele = new DataElement { IsVaild = true, MudVoiceSpeed = 1.73f, MainTb = 10, pDatas = (short[])record.Clone() };

            ele.AutoGain(1f, 0, record.Length);

            // The hole echo's range is gained by about 800 / 300, samples and envelope alike; the
            // rest of the record and its envelope stay as they were.
            Assert.Equal(1, ele.AutoGainCount);
            Assert.InRange(ele.pEnvelope[603], 2.5f, 2.9f);
            Assert.InRange((ele.pDatas[603] - 2048) / (float)(record[603] - 2048), 2.5f, 2.9f);
            Assert.Equal(1f, ele.pEnvelope[252]);
            Assert.Equal(record[252], ele.pDatas[252]);
        }
        [Fact]
        public void TimeAmend_ANegativeShiftMovesEverySampleLaterKeepingTheFirst()
        {
            short[] record = new short[200];
            for (int i = 0; i < record.Length; i++)
            {
                record[i] = (short)(3000 + i);
            }
            DataElement ele = new DataElement { IsVaild = true, VoiceTime = 100, pDatas = (short[])record.Clone() };

            // A shift of -10 samples at 2 µs: each old sample k now stands at k + 10, sample 0
            // included, the first 10 take the base value and the first arrival is 20 µs later.
            ele.timeAmend(-10, 2f);

            for (int k = 0; k < record.Length - 10; k++)
            {
                Assert.Equal(record[k], ele.pDatas[k + 10]);
            }
            for (int k = 0; k < 10; k++)
            {
                Assert.Equal(2048, ele.pDatas[k]);
            }
            Assert.Equal(120f, ele.VoiceTime);
        }
    }
}
