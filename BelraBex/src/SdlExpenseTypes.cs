/*
 * Loads expense types and active discount reasons from SQL Server, keeps the expense types in
 * SdlCache.ExpenseTypes, and answers lookups by ID from that cached list. getActiveExpenseTypes
 * and SdlExpenseType.Save both refill the cache through LoadAll, so the lookup methods return
 * their empty defaults until one of them has run. Each SdlExpenseType holds one row. Save inserts
 * it under a new sequence ID or updates it by its existing ID, then reloads the whole cache so
 * later lookups see the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SBase;
using static BelraBex.Structs;

namespace BelraBex
{
    public class SdlExpenseTypes
    {
        /// <summary>
        /// Expense types the system creates itself, by ExpenseTypeID. The accounting export keeps
        /// them off invoice lines. Refund and 19 (the automatic gratuity type) are the IDs that
        /// Enums.ExpenseTypeConsts holds, Voucher is Structs.ExpenseTypes.Voucher, and the two
        /// rebate types come after those lists.
        /// </summary>
        public enum PreDefined : long
        {
            Refund = (long)Enums.ExpenseTypeConsts.Refund,
            Auto19 = (long)Enums.ExpenseTypeConsts.GratuityPaidBankTransfer,
            Rebate = 130,
            RebatePerc = 131,
            Voucher = (long)Structs.ExpenseTypes.Voucher
        }

        public SdlExpenseTypes()
        {
        }

        public static bool Reload()
        {
            return true;
        }

        /// <summary>
        /// Scans the cached list in order and returns the first entry whose ExpenseTypeID matches.
        /// It returns null when the cache has not been filled, when the ID is zero or negative, or
        /// when no entry matches. For example, GetExpenseType(0) returns null without reading the
        /// cache.
        /// </summary>
        public static SdlExpenseType GetExpenseType(int pExpenseID)
        {
            if (SdlCache.ExpenseTypes != null && pExpenseID > 0)
            {
                foreach (SdlExpenseType aExpenseType in SdlCache.ExpenseTypes)
                {
                    if (pExpenseID == aExpenseType.ExpenseTypeID) return aExpenseType;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetExpenseType but returns the Name, with an empty string for every miss,
        /// so callers cannot tell an unknown ID from an unloaded cache.
        /// </summary>
        public static string GetExpenseTypeName(int pExpenseID)
        {
            if (SdlCache.ExpenseTypes != null && pExpenseID > 0)
            {
                foreach (SdlExpenseType aExpenseType in SdlCache.ExpenseTypes)
                {
                    if (pExpenseID == aExpenseType.ExpenseTypeID) return aExpenseType.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// LoadAll turns a NULL description into an empty string, so an empty result can also mean
        /// that the row exists but has no description.
        /// </summary>
        public static string GetExpenseTypeDescription(int pExpenseID)
        {
            if (SdlCache.ExpenseTypes != null && pExpenseID > 0)
            {
                foreach (SdlExpenseType aExpenseType in SdlCache.ExpenseTypes)
                {
                    if (pExpenseID == aExpenseType.ExpenseTypeID) return aExpenseType.Description;
                }
            }
            return "";
        }

        /// <summary>
        /// Every miss returns false, so an unknown, non-positive or not-yet-cached ID is treated as
        /// not taxable.
        /// </summary>
        public static bool GetExpenseTypeIsTaxable(int pExpenseID)
        {
            if (SdlCache.ExpenseTypes != null && pExpenseID > 0)
            {
                foreach (SdlExpenseType aExpenseType in SdlCache.ExpenseTypes)
                {
                    if (pExpenseID == aExpenseType.ExpenseTypeID) return aExpenseType.IsTaxable;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens its own connection per call and returns only rows with IsActive = 1, with the
        /// reason text trimmed. Any failure closes the connection and is rethrown wrapped, so
        /// callers get either the full list or an exception.
        /// </summary>
        public static List<DiscountReasons> loadDiscountReasons()
        {
            SqlDataReader aReader;

            SqlConnection aConnection = Utils.newConnection();

            List<DiscountReasons> _DiscountReason = new List<DiscountReasons>();
            try
            {
                SqlCommand aCmd = new SqlCommand(@"SELECT DiscountReasonID, DiscountReason FROM SdlDiscountReasons WHERE IsActive= 1", aConnection);
                aConnection.Open();
                aReader = aCmd.ExecuteReader();
                while (aReader.Read())
                {
                    DiscountReasons ed = default(DiscountReasons);
                    ed.ID = Utils.SQLGetId(aReader, 0);
                    // A NULL reason makes GetString throw, which the catch turns into the wrapped
                    // exception for the whole load.
                    ed.Reason = aReader.GetString(1).Trim();
                    _DiscountReason.Add(ed);
                }
                aReader.Close();
                aConnection.Close();
            }
            catch (Exception ex)
            {
                aConnection.Close();
                throw new Exception("Could not load all the Expense Types", ex);
            }
            return _DiscountReason;
        }

        /// <summary>
        /// Replaces the shared cache with every expense type, inactive ones included, and returns a
        /// new list holding only the active ones. The cache itself is not filtered, so the lookups
        /// still find inactive types.
        /// </summary>
        public static List<SdlExpenseType> getActiveExpenseTypes()
        {
            SdlCache.ExpenseTypes = LoadAll();
            List<SdlExpenseType> _expenseTypes = new List<SdlExpenseType>();
            foreach (SdlExpenseType item in SdlCache.ExpenseTypes)
            {
                if (item.IsActive)
                    _expenseTypes.Add(item);
            }
            return _expenseTypes;
        }

        /// <summary>
        /// Reads every expense type except IDs 28 and 29 into a new list ordered by ID and then by
        /// name. It does not assign the cache itself; callers store the result.
        /// </summary>
        public static List<SdlExpenseType> LoadAll()
        {
            SqlDataReader aReader;

            SqlConnection aConnection = Utils.newConnection();

            List<SdlExpenseType> aExpenseTypes = new List<SdlExpenseType>();
            try
            {
                // TransExist comes from a correlated subquery that picks any one transaction ID
                // using this type, read with NOLOCK. It is NULL when no transaction uses the type.
                SqlCommand aCmd = new SqlCommand(@"SELECT 
									  SdlExpenseTypes.ExpenseTypeID,
									  SdlExpenseTypes.Name,
									  SdlExpenseTypes.Description,
									  SdlExpenseTypes.IsCredit,
									  SdlExpenseTypes.IsTaxable,
									  SdlExpenseTypes.ShowRefund,
									  SdlExpenseTypes.IsActive,
									  SdlExpenseTypes.RepByEffDate,
									  SdlExpenseTypes.DisplayForStockVariance, 
									  SdlExpenseTypes.TaxID,
                                      (SELECT TOP 1 SdTransactions.TransactionID FROM SdTransactions WITH (NOLOCK) WHERE SdTransactions.ExpenseTypeID=SdlExpenseTypes.ExpenseTypeID) AS TransExist
									  	FROM SdlExpenseTypes
                                        WHERE ExpenseTypeID NOT IN (" + 28 + "," + 29 + @")
									  	ORDER BY SdlExpenseTypes.ExpenseTypeID, SdlExpenseTypes.Name", aConnection);
                aConnection.Open();
                aReader = aCmd.ExecuteReader();
                SdlExpenseType aExpenseType;
                while (aReader.Read())
                {
                    aExpenseType = new SdlExpenseType();
                    aExpenseType.ExpenseTypeID = Utils.SQLGetId(aReader, 0);
                    aExpenseType.Name = aReader.GetString(1).Trim();
                    aExpenseType.Description = aReader.IsDBNull(2) ? "" : aReader.GetString(2).Trim();
                    aExpenseType.IsCredit = aReader.GetBoolean(3);
                    aExpenseType.IsTaxable = aReader.GetBoolean(4);
                    aExpenseType.ShowAsRefund = aReader.GetBoolean(5);
                    aExpenseType.IsActive = aReader.GetBoolean(6);
                    // RepByEffDate is set to true rather than read from column 7, and the property
                    // keeps true whatever is assigned.
                    aExpenseType.RepByEffDate = true;
                    aExpenseType.DisplayForStockVariance = aReader.GetBoolean(8);
                    // A NULL TaxID becomes -1, the same value a new SdlExpenseType starts with.
                    aExpenseType.TaxID = aReader.IsDBNull(9) ? -1 : aReader.GetInt32(9);
                    // A type counts as used when the subquery found a transaction with a positive
                    // ID; NULL counts as unused.
                    aExpenseType.TransExist = !aReader.IsDBNull(10) && aReader.GetInt32(10) > 0;
                    aExpenseTypes.Add(aExpenseType);
                }
                aReader.Close();
                aConnection.Close();
            }
            catch (Exception ex)
            {
                aConnection.Close();
                throw new Exception("Could not load all the Expense Types", ex);
            }
            return aExpenseTypes;
        }
    }

    /// <summary>
    /// One expense type row, either as read by LoadAll or as edited before Save. A new instance
    /// starts with ID -1, which Save treats as not yet stored.
    /// </summary>
    public class SdlExpenseType
    {
        private int mExpenseTypeID = -1;
        private string mName = "";
        private string mDescription = "";
        private bool mIsCredit = true;
        private bool mIsTaxable = false;
        private bool mShowAsRefund = false;
        private bool mIsActive = true;
        private bool mRepByEffDate = true;
        private bool mDisplayForStockVariance = false;
        private int mTaxID = -1;
        /// <summary>
        /// TransExist starts true and the constructor does not reset it, so a newly built type
        /// reports existing transactions until LoadAll sets the value read from the database.
        /// </summary>
        private bool mTransExist = true;

        public int ExpenseTypeID
        {
            get { return mExpenseTypeID; }
            set { mExpenseTypeID = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public bool IsTaxable
        {
            get { return mIsTaxable; }
            set { mIsTaxable = value; }
        }

        public bool ShowAsRefund
        {
            get { return mShowAsRefund; }
            set { mShowAsRefund = value; }
        }

        public bool IsCredit
        {
            get { return mIsCredit; }
            set { mIsCredit = value; }
        }

        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        /// <summary>
        /// Always reads true and always stores true, whatever is assigned, so Save writes true to
        /// RepByEffDate on both insert and update.
        /// </summary>
        public bool RepByEffDate
        {
            get { return true; }
            set { mRepByEffDate = true; }
        }

        public bool DisplayForStockVariance
        {
            get { return mDisplayForStockVariance; }
            set { mDisplayForStockVariance = value; }
        }

        public bool TransExist
        {
            get { return mTransExist; }
            set { mTransExist = value; }
        }

        public int TaxID
        {
            get { return mTaxID; }
            set { mTaxID = value; }
        }

        public SdlExpenseType()
        {
            mExpenseTypeID = -1;
            mName = "";
            mDescription = "";
            mIsTaxable = false;
            mShowAsRefund = false;
            mIsCredit = true;
            mIsActive = true;
            mRepByEffDate = true;
            mDisplayForStockVariance = false;
            mTaxID = -1;
        }

        /// <summary>
        /// Returns true only when the statement affected exactly one row. On success it reloads the
        /// whole cache. On failure it closes the connection and rethrows with the ID in the
        /// message.
        /// </summary>
        public bool Save()
        {
            bool aRetflag = false;
            string aCmdText;
            string aName;
            SqlConnection aConnection = Utils.newConnection();
            // Any ID of zero or below means a new row. For example, an instance built with the
            // default ID -1 takes the next value from the SdlExpenseTypes sequence before the
            // INSERT is built, and that ID stays on the object.
            if (mExpenseTypeID <= 0)
            {
                mExpenseTypeID = SdlSequence.GetNextValue("SdlExpenseTypes");
                aName = mName.Trim();
                aCmdText = "INSERT INTO SdlExpenseTypes " +
                           "(ExpenseTypeID,Name,Description,IsCredit,IsTaxable,ShowRefund,IsActive,RepByEffDate,DisplayForStockVariance,TaxID) " +
                           "VALUES (" + mExpenseTypeID + ",@Name,@Description," +
                           Utils.SQLBoolean(mIsCredit) + "," +
                           Utils.SQLBoolean(mIsTaxable) + "," +
                           Utils.SQLBoolean(mShowAsRefund) + "," +
                           Utils.SQLBoolean(mIsActive) + "," +
                           Utils.SQLBoolean(mRepByEffDate) + "," +
                           Utils.SQLBoolean(mDisplayForStockVariance) + "," +
                           Utils.SQLSetIdStr(mTaxID) + ")";
            }
            else
            {
                // On update the name is written as given, with null replaced by an empty string,
                // whereas an insert trims it.
                aName = mName ?? "";
                aCmdText = "UPDATE SdlExpenseTypes SET Name=@Name" +
                           ",Description=@Description" +
                           ",IsCredit=" + Utils.SQLBoolean(mIsCredit) +
                           ",IsTaxable=" + Utils.SQLBoolean(mIsTaxable) +
                           ",ShowRefund=" + Utils.SQLBoolean(mShowAsRefund) +
                           ",IsActive=" + Utils.SQLBoolean(mIsActive) +
                           ",RepByEffDate=" + Utils.SQLBoolean(mRepByEffDate) +
                           ",DisplayForStockVariance=" + Utils.SQLBoolean(mDisplayForStockVariance) +
                           ",TaxID=" + Utils.SQLSetIdStr(mTaxID) +
                           " WHERE ExpenseTypeID=" + mExpenseTypeID;
            }
            try
            {
                aConnection.Open();
                SqlCommand aCmd = new SqlCommand(aCmdText, aConnection);
                aCmd.Parameters.AddWithValue("@Name", aName);
                // A null or blank description is stored as NULL; otherwise it is trimmed. Name and
                // description are passed as parameters, while the IDs and flags are built into the
                // command text.
                aCmd.Parameters.AddWithValue("@Description", mDescription == null || mDescription.Trim().Length == 0 ? (object)DBNull.Value : mDescription.Trim());
                aRetflag = aCmd.ExecuteNonQuery() == 1;
                aConnection.Close();
                // The refresh runs only after the write has completed, so a failure here makes
                // Save throw even though the row has already been written.
                SdlCache.ExpenseTypes = SdlExpenseTypes.LoadAll();
            }
            catch (Exception ex)
            {
                aConnection.Close();
                throw new Exception("Could not save ExpenseTypeID=" + mExpenseTypeID, ex);
            }
            return aRetflag;
        }
    }
}
