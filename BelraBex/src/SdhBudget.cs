/*
    Encapsulation of a SdlBudget record.
*/
namespace BelraBex
{
	public class SdhBudget
	{
		/// <summary>
		/// SdhBudgets.SaveAll does not write this value; it gives each saved row a new ID from
		/// SdlSequence.
		/// </summary>
		private int mBudgetID;
		private short mYearVal;
		private int mTypeID;
		/// <summary>
		/// SdhBudgets.SaveAll skips any budget whose month value is negative.
		/// </summary>
		private int mMonthVal;
		/// <summary>
		/// SdhBudgets.LoadAll sets -1 here when the stored amount is NULL.
		/// </summary>
		private decimal mAmount;
		
		public int BudgetID
		{
		    get { return mBudgetID; }
		    set { mBudgetID = value; }
		}
		public short YearVal
		{
		    get { return mYearVal; }
		    set { mYearVal = value; }
		}
		public int TypeID
		{
		    get { return mTypeID; }
		    set { mTypeID = value; }
		}
		public int MonthVal
		{
		    get { return mMonthVal; }
		    set { mMonthVal = value; }
		}
		public decimal Amount
		{
		    get { return mAmount; }
		    set { mAmount = value; }
		}

	    public SdhBudget()
		{
		}
	}
}
