using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace Visuaalviga
{
    /// <summary>
    /// Sorts the rows of a ListView by one column, as text or as numbers. A text that is no
    /// number (such as "NULL") comes before the numbers.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn = 0;
        public SortOrder Order = SortOrder.Ascending;
        public SortingModeType SortMode = SortingModeType.String;

        public int Compare(object x, object y)
        {
            string TextX = ((ListViewItem)x).SubItems[SortColumn].Text;
            string TextY = ((ListViewItem)y).SubItems[SortColumn].Text;
            int Result;

            double NumX, NumY;
            bool IsNumX = double.TryParse(TextX, NumberStyles.Float, CultureInfo.InvariantCulture, out NumX);
            bool IsNumY = double.TryParse(TextY, NumberStyles.Float, CultureInfo.InvariantCulture, out NumY);

            if (SortMode == SortingModeType.Numerical && (IsNumX || IsNumY))
                Result = (IsNumX && IsNumY) ? NumX.CompareTo(NumY) : IsNumX.CompareTo(IsNumY);
            else
                Result = string.Compare(TextX, TextY);

            return Order == SortOrder.Descending ? -Result : Result;
        }
    }
}
