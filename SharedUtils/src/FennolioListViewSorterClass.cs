/*
 * Sorts ListView rows by the text of one column. SortListView builds a new comparer for the
 * clicked column and takes its order from the comparer already on the list. It installs the new
 * comparer and calls Sort, and the list then calls Compare for each pair of rows. Compare reads
 * both cells, compares them as numbers, dates or text according to the chosen kind, and flips the
 * sign for descending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SharedUtils
{
    /// <summary>
    /// Sorts a ListView by a clicked column; a second click on the same column turns the order.
    /// </summary>
    public class FennolioListViewSorterClass : IComparer
    {
        /// <summary>
        /// How the column's texts compare. The forms name the kinds in two ways.
        /// </summary>
        public enum dataType
        {
            otAutoDetect,
            String,
            Number,
            Date,
            Text = String,
            otInt = Number,
            otDate = Date,
            DateTime = Date
        }

        private readonly int mColumn;
        private readonly dataType mType;
        private readonly SortOrder mOrder;

        private FennolioListViewSorterClass(int pColumn, dataType pType, SortOrder pOrder)
        {
            mColumn = pColumn;
            mType = pType;
            mOrder = pOrder;
        }

        public static void SortListView(object pSender, int pColumn, dataType pType)
        {
            ListView lListView = (ListView)pSender;
            FennolioListViewSorterClass lLast = lListView.ListViewItemSorter as FennolioListViewSorterClass;
            // The order is descending only when the last sort was ascending on this same column; a
            // new column, a first sort or a previous descending sort starts ascending, so three
            // clicks give ascending, descending, ascending.
            SortOrder lOrder = lLast != null && lLast.mColumn == pColumn && lLast.mOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;

            lListView.ListViewItemSorter = new FennolioListViewSorterClass(pColumn, pType, lOrder);
            lListView.Sort();
        }

        public int Compare(object x, object y)
        {
            int lResult = compareTexts(getText(x), getText(y));
            return mOrder == SortOrder.Descending ? -lResult : lResult;
        }

        private string getText(object pItem)
        {
            ListViewItem lItem = (ListViewItem)pItem;
            // A row with fewer cells than the column index gives an empty text, which never
            // parses, so such pairs fall through to the text comparison.
            return mColumn < lItem.SubItems.Count ? lItem.SubItems[mColumn].Text : string.Empty;
        }

        private int compareTexts(string pX, string pY)
        {
            decimal lNumX, lNumY;
            System.DateTime lDateX, lDateY;

            // Both texts must parse, or the next test is tried. With Number, "10" and "9" compare
            // as 10 against 9, so "10" sorts after; compared as text, "10" would sort first.
            if ((mType == dataType.Number || mType == dataType.otAutoDetect) && decimal.TryParse(pX, out lNumX) && decimal.TryParse(pY, out lNumY))
            {
                return lNumX.CompareTo(lNumY);
            }

            if ((mType == dataType.Date || mType == dataType.otAutoDetect) && System.DateTime.TryParse(pX, out lDateX) && System.DateTime.TryParse(pY, out lDateY))
            {
                return lDateX.CompareTo(lDateY);
            }

            return string.Compare(pX, pY, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
