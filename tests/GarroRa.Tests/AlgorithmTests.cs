/*
 * Tests of CAlgorithm, EnvelopeDetection, Autojudge and DataElement that build their input in the
 * test itself: sines, a two-tone mix, a decaying burst, a loud alternating group, and constant
 * samples. Each test calls one routine and checks a result that can be worked out from that input:
 * a transform round trip, a peak bin, pass and stop band amplitudes, an echo index, a trough time
 * or a zero phase step. Sine and Amplitude are helpers with no state, so the tests can run in any
 * order.
 */
using System;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// The signal work behind the wave view, the digital filter, the auto hole line and auto judge.
    /// </summary>
    public class AlgorithmTests
    {
        /// <summary>
        /// Sample i is amplitude·sin(2π·cyclesPerSample·i), so 3.0 / 64 over 64 samples gives
        /// exactly three periods.
        /// </summary>
        static float[] Sine(int n, double cyclesPerSample, double amplitude)
        {
            float[] d = new float[n];
            for (int i = 0; i < n; i++)
            {
                d[i] = (float)(amplitude * Math.Sin(2 * Math.PI * cyclesPerSample * i));
            }
            return d;
        }

        [Fact]
        public void ComplexFFT_ThenComplexIFFT_GivesBackTheSignal()
        {
            float[] signal = Sine(64, 3.0 / 64, 100);
            // The spike at sample 10 spreads energy over every bin, so the round trip checks more
            // than the one sine bin.
            signal[10] += 40;
            float[] spectrum = null;

            // With 0 as the mode argument, the test reads the result as 64 real parts followed by
            // 64 imaginary parts.
            CAlgorithm.ComplexFFT(signal, 64, 64, 0, ref spectrum);
            float[] real = new float[64];
            float[] imag = new float[64];
            Array.Copy(spectrum, 0, real, 0, 64);
            Array.Copy(spectrum, 64, imag, 0, 64);
            float[] back = null;
            CAlgorithm.ComplexIFFT(real, imag, 64, ref back);

            for (int i = 0; i < 64; i++)
            {
                // Each sample must match after rounding to two decimals, which leaves room for
                // float error in the forward and inverse pair.
                Assert.Equal(signal[i], back[i], 2);
            }
        }

        [Fact]
        public void ComplexFFT_AmplitudeSpectrumPeaksAtTheFrequency()
        {
            // 50 samples are padded to 64 points; the main-frequency search reads the first half.
            float[] signal = Sine(50, 8.0 / 64, 100);
            float[] spectrum = null;

            // With mode 1 the result is a 64-point amplitude spectrum; 8 / 64 cycles per sample is
            // eight periods per 64 points, so the peak belongs in bin 8 even though the zero
            // padding spreads some energy into nearby bins.
            CAlgorithm.ComplexFFT(signal, 50, 50, 1, ref spectrum);

            Assert.Equal(64, spectrum.Length);
            int peak = 0;
            // Bin 0 is only the starting guess, and bins 32 to 63 are not searched because they
            // mirror the first half for a real signal.
            for (int i = 1; i < 32; i++)
            {
                if (spectrum[i] > spectrum[peak])
                {
                    peak = i;
                }
            }
            Assert.Equal(8, peak);
        }

        [Fact]
        public void DigitalFilters_LowPassKeepsSlowWaveHighPassKeepsFastWave()
        {
            // 1 µs samples: a 20 kHz wave plus a 400 kHz wave, each of amplitude 500.
            int n = 1000;
            float[] mix = new float[n];
            for (int i = 0; i < n; i++)
            {
                // At 1 µs per sample, 0.02 cycles per sample is 20 kHz and 0.4 is 400 kHz, on
                // either side of both cut-offs.
                mix[i] = (float)(500 * Math.Sin(2 * Math.PI * 0.02 * i) + 500 * Math.Sin(2 * Math.PI * 0.4 * i));
            }

            float[] low = new float[n];
            // The low pass cut-off is 50 kHz with a 1e-6 s sample interval; the high pass below
            // uses 200 kHz.
            CAlgorithm.LowpassFilter(mix, low, n, 1e-6f, 50000f);
            float[] high = new float[n];
            CAlgorithm.HighpassFilter(mix, high, n, 1e-6f, 200000f);

            // The kept wave must stay between 400 and 520 of its 500, and the removed one must
            // fall below 25, which is 5 %.
            Assert.InRange(Amplitude(low, 0.02), 400, 520);
            Assert.InRange(Amplitude(low, 0.4), 0, 25);
            Assert.InRange(Amplitude(high, 0.02), 0, 25);
            Assert.InRange(Amplitude(high, 0.4), 400, 520);
        }

        /// <summary>
        /// Amplitude of one frequency (cycles per sample) over the settled second half
        /// </summary>
        static double Amplitude(float[] a, double f)
        {
            // Correlating with cosine and sine gives, for A·sin over whole periods, im ≈ A·N/2 and
            // re ≈ 0, so 2·√(re² + im²)/N returns A; the 500 samples hold 10 periods at 0.02 and
            // 200 at 0.4, so the other tone cancels out.
            double re = 0, im = 0;
            // Starting at the middle skips the filters' start-up transient.
            int from = a.Length / 2;
            for (int i = from; i < a.Length; i++)
            {
                re += a[i] * Math.Cos(2 * Math.PI * f * i);
                im += a[i] * Math.Sin(2 * Math.PI * f * i);
            }
            return 2 * Math.Sqrt(re * re + im * im) / (a.Length - from);
        }

        [Fact]
        public void EnvelopeDetection_FindsTheHoleEcho()
        {
            // A quiet record with one decaying 100 kHz burst starting at sample 600.
            short[] record = new short[1024];
            for (int i = 0; i < record.Length; i++)
            {
                // The burst decays with a time constant of 30 samples, so its envelope is down to
                // 1500/e by sample 630.
                double echo = i >= 600 ? 1500 * Math.Exp(-(i - 600) / 30.0) * Math.Sin(2 * Math.PI * 0.1 * (i - 600)) : 0;
                // Samples sit around 2048, the value passed as the last argument to Init, with a
                // ±3 ripple as background noise.
                record[i] = (short)(2048 + echo + 3 * Math.Sin(i));
            }
            EnvelopeDetection env = new EnvelopeDetection();
            env.Init(record, record.Length, 1f, 10, 0, 1024, 1.73, 0, true, 2048);

            int index = env.get_IdealHoleIndex();

            // The window accepts an index a little before the onset at 600, up to a little more
            // than one time constant after it.
            Assert.InRange(index, 595, 640);
        }

        [Fact]
        public void Autojudge_FirstTroughIsTheCentreOfTheLoudestGroup()
        {
            short[] record = new short[200];
            for (int i = 0; i < record.Length; i++)
            {
                // Samples 80 to 99 swing ±900 about 2048, and every other sample is a steady 2058.
                record[i] = (short)(2048 + (i >= 80 && i < 100 ? ((i % 2 == 0) ? 900 : -900) : 10));
            }
            int a = 0, t = 0, ct = 0;

            // The group's centre, 89, times the 0.5 interval is 44.5; the returned time is 45,
            // while t and ct both hold 44.
            long time = new Autojudge().judge(record, record.Length, 0.5f, 20f, 45, 20, ref a, ref t, ref ct, false, 0, false, 0);

            // The group 80..99 is the loudest; its centre 89 lies 44.5 µs after the delay.
            Assert.Equal(45, time);
            Assert.Equal(44, t);
            Assert.Equal(44, ct);
        }

        [Fact]
        public void IdealHilbthArray_ConstantPhaseHasNoPhaseStep()
        {
            // Every sample sits at the same phase (atan(100 / 100)), so each phase difference is 0.
            DataElement ele = new DataElement { IsVaild = true, pDatas = new short[16], pHilbthDatas = new double[16] };
            for (int i = 0; i < 16; i++)
            {
                // 2148 is 100 above the 2048 centre and matches the Hilbert value of 100, so every
                // sample gets the same phase.
                ele.pDatas[i] = 2148;
                ele.pHilbthDatas[i] = 100;
            }
            double[] phase;
            int len;

            ele.GetIdealHilbthArray(out phase, out len, true);

            Assert.Equal(16, len);
            // Each phase step must be zero to six decimals.
            Assert.All(phase, p => Assert.Equal(0, p, 6));
        }
    }
}
