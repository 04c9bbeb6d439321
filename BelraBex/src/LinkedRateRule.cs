/*
 * Holds one rate-adjustment rule: a percentage, a rounding option and a fixed amount, stored as a
 * row of the LinkedRateRule table. Load reads a row into the properties, and Save either inserts
 * the row under a new sequence ID or updates the existing row. ApplyRule applies the three parts
 * to a price in a fixed order, and GetRuleDisplayString renders the same parts as a short summary.
 * A RuleID of zero or less means there is no stored rule, and both ApplyRule and
 * GetRuleDisplayString then do nothing.
 */
using System;
using SBase;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data;
namespace BelraBex{
    public class LinkedRateRule{
        #region Properties
        public int RuleID { get; set; }
        public decimal Percentage { get; set; }
        /// <summary>
        /// Stored as an int and cast to Enums.RoundOption when applied or displayed; 0 means no
        /// rounding.
        /// </summary>
        public int RoundOption { get; set; }
        public decimal FixedAmount { get; set; }
        public bool IsActive { get; set; }
        #endregion
        #region Constructors
        public LinkedRateRule(){
            initialize();
        }
        /// <summary>
        /// A non-positive ID skips the database read. If no row matches, the defaults remain and
        /// RuleID stays -1, so ApplyRule returns prices unchanged.
        /// </summary>
        public LinkedRateRule(int pRuleID){
            initialize();
            if (pRuleID > 0) Load(pRuleID);
        }
        private void initialize(){
            
            RuleID = -1;
            Percentage = 0m;
            RoundOption = 0;
            FixedAmount = 0m;
            IsActive = true;
        }
        #endregion
        #region Methods
        public bool Save(int pActiveUserID){
            bool pRetVal = false;
            string qry = "";
            try{
                if (RuleID <= 0){
                    // The ID is taken from the sequence before the command runs. New rows are
                    // written as active whatever IsActive holds.
                    RuleID = SdlSequence.GetNextValue("LinkedRateRule");
                    qry = "INSERT INTO LinkedRateRule (RuleID, Percentage, RoundOption, FixedAmount, IsActive) " +
                          "VALUES ( " + SBase.Utils.SQLSetIdStr(RuleID) + " ,@Percentage ," + SBase.Utils.SQLSetIdStr(RoundOption) + " ,@FixedAmount ," + SBase.Utils.SQLBoolean(true) + ")";
                }
                else{
                    qry = "UPDATE LinkedRateRule SET " +
                          "Percentage=@Percentage, " +
						  "RoundOption=" + SBase.Utils.SQLSetIdStr(RoundOption) + ", " +
						  "FixedAmount=@FixedAmount, " +
                          "IsActive=" + Utils.SQLBoolean(IsActive) +
                          " WHERE RuleID=" + RuleID.ToString();
                }
                using (SqlConnection cn = SBase.Utils.newConnection()){
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(qry, cn)){
						// Percentage and FixedAmount are sent as Money parameters, while the ID,
						// RoundOption and active flag are formatted into the SQL text by the
						// helper methods.
						cm.Parameters.Add("@Percentage", SqlDbType.Money).Value = Percentage;
						cm.Parameters.Add("@FixedAmount", SqlDbType.Money).Value = FixedAmount;
						// Returns true only when a row was affected; any exception is logged and
						// the method returns false.
						pRetVal = (cm.ExecuteNonQuery() > 0);
                    }
                }
            }catch (Exception err){
                Utils.WriteLog(err);
            }
            return pRetVal;
        }
        /// <summary>
        /// Only the first row read is used. When no row is found, or an error is logged, the
        /// properties keep their previous values.
        /// </summary>
        public void Load(int pRuleID){
            string qry = "";
            try{
                qry = "SELECT RuleID, Percentage, RoundOption, FixedAmount, IsActive " +
                      "FROM LinkedRateRule WHERE RuleID=" + pRuleID.ToString();
                using (SqlConnection cn = SBase.Utils.newConnection()){
                    cn.Open();
                    using (SqlCommand cm = new SqlCommand(qry, cn)){
                        using (SqlDataReader dr = cm.ExecuteReader()){
                            if (dr.Read()){
                                RuleID = SBase.Utils.SQLGetId(dr, 0);
                                Percentage = SBase.Utils.SQLGetDecimal(dr, 1);
                                RoundOption = SBase.Utils.SQLGetId(dr, 2);
                                FixedAmount = SBase.Utils.SQLGetDecimal(dr, 3);
                                IsActive = SBase.Utils.SQLGetBoolean(dr, 4);
                            }
                        }
                    }
                }
            }catch (Exception err){
				Utils.WriteLog(err);
            }
        }
        /// <summary>
        /// Worked example: 100 with Percentage 10, no rounding and FixedAmount -5 becomes 100 + 10
        /// = 110, then 105. Input of zero or less is returned unchanged. A result that would drop
        /// below zero, such as 3 with FixedAmount -5, is clamped to 0.
        /// </summary>
        public decimal ApplyRule(decimal pValue){
            //If No Rule then Exit
            if (RuleID <= 0 || pValue <= 0 || (Percentage == 0 && RoundOption == 0 && FixedAmount == 0)) { return pValue; }
            //Apply Percentage
            if (pValue > 0 && Percentage != 0){
                decimal pAmt = pValue * (Percentage / 100);
                pValue += pAmt;
            }
            //Apply Round option if applicable
            if (Percentage != 0 && RoundOption != 0){
                pValue = SdlCache.RoundToNearest(pValue, (Enums.RoundOption)RoundOption);
            }
            //Apply Fixed Amount if applicable
            if (FixedAmount != 0){
                if (FixedAmount < 0){
                    // Subtracting the absolute value of a negative amount is the same as adding
                    // it.
                    pValue -= Math.Abs(FixedAmount);
                }else{
                    pValue += FixedAmount;
                }
            }
            //Ensure no trailing zeros
            pValue = removeTrailingZeros(pValue);
            //Minimum value Zero
            if (pValue < 0) pValue = 0m;
            return pValue;
        }
        public decimal removeTrailingZeros(decimal value){
            // Dividing a decimal by 1 written with 28 zero decimals lowers its scale to the
            // smallest needed, so 12.500 becomes 12.5 without changing the value.
            return value / 1.0000000000000000000000000000m;
        }
        /// <summary>
        /// Example: Percentage 10, a non-zero RoundOption and FixedAmount 5 give "+10% ," then the
        /// option name, " ,", and "+" with the currency symbol and " 5". A comma comes before the
        /// option name whenever it is shown.
        /// </summary>
        public string GetRuleDisplayString()
        {
            string pRetVal = string.Empty;
            if (RuleID <= 0 || (Percentage == 0 && RoundOption == 0 && FixedAmount == 0)) { return ""; }
            //Display Percentage
            if (Percentage != 0)
            {
                bool posPer = (Percentage > 0);
                pRetVal += (posPer ? "+" : "") + Percentage.ToString("0.###") + "% ";
            }
            //Display Round option
            if (Percentage != 0 && RoundOption != 0)
            {
                pRetVal += (Percentage != 0 ? "," : "");
                pRetVal += ((Enums.RoundOption)RoundOption).ToString() + " ";
            }
            //Display Add
            if (FixedAmount != 0)
            {
                pRetVal += (Percentage != 0 || (Percentage != 0 && RoundOption != 0) ? "," : "");
                bool posNum = (FixedAmount > 0);
                // The currency symbol is a literal in the custom format. Replacing ".00" removes
                // the decimals only for whole amounts, so 5.50 keeps them.
                pRetVal += (posNum ? "+" : "") + FixedAmount.ToString(SdlCache.ActiveVenue.CurrencySymbol + " 0.00").Replace(".00", "");
            }
            return pRetVal;
        }

        /// <summary>
        /// Unlike Save and Load, this method logs an error and then rethrows it wrapped. A
        /// non-positive ID returns false without touching the database.
        /// </summary>
        internal static bool Delete(int pRuleID){
			if (pRuleID <= 0) return false;
			bool pRetVal = false;
			try{
                string qry = "DELETE FROM LinkedRateRule WHERE RuleID=" + pRuleID.ToString();
				using (SqlConnection cn = Utils.newConnection()){
					using (SqlCommand cm = new SqlCommand(qry, cn)){
						cn.Open();
						pRetVal = (cm.ExecuteNonQuery() > 0);
					}
				}
			} catch (Exception err) {
				Utils.WriteLog(err);
                throw new Exception("Error Deleting Rate Rule. " + err.Message, err);
            }
			return pRetVal;
        }
        #endregion
    }
}
