/*
 * Sorts DataElement objects from highest to lowest DeepValue for non-generic sorts such as
 * ArrayList.Sort, and treats objects of any other type as equal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace GarroRa
{
    public class DataElementComparer : IComparer
    {
        public DataElementComparer()
        {

        }
        #region IComparer 成员

        public int Compare(object x, object y)
        {
            if (x.Equals(y))
            {
                return 0;
            }
            DataElement de1 = x as DataElement;
            DataElement de2 = y as DataElement;
            // If either argument is not a DataElement, the pair counts as equal, so the sort
            // decides their order.
            if (de1 == null || de2 == null)
            {
                return 0;
            }
            // The signs are reversed to put larger values first: comparing DeepValue 5 with 3
            // returns -1, so the 5 comes first.
            if (de1.DeepValue < de2.DeepValue)
            {
                return 1;
            }
            else if (de1.DeepValue > de2.DeepValue)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
