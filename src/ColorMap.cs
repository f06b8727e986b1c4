/*
 * SKELETON (lead): compile surface only; the helpers issue fills the bodies.
 */
using System;

namespace GarroRa
{
    public class ColorMap
    {
        public ColorMap(int count, int alpha, int max, int min) { }

        public int[,] Jet() { throw new NotImplementedException("skeleton"); }

        public int[,] Gray() { throw new NotImplementedException("skeleton"); }
    }
}
