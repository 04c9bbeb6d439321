/*
 * Holds one row of budget data as plain settable values (a year, a row number, a list of strings
 * and a description) with no behavior of its own.
 */
using System.Collections.Generic;

namespace BelraBex
{
	public class SdhBudgetTable
	{
        private short mYearVal;
        private int mRowVal;
        /// <summary>
        /// Starts as an empty list, and Description as an empty string, so a new instance has
        /// neither null unless a caller assigns one.
        /// </summary>
        private List<string> mValue = new List<string>();
        private string mDescription = "";

        public short YearVal
        {
            get { return mYearVal; }
            set { mYearVal = value; }
        }

        public int RowVal
        {
            get { return mRowVal; }
            set { mRowVal = value; }
        }

        public List<string> Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

	    public SdhBudgetTable()
		{
		}
	}
}
