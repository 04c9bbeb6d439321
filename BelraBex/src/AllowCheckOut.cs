/*
 * Decides whether a reservation, its group or a conference can be checked out, by checking which
 * billing parties still have a balance or have transactions missing from an invoice.
 * GetAllowCheckOutMsg builds one SELECT from the four private string helpers, reads one row per
 * reservation contact, and turns each row into contact and account entries. It then sorts the
 * entries into three lists using the active venue's settings and joins them into a prompt. The
 * helpers return SQL fragments that refer to the aliases R, C and T, so they only work inside that
 * query.
 */
using System;
using System.Collections.Generic;
using SBase;
using LanteLio;
using System.Data;
using System.Data.SqlClient;
using SCommonClasses;

namespace BelraBex {
	/// <summary>
	/// Summary description for AllowCheckOut.
	/// </summary>
	public class AllowCheckOut {
        #region getStrings
        /// <summary>
        /// Opens a correlated subquery over the non-cancelled transactions of the outer reservation
        /// R. pFieldName picks the aggregate, such as SUM(T.Amount) or COUNT(*), and callers append
        /// further AND conditions after it.
        /// </summary>
        private static string getResTranStr(string pFieldName) {
            return "SELECT " + pFieldName + " FROM SdTransactions T WHERE T.ReservationID = R.ReservationID AND T.Cancel_TransactionID IS NULL";
        }

        /// <summary>
        /// For a guest, matches transactions that have no account and belong to the outer contact
        /// C. Otherwise, matches the account given by the SQL expression in accString, which is
        /// inserted as written.
        /// </summary>
        private static string getTranStr(bool pIsGuest, string accString) {
            if (pIsGuest)
                return " AND T.AccountID IS NULL AND T.ContactID=C.ContactID";
            else
                return " AND T.AccountID=" + accString;
        }

        /// <summary>
        /// Sums the allocated, non-cancelled payment lines on this reservation's invoices for the
        /// account, counting only payments whose transaction has no ReservationID. ISNULL turns the
        /// no-match case into 0, so the sum can be added to a balance without giving NULL.
        /// </summary>
        private static string getAllocStr(string accString) {
            return "(ISNULL((" +
                                "SELECT SUM(SxInvoiceTransaction.Amount) " +
                                "FROM SxInvoiceTransaction " +
                                "WHERE SxInvoiceTransaction.InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.ReservationID=R.ReservationID AND I.AccountID=" + accString + ") " +
                                    "AND SxInvoiceTransaction.IsCancelled=" + SBase.Utils.SQLBoolean(false) + " " +
                                    "AND SxInvoiceTransaction.IsPayment=" + SBase.Utils.SQLBoolean(true) + " " +
                                    "AND SxInvoiceTransaction.IsAllocated=" + SBase.Utils.SQLBoolean(true) + " " +
                                    "AND ((SELECT SdTransactions.ReservationID FROM SdTransactions WHERE SdTransactions.TransactionID=SxInvoiceTransaction.TransactionID) IS NULL)" +
                            "), 0))";
        }

        /// <summary>
        /// Leaves out transactions whose expense type is Refunded or Returned, or any expense type
        /// flagged ShowRefund. Transactions with no expense type are kept.
        /// </summary>
        private static string getCommString() {
            return " AND (T.ExpenseTypeID IS NULL OR (T.ExpenseTypeID IS NOT NULL AND (T.ExpenseTypeID<>" + ((int) Enums.ExpenseTypes.Refunded).ToString() + " AND T.ExpenseTypeID<>" + ((int) Enums.ExpenseTypes.Returned).ToString() + ") AND T.ExpenseTypeID NOT IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + SBase.Utils.SQLBoolean(true) + ")))";
        }
        #endregion

        #region getAllowCheckOutMsg
        //checks if the balances are zero on the account's ledgers and if transactions for these accounts are invoiced
        //return message with the list of the accounts that have on or both of those issues
        public static Structs.ResponseStruct GetAllowCheckOutMsg(int pResID, bool pEntireGroup, bool pIsConference) {
            // Result stays false unless at least one row is read. A true Result with an empty
            // MessageText means entries were found but none was flagged.
            Structs.ResponseStruct result = new Structs.ResponseStruct() { Result = false, ID = -1, MessageText = "", CaptionText = "" };
            // The venue settings decide whether the contact count skips payment rows, and whether
            // the two softer cases block check-out.
            SdlVenueInfo Venue = SdlCache.ActiveVenue;
            Structs.BillingAccountDetails bAccDetails;
            List<Structs.BillingAccountDetails> bAccList = new List<Structs.BillingAccountDetails>();
            System.Data.SqlClient.SqlDataReader dr = null;
            string resultMsg = "";
            string balanceAccs = "";
            string isAllInvoicedAccs = "";
            string balanceNotAllInvAccs = "";
            int resID = -1;
            int prevResID = -1;

            string sqlStr;
            try {
                // Reads are made by ordinal through Db.SRes_Selects, so this column order must
                // match that enum: the three account IDs follow ContactID, then the unnamed
                // contact amount, the three account amounts, the four not-invoiced counts and
                // ReservationID last. Each account amount is its direct transactions plus the
                // allocated payments from getAllocStr. The contact amount has no allocation part.
                // Each count is the number of transactions not on a non-cancelled invoice.
                sqlStr =    "SELECT C.ContactID,R.Other_AccountID,R.Agent_AccountID,R.Agent2_AccountID," +
                                            "((ISNULL((" + getResTranStr("SUM(T.Amount)") + getTranStr(true, "") + "),0))),((ISNULL((" + getResTranStr("SUM(T.Amount)") + getTranStr(false, "ISNULL(R.Other_AccountID,-1)") + "),0)) + (" + getAllocStr("ISNULL(R.Other_AccountID,-1)") + ")) AS BookedByAmount,((ISNULL((" + getResTranStr("SUM(T.Amount)") + getTranStr(false, "ISNULL(R.Agent_AccountID,-1)") + "),0)) + (" + getAllocStr("ISNULL(R.Agent_AccountID,-1)") + ")) AS PayRespAmount,((ISNULL((" + getResTranStr("SUM(T.Amount)") + getTranStr(false, "ISNULL(R.Agent2_AccountID,-1)") + "),0)) + (" + getAllocStr("ISNULL(R.Agent2_AccountID,-1)") + ")) AS PayResp2Amount," +
                                            "(" + getResTranStr("COUNT(*)") + getCommString() + (Venue.ManageByInvoiceControl ? " AND PaymentTypeID IS NULL" : "") + " AND T.AccountID IS NULL AND T.ContactID = C.ContactID AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SBase.Utils.SQLBoolean(false) + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.ContactID=c.ContactID and i.IsCancelled =" + SBase.Utils.SQLBoolean(false) + "))) AS ContactIsInvoiced," +
                                            "(" + getResTranStr("COUNT(*)") + getCommString() + " AND T.AccountID=ISNULL(R.Other_AccountID,-1) AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SBase.Utils.SQLBoolean(false) + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.AccountID=ISNULL(R.Other_AccountID,-1) and i.IsCancelled =" + SBase.Utils.SQLBoolean(false) + "))) AS BookedByIsInvoiced," +
                                            "(" + getResTranStr("COUNT(*)") + getCommString() + " AND T.AccountID=ISNULL(R.Agent_AccountID,-1) AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SBase.Utils.SQLBoolean(false) + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.AccountID=ISNULL(R.Agent_AccountID,-1) and i.IsCancelled =" + SBase.Utils.SQLBoolean(false) + "))) AS PaymentRespIsInvoiced," +
                                            "(" + getResTranStr("COUNT(*)") + getCommString() + " AND T.AccountID=ISNULL(R.Agent2_AccountID,-1) AND T.TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled = " + SBase.Utils.SQLBoolean(false) + " AND x.InvoiceID IN (SELECT I.InvoiceID from SdInvoices I where i.ReservationID=r.ReservationID and I.AccountID=ISNULL(R.Agent2_AccountID,-1) and i.IsCancelled =" + SBase.Utils.SQLBoolean(false) + "))) AS PaymentResp2IsInvoiced," +
                                            "R.ReservationID";
                sqlStr += " FROM SxReservationContacts C INNER JOIN SdReservations R ON R.ReservationID=C.ReservationID";

                // A conference takes every contact of the one reservation. Other reservations only
                // take contacts with HaveAccount set.
                if (pIsConference)
                    sqlStr += " WHERE C.ReservationID=@ResID";
                else {
                    sqlStr += " WHERE C.HaveAccount = " + SBase.Utils.SQLBoolean(true);
                    // Because AND binds tighter than OR in SQL, this matches reservations whose
                    // Group_ReservationID is @ResID, plus @ResID itself only when it is active.
                    if (pEntireGroup)
                        sqlStr += " AND C.ReservationID IN (SELECT ReservationID FROM SdReservations WHERE (Group_ReservationID IS NOT NULL AND Group_ReservationID=@ResID) OR ReservationID=@ResID AND IsActive=" + SBase.Utils.SQLBoolean(true) + ")";
                    else
                        sqlStr += " AND C.ReservationID=@ResID";
                }
                Structs.DBParam ResIDParam = new Structs.DBParam();
                ResIDParam.Name = "@ResID";
                ResIDParam.DBType = System.Data.SqlDbType.Int;
                ResIDParam.Value = pResID;

                using (SqlConnection dbConn = SBase.Utils.newConnection()) {
                    using (SqlCommand sqlComm = new SqlCommand(sqlStr, dbConn)) {
                        sqlComm.Parameters.Add(ResIDParam.Name, ResIDParam.DBType).Value = ResIDParam.Value;
                        dbConn.Open();
                        using (dr = sqlComm.ExecuteReader()) {
                            if ((dr != null) && (dr.HasRows)) {
                                while (dr.Read()) {
                                    // A contact entry is added for every row. The three account
                                    // entries are added only on the first row of each new
                                    // ReservationID, so they are taken once per reservation only
                                    // while that reservation's rows arrive one after another.
                                    resID = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.ReservationID);
                                    //get the balance and amount of transactions not on invoice for all the reservation accounts (Direct cc account, booked by account and paymentResp Accounts)
                                    //for Other Account get also the allocated payments not on invoice
                                    bAccDetails = new Structs.BillingAccountDetails();
                                    bAccDetails.ID = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.ContactID);
                                    bAccDetails.Balance = SBase.Utils.SQLGetDecimal(dr, (int) Db.SRes_Selects.ContactAmount);
                                    // A count of zero, or anything less, means every transaction
                                    // counted is on an invoice.
                                    bAccDetails.IsAllInvoiced = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.ContactIsInvoiced) <= 0;
                                    bAccDetails.IsContact = true;
                                    bAccList.Add(bAccDetails);
                                    if (prevResID != resID) {
                                        prevResID = resID;
                                        bAccDetails = new Structs.BillingAccountDetails();
                                        bAccDetails.ID = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.Other_AccountID);
                                        bAccDetails.Balance = SBase.Utils.SQLGetDecimal(dr, (int) Db.SRes_Selects.BookedByAmount);
                                        bAccDetails.IsAllInvoiced = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.BookedByIsInvoiced) <= 0;
                                        bAccDetails.IsContact = false;
                                        // Only positive account IDs are added, and an entry is
                                        // skipped when it compares equal to one already in the
                                        // list.
                                        if ((bAccDetails.ID > 0) && (!bAccList.Contains(bAccDetails)))
                                            bAccList.Add(bAccDetails);

                                        bAccDetails = new Structs.BillingAccountDetails();
                                        bAccDetails.ID = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.Agent_AccountID);
                                        bAccDetails.Balance = SBase.Utils.SQLGetDecimal(dr, (int) Db.SRes_Selects.PayRespAmount);
                                        bAccDetails.IsAllInvoiced = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.PaymentRespIsInvoiced) <= 0;
                                        bAccDetails.IsContact = false;
                                        if ((bAccDetails.ID > 0) && (!bAccList.Contains(bAccDetails)))
                                            bAccList.Add(bAccDetails);

                                        bAccDetails = new Structs.BillingAccountDetails();
                                        bAccDetails.ID = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.Agent2_AccountID);
                                        bAccDetails.Balance = SBase.Utils.SQLGetDecimal(dr, (int) Db.SRes_Selects.PayResp2Amount);
                                        bAccDetails.IsAllInvoiced = SBase.Utils.SQLGetId(dr, (int) Db.SRes_Selects.PaymentResp2IsInvoiced) <= 0;
                                        bAccDetails.IsContact = false;
                                        if ((bAccDetails.ID > 0) && (!bAccList.Contains(bAccDetails)))
                                            bAccList.Add(bAccDetails);
                                    }
                                }
                            }
                        }
                    }
                }

                if (bAccList.Count > 0) {
                    result.Result = true;
                    //accounts having a balance and transactions not on invoice (balanceAccs)
                    //accounts having a balance with all transactions on invoice (isAllInvoicedAccs)
                    //accounts having transactions not on invoice but zero balance (balanceNotAllInvAccs)
                    foreach (Structs.BillingAccountDetails bAcc in bAccList) {
                        // For example, a balance of 50 with uninvoiced transactions is always
                        // listed. A balance of 50 that is fully invoiced is listed only if the
                        // venue forbids check-out with a balance. A zero balance with uninvoiced
                        // items is listed only if the venue forbids check-out without an invoice.
                        // A zero, fully invoiced account is never listed.
                        if ((!SdlCache.IsZero(bAcc.Balance)) && (!bAcc.IsAllInvoiced)) {
                            if (bAcc.IsContact)
                                balanceAccs += SdlContact.GetNameSurname(bAcc.ID);
                            else
                                balanceAccs += SdlAccount.GetName(bAcc.ID);
                            // Each name ends with a newline, so the list prints one name per line.
                            balanceAccs += "\n";
                        } else if ((!SdlCache.IsZero(bAcc.Balance)) && (bAcc.IsAllInvoiced) && (!Venue.AllowCheckOutWithBalance)) {
                            if (bAcc.IsContact)
                                isAllInvoicedAccs += SdlContact.GetNameSurname(bAcc.ID);
                            else
                                isAllInvoicedAccs += SdlAccount.GetName(bAcc.ID);
                            isAllInvoicedAccs += "\n";
                        } else if ((SdlCache.IsZero(bAcc.Balance)) && (!bAcc.IsAllInvoiced) && (!Venue.AllowCheckOutWithoutInvoice)) {
                            if (bAcc.IsContact)
                                balanceNotAllInvAccs += SdlContact.GetNameSurname(bAcc.ID);
                            else
                                balanceNotAllInvAccs += SdlAccount.GetName(bAcc.ID);
                            balanceNotAllInvAccs += "\n";
                        }
                    }

                    // The confirmation question is added only when at least one list is non-empty.
                    // Otherwise MessageText stays empty.
                    if ((!string.IsNullOrEmpty(balanceAccs)) || (!string.IsNullOrEmpty(isAllInvoicedAccs)) || (!string.IsNullOrEmpty(balanceNotAllInvAccs))) {
                        if (!string.IsNullOrEmpty(balanceAccs)) {
                            resultMsg += "The following accounts have an amount outstanding and there are transactions that are not on an invoice for:\n";
                            // The extra newline leaves a blank line between this group and the
                            // next heading.
                            resultMsg += balanceAccs + "\n";
                        }

                        if (!string.IsNullOrEmpty(isAllInvoicedAccs)) {
                            resultMsg += "The following accounts have an amount outstanding for:\n";
                            resultMsg += isAllInvoicedAccs;

                        }

                        if (!string.IsNullOrEmpty(balanceNotAllInvAccs)) {
                            resultMsg += "The following accounts have transactions that are not on an invoice for:\n";
                            resultMsg += balanceNotAllInvAccs;
                        }

                        resultMsg += "\nChange Status to Active Out ?";
                    }

                }
            } catch (Exception e) {
                // Any database or lookup error yields an empty message with Result false, the
                // same as when no account row was read.
                resultMsg = "";
                result.Result = false;
            }

            result.MessageText = resultMsg;
            return result;
        }//GetAllowCheckOutMsg
        #endregion
    }
}
