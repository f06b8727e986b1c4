/*
 * SKELETON (lead): compile surface only; the open-file issue fills the bodies.
 */
using System;

namespace GarroRa
{
    public class AutoRead_FirstArrival
    {
        protected long WaveBin_FromAveAbsAmp(float[] d, ref float dT, ref float delay, ref float tStart, ref float tEnd, ref float fre, ref bool state, ref float H, int n, ref float velocity, ref int ampNP, ref float a, ref float aIndex, ref float tIndex, ref float ctIndex, ref float tTemp, ref float eA, ref float eT, ref bool isE) { throw new NotImplementedException("skeleton"); }

        protected float COMPARE_ZERO(float a) { throw new NotImplementedException("skeleton"); }
    }
}
