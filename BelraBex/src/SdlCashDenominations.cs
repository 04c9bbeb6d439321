/*
 * Loads and saves cash denomination rows from the SdlCashDenominations table, each holding a type
 * code, a value and an active flag. The private load reuses the calling instance as a scratch
 * record: it overwrites the fields for each row and adds a MemberwiseClone. After LoadAll or Load,
 * the instance itself therefore holds the last row read. Save inserts or updates with SQL
 * parameters and, when it stores an inactive denomination, records the removal in SdlActivityLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlCashDenominations
    {
        #region Properties

        private int mCashDenominationID = new int();
        private int mCashDenominationType = new int();
        private decimal mValue;
        private bool mIsActive;

        public int CashDenominationID { get { return mCashDenominationID; } set { mCashDenominationID = value; } }

        public int CashDenominationType { get { return mCashDenominationType; } set { mCashDenominationType = value; } }
        
        public decimal Value{ get { return mValue; } set { mValue = value; } }
        
        public bool IsActive { get { return mIsActive; } set { mIsActive = value; } }

        #endregion

        public SdlCashDenominations()
        {
            this.initialise();
        }

        /// <summary>
        /// Defaults for a new denomination: ID -1 so Save inserts, type 1, value 0 and active. The
        /// value must be set above 0 before Save, which rejects zero or less.
        /// </summary>
        private void initialise()
        {
            this.CashDenominationID = -1;
            this.CashDenominationType = 1;
            this.Value = 0;
            this.IsActive = true;
        }

        public List<SdlCashDenominations> LoadAll(bool pIncludeInActive)
        {
            // An empty filter returns inactive rows as well; otherwise only rows matching the
            // SQLBoolean(true) text.
            return load(pIncludeInActive ? "" : " WHERE IsActive = " + Utils.SQLBoolean(true));
        }

        /// <summary>
        /// Fills this instance from the row with the given ID and returns it; if no row matches,
        /// the fields are left as they were. An ID of zero or below resets to the defaults instead
        /// of querying.
        /// </summary>
        public SdlCashDenominations Load(int pCashDenominationID)
        {
            if (pCashDenominationID > 0)
            {
                this.load(" WHERE CashDenominationID =" + pCashDenominationID.ToString());
            }
            else
            {
                this.initialise();
            }
            return this;
        }

        private List<SdlCashDenominations> load(string pWhere)
        {
            List<SdlCashDenominations> list = new List<SdlCashDenominations>();
            try
            {
                string sql = "SELECT CashDenominationID,CashDenominationType,Value,IsActive " +
                   "FROM SdlCashDenominations (NOLOCK) " + pWhere;
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cn.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                mCashDenominationID = Utils.SQLGetId(dr, 0);
                                mCashDenominationType = Utils.SQLGetId(dr, 1);
                                mValue = Utils.SQLGetDecimal(dr, 2);
                                mIsActive = Utils.SQLGetBoolean(dr, 3);

                                // Every field is a value type, so each shallow clone stays
                                // independent of the instance that keeps being overwritten.
                                list.Add((SdlCashDenominations)this.MemberwiseClone());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not load denominations", ex);
            }
            return list;
        }

        public bool Save(int pActiveUser)
        {
            bool rtn = false;

            // A denomination needs a positive type code and a positive value; otherwise nothing is
            // written and false is returned.
            if (mCashDenominationType <= 0 || mValue <= 0)
                return false;
                
            try
            {
                string sql = string.Empty;
                if (mCashDenominationID <= 0)
                {
                    // The sequence value is assigned before the INSERT so the same ID is bound to
                    // @CashDenominationID below.
                    mCashDenominationID = SdlSequence.GetNextValue("SdlCashDenominations");
                    sql = "INSERT INTO SdlCashDenominations ( CashDenominationID " +
                        ",CashDenominationType,Value,IsActive" +
                        ") VALUES ( @CashDenominationID " +
                        ",@CashDenominationType,@Value,@IsActive )";
                }
                else
                {
                    sql = "UPDATE SdlCashDenominations SET " +
                        " CashDenominationType=@CashDenominationType" +
                        ",Value=@Value" +
                        ",IsActive=@IsActive" +
                        " WHERE CashDenominationID = @CashDenominationID";
                }
                using (SqlConnection cn = Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cmd.Parameters.Add("@CashDenominationID", SqlDbType.Int).Value = mCashDenominationID;
                        cmd.Parameters.Add("@CashDenominationType", SqlDbType.Int).Value = mCashDenominationType;
                        cmd.Parameters.Add("@Value", SqlDbType.Decimal).Value = mValue;
                        cmd.Parameters.Add("@IsActive", SqlDbType.Bit).Value = mIsActive;

                        cn.Open();
                        rtn = (cmd.ExecuteNonQuery() > 0);
                    }
                }

                // Only saves that leave the denomination inactive are logged, as a removal. The
                // message joins Value.ToString() with the enum name of the type code, and a code
                // with no enum member prints as its number.
                if (rtn && mCashDenominationID > 0 && !mIsActive)
                {
                    SdlActivityLog.AddActivity("User removed cash denomination (" + mValue.ToString() + " " + ((Enums.CashDenominationType)mCashDenominationType).ToString() + ")", Enums.ActivityCategory.System, -1, pActiveUser);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not save denomination", ex);
            }
            return rtn;
        }
    }
}
