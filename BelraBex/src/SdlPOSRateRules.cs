/*
 * Stores POS rate rules (specials) and applies them to a POS tab's transactions. Each instance is
 * a row of SxPOSRateRules joined to its rule type in SdlPOSRateRules. The load methods use one
 * instance as a cursor: each row overwrites its fields, and a MemberwiseClone snapshot goes into
 * the result list. Save inserts or updates the link row and writes an activity entry.
 * PosRateRuleValid and ChargePosRateRule both read the tab through GetPosRulesTabDetails and
 * switch on POSRateRuleID (1 to 7). The first decides whether a rule applies and may cancel stale
 * discounts; the second writes discount expense transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlPOSRateRules
    {
        /// <summary>
        /// Rule type number. Every switch in the class branches on it, and the discount
        /// transactions it creates are stamped with it. It is -1 on a new instance.
        /// </summary>
        private int mPOSRateRuleID;
        public int POSRateRuleID
        {
            get { return mPOSRateRuleID; }
            set { mPOSRateRuleID = value; }
        }

        /// <summary>
        /// Maps to the LinkID column of SxPOSRateRules. Save treats a value of zero or less as a
        /// new row and inserts it. Discounts record it as POSRateRuleLinkID.
        /// </summary>
        private int mActiveRuleID;
        public int ActiveRuleID
        {
            get { return mActiveRuleID; }
            set { mActiveRuleID = value; }
        }

        /// <summary>
        /// Matched against SdlRateNames.RateNameID to get the name that replaces "(Rate)" in the
        /// description.
        /// </summary>
        private int mRateID;
        public int RateID
        {
            get { return mRateID; }
            set { mRateID = value; }
        }

        /// <summary>
        /// Product the rule targets. Rule 2 counts free and charged quantities of this product, and
        /// rule 4 matches zero-amount lines for it.
        /// </summary>
        private int mProductID;
        public int ProductID
        {
            get { return mProductID; }
            set { mProductID = value; }
        }
        
        /// <summary>
        /// Category the rule targets. It is compared with the tab's CategoryID and
        /// PosRuleCategoryID columns and with the caller's CategoryIDs. Rules 2, 5, 6 and 7 are
        /// rejected unless it is above zero.
        /// </summary>
        private int mProductTypeID;
        public int ProductTypeID
        {
            get { return mProductTypeID; }
            set { mProductTypeID = value; }
        }
        
        /// <summary>
        /// Start time of day as text, read with DateTime.TryParse, with only hour and minute used.
        /// The rule is limited to a time window only when both ValueFrom and ValueTo are non-empty;
        /// otherwise it covers the whole day.
        /// </summary>
        private string mValueFrom;
        public string ValueFrom
        {
            get { return mValueFrom; }
            set { mValueFrom = value; }
        }
        
        private string mValueTo;
        public string ValueTo
        {
            get { return mValueTo; }
            set { mValueTo = value; }
        }
        
        /// <summary>
        /// Converted with Convert.ToInt32. Rules 2, 5 and 6 use it as the number of charged units
        /// per reward, so text that is not a whole number throws inside the surrounding try.
        /// </summary>
        private string mReplaceValue1;
        public string ReplaceValue1
        {
            get { return mReplaceValue1; }
            set { mReplaceValue1 = value; }
        }
        
        /// <summary>
        /// Rule 2 multiplies it by the number of completed ReplaceValue1 groups to get the expected
        /// free quantity.
        /// </summary>
        private string mReplaceValue2;
        public string ReplaceValue2
        {
            get { return mReplaceValue2; }
            set { mReplaceValue2 = value; }
        }

        /// <summary>
        /// Meaning depends on the rule: a minimum tab amount for 3 and 4, a percentage for 5 and 7,
        /// and a fixed amount per discount for 6.
        /// </summary>
        private decimal mReplaceValue3;
        public decimal ReplaceValue3
        {
            get { return mReplaceValue3; }
            set { mReplaceValue3 = value; }
        }

        /// <summary>
        /// Fixed discount amount used by rule 3. The description shows it with the currency symbol
        /// and two decimals.
        /// </summary>
        private decimal mReplaceValue4;
        public decimal ReplaceValue4
        {
            get { return mReplaceValue4; }
            set { mReplaceValue4 = value; }
        }

        /// <summary>
        /// Comma-separated flags indexed by DayOfWeek (Sunday is 0). It must have exactly seven
        /// entries, and an entry of "1" enables that day. If it is empty or has any other count,
        /// PosRateRuleValid never returns true from its day and time check.
        /// </summary>
        private string mWeekDays;
        public string WeekDays
        {
            get { return mWeekDays; }
            set { mWeekDays = value; }
        }
        
        /// <summary>
        /// Defaults to true. LoadAll filters on it unless inactive rules are requested. Save uses
        /// it to choose between "re-instated" and "removed" in the log.
        /// </summary>
        private bool mIsActive;
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        /// <summary>
        /// Loaded from SdlPOSRateRules.RuleDescription with its placeholders filled in. Save does
        /// not write it and only uses it in the activity log text.
        /// </summary>
        private string mDescription;
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        /// <summary>
        /// Filled from a subquery on SdlProducts when loaded, and never saved.
        /// </summary>
        private string mProductName;
        public string ProductName
        {
            get { return mProductName; }
            set { mProductName = value; }
        }

        /// <summary>
        /// Filled from a subquery on SdlProductTypes. ChargePosRateRule puts it in the comment of
        /// category discounts.
        /// </summary>
        private string mCategoryName;
        public string CategoryName
        {
            get { return mCategoryName; }
            set { mCategoryName = value; }
        }

        /// <summary>
        /// Empty means the rule applies on any terminal. LoadAll and PosRateRuleValid both treat a
        /// null or empty value as a match.
        /// </summary>
        private string mTerminalNo;
        public string TerminalNo
        {
            get { return mTerminalNo; }
            set { mTerminalNo = value; }
        }
        
        public SdlPOSRateRules()
        {
            initialise();
        }

        /// <summary>
        /// Resets fields to the "new rule" state. The -1 IDs make Save insert. RateID,
        /// ProductTypeID, ReplaceValue3 and ReplaceValue4 are not touched, so a fresh instance
        /// keeps them at 0.
        /// </summary>
        private void initialise()
        {
            POSRateRuleID     = -1;
            ProductID         = -1;
            ActiveRuleID      = -1;
            ValueFrom         = "";
            ValueTo           = "";
            ReplaceValue1     = "";
            ReplaceValue2     = "";
            WeekDays          = "";
            Description       = "";
            ProductName       = "";
            CategoryName      = "";
            IsActive          = true;
            TerminalNo        = "";
        }

        /// <summary>
        /// Loads the single rule whose LinkID equals pActiveRuleID. If no row matches, the returned
        /// instance keeps its constructor defaults.
        /// </summary>
        public static SdlPOSRateRules Load(int pActiveRuleID)
        {
            SdlPOSRateRules rSdlPOSRateRules = new SdlPOSRateRules();
            return rSdlPOSRateRules.load(pActiveRuleID);
        }
         
        /// <summary>
        /// The list from the string overload is ignored. The reader loop leaves this instance's
        /// fields set to the last row read, and that instance is returned. An ID of zero or less
        /// skips the query and resets the fields.
        /// </summary>
        private SdlPOSRateRules load(int pActiveRuleID)
        {
            if (pActiveRuleID > 0)
            {
                load(" WHERE SxPOSRateRules.LinkID =" + pActiveRuleID.ToString());
            }
            else
            {
                initialise();
            }

            return this;
        }

        /// <summary>
        /// Returns linked rules filtered by active state, product or category, and terminal. Every
        /// argument can switch its filter off: pInclInActive true, pProductID zero or less, or an
        /// empty pTerminalNo.
        /// </summary>
        public static List<SdlPOSRateRules> LoadAll(int pProductID, bool pIsCatogary, bool pInclInActive, string pTerminalNo)
        {
            SdlPOSRateRules rSdlPOSRateRules = new SdlPOSRateRules();
            return rSdlPOSRateRules.loadAll(pProductID, pIsCatogary, pInclInActive, pTerminalNo);
        }

        private List<SdlPOSRateRules> loadAll(int pProductID, bool pIsCatogary, bool pInclInActive, string pTerminalNo)
        {
            // rWhere grows clause by clause. Each later filter checks whether it is still empty to
            // choose between "WHERE" and " AND". For example, active only, category 12 and
            // terminal "T1" gives the IsActive test, then " AND SxPOSRateRules.ProductTypeID =12",
            // then " AND" and the terminal group.
            String rWhere = String.Empty;
            // Stays null unless a terminal filter is added. The string overload adds the
            // @TerminalNo parameter only when this is non-null, so it must stay in step with the
            // clause that uses it.
            String rTerminalNo = null;

            if (!pInclInActive)
            {
                rWhere = "WHERE IsActive = " + Utils.SQLBoolean(true);
            }

            if (pProductID > 0)
            {
                if (String.IsNullOrEmpty(rWhere))
                {
                    rWhere = "WHERE";
                }
                else
                {
                    rWhere += " AND";
                }

                // pIsCatogary makes pProductID act as a category ID (ProductTypeID) rather than a
                // product ID.
                if (pIsCatogary)
                {
                    rWhere += " SxPOSRateRules.ProductTypeID =" + pProductID.ToString();
                }
                else
                {
                    rWhere += " SxPOSRateRules.ProductID =" + pProductID.ToString();
                }
            }

            if (!String.IsNullOrEmpty(pTerminalNo))
            {
                if (String.IsNullOrEmpty(rWhere))
                {
                    rWhere = "WHERE";
                }
                else
                {
                    rWhere += " AND";
                }

                // Rules with no terminal or an empty terminal match every terminal. Otherwise the
                // stored terminal must equal the trimmed argument, which is passed as a parameter.
                rWhere += " (SxPOSRateRules.TerminalNo IS NULL OR  SxPOSRateRules.TerminalNo = '' OR SxPOSRateRules.TerminalNo = @TerminalNo)";
                rTerminalNo = pTerminalNo.Trim();
            }

            return load(rWhere, rTerminalNo);
        }

        /// <summary>
        /// Runs the shared rule query with the given WHERE text appended after the join. Each row
        /// is mapped into this instance's fields, and a shallow copy of the instance is added to
        /// the list. All output columns are read by position, so the SELECT order and the reader
        /// indexes must change together.
        /// </summary>
        private List<SdlPOSRateRules> load(String pWhere, String pTerminalNo = null)
        {
            List<SdlPOSRateRules> rSdlPOSRateRules = new List<SdlPOSRateRules>();

            try
            {
                // Column 14 is the currency symbol of the lowest VenueID above zero. Columns 15 to
                // 17 are the product, category and rate names looked up by ID, and each is a
                // single-row subquery per rule row.
                String rSQL = "SELECT SxPOSRateRules.LinkID " +
                                   ",SxPOSRateRules.POSRateRuleID " +
                                   ",RateID " +
                                   ",ProductID " +
                                   ",ProductTypeID " +
                                   ",ValueFrom" +
                                   ",ValueTo" +
                                   ",ReplaceValue1" +
                                   ",ReplaceValue2" +
                                   ",ReplaceValue3" +
                                   ",ReplaceValue4" +
                                   ",WeekDays" +
                                   ",IsActive" +
                                   ",SdlPOSRateRules.RuleDescription" +
                                   ",(SELECT TOP 1 CurrencySymbol FROM SdVenues (NOLOCK) WHERE VenueID > 0 ORDER BY VenueID)" +
                                   ",(SELECT SdlProducts.Name FROM SdlProducts (NOLOCK) WHERE SdlProducts.ProductID = SxPOSRateRules.ProductID)" +
                                   ",(SELECT SdlProductTypes.Name FROM SdlProductTypes (NOLOCK) WHERE SdlProductTypes.ProductTypeID = SxPOSRateRules.ProductTypeID)" +
                                   ",(SELECT SdlRateNames.Name FROM SdlRateNames (NOLOCK) WHERE SdlRateNames.RateNameID = SxPOSRateRules.RateID)" +
                                   ",TerminalNo" +
                                   " FROM SxPOSRateRules (NOLOCK) " +
                                   "INNER JOIN SdlPOSRateRules (NOLOCK) ON SdlPOSRateRules.POSRateRuleID = SxPOSRateRules.POSRateRuleID " +
                                   pWhere;

                using (SqlConnection rConnection = Utils.newConnection())
                {
                    using (SqlCommand rCommand = new SqlCommand(rSQL, rConnection))
                    {
                        if (pTerminalNo != null)
                        {
                            rCommand.Parameters.Add("@TerminalNo", SqlDbType.NVarChar).Value = pTerminalNo;
                        }

                        rConnection.Open();
                        using (SqlDataReader rDataReader = rCommand.ExecuteReader())
                        {
                            while (rDataReader.Read())
                            {
                                ActiveRuleID         = Utils.SQLGetId(rDataReader, 0);
                                mPOSRateRuleID       = Utils.SQLGetId(rDataReader, 1);
                                mRateID              = Utils.SQLGetId(rDataReader, 2);
                                mProductID           = Utils.SQLGetId(rDataReader, 3);
                                mProductTypeID       = Utils.SQLGetId(rDataReader, 4);
                                mValueFrom           = Utils.SQLGetString(rDataReader, 5);
                                mValueTo             = Utils.SQLGetString(rDataReader, 6);
                                mReplaceValue1       = Utils.SQLGetString(rDataReader, 7);
                                mReplaceValue2       = Utils.SQLGetString(rDataReader, 8);
                                mReplaceValue3       = Utils.SQLGetDecimal(rDataReader, 9);
                                mReplaceValue4       = Utils.SQLGetDecimal(rDataReader, 10);
                                mWeekDays            = Utils.SQLGetString(rDataReader, 11);
                                mIsActive            = Utils.SQLGetBoolean(rDataReader, 12);
                                mDescription         = Utils.SQLGetString(rDataReader, 13);
                                // The currency symbol is only used to build the description text
                                // and is not stored on the object.
                                String rCurrencySymbol = Utils.SQLGetString(rDataReader, 14);

                                if (!String.IsNullOrEmpty(rCurrencySymbol))
                                {
                                    rCurrencySymbol = rCurrencySymbol.Trim();
                                }

                                mProductName         = Utils.SQLGetString(rDataReader, 15);
                                mCategoryName        = Utils.SQLGetString(rDataReader, 16);
                                String rRateName     = Utils.SQLGetString(rDataReader, 17);

                                // Placeholders are replaced in order. "(ReplaceValue3)" becomes
                                // "0.00"-formatted when it is followed by " %", so 7 becomes "7.00
                                // %". Otherwise it gets the currency symbol and the default
                                // decimal text. "(ReplaceValue4)" always gets the symbol and two
                                // decimals.
                                if (!String.IsNullOrEmpty(mDescription))
                                {
                                    mDescription = mDescription.Replace("(Rate)", rRateName);
                                    mDescription = mDescription.Replace("(Product)", mProductName);
                                    mDescription = mDescription.Replace("(Category)", mCategoryName);
                                    mDescription = mDescription.Replace("(ReplaceValue1)", mReplaceValue1);
                                    mDescription = mDescription.Replace("(ReplaceValue2)", mReplaceValue2);

                                    if (mDescription.Contains("(ReplaceValue3) %"))
                                    {
                                        mDescription = mDescription.Replace("(ReplaceValue3)", mReplaceValue3.ToString("0.00"));
                                    }
                                    else if (mDescription.Contains("(ReplaceValue3)"))
                                    {
                                        mDescription = mDescription.Replace("(ReplaceValue3)", rCurrencySymbol + mReplaceValue3.ToString());
                                    }

                                    mDescription = mDescription.Replace("(ReplaceValue4)", rCurrencySymbol + mReplaceValue4.ToString("0.00"));

                                    // The time placeholders are filled only when both times exist.
                                    // Otherwise only the exact phrase "between (From) and (To)" is
                                    // replaced with "entire day".
                                    if (!String.IsNullOrEmpty(mValueFrom) && !String.IsNullOrEmpty(mValueTo))
                                    {
                                        mDescription = mDescription.Replace("(From)", mValueFrom);
                                        mDescription = mDescription.Replace("(To)", mValueTo);
                                    }
                                    else
                                    {
                                        mDescription = mDescription.Replace("between (From) and (To)", "entire day");
                                    }
                                }

                                mTerminalNo = Utils.SQLGetString(rDataReader, 18);
                                // MemberwiseClone copies the current field values, so each list
                                // entry is a separate snapshot even though this instance is reused
                                // for every row.
                                rSdlPOSRateRules.Add((SdlPOSRateRules)this.MemberwiseClone());
                            }
                        }
                    }
                }
            }
            catch (Exception pEx)
            {
                // Failures are logged and then rethrown wrapped in a new exception, so callers get
                // an exception rather than an empty list.
                Utils.WriteLog(pEx, Utils.LogType.Error);
                throw new Exception("Could not load POS rate rules", pEx);
            }

            return rSdlPOSRateRules;
        }

        /// <summary>
        /// Inserts the link row when ActiveRuleID is zero or less, otherwise updates the row with
        /// that LinkID. Returns true when at least one row was affected. The activity log is
        /// written only on success. Exceptions are logged and rethrown wrapped.
        /// </summary>
        public bool Save(int pActiveUser)
        {
            bool rReturnValue = false;

            try
            {
                String rSQL = String.Empty;
                bool rIsNew = false;
                
                if (mActiveRuleID <= 0)
                {
                    // The new LinkID comes from SdlSequence before the INSERT runs. It is stored
                    // on the instance so the @LinkID parameter below carries it.
                    mActiveRuleID = SdlSequence.GetNextValue("SxPOSRateRules");
                    rIsNew = true;
                    rSQL = "INSERT INTO SxPOSRateRules ( " +
                                            "LinkID," +
                                            "POSRateRuleID," +
                                            "RateID," +
                                            "ProductID," +
                                            "ProductTypeID," +
                                            "ValueFrom," +
                                            "ValueTo," +
                                            "ReplaceValue1," +
                                            "ReplaceValue2," +
                                            "ReplaceValue3," +
                                            "ReplaceValue4," +
                                            "WeekDays," +
                                            "IsActive," +
                                            "TerminalNo" +
                                     ") " +
                                   "VALUES (@LinkID" +
                                          ",@POSRateRuleID" +
                                          ",@RateID" +
                                          ",@ProductID" +
                                          ",@ProductTypeID" +
                                          ",@ValueFrom" +
                                          ",@ValueTo" +
                                          ",@ReplaceValue1" +
                                          ",@ReplaceValue2" +
                                          ",@ReplaceValue3" +
                                          ",@ReplaceValue4" +
                                          ",@WeekDays" +
                                          ",@IsActive" +
                                          ",@TerminalNo" +
                                          ")";
                }
                else
                {
                    rSQL = "UPDATE SxPOSRateRules SET " + 
                            "POSRateRuleID=@POSRateRuleID," +
                            "RateID=@RateID," +
                            "ProductID=@ProductID," +
                            "ProductTypeID=@ProductTypeID," +
                            "ValueFrom=@ValueFrom," +
                            "ValueTo=@ValueTo," +
                            "ReplaceValue1=@ReplaceValue1," +
                            "ReplaceValue2=@ReplaceValue2," +
                            "ReplaceValue3=@ReplaceValue3," +
                            "ReplaceValue4=@ReplaceValue4," +
                            "WeekDays=@WeekDays," +
                            "IsActive=@IsActive," +
                            "TerminalNo=@TerminalNo" +
                         " WHERE LinkID = @LinkID";
                }

                using (SqlConnection rConnection = Utils.newConnection())
                {
                    using (SqlCommand rCommand = new SqlCommand(rSQL, rConnection))
                    {
                        // Both statements use the same parameter set. The INSERT uses @LinkID as
                        // the new key and the UPDATE uses it in the WHERE clause.
                        rCommand.Parameters.Add("@IsActive", SqlDbType.Bit).Value = mIsActive;
                        rCommand.Parameters.Add("@POSRateRuleID", SqlDbType.Int).Value = this.POSRateRuleID;
                        rCommand.Parameters.Add("@RateID", SqlDbType.Int).Value = this.RateID;
                        rCommand.Parameters.Add("@ProductID", SqlDbType.Int).Value = this.ProductID;
                        rCommand.Parameters.Add("@ProductTypeID", SqlDbType.Int).Value = this.ProductTypeID;
                        rCommand.Parameters.Add("@LinkID", SqlDbType.Int).Value = this.ActiveRuleID;
                        // Null strings are sent as DBNull. Decimals and IDs are always sent as
                        // values, so their defaults (0 or -1) are stored as they are.
                        rCommand.Parameters.Add("@ValueFrom", SqlDbType.NVarChar).Value = (object)mValueFrom ?? DBNull.Value;
                        rCommand.Parameters.Add("@ValueTo", SqlDbType.NVarChar).Value = (object)mValueTo ?? DBNull.Value;
                        rCommand.Parameters.Add("@ReplaceValue1", SqlDbType.NVarChar).Value = (object)mReplaceValue1 ?? DBNull.Value;
                        rCommand.Parameters.Add("@ReplaceValue2", SqlDbType.NVarChar).Value = (object)mReplaceValue2 ?? DBNull.Value;
                        rCommand.Parameters.Add("@ReplaceValue3", SqlDbType.Decimal).Value = mReplaceValue3;
                        rCommand.Parameters.Add("@ReplaceValue4", SqlDbType.Decimal).Value = mReplaceValue4;
                        rCommand.Parameters.Add("@WeekDays", SqlDbType.NVarChar).Value = (object)mWeekDays ?? DBNull.Value;
                        rCommand.Parameters.Add("@TerminalNo", SqlDbType.NVarChar).Value = (object)mTerminalNo ?? DBNull.Value;
                        
                        rConnection.Open();
                        rReturnValue = (rCommand.ExecuteNonQuery() > 0);
                    }
                }

                // An insert is logged as "added". An update is logged as "re-instated" or
                // "removed" depending on IsActive, even when other fields were what changed.
                if (rReturnValue)
                {
                    if (rIsNew)
                    {
                        SdlActivityLog.AddActivity("User added POS rate rule (" + mDescription + ")", Enums.ActivityCategory.Stock, -1, pActiveUser);
                    }
                    else if (mIsActive)
                    {
                        SdlActivityLog.AddActivity("User re-instated POS rate rule (" + mDescription + ")", Enums.ActivityCategory.Stock, -1, pActiveUser);
                    }
                    else
                    {
                        SdlActivityLog.AddActivity("User removed POS rate rule (" + mDescription + ")", Enums.ActivityCategory.Stock, -1, pActiveUser);
                    }
                }
            }
            catch (Exception pEx)
            {
                Utils.WriteLog(pEx, Utils.LogType.Error);
                throw new Exception("Could not save POS rate rule", pEx);
            }

            return rReturnValue;
        }

        /// <summary>
        /// Lists the rule types in SdlPOSRateRules, with only POSRateRuleID and the raw
        /// RuleDescription set. The description placeholders are left unreplaced, and all other
        /// fields keep the constructor defaults.
        /// </summary>
        public static List<SdlPOSRateRules> Load()
        {
            SdlPOSRateRules rSdlPOSRateRules = new SdlPOSRateRules();
            return rSdlPOSRateRules.load();
        }

        /// <summary>
        /// Uses the same reuse-and-clone pattern as the joined loader, over the rule type table
        /// alone.
        /// </summary>
        private List<SdlPOSRateRules> load()
        {
            List<SdlPOSRateRules> rSdlPOSRateRules = new List<SdlPOSRateRules>();

            try
            {
                String rSQL = "SELECT POSRateRuleID ,RuleDescription FROM SdlPOSRateRules (NOLOCK)";

                using (SqlConnection rConnection = Utils.newConnection())
                {
                    using (SqlCommand rCommand = new SqlCommand(rSQL, rConnection))
                    {
                        rConnection.Open();
                        using (SqlDataReader rDataReader = rCommand.ExecuteReader())
                        {
                            while (rDataReader.Read())
                            {
                                mPOSRateRuleID = Utils.SQLGetId(rDataReader, 0);
                                mDescription = Utils.SQLGetString(rDataReader, 1);

                                rSdlPOSRateRules.Add((SdlPOSRateRules)this.MemberwiseClone());
                            }
                        }
                    }
                }
            }
            catch (Exception pEx)
            {
                Utils.WriteLog(pEx, Utils.LogType.Error);
                throw new Exception("Could not load POS rate rules", pEx);
            }

            return rSdlPOSRateRules;
        }
        
        /// <summary>
        /// Walks every rule in the struct, reads the tab state for each, and adds the discount
        /// transactions that rules 3, 5, 6 and 7 call for. Other rule numbers fall through the
        /// switch with no effect. Returns false at the first failed SaveNew, and any discounts
        /// already saved stay in place. An exception is logged and makes the result false.
        /// </summary>
        public static bool ChargePosRateRule(Structs.PosRateRulesStruct pPosRateRulesStruct)
        {
            bool rChargeSpecialSuccess = true;
            try
            {
                if(pPosRateRulesStruct.PosRateRules != null && pPosRateRulesStruct.PosRateRules.Count > 0)
                {
                    for(int rCounter=0; rCounter < pPosRateRulesStruct.PosRateRules.Count; rCounter++)
                    {
                        // Tab details are loaded separately for each rule, so discounts saved for
                        // an earlier rule in the list are already visible to later ones.
                        Structs.PosRulesTabDetails rPosRulesTabDetails = GetPosRulesTabDetails(pPosRateRulesStruct.PosRateRules[rCounter], pPosRateRulesStruct.PosTabID, pPosRateRulesStruct.DateEffective);

                        switch (pPosRateRulesStruct.PosRateRules[rCounter].POSRateRuleID)
                        {
                            case 3://Value (P) over period (Rs) discount of 7% from X time to Y time
                                // Rule 3 grants at most one discount. For example, with
                                // ReplaceValue3 500 and a tab total of 620, one discount is
                                // needed. If none exists yet, one transaction of -ReplaceValue4 is
                                // saved.
                                int rNoOfSpecialsToApply = rPosRulesTabDetails.Amount >= pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue3 ? 1 : 0;
                                if (rNoOfSpecialsToApply > rPosRulesTabDetails.DiscountsApplied.Count)
                                {
                                    for (int rDiscountCounter = rPosRulesTabDetails.DiscountsApplied.Count; rDiscountCounter < rNoOfSpecialsToApply; rDiscountCounter++)
                                    {
                                        // Every discount is an expense with ExpenseTypeID 5,
                                        // quantity 1, a negative amount and zero tax.
                                        // GetPosRulesTabDetails looks for these same markers to
                                        // count the discounts already applied.
                                        SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                        rTransactionDiscount.ExpenseTypeID = 5;
                                        rTransactionDiscount.DateEffective = pPosRateRulesStruct.DateEffective;
                                        rTransactionDiscount.Comments = "Discount"; //a Discount record
                                        rTransactionDiscount.POSRateRuleID = pPosRateRulesStruct.PosRateRules[rCounter].POSRateRuleID;
                                        rTransactionDiscount.POSRateRuleLinkID = pPosRateRulesStruct.PosRateRules[rCounter].ActiveRuleID;
                                        rTransactionDiscount.PosTabID = pPosRateRulesStruct.PosTabID;
                                        rTransactionDiscount.POSTerminalID = pPosRateRulesStruct.POSTerminalID;
                                        rTransactionDiscount.IsPOSPrinted = true;
                                        rTransactionDiscount.Quantity = 1;
                                        rTransactionDiscount.Amount = Decimal.MinusOne * pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue4;
                                        rTransactionDiscount.PromotionalValue = Math.Abs(rTransactionDiscount.Amount);
                                        rTransactionDiscount.AmountInclLevies = rTransactionDiscount.Amount;
                                        rTransactionDiscount.Tax1 = Decimal.Zero;
                                        rTransactionDiscount.Tax1Perc = 0;
                                        if (!rTransactionDiscount.SaveNew(pPosRateRulesStruct.AccountID, pPosRateRulesStruct.ReservationID, -1, -1, pPosRateRulesStruct.IsCashSale, pPosRateRulesStruct.ActiveUserID))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case 5://Value based on category (P) discounted (Q2)% for every (Q1) products bought
                                // Rule 5 splits charged category units into groups of
                                // ReplaceValue1 in creation order. A value of 0 or less makes each
                                // unit its own group.
                                int rNoProductsPerDiscount = Convert.ToInt32(pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue1);
                                int rCounterProducts = 0;
                                int rNoOfDiscounts = 0;
                                decimal rTotalAmount = Decimal.Zero;
                                for (int rProductsCounter = 0; rProductsCounter < rPosRulesTabDetails.ChargedProducts.Count; rProductsCounter++)
                                {
                                    for (int rQtyCounter = 0; rQtyCounter < rPosRulesTabDetails.ChargedProducts[rProductsCounter].Quantity; rQtyCounter++)
                                    {
                                        rCounterProducts++;
                                        // The per-unit price is the line amount divided by its
                                        // quantity. For example, with ReplaceValue1 3 and
                                        // ReplaceValue3 10, lines of 2 x 40 and 2 x 30 give units
                                        // of 20, 20, 15 and 15. The first group totals 55, which
                                        // gives -5.50, and the last unit does not finish a group.
                                        rTotalAmount += rPosRulesTabDetails.ChargedProducts[rProductsCounter].Amount / Convert.ToDecimal(rPosRulesTabDetails.ChargedProducts[rProductsCounter].Quantity);
                                        if (rCounterProducts >= rNoProductsPerDiscount)
                                        {
                                            if (rTotalAmount > Decimal.Zero)
                                            {
                                                rNoOfDiscounts++;
                                                
                                                // Group discounts are numbered in order. Only groups
                                                // beyond those already applied get a new
                                                // transaction, so existing discounts are never
                                                // duplicated.
                                                if (rPosRulesTabDetails.DiscountsApplied.Count < rNoOfDiscounts)
                                                {
                                                    SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                                    rTransactionDiscount.ExpenseTypeID = 5;
                                                    rTransactionDiscount.DateEffective = pPosRateRulesStruct.DateEffective;
                                                    rTransactionDiscount.Comments = "Discount on category (" + pPosRateRulesStruct.PosRateRules[rCounter].CategoryName + ")"; //a Discount record
                                                    rTransactionDiscount.POSRateRuleID = pPosRateRulesStruct.PosRateRules[rCounter].POSRateRuleID;
                                                    rTransactionDiscount.POSRateRuleLinkID = pPosRateRulesStruct.PosRateRules[rCounter].ActiveRuleID;
                                                    rTransactionDiscount.PosTabID = pPosRateRulesStruct.PosTabID;
                                                    rTransactionDiscount.POSTerminalID = pPosRateRulesStruct.POSTerminalID;
                                                    rTransactionDiscount.PosRuleCategoryID = pPosRateRulesStruct.PosRateRules[rCounter].ProductTypeID;
                                                    rTransactionDiscount.IsPOSPrinted = true;
                                                    rTransactionDiscount.Quantity = 1;
                                                    rTransactionDiscount.Amount = Decimal.MinusOne * pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue3 * rTotalAmount / 100;
                                                    // The percentage discount is rounded to two decimals
                                                    // with midpoint rounding away from zero.
                                                    // PosRateRuleValid uses the same rounding when it
                                                    // compares discounts for rule 5.
                                                    rTransactionDiscount.Amount = Math.Round(rTransactionDiscount.Amount, 2, MidpointRounding.AwayFromZero);
                                                    rTransactionDiscount.PromotionalValue = Math.Abs(rTransactionDiscount.Amount);
                                                    rTransactionDiscount.AmountInclLevies = rTransactionDiscount.Amount;
                                                    rTransactionDiscount.Tax1 = Decimal.Zero;
                                                    rTransactionDiscount.Tax1Perc = 0;
                                                    if (!rTransactionDiscount.SaveNew(pPosRateRulesStruct.AccountID, pPosRateRulesStruct.ReservationID, -1, -1, pPosRateRulesStruct.IsCashSale, pPosRateRulesStruct.ActiveUserID))
                                                    {
                                                        return false;
                                                    }
                                                }
                                            }
                                            rCounterProducts = 0;
                                            rTotalAmount = Decimal.Zero;
                                        }
                                    }
                                }
                                break;
                            case 6://Value based on category (P) discounted (Q2) for every (Q1) products bought
                                int rNoProductsPerDiscount6 = Convert.ToInt32(pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue1);
                                // Integer division gives the discounts earned, minus those already
                                // applied. For example, 7 charged units at 3 per discount earn 2,
                                // and with 1 applied one new fixed discount of -ReplaceValue3 is
                                // added. A ReplaceValue1 of 0 throws and the method returns false.
                                int rNoOfDiscounts6 = (rPosRulesTabDetails.CountChargedProducts / rNoProductsPerDiscount6) - rPosRulesTabDetails.CountDiscounts;
                                if (rNoOfDiscounts6 > 0)
                                {
                                    for (int rDiscountCounter = 0; rDiscountCounter < rNoOfDiscounts6; rDiscountCounter++)
                                    {
                                        SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                        rTransactionDiscount.ExpenseTypeID = 5;
                                        rTransactionDiscount.DateEffective = pPosRateRulesStruct.DateEffective;
                                        rTransactionDiscount.Comments = "Discount on category (" + pPosRateRulesStruct.PosRateRules[rCounter].CategoryName + ")"; //a Discount record
                                        rTransactionDiscount.POSRateRuleID = pPosRateRulesStruct.PosRateRules[rCounter].POSRateRuleID;
                                        rTransactionDiscount.POSRateRuleLinkID = pPosRateRulesStruct.PosRateRules[rCounter].ActiveRuleID;
                                        rTransactionDiscount.PosTabID = pPosRateRulesStruct.PosTabID;
                                        rTransactionDiscount.POSTerminalID = pPosRateRulesStruct.POSTerminalID;
                                        rTransactionDiscount.PosRuleCategoryID = pPosRateRulesStruct.PosRateRules[rCounter].ProductTypeID;
                                        rTransactionDiscount.IsPOSPrinted = true;
                                        rTransactionDiscount.Quantity = 1;
                                        rTransactionDiscount.Amount = Decimal.MinusOne * pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue3;
                                        rTransactionDiscount.PromotionalValue = Math.Abs(rTransactionDiscount.Amount);
                                        rTransactionDiscount.AmountInclLevies = rTransactionDiscount.Amount;
                                        rTransactionDiscount.Tax1 = Decimal.Zero;
                                        rTransactionDiscount.Tax1Perc = 0;
                                        if (!rTransactionDiscount.SaveNew(pPosRateRulesStruct.AccountID, pPosRateRulesStruct.ReservationID, -1, -1, pPosRateRulesStruct.IsCashSale, pPosRateRulesStruct.ActiveUserID))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                break;
                            case 7:
                                // Rule 7 gives one percentage discount on the whole category
                                // total. For example, a total of 250 at 10% gives -25.00.
                                if (rPosRulesTabDetails.ChargedProducts.Count > 0)
                                {
                                    decimal rCategoryTotalAmount = Decimal.Zero;
                                    for (int rProductsCounter = 0; rProductsCounter < rPosRulesTabDetails.ChargedProducts.Count; rProductsCounter++)
                                    {
                                        rCategoryTotalAmount += rPosRulesTabDetails.ChargedProducts[rProductsCounter].Amount;
                                    }
                                    decimal rDiscountAmount = Decimal.MinusOne * pPosRateRulesStruct.PosRateRules[rCounter].ReplaceValue3 * rCategoryTotalAmount / 100;
                                    rDiscountAmount = Math.Round(rDiscountAmount, 2, MidpointRounding.AwayFromZero);
                                    // If the first applied discount no longer matches the
                                    // recomputed amount, it is cancelled and a new one is written
                                    // below. If it matches, the break leaves the switch and the
                                    // next rule is processed.
                                    if (rPosRulesTabDetails.DiscountsApplied.Count > 0 && rDiscountAmount != rPosRulesTabDetails.DiscountsApplied[0].Amount)
                                    {
                                        SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                        rTransactionDiscount.Load(rPosRulesTabDetails.DiscountsApplied[0].TransactionID);
                                        if (!rTransactionDiscount.CancelTransaction("Special no longer applies", pPosRateRulesStruct.ActiveUserID))
                                        {
                                            return false;
                                        }
                                    }
                                    else if (rPosRulesTabDetails.DiscountsApplied.Count > 0 && rDiscountAmount == rPosRulesTabDetails.DiscountsApplied[0].Amount)
                                    {
                                        break;
                                    }

                                    // A recomputed amount of zero, such as a zero category total,
                                    // leaves only the cancellation and writes no new discount.
                                    if (rDiscountAmount != Decimal.Zero)
                                    {
                                        SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                        rTransactionDiscount.ExpenseTypeID = 5;
                                        rTransactionDiscount.DateEffective = pPosRateRulesStruct.DateEffective;
                                        rTransactionDiscount.Comments = "Discount on category (" + pPosRateRulesStruct.PosRateRules[rCounter].CategoryName + ")"; //a Discount record
                                        rTransactionDiscount.POSRateRuleID = pPosRateRulesStruct.PosRateRules[rCounter].POSRateRuleID;
                                        rTransactionDiscount.POSRateRuleLinkID = pPosRateRulesStruct.PosRateRules[rCounter].ActiveRuleID;
                                        rTransactionDiscount.PosTabID = pPosRateRulesStruct.PosTabID;
                                        rTransactionDiscount.POSTerminalID = pPosRateRulesStruct.POSTerminalID;
                                        rTransactionDiscount.PosRuleCategoryID = pPosRateRulesStruct.PosRateRules[rCounter].ProductTypeID;
                                        rTransactionDiscount.IsPOSPrinted = true;
                                        rTransactionDiscount.Quantity = 1;
                                        rTransactionDiscount.Amount = rDiscountAmount;
                                        rTransactionDiscount.PromotionalValue = Math.Abs(rTransactionDiscount.Amount);
                                        rTransactionDiscount.AmountInclLevies = rDiscountAmount;
                                        rTransactionDiscount.Tax1 = Decimal.Zero;
                                        rTransactionDiscount.Tax1Perc = 0;
                                        if (!rTransactionDiscount.SaveNew(pPosRateRulesStruct.AccountID, pPosRateRulesStruct.ReservationID, -1, -1, pPosRateRulesStruct.IsCashSale, pPosRateRulesStruct.ActiveUserID))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception pEx)
            {
                Utils.WriteLog(pEx, Utils.LogType.Error);
                rChargeSpecialSuccess = false;
            }

            return rChargeSpecialSuccess;
        }

        /// <summary>
        /// Returns true when the rule should be applied to the tab now. Checks run in order:
        /// terminal, required category, per-rule tab state, weekday and time window, then required
        /// IDs. Some tab-state branches cancel stale discounts as a side effect before returning
        /// false. An exception is logged, and whatever rRuleValid held is returned.
        /// </summary>
        public static bool PosRateRuleValid(SdlPOSRateRules pPOSRateRule, Structs.PosRateRulesStruct pPosRateRulesStruct)
        {
            bool rRuleValid = false;
            try
            {
                // A rule bound to a terminal fails only when the caller's terminal is known and
                // differs after trimming. An empty value on either side passes this check.
                if (!String.IsNullOrEmpty(pPOSRateRule.TerminalNo) && !String.IsNullOrEmpty(pPosRateRulesStruct.POSTerminalID) && pPOSRateRule.TerminalNo.Trim() != pPosRateRulesStruct.POSTerminalID.Trim())
                {
                    return rRuleValid;
                }

                switch (pPOSRateRule.POSRateRuleID)
                {
                    case 2:
                    case 5:
                    case 6:
                    case 7:
                        // Category rules are skipped unless the caller's CategoryIDs include the
                        // rule's ProductTypeID. A null CategoryIDs skips them too.
                        if (pPosRateRulesStruct.CategoryIDs == null || !pPosRateRulesStruct.CategoryIDs.Contains(pPOSRateRule.ProductTypeID))
                        {
                            return rRuleValid;//skip
                        }
                        break;
                }
         
                // A DateEffective of DateTime.MinValue means "now". This timestamp supplies the
                // weekday and the time compared below.
                DateTime rDateTimeCreated = pPosRateRulesStruct.DateEffective == DateTime.MinValue ? DateTime.Now : pPosRateRulesStruct.DateEffective;
                DateTime rFromTime = System.DateTime.Today.Date;
                DateTime rToTime = System.DateTime.Today.Date;

                if (pPOSRateRule.POSRateRuleID != 1)
                {
                    Structs.PosRulesTabDetails rPosRulesTabDetails = GetPosRulesTabDetails(pPOSRateRule, pPosRateRulesStruct.PosTabID, pPosRateRulesStruct.DateEffective);

                    switch (pPOSRateRule.POSRateRuleID)
                    {
                        case 2://Buy (Q1) of (P1) and get (Q2) of (P2) free
                            if (rPosRulesTabDetails.CountFreeProducts < 0)
                            {
                                rPosRulesTabDetails.CountFreeProducts = 0;
                            }
                            if (rPosRulesTabDetails.CountChargedProducts < 0)
                            {
                                rPosRulesTabDetails.CountChargedProducts = 0;
                            }

                            // Expected free quantity is ReplaceValue2 times the whole groups of
                            // ReplaceValue1 charged units. For buy 3 get 1 with 7 charged and 1
                            // free, expected is 2 and the difference is -1, so the check goes on
                            // to the day and time test. With 2 free, the difference is 0 and the
                            // method returns false.
                            int rNoOfExtraSpecialsToApply = Convert.ToInt32(pPOSRateRule.ReplaceValue2) * (rPosRulesTabDetails.CountChargedProducts / Convert.ToInt32(pPOSRateRule.ReplaceValue1));
                            rNoOfExtraSpecialsToApply = rPosRulesTabDetails.CountFreeProducts - rNoOfExtraSpecialsToApply;
                            if (rNoOfExtraSpecialsToApply > 0)
                            {
                                return true;
                            }
                            else if (rNoOfExtraSpecialsToApply == 0)
                            {
                                return false;
                            }
                          
                            break;
                        case 3://Value (P) over period (Rs) discount of 7% from X time to Y time
                        case 4://Charge (P) at 0 and (P) and price (Rs) from X time to Y time
                            if (rPosRulesTabDetails.DiscountsApplied.Count > 0)
                            {
                                // Rules 3 and 4 need at most one discount, and only while the tab
                                // amount reaches ReplaceValue3. For example, with a threshold of
                                // 500, a tab at 450 and one discount applied, zero are needed, so
                                // rule 3 voids the applied discount.
                                int rNoOfSpecialsToApply = rPosRulesTabDetails.Amount >= pPOSRateRule.ReplaceValue3 ? 1 : 0;
                                if (rNoOfSpecialsToApply < rPosRulesTabDetails.DiscountsApplied.Count)
                                {
                                    if (pPOSRateRule.POSRateRuleID == 4)//if it is Special 4, just break we only want it removed when someone purchases the product that got discounted
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        for (int rCounter = rNoOfSpecialsToApply; rCounter < rPosRulesTabDetails.DiscountsApplied.Count; rCounter++)
                                        {
                                            voidSpecial(rPosRulesTabDetails.DiscountsApplied[rCounter].TransactionID, pPosRateRulesStruct.PosTabID, pPosRateRulesStruct.ActiveUserID);
                                        }
                                        return false;
                                    }
                                }
                                else if (rNoOfSpecialsToApply == rPosRulesTabDetails.DiscountsApplied.Count)
                                {
                                    return false;
                                }
                            }
                            else if (rPosRulesTabDetails.Amount < pPOSRateRule.ReplaceValue3)
                            {
                                return false;
                            }
                              
                            break;
                        case 5:
                            // rNoCounter counts completed groups with a positive total.
                            // rDiscountsApliedCount starts at the number of applied discounts and
                            // drops by one for each mismatch cancelled in the loop.
                            int rNoCounter = 0;
                            int rNoProductsPerDiscount = Convert.ToInt32(pPOSRateRule.ReplaceValue1);
                            int rDiscountsApliedCount = rPosRulesTabDetails.DiscountsApplied.Count;
                            //Value based on category (P) discounted (Q2)% for every (Q1) products bought
                            if (rPosRulesTabDetails.ChargedProducts.Count > 0)
                            {
                                int rCounterProducts = 0;
                                decimal rTotalAmount = Decimal.Zero;
                                for (int rProductsCounter = 0; rProductsCounter < rPosRulesTabDetails.ChargedProducts.Count; rProductsCounter++)
                                {
                                    for (int rQtyCounter = 0; rQtyCounter < rPosRulesTabDetails.ChargedProducts[rProductsCounter].Quantity; rQtyCounter++)
                                    {
                                        rCounterProducts++;
                                        rTotalAmount += rPosRulesTabDetails.ChargedProducts[rProductsCounter].Amount / Convert.ToDecimal(rPosRulesTabDetails.ChargedProducts[rProductsCounter].Quantity);
                                        if (rCounterProducts >= rNoProductsPerDiscount)
                                        {
                                            if (rTotalAmount > Decimal.Zero)
                                            {
                                                // Uses the same unit grouping as ChargePosRateRule.
                                                // The applied discount at the same index is
                                                // cancelled when its amount differs from the rounded
                                                // recomputed value.
                                                if (rNoCounter < rPosRulesTabDetails.DiscountsApplied.Count && rPosRulesTabDetails.DiscountsApplied[rNoCounter].Amount != Math.Round(Decimal.MinusOne * pPOSRateRule.ReplaceValue3 * rTotalAmount / 100, 2, MidpointRounding.AwayFromZero))
                                                {
                                                    SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                                    rTransactionDiscount.Load(rPosRulesTabDetails.DiscountsApplied[rNoCounter].TransactionID);
                                                    if (!rTransactionDiscount.CancelTransaction("Special no longer applies", pPosRateRulesStruct.ActiveUserID))
                                                    {
                                                        return false;
                                                    }
                                                    else
                                                    {
                                                        rDiscountsApliedCount -= 1;
                                                    }
                                                }
                                                rNoCounter++;
                                            }
                                            rCounterProducts = 0;
                                            rTotalAmount = Decimal.Zero;
                                        }
                                    }
                                }
                            }
                            else if (rPosRulesTabDetails.DiscountsApplied.Count > 0)
                            {
                                //remove all transaction as there is no charged or free products
                                SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                for (int rDiscountCounter = 0; rDiscountCounter < rPosRulesTabDetails.DiscountsApplied.Count; rDiscountCounter++)
                                {
                                    rTransactionDiscount.Load(rPosRulesTabDetails.DiscountsApplied[rDiscountCounter].TransactionID);
                                    if (!rTransactionDiscount.CancelTransaction("Special no longer applies", pPosRateRulesStruct.ActiveUserID))
                                    {
                                        return false;
                                    }
                                }
                            }

                            // Applied discounts at or past the number of groups no longer have a
                            // group, so they are cancelled. The method returns false when no
                            // mismatch was cancelled in the loop.
                            if (rNoCounter < rPosRulesTabDetails.DiscountsApplied.Count)
                            {
                                //remove remaining transactions
                                SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                for (int rDiscountCounter = rNoCounter; rDiscountCounter < rPosRulesTabDetails.DiscountsApplied.Count; rDiscountCounter++)
                                {
                                    rTransactionDiscount.Load(rPosRulesTabDetails.DiscountsApplied[rDiscountCounter].TransactionID);
                                    if (!rTransactionDiscount.CancelTransaction("Special no longer applies", pPosRateRulesStruct.ActiveUserID))
                                    {
                                        return false;
                                    }
                                }
                                if (rDiscountsApliedCount == rPosRulesTabDetails.DiscountsApplied.Count)
                                {
                                    return false;
                                }
                            }
                            else if (rNoCounter == rDiscountsApliedCount)
                            {
                                return false;//No changes return false
                            }
                            break;
                        case 6://Value based on category (P) discounted (Q2) for every (Q1) products bought
                            // A positive result is the number of discounts applied beyond those
                            // earned. For example, 2 discounts with 4 charged units at 3 per
                            // discount earn 1, so there is 1 excess.
                            int rNoOfDiscounts6 = rPosRulesTabDetails.CountDiscounts - (rPosRulesTabDetails.CountChargedProducts / Convert.ToInt32(pPOSRateRule.ReplaceValue1));
                            if (rNoOfDiscounts6 > 0)
                            {
                                SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Income);
                                String rWhere = " WHERE POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ExpenseTypeID = 5 AND PosRuleCategoryID = " + pPOSRateRule.ProductTypeID.ToString() + " AND PosTabID = " + pPosRateRulesStruct.PosTabID.ToString() + " AND Cancel_TransactionID IS NULL ORDER BY DateCreated DESC";
                                // Loads the uncancelled rule 6 discounts for this category and
                                // tab, newest first. Cancelling stops once the excess count is
                                // reached, so the oldest discounts are kept.
                                List<SdhTransaction> rTransactionList = rTransactionDiscount.LoadTransactions(rWhere, 0);
                                if(rTransactionList != null && rTransactionList.Count > 0)
                                {
                                    for(int rCounter=0; rCounter < rTransactionList.Count; rCounter++)
                                    {
                                        if (!rTransactionList[rCounter].CancelTransaction("Special no longer applies", pPosRateRulesStruct.ActiveUserID))
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            if (rCounter + 1 >= rNoOfDiscounts6)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                return false;
                            }
                            else if (rNoOfDiscounts6 == 0)
                            {
                                return false;//No changes return false
                            }
                            break;
                        case 7:
                            //Value based on entire category (P) discounted (Q2)%
                            if (rPosRulesTabDetails.ChargedProducts.Count > 0)
                            {
                                if (rPosRulesTabDetails.DiscountsApplied.Count > 0)
                                {
                                    int rTotalCategoryProducts = 0;
                                    decimal rCategoryTotalAmount = Decimal.Zero;
                                    for (int rProductsCounter = 0; rProductsCounter < rPosRulesTabDetails.ChargedProducts.Count; rProductsCounter++)
                                    {
                                        rTotalCategoryProducts += rPosRulesTabDetails.ChargedProducts[rProductsCounter].Quantity;
                                        rCategoryTotalAmount += rPosRulesTabDetails.ChargedProducts[rProductsCounter].Amount;
                                    }
                                    // Compares the unrounded percentage of the category total with
                                    // the first applied discount. When they are equal, nothing
                                    // needs to change.
                                    if ((Decimal.MinusOne * pPOSRateRule.ReplaceValue3 * rCategoryTotalAmount / 100) == rPosRulesTabDetails.DiscountsApplied[0].Amount)
                                    {
                                        return false;//No changes return
                                    }
                                }
                            }
                            else if (rPosRulesTabDetails.DiscountsApplied.Count > 0)
                            {
                                //remove all transaction as there is no charged or free products
                                SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Expense);
                                for (int rDiscountCounter = 0; rDiscountCounter < rPosRulesTabDetails.DiscountsApplied.Count; rDiscountCounter++)
                                {
                                    rTransactionDiscount.Load(rPosRulesTabDetails.DiscountsApplied[rDiscountCounter].TransactionID);
                                    if (!rTransactionDiscount.CancelTransaction("Special no longer applies", pPosRateRulesStruct.ActiveUserID))
                                    {
                                        return false;
                                    }
                                }

                                return false;
                            }
                            else
                            {
                                return false;//No changes return false, nothing charged or free
                            }
                              

                            break;
                    }
                }

                if (!String.IsNullOrEmpty(pPOSRateRule.WeekDays))
                {
                    // DayOfWeek runs from Sunday = 0 to Saturday = 6 and is used as the index into
                    // the seven flags. For example, "0,1,1,1,1,1,0" enables Monday to Friday.
                    int rDayNumber = (int)rDateTimeCreated.DayOfWeek; 
                    if (rDayNumber >= 0)
                    {
                        String[] rDayArray = pPOSRateRule.WeekDays.Split(',');
                        if (rDayArray != null && rDayArray.Length == 7 && rDayArray[rDayNumber].Trim() == "1")
                        {
                            if (!String.IsNullOrEmpty(pPOSRateRule.ValueFrom) && !String.IsNullOrEmpty(pPOSRateRule.ValueTo))
                            {
                                // If either time fails to parse, rRuleValid stays false. Only the
                                // hour and minute of the parsed values are used.
                                if (DateTime.TryParse(pPOSRateRule.ValueFrom, out rFromTime) && DateTime.TryParse(pPOSRateRule.ValueTo, out rToTime))
                                {
                                    // The window includes both ends and is checked within a single
                                    // day. For 17:00 to 19:30, 19:30 passes and 19:31 fails.
                                    if ((rDateTimeCreated.Hour > rFromTime.Hour || (rDateTimeCreated.Hour == rFromTime.Hour && rDateTimeCreated.Minute >= rFromTime.Minute))
                                        && (rDateTimeCreated.Hour < rToTime.Hour || (rDateTimeCreated.Hour == rToTime.Hour && rDateTimeCreated.Minute <= rToTime.Minute)))
                                    {
                                        rRuleValid = true;
                                    }
                                }
                            }
                            else//no time specified, apply for the entire day
                            {
                                rRuleValid = true;
                            }
                        }
                    }
                }

                // These checks run after the time test and reject rules missing the IDs their type
                // needs: product and category for rule 2, and category for rules 5 to 7.
                if (rRuleValid && pPOSRateRule.POSRateRuleID != 1)
                {
                    switch (pPOSRateRule.POSRateRuleID)
                    {
                        case 2://Buy (Q1) of (P1) and get (Q2) of (P2) free
                            if (pPOSRateRule.ProductID <= 0 || pPOSRateRule.ProductTypeID <= 0)
                            {
                                return false;
                            }
                            break;
                        case 5://Value based on category (P) discounted (Q2)% for every (Q1) products bought
                        case 6://Value based on category (P) discounted (Q2) for every (Q1) products bought
                        case 7://Value based on entire category (P) discounted (Q2)%
                            if (pPOSRateRule.ProductTypeID <= 0)
                            {
                                return false;
                            }
                            break;
                    }
                }
            }
            catch (Exception pEx)
            {
                Utils.WriteLog(pEx, Utils.LogType.Error);
            }

            return rRuleValid;
        }

        /// <summary>
        /// Cancels one discount transaction, then every uncancelled transaction on the tab whose
        /// Modifier_TransactionID or ModifierExpenseTranID points at it. Returns true only if the
        /// load, that cancellation and every dependent cancellation succeed. It stops at the first
        /// failure.
        /// </summary>
        private static bool voidSpecial(int transID, int pSelectedPosTabID, int pActiveUserID)
        {
            SdhTransaction rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Income);
            if (rTransactionDiscount.Load(transID))
            {
                if (rTransactionDiscount.CancelTransaction("Special no longer applies", pActiveUserID))
                {
                    rTransactionDiscount = new SdhTransaction(Enums.TransactionTypes.Income);
                    String rWhere = " WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND (Modifier_TransactionID = " + transID.ToString() + " OR ModifierExpenseTranID = " + transID.ToString() + ")";
                    List<SdhTransaction> rTransactionList = rTransactionDiscount.LoadTransactions(rWhere, 0);
                    if (rTransactionList != null && rTransactionList.Count > 0)
                    {
                        for (int rCounter = 0; rCounter < rTransactionList.Count; rCounter++)
                        {
                            if (!rTransactionList[rCounter].CancelTransaction("Special no longer applies", pActiveUserID))
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the tab's current state for one rule: totals, counts, applied discounts and
        /// charged lines, depending on the rule number. Rule 1 and any failure return the struct
        /// with empty lists and default values. Exceptions are logged, not thrown, so a failed
        /// query looks like an empty tab.
        /// </summary>
        public static Structs.PosRulesTabDetails GetPosRulesTabDetails(SdlPOSRateRules pPOSRateRule, int pSelectedPosTabID, DateTime pChargeDate)
        {
            Structs.PosRulesTabDetails rPosRulesTabDetails = new Structs.PosRulesTabDetails();
            rPosRulesTabDetails.DiscountsApplied = new List<Structs.PosRulesTransDetails>();
            rPosRulesTabDetails.ChargedProducts  = new List<Structs.PosRulesTransDetails>();
            try
            {
                String rSQL = "SELECT";
                // Both bounds start at midnight of the current date, not the charge date. The
                // rule's times are added to that date below.
                DateTime rFromTime =System.DateTime.Today.Date;
                DateTime rToTime = System.DateTime.Today.Date;

                switch (pPOSRateRule.POSRateRuleID)
                {
                    case 1:
                        return rPosRulesTabDetails;
                    case 2://Buy (Q1) of (P1) and get (Q2) of (P2) free

                        // Rule 2 returns three values: free quantity of the product on this rule
                        // (amount zero), non-payment total in the window, and charged quantity of
                        // the product. The outer FROM repeats this row once per uncancelled tab
                        // transaction, and the reader keeps the last. A tab with no such
                        // transactions yields no row, so the counts stay at their defaults.
                        rSQL += " (SELECT SUM(Quantity) FROM SdTransactions (NOLOCK) WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND Amount = 0.00 AND Cancel_TransactionID IS NULL AND ProductID =" + pPOSRateRule.ProductID.ToString() + " AND POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + ")"; //Count Free Free products where Buy (Q1) of (P1)
                        rSQL += ",(SELECT SUM(Amount) FROM SdTransactions (NOLOCK) WHERE PosTabID=" + pSelectedPosTabID.ToString() + " AND PaymentTypeID IS NULL AND Cancel_TransactionID IS NULL AND DateEffective >= @StartDate AND DateEffective <= @EndDate)"; //Total Amount
                        rSQL += ",(SELECT SUM(Quantity) FROM SdTransactions T1 (NOLOCK) WHERE T1.PosTabID = T2.PosTabID AND Amount <> 0.00 AND Cancel_TransactionID IS NULL AND ProductID =" + pPOSRateRule.ProductID.ToString() + ")" + //Count Charged Products where Buy (Q1) of (P1)
                                 " FROM SdTransactions T2 (NOLOCK) WHERE PosTabID=" + pSelectedPosTabID.ToString() + " AND Cancel_TransactionID IS NULL";

                        break;
                    case 3://Value (P) over period (Rs) discount of 7% from X time to Y time
                        // One row per transaction in the window. The first column is the
                        // TransactionID only for rule 3 discount rows. The total excludes rule 3
                        // rows, so the discount does not count toward its own threshold.
                        rSQL += " (CASE WHEN (POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ExpenseTypeID = 5 ) THEN (TransactionID) ELSE (NULL) END)"; //Count Discounts
                        rSQL += ",(SELECT SUM(Amount) FROM SdTransactions T1 (NOLOCK) WHERE T1.PosTabID=" + pSelectedPosTabID.ToString() + " AND T1.PaymentTypeID IS NULL AND T1.Cancel_TransactionID IS NULL AND T1.DateEffective >= @StartDate AND T1.DateEffective <= @EndDate AND (POSRateRuleID IS NULL OR POSRateRuleID <> " + pPOSRateRule.POSRateRuleID.ToString() + "))"; //Total Amount
                        // Rule 3 discounts cancelled after @ChargeDate are still counted. No other
                        // query uses @ChargeDate.
                        rSQL += " FROM SdTransactions (NOLOCK) WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND ((Cancel_TransactionID IS NULL) OR ((Cancel_TransactionID > 0) AND (POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ExpenseTypeID = 5 ) AND (DateChanged > @ChargeDate))) AND DateEffective >= @StartDate AND DateEffective <= @EndDate";


                        break;
                    case 4://Charge (P) at 0 and (P) and price (Rs) from X time to Y time
                        // Rule 4 treats zero-amount lines of the rule's product stamped with this
                        // rule as its applied specials. The second column is the same tab total on
                        // every row.
                        rSQL += " (CASE WHEN (POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ProductID = " + pPOSRateRule.ProductID.ToString() + " AND Amount = 0.00 ) THEN (TransactionID) ELSE (NULL) END)"; //Count Discounts
                        rSQL += ",(SELECT SUM(Amount) FROM SdTransactions (NOLOCK) WHERE PosTabID=" + pSelectedPosTabID.ToString() + " AND PaymentTypeID IS NULL AND Cancel_TransactionID IS NULL AND DateEffective >= @StartDate AND DateEffective <= @EndDate)"; //Total Amount
                        rSQL += " FROM SdTransactions (NOLOCK) WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND DateEffective >= @StartDate AND DateEffective <= @EndDate";

                        break;
                    case 5://Value based on category (P) discounted (Q2)% for every (Q1) products bought
                        // Returns rule 5 discounts for the category together with charged category
                        // lines, oldest first. A line's amount includes the summed amounts of
                        // transactions that name it as Modifier_TransactionID, and lines netting
                        // to zero are left out.
                        rSQL = "SELECT TransactionID, Quantity, ExpenseTypeID, (Amount + ISNULL((SELECT SUM(AMOUNT) FROM SdTransactions T (NOLOCK) WHERE T.Modifier_TransactionID = SdTransactions.TransactionID),0)) FROM SdTransactions (NOLOCK) WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND ((POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ExpenseTypeID = 5 AND PosRuleCategoryID =" + pPOSRateRule.ProductTypeID.ToString() + ") OR (((Amount + ISNULL((SELECT SUM(AMOUNT) FROM SdTransactions T (NOLOCK) WHERE T.Modifier_TransactionID = SdTransactions.TransactionID),0)) <> 0.00) AND CategoryID =" + pPOSRateRule.ProductTypeID.ToString() + " AND ExpenseTypeID IS NULL)) AND Cancel_TransactionID IS NULL AND DateEffective >= @StartDate AND DateEffective <= @EndDate ORDER BY DateCreated ASC"; //Check special
                        break;
                    case 6://Value based on category (P) discounted (Q2) for every (Q1) products bought
                        // A SELECT with no FROM, so it always returns exactly one row: the
                        // discount count and the charged unit count for the category in the
                        // window.
                        rSQL += " (SELECT COUNT(TransactionID) FROM SdTransactions (NOLOCK) WHERE POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ExpenseTypeID = 5 AND PosRuleCategoryID = " + pPOSRateRule.ProductTypeID.ToString() + " AND PosTabID = " + pSelectedPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND DateEffective >= @StartDate AND DateEffective <= @EndDate)"; //Count Discounts
                        rSQL += ",(SELECT SUM(Quantity) FROM SdTransactions (NOLOCK) WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND ((Amount + ISNULL((SELECT SUM(AMOUNT) FROM SdTransactions T (NOLOCK) WHERE T.Modifier_TransactionID = SdTransactions.TransactionID),0)) <> 0.00) AND Cancel_TransactionID IS NULL AND CategoryID =" + pPOSRateRule.ProductTypeID.ToString() + " AND DateEffective >= @StartDate AND DateEffective <= @EndDate)"; //Count Charged Products

                        break;
                    case 7:
                        rSQL = "SELECT TransactionID, Quantity, ExpenseTypeID, Amount FROM SdTransactions (NOLOCK) WHERE PosTabID = " + pSelectedPosTabID.ToString() + " AND ((POSRateRuleID = " + pPOSRateRule.POSRateRuleID.ToString() + " AND ExpenseTypeID = 5 AND PosRuleCategoryID = " + pPOSRateRule.ProductTypeID.ToString() + ") OR (Amount <> 0.00 AND CategoryID =" + pPOSRateRule.ProductTypeID.ToString() + " AND ExpenseTypeID IS NULL)) AND Cancel_TransactionID IS NULL AND DateEffective >= @StartDate AND DateEffective <= @EndDate ORDER BY DateCreated ASC"; //Get Charged Products
                        
                        break;
                }

                // Example: ValueFrom "17:00" and ValueTo "19:30" give today 17:00 to today 19:30.
                // With either time empty, the window runs from 00:00:00 to 23:59:59 today. If a
                // time fails to parse, both bounds stay at midnight.
                if (!String.IsNullOrEmpty(pPOSRateRule.ValueFrom) && !String.IsNullOrEmpty(pPOSRateRule.ValueTo))
                {
                    DateTime rFromTimeNoDate = System.DateTime.Today.Date;
                    DateTime rToTimeNoDate = System.DateTime.Today.Date;

                    if (DateTime.TryParse(pPOSRateRule.ValueFrom, out rFromTimeNoDate) && DateTime.TryParse(pPOSRateRule.ValueTo, out rToTimeNoDate))
                    {
                        rFromTime = rFromTime.AddHours(rFromTimeNoDate.Hour).AddMinutes(rFromTimeNoDate.Minute);
                        rToTime = rToTime.AddHours(rToTimeNoDate.Hour).AddMinutes(rToTimeNoDate.Minute);
                    }
                }
                else//no time specified, apply for the entire day
                {
                    rToTime = rToTime.AddDays(1).AddSeconds(-1);
                }

                using (SqlConnection rConnection = Utils.newConnection())
                {
                    using (SqlCommand rCommand = new SqlCommand(rSQL, rConnection))
                    {
                        // All three parameters are added for every rule. Each query text uses only
                        // the ones it needs.
                        rCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = Utils.SQLSetDateTimeParm(rFromTime);
                        rCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = Utils.SQLSetDateTimeParm(rToTime);
                        rCommand.Parameters.Add("@ChargeDate", SqlDbType.DateTime).Value = Utils.SQLSetDateTimeParm(pChargeDate);

                        rConnection.Open();
                        using (SqlDataReader rDataReader = rCommand.ExecuteReader())
                        {
                            while (rDataReader.Read())
                            {
                                Structs.PosRulesTransDetails rPosRulesTransDetails = new Structs.PosRulesTransDetails();
                                switch (pPOSRateRule.POSRateRuleID)
                                {
                                    case 2://Buy (Q1) of (P1) and get (Q2) of (P2) free
                                        rPosRulesTabDetails.CountFreeProducts = Utils.SQLGetId(rDataReader, 0);
                                        rPosRulesTabDetails.Amount = Utils.SQLGetDecimal(rDataReader, 1);
                                        rPosRulesTabDetails.CountChargedProducts = Utils.SQLGetId(rDataReader, 2);
                                        if (rPosRulesTabDetails.CountChargedProducts < 0)
                                        {
                                            rPosRulesTabDetails.CountChargedProducts = 0;
                                        }
                                        if (rPosRulesTabDetails.CountFreeProducts < 0)
                                        {
                                            rPosRulesTabDetails.CountFreeProducts = 0;
                                        }
                                        break;
                                    case 3://Value (P) over period (Rs) discount of 7% from X time to Y time
                                        rPosRulesTransDetails.TransactionID = Utils.SQLGetId(rDataReader, 0);
                                        if (rPosRulesTransDetails.TransactionID > 0)
                                        {
                                            rPosRulesTabDetails.DiscountsApplied.Add(rPosRulesTransDetails);
                                        }
                                        rPosRulesTabDetails.Amount = Utils.SQLGetDecimal(rDataReader, 1);
                                        break;
                                    case 4://Charge (P) at 0 and (P) and price (Rs) from X time to Y time
                                        rPosRulesTransDetails.TransactionID = Utils.SQLGetId(rDataReader, 0);
                                        if (rPosRulesTransDetails.TransactionID > 0)
                                        {
                                            rPosRulesTabDetails.DiscountsApplied.Add(rPosRulesTransDetails);
                                        }
                                        rPosRulesTabDetails.Amount = Utils.SQLGetDecimal(rDataReader, 1);
                                        break;
                                    case 5://Value based on category (P) discounted (Q2)% for every (Q1) products bought
                                        rPosRulesTransDetails.TransactionID = Utils.SQLGetId(rDataReader, 0);
                                        // A null quantity is read as 0. The quantity is converted
                                        // to short, which is the unit count the grouping loops
                                        // iterate over.
                                        rPosRulesTransDetails.Quantity = rDataReader.IsDBNull(1) ? (short)0 : Convert.ToInt16(rDataReader[1]);
                                        rPosRulesTransDetails.Amount = Utils.SQLGetDecimal(rDataReader, 3);
                                        // A row with an ExpenseTypeID above zero is a discount the
                                        // rule already applied. Any other row is a charged
                                        // category line.
                                        if (Utils.SQLGetId(rDataReader, 2) > 0)
                                        {
                                            rPosRulesTabDetails.DiscountsApplied.Add(rPosRulesTransDetails);
                                        }
                                        else
                                        {
                                            rPosRulesTabDetails.ChargedProducts.Add(rPosRulesTransDetails);
                                        }
                                        break;
                                    case 6://Value based on category (P) discounted (Q2) for every (Q1) products bought
                                        // Negative readings are clamped to zero so the division
                                        // and subtraction in the callers start from non-negative
                                        // counts.
                                        rPosRulesTabDetails.CountDiscounts = Utils.SQLGetId(rDataReader, 0);
                                        rPosRulesTabDetails.CountChargedProducts = Utils.SQLGetId(rDataReader, 1);
                                        if (rPosRulesTabDetails.CountChargedProducts < 0)
                                        {
                                            rPosRulesTabDetails.CountChargedProducts = 0;
                                        }
                                        if (rPosRulesTabDetails.CountDiscounts < 0)
                                        {
                                            rPosRulesTabDetails.CountDiscounts = 0;
                                        }
                                        break;
                                    case 7:
                                        rPosRulesTransDetails.TransactionID = Utils.SQLGetId(rDataReader, 0);
                                        rPosRulesTransDetails.Quantity = rDataReader.IsDBNull(1) ? (short)0 : Convert.ToInt16(rDataReader[1]);
                                        // As with rule 5, an ExpenseTypeID above zero sends the
                                        // row to DiscountsApplied, and any other row is a charged
                                        // line whose amount excludes modifiers.
                                        int adj = Utils.SQLGetId(rDataReader, 2);
                                        rPosRulesTransDetails.Amount = Utils.SQLGetDecimal(rDataReader, 3);

                                        if (adj > 0)
                                        {
                                            rPosRulesTabDetails.DiscountsApplied.Add(rPosRulesTransDetails);
                                        }
                                        else
                                        {
                                            rPosRulesTabDetails.ChargedProducts.Add(rPosRulesTransDetails);
                                        }

                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception pEx)
            {
                Utils.WriteLog(pEx, Utils.LogType.Error);
            }
           
            return rPosRulesTabDetails;
        }
    } 
}
