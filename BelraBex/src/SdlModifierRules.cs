/*
 * Represents a modifier rule applied to a product. Each instance is one SxModifierRules link row,
 * whose LinkID is held in ActiveRuleID, joined to a rule definition in SdlModifierRules that
 * supplies a description template. Load(int) and LoadAll create a scratch instance whose private
 * loader overwrites its fields per row, fills the template's placeholders and adds a
 * MemberwiseClone. Save writes only the link row, binding the IDs and flag as parameters and the
 * rest as SQLString text, and records the change in SdlActivityLog. The parameterless Load lists
 * rule definitions alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlModifierRules
    {
        private int mModifierRuleID = new int();
        /// <summary>
        /// LinkID of the SxModifierRules row, not the rule definition's ID; zero or below makes
        /// Save insert.
        /// </summary>
        private int mActiveRuleID = new int();
        private int mProductID = new int();
        private string mValueFrom;
        private string mValueTo;
        private string mReplaceValueX;
        private string mReplaceValueY;
        private string mWeekDays;
        private string mDescription;
        private bool mIsActive = new bool();


        public int ModifierRuleID { get { return mModifierRuleID; } set { mModifierRuleID = value; } }
        
        public int ActiveRuleID { get { return mActiveRuleID; } set { mActiveRuleID = value; } }
        
        public int ProductID { get { return mProductID; } set { mProductID = value; } }
        
        public string ValueFrom { get { return mValueFrom; } set { mValueFrom = value; } }
        
        public string ValueTo { get { return mValueTo; } set { mValueTo = value; } }
        
        public string ReplaceValueX { get { return mReplaceValueX; } set { mReplaceValueX = value; } }
        
        public string ReplaceValueY { get { return mReplaceValueY; } set { mReplaceValueY = value; } }
        
        public string WeekDays { get { return mWeekDays; } set { mWeekDays = value; } }

        public bool IsActive { get { return mIsActive; } set { mIsActive = value; } }

        public string Description { get { return mDescription; } set { mDescription = value; } }

        public SdlModifierRules()
        {
            this.initialise();
        }

        /// <summary>
        /// Defaults for an unsaved link row: all IDs -1, empty strings and active.
        /// </summary>
        private void initialise()
        {
            this.ModifierRuleID = -1;
            this.ProductID = -1;
            this.ActiveRuleID = -1;
            this.ValueFrom = "";
            this.ValueTo = "";
            this.ReplaceValueX = "";
            this.ReplaceValueY = "";
            this.WeekDays = "";
            this.Description = "";
            this.IsActive = true;
        }

        /// <summary>
        /// Returns the rule linked under pActiveRuleID, or a default instance when the ID is zero
        /// or below or no row matches.
        /// </summary>
        public static SdlModifierRules Load(int pActiveRuleID)
        {
            SdlModifierRules rtn = new SdlModifierRules();
            return rtn.load(pActiveRuleID);
        }

        private SdlModifierRules load(int pActiveRuleID)
        {
            if (pActiveRuleID > 0)
            {
                // Only the instance state matters here: the list returned by this overload is
                // discarded, and the instance keeps the last matching row.
                this.load(" WHERE SxModifierRules.LinkID =" + pActiveRuleID.ToString());
            }
            else
            {
                this.initialise();
            }
            return this;
        }

        /// <summary>
        /// A positive pProductID restricts the result to that product; pInclInActive false adds the
        /// IsActive filter in either case.
        /// </summary>
        public static List<SdlModifierRules> LoadAll(int pProductID, bool pInclInActive)
        {
            SdlModifierRules temp = new SdlModifierRules();
            return temp.loadAll(pProductID, pInclInActive);
        }

        private List<SdlModifierRules> loadAll(int pProductID, bool pInclInActive)
        {
            if (pProductID > 0)
            {
                return load(" WHERE SxModifierRules.ProductID =" + pProductID.ToString() + (!pInclInActive ? " AND IsActive = " + Utils.SQLBoolean(true) : ""));
            }
            else
            {
                return load(!pInclInActive ? " WHERE IsActive = " + Utils.SQLBoolean(true) : "");
            }
        }

        private List<SdlModifierRules> load(string pWhere)
        {
            List<SdlModifierRules> list = new List<SdlModifierRules>();
            try
            {
                // The subquery takes the currency symbol from the SdVenues row with the lowest
                // VenueID > 0, so it always returns at most one value.
                string sql = "SELECT SxModifierRules.LinkID " +
                        ",SxModifierRules.ModifierRuleID " +
                        ",ProductID " +
                        ",ValueFrom,ValueTo,ReplaceValueX,ReplaceValueY,WeekDays,IsActive,SdlModifierRules.RuleDescription,(SELECT TOP 1 CurrencySymbol FROM SdVenues (NOLOCK) WHERE VenueID > 0 ORDER BY VenueID) " +
                   "FROM SxModifierRules (NOLOCK) " +
                   "INNER JOIN SdlModifierRules (NOLOCK) ON SdlModifierRules.ModifierRuleID = SxModifierRules.ModifierRuleID " + pWhere;
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                this.ActiveRuleID = Utils.SQLGetId(dr, 0);
                                this.mModifierRuleID = Utils.SQLGetId(dr, 1);
                                this.mProductID = Utils.SQLGetId(dr, 2);
                                this.mValueFrom = Utils.SQLGetString(dr, 3);
                                this.mValueTo = Utils.SQLGetString(dr, 4);
                                this.mReplaceValueX = Utils.SQLGetString(dr, 5);
                                // ReplaceValueY is read as a decimal and kept as text with two
                                // decimals, e.g. 7.5 becomes "7.50", so both the description and a
                                // later Save use that form.
                                this.mReplaceValueY = Utils.SQLGetDecimal(dr, 6).ToString("0.00");
                                this.mWeekDays = Utils.SQLGetString(dr, 7);
                                mIsActive = Utils.SQLGetBoolean(dr, 8);
                                this.mDescription = Utils.SQLGetString(dr, 9);
                                // The symbol comes from the subquery, so every row gets the same
                                // one.
                                string currencySym = Utils.SQLGetString(dr, 10);

                                // Placeholders are replaced in order. For the template "Charge (R
                                // y) between (From) and (To)" with ReplaceValueY "7.50", symbol
                                // "$" and times "18:00" and "22:00", the result is "Charge $ 7.50
                                // between 18:00 and 22:00"; with either time empty it becomes
                                // "Charge $ 7.50 entire day".
                                if (!string.IsNullOrEmpty(this.mDescription))
                                {
                                    this.mDescription = this.mDescription.Replace("(x)", this.mReplaceValueX);

                                    if (!string.IsNullOrEmpty(currencySym))
                                    {
                                        currencySym = currencySym.Trim();
                                    }

                                    // A null symbol concatenates as an empty string, leaving a
                                    // leading space before the amount.
                                    this.mDescription = this.mDescription.Replace("(R y)", currencySym + " " + this.mReplaceValueY.ToString());
                                    this.mDescription = this.mDescription.Replace("(y%)", this.mReplaceValueY.ToString() + "%");

                                    if (!string.IsNullOrEmpty(this.mValueFrom) && !string.IsNullOrEmpty(this.mValueTo))
                                    {
                                        this.mDescription = this.mDescription.Replace("(From)", this.mValueFrom);
                                        this.mDescription = this.mDescription.Replace("(To)", this.mValueTo);
                                    }
                                    else
                                    {
                                        // Only this exact phrase is replaced, so (From) or (To)
                                        // placed elsewhere in the template stays as it is when a
                                        // time is missing.
                                        this.mDescription = this.mDescription.Replace("between (From) and (To)", "entire day");
                                    }
                                }
                                // All fields are value types or strings, so each shallow clone
                                // stays fixed while the scratch instance is overwritten by the
                                // next row.
                                list.Add((SdlModifierRules)this.MemberwiseClone());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not load modifier rules", ex);
            }
            return list;
        }

        /// <summary>
        /// Writes the link row without validating any field and returns true when at least one row
        /// was affected; errors are logged and rethrown wrapped. The activity messages use
        /// mDescription, which holds the filled template only if the instance came from a rule
        /// load.
        /// </summary>
        public bool Save(int pActiveUser)
        {
            bool rtn = false;
            try
            {
                string sql = string.Empty;
                // The flag is taken before the sequence call below, because assigning
                // mActiveRuleID makes the ID positive and the new-rule test would then fail.
                bool isNewRule = (this.mActiveRuleID <= 0);
                if (this.mActiveRuleID <= 0)
                {
                    mActiveRuleID = SdlSequence.GetNextValue("SxModifierRules");
                    sql = "INSERT INTO SxModifierRules ( LinkID " +
                        ",ModifierRuleID " +
                        ",ProductID " +
                        ",ValueFrom,ValueTo,ReplaceValueX,ReplaceValueY,WeekDays,IsActive" +
                        ") VALUES ( @LinkID " +
                        ",@ModifierRuleID " +
                        ",@ProductID " +
                        "," + Utils.SQLString(this.mValueFrom, true) + "," + Utils.SQLString(this.mValueTo, true) + "," + Utils.SQLString(this.mReplaceValueX, true) + "," + Utils.SQLString(this.mReplaceValueY, true) + "," + Utils.SQLString(this.mWeekDays, true) + ",@IsActive)";
                }
                else
                {
                    sql = "UPDATE SxModifierRules SET " +
                        " ModifierRuleID=@ModifierRuleID " +
                        " ,ProductID=@ProductID" +
                        ",ValueFrom=" + Utils.SQLString(this.mValueFrom, true) +
                        ",ValueTo=" + Utils.SQLString(this.mValueTo, true) +
                        ",ReplaceValueX=" + Utils.SQLString(this.mReplaceValueX, true) +
                        ",ReplaceValueY=" + Utils.SQLString(this.mReplaceValueY, true) +
                        ",WeekDays=" + Utils.SQLString(this.mWeekDays, true) +
                        ",IsActive=@IsActive" +
                        " WHERE LinkID = @LinkID";
                }
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        // Parameters are added once for both statements; the INSERT uses all four,
                        // and the UPDATE uses @LinkID only in its WHERE clause.
                        cmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = mIsActive;
                        cmd.Parameters.Add("@ModifierRuleID", SqlDbType.Int).Value = mModifierRuleID;
                        cmd.Parameters.Add("@ProductID", SqlDbType.Int).Value = mProductID;
                        cmd.Parameters.Add("@LinkID", SqlDbType.Int).Value = mActiveRuleID;

                        cn.Open();
                        rtn = (cmd.ExecuteNonQuery() > 0);
                    }
                }

                if (rtn)
                {
                    // Any update that leaves the rule active is logged as re-instated, including
                    // edits to a rule that was already active; an inactive result is logged as
                    // removed.
                    if (isNewRule)
                    {
                        SdlActivityLog.AddActivity("User added modifier rule (" + this.mDescription + ")", Enums.ActivityCategory.Stock, -1, pActiveUser);

                    }
                    else
                    {
                        if (mIsActive)
                        {
                            SdlActivityLog.AddActivity("User re-instated modifier rule (" + this.mDescription + ")", Enums.ActivityCategory.Stock, -1, pActiveUser);
                        }
                        else
                        {
                            SdlActivityLog.AddActivity("User removed modifier rule (" + this.mDescription + ")", Enums.ActivityCategory.Stock, -1, pActiveUser);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not save modifier rule", ex);
            }
            return rtn;
        }
        /// <summary>
        /// Lists rule definitions only: each item carries ModifierRuleID and the raw template,
        /// while ActiveRuleID, ProductID and the other fields keep the constructor defaults.
        /// </summary>
        public static List<SdlModifierRules> Load()
        {
            SdlModifierRules temp = new SdlModifierRules();
            return temp.load();
        }

        private List<SdlModifierRules> load()
        {
            List<SdlModifierRules> list = new List<SdlModifierRules>();
            try
            {
                string sql = "SELECT ModifierRuleID ,RuleDescription " +
                    "FROM SdlModifierRules (NOLOCK)";
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                this.mModifierRuleID = Utils.SQLGetId(dr, 0);
                                // The description here is the unfilled template, placeholders
                                // included.
                                this.mDescription = Utils.SQLGetString(dr, 1);

                                list.Add((SdlModifierRules)this.MemberwiseClone());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not load modifier rules", ex);
            }
            return list;
        }
    }
}
