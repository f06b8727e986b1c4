/*
 * Comparisons with an absolute tolerance of PEPS2 (1e-5) for doubles, floats and WPF Points, plus
 * a generic swap. Two values count as equal when they differ by less than 1e-5. For example,
 * 1.000004 equals 1.0 but 1.00002 does not. The strict LessThan and GreaterThan return false for
 * near-equal values, while the "Equal" variants accept them.
 */
using System;
using System.Windows;


namespace GarroRa
{
    class MyMath
    {
        static public bool Equal(double d1, double d2)
        {
            if (Math.Abs(d1 - d2) < PEPS2)
            {
                return true;
            }
            return false;
        }
        public static bool Equal(float f1, float f2)
        {
            if (Math.Abs(f1 - f2) < PEPS2)
            {
                return true;
            }
            return false;
        }
        public static bool LessThanEqual(float f1, float f2)
        {
            if (Equal(f1, f2) || f1 < f2)
            {
                return true;
            }
            return false;
        }
        public static bool LessThan(float f1, float f2)
        {
            if (Equal(f1, f2))
            {
                return false;
            }
            else if (f1 < f2)
            {
                return true;
            }
            return false;
        }
        public static bool GreaterThanEqual(float f1, float f2)
        {
            if (Equal(f1, f2) || f1 > f2)
            {
                return true;
            }
            return false;
        }
        public static bool GreaterThan(float f1, float f2)
        {
            if (Equal(f1, f2))
            {
                return false;
            }
            else if (f1 > f2)
            {
                return true;
            }
            return false;
        }
        public static readonly double PEPS1 = 1e-8;
        public static readonly double PEPS2 = 1e-5;
        public static readonly double NEPS1 = -1e-8;

        /// <summary>
        /// Both coordinates must match within the tolerance.
        /// </summary>
        public static bool Equal(Point pt1, Point pt2)
        {
            if (MyMath.Equal(pt1.X, pt2.X) && MyMath.Equal(pt1.Y, pt2.Y))
            {
                return true;
            }
            return false;
        }
        public static void swap<T>(ref T d1, ref T d2)
        {
            T d3 = d1;
            d1 = d2;
            d2 = d3;
        }
    }

}
