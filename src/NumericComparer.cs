/*
 * Orders two objects by the double parsed from each one's text, using the current culture.
 * Unparseable text or a null counts as 0, so "abc" sorts together with "0".
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace DiskAudit
{
    class NumericComparer : IComparer
    {
        #region IComparer Members 

        public int Compare(object x, object y)
        {
            double left = 0;
            double right = 0;

            try { left = double.Parse(x.ToString()); }
            catch (Exception) { }

            try { right = double.Parse(y.ToString()); }
            catch (Exception) { }

            return left.CompareTo(right);
        }

        #endregion
    }
}
