/*
 * Holds a time-and-depth index pair for a clicked point and compares such pairs by value. A
 * comparer alongside it orders WPF points by their Y coordinate alone.
 */
using System.Collections.Generic;
using System.Windows;

namespace GarroRa
{
    public class MyMousePoint
    {
        private int _timeIndex;

        private int _deepIndex;

        /// <summary>
        /// A value of -1 in both indexes marks a point with no selection.
        /// </summary>
        public MyMousePoint()
        {
            _timeIndex = -1;
            _deepIndex = -1;
        }

        public MyMousePoint(int _tIndex, int _dIndex)
        {
            _timeIndex = _tIndex;
            _deepIndex = _dIndex;
        }

        public int TimeIndex
        {
            get
            {
                return _timeIndex;
            }
            set
            {
                _timeIndex = value;
            }
        }

        public int DeepIndex
        {
            get
            {
                return _deepIndex;
            }
            set
            {
                _deepIndex = value;
            }
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal. Otherwise both DeepIndex and TimeIndex
        /// must match.
        /// </summary>
        public static bool operator == (MyMousePoint pt1,MyMousePoint pt2)
        {
            if (ReferenceEquals(pt1, null) && ReferenceEquals(pt2, null))
                return true;
            if (ReferenceEquals(pt1, null) || ReferenceEquals(pt2, null))
                return false;
            return pt1.DeepIndex == pt2.DeepIndex && pt1.TimeIndex == pt2.TimeIndex;
        }

         public static bool operator != (MyMousePoint pt1,MyMousePoint pt2)
        {
            return !(pt1 == pt2);
        }
    
        public override bool Equals(object others)
        {
            // An argument that is not a MyMousePoint becomes null through as, so it compares
            // unequal to this instance.
            return this  == (others as MyMousePoint);
        }

        public override int GetHashCode()
        {
            return unchecked((_timeIndex * 397) ^ _deepIndex);
        }

    }

    public class myPointComparer : IComparer<Point>
    {
        public int Compare(Point p1, Point p2)
        {
            if (p1 == null && p2 == null)
                return 0;
            if (p1 == null)
                return -1;
            if (p2 == null)
                return 1;

            // X is never consulted. Y values that MyMath.Equal treats as equal compare as 0, so a
            // sort gives no order among them.
            if ( MyMath.Equal(p1.Y,p2.Y))
                return 0;

            if (p1.Y < p2.Y)
                return -1;

            return 1;
        }
    }


}
