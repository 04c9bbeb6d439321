/*
 * Holds shared types and lookups for accounting exports. Structs carry GL mappings, balance
 * criteria and supplier lines, and a helper totals transaction amounts for one GL code before or
 * after a close date. Two queries on the SdlAccountingExports table return the latest close date
 * and the highest export ID. Each query opens its own connection per call, logs and wraps any
 * failure, and returns a default value when the table yields nothing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;
using static BelraBex.Structs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        private static string mEvolutionPassword = "EVOLUTION_PASSWORD";
        private static string mEvolutionUserName = "EvolutionUser";
        private static string mSagePassword = "SAGE_PASSWORD";
        private static string mSageTestUserName = "info@vendor.example";
        private static string mSageLiveUserName = "sage@vendor.example";
        private static string mApikey = "{SAGE_API_KEY}";
        private static string mBaseUrl = "https://accounting.sageone.co.za/api/2.0.0/";
        private static string mBaseEvolutionUrl = "http://evolution.example:5000/freedom.core/hostagingtransactions/extensions/brilliantlinkimport/rest/import/";
        

        public struct PastelMapping
        {
            public int Pastel_InternalID;
            public Guid InternalGuid;
            public string GLAccount;
            public int PaymentTypeID;
            public int ExpenseTypeID;
            public int ProductID;
            public int Purchase_ProductID;
            public int LevyID;
        }

        /// <summary>
        /// Criteria passed to getBalances, which reads only Transactions, GLCode, IsDeposit,
        /// AccountingType, ReconID and CloseDate.
        /// </summary>
        private struct BalanceStruct
        {
            public List<AccountingTransStruct> Transactions;
            public string GLCode;
            public double TaxPerc;
            public bool IsExpenseType;
            public bool IsDeposit;
            public bool ExcludeOthers;
            public Enums.ReportAccountingType AccountingType;
            public int ReconID;
            public DateTime CloseDate;
            public bool PaymentsMade;
            public bool Invoiced;
            public bool AllTaxes;
        }

        /// <summary>
        /// Sums Amount over the transactions that pass three filters in turn: mode, date side, then
        /// exact GLCode equality. The result is 0 when the list is null or empty.
        /// </summary>
        private static void getBalances(BalanceStruct pBalanceStruct,out decimal balance)
        {
            balance = 0;
            try
            {
                if (pBalanceStruct.Transactions != null && pBalanceStruct.Transactions.Count > 0)
                {

                    for (int t = 0; t < pBalanceStruct.Transactions.Count; t++)
                    {
                        // In CloseAndPost mode every transaction qualifies. In any other mode a
                        // transaction qualifies only if it carries the struct's ReconID or is
                        // flagged as a reversal.
                        if (pBalanceStruct.AccountingType == Enums.ReportAccountingType.CloseAndPost || pBalanceStruct.Transactions[t].ReconID == pBalanceStruct.ReconID || pBalanceStruct.Transactions[t].IsReversal)
                        {
                            // Deposits count when effective strictly after the close date;
                            // everything else counts when effective on or before it. With a close
                            // date of day 10, a deposit effective on day 12 is added and a
                            // non-deposit effective on day 12 is skipped. A non-deposit effective
                            // on day 10 itself is added.
                            if ((pBalanceStruct.IsDeposit && pBalanceStruct.CloseDate < pBalanceStruct.Transactions[t].EffectiveDate)
                                || (!pBalanceStruct.IsDeposit && pBalanceStruct.CloseDate >= pBalanceStruct.Transactions[t].EffectiveDate))
                            {
                                if (pBalanceStruct.GLCode == pBalanceStruct.Transactions[t].GLCode)
                                {
                                    balance += pBalanceStruct.Transactions[t].Amount;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                // The error is logged as a warning and swallowed, so balance keeps whatever had
                // been summed before the failure.
                Utils.WriteLog(Ex, Utils.LogType.Warning);
            }
        }

        

        private enum CommunicationMethod
        {
            None,
            Print,
            Email,
            Both,
        }

        /// <summary>
        /// Explicit values start at 1, so a stored 0 matches none of them.
        /// </summary>
        private enum PaymentMethods
        {
            Cash = 1 , Cheque = 2 , CreditCard = 3,  EFT= 4
        }

        private struct SupplierItem
        {
            public string OrderNumber;
            public string GLAccount;
            public string GLDescription;
            public double TaxPerc;
            public decimal Amount;
            public decimal AmountExcl;
            public Guid InternalGuid;
            public int Pastel_InternalID;
            public int TaxID;
            public string TaxInternalCode;
        }

        private struct InvDetail
        {
            public int InvoiceID;
            public int Pastel_ExportID;
        }

        /// <summary>
        /// Latest close date across all exports; passing -1 makes GetClosedAccountingDate skip the
        /// ID filter.
        /// </summary>
        public static DateTime GetLastClosedAccountingDate()
        {
            return GetClosedAccountingDate(-1);
        }

        /// <summary>
        /// An ID of zero or less adds no WHERE clause, so the most recent DateClosed overall is
        /// returned. With no row or a NULL date the result is default(DateTime), which is
        /// DateTime.MinValue. Failures are logged as errors and rethrown wrapped.
        /// </summary>
        public static DateTime GetClosedAccountingDate(int pExportID)
        {
            
            string vQry;
            SqlDataReader vDataReader;
            SqlConnection vConn = Utils.newConnection();
            DateTime rDate = new DateTime();
            
            try
            {
                vQry = "SELECT TOP 1 DateClosed FROM SdlAccountingExports";
                if (pExportID>0)
                {
                    vQry += " WHERE AccountingExportID=@ExportID";
                }
                vQry += " ORDER BY DateClosed DESC";
                vConn.Open();
                SqlCommand vCmd = new SqlCommand(vQry, vConn);
                // The parameter is added under the same condition that added the WHERE clause, so
                // the query text and its parameters stay in step.
                if (pExportID > 0)
                {
                    vCmd.Parameters.Add("@ExportID", SqlDbType.Int).Value = pExportID;
                }
                vDataReader = vCmd.ExecuteReader();
                if (vDataReader.Read() && !vDataReader.IsDBNull(0))
                {
                    rDate = vDataReader.GetDateTime(0);
                }
                vDataReader.Close();
                vConn.Close();
            }
            catch (Exception vEx)
            {
                Utils.WriteLog(vEx, Utils.LogType.Error);
                vConn.Close();
                throw new Exception("Error getting the last accounting closed date", vEx);
            }
            return rDate;
        }

        /// <summary>
        /// Returns the highest export ID. MAX over an empty table yields one NULL row, which is
        /// returned as 0. Errors are logged and rethrown wrapped.
        /// </summary>
        public static int GetLastAccountingID()
        {
            
            SqlDataReader vDataReader;
            SqlConnection vConn = Utils.newConnection();
            int AccountingExportsID = 0;

            try
            {
                string vQry = "SELECT MAX(AccountingExportID) FROM SdlAccountingExports";
                vConn.Open();
                SqlCommand vCmd = new SqlCommand(vQry, vConn);
                vDataReader = vCmd.ExecuteReader();
                if (vDataReader.Read() && !vDataReader.IsDBNull(0))
                {
                    AccountingExportsID = vDataReader.GetInt32(0);
                }
                vDataReader.Close();
                vConn.Close();
            }
            catch (Exception vEx)
            {
                Utils.WriteLog(vEx, Utils.LogType.Error);
                vConn.Close();
                throw new Exception("Error getting the last accounting ID",vEx);
            }
            return AccountingExportsID;
        }
    }
}
