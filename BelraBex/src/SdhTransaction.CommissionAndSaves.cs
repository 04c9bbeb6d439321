/*
 * Extends SdhTransaction with the write side of transaction handling. It moves accommodation
 * charges off the calendar, flags rows as printed, plated, paid, invoiced or exported, finds and
 * cancels commission rows, reallocates credit notes, and books refunds, cancellation fees and
 * gratuities. Each status update opens its own connection, runs one statement built from the given
 * IDs and closes it again. The many Save, Insert and Create entry points differ only in the
 * creation date, IDs, flags, quote mode and levy or negative checks they pass, and every one of
 * them reaches saveTranQuote, either directly or through doSave or SaveNew. ProcessCancellation
 * chains the cancellation steps in a fixed order: it cancels existing rows, then adds refunds,
 * then adds cancellation fees.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SBase;
using System.Linq;
using System.Threading;


namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// Returns false only for a non-positive reservation ID. Otherwise it rewrites every
        /// matching accommodation row and returns true, or throws a wrapped exception if any step
        /// fails.
        /// </summary>
        public static bool UnAllocateAccommodation(int pRreservationID, int pActiveUserID)
        {

            if (pRreservationID <= 0)
            {
                return false;
            }

            SqlDataReader lReader3;

            // One instance is reused for every row the query returns; each Load refills it before
            // it is edited.
            SdhTransaction lTransaction2 = new SdhTransaction(Enums.TransactionTypes.Income);

            SqlConnection lConnection3 = Utils.newConnection();

            try
            {
                lConnection3.Open();
                // Column 0 is each uncancelled accommodation-type transaction of the reservation.
                // A row counts when it belongs to the reservation directly and was never
                // transferred, or when it was transferred from it. Column 1 sums the uncancelled
                // levy rows sourced from that transaction, leaving out levies whose rate type for
                // the row's rate name is per person.
                SqlCommand lCmd = new SqlCommand("SELECT SdTransactions.TransactionID " +
                                                        ",(SELECT SUM(Amount) FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL " +
                                                        "AND ((ReservationID=" + pRreservationID.ToString() + " AND TransferedFrom_ReservationID IS NULL) OR TransferedFrom_ReservationID=" + pRreservationID.ToString() + ") " +
                                                        "AND T.LevyID IS NOT NULL " +
                                                        "AND T.LevySource_TransactionID = SdTransactions.TransactionID " +
                                                     " AND ((SELECT TOP 1 (LevyRateType) FROM SxRateNameLevy (NOLOCK) WHERE SxRateNameLevy.LevyID = T.LevyID AND SxRateNameLevy.RateNameID = T.RateNameID) <> " + ((int)Enums.LevyRateTypes.PerPerson).ToString() + ")" +
                                                        ") " +
                                                 " FROM SdTransactions " +
                                                 " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID " +
                                                 " INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                                                 " WHERE SdTransactions.Cancel_TransactionID IS NULL " +
                                                 "AND ((ReservationID=" + pRreservationID.ToString() + " AND TransferedFrom_ReservationID IS NULL) OR TransferedFrom_ReservationID=" + pRreservationID.ToString() + ") " +
                                                 " AND SdlProductTypes.ProductTypeType=" + (int)Enums.ProductTypeTypes.IsAccommodation, lConnection3);
                lReader3 = lCmd.ExecuteReader();
                while (lReader3.Read())
                {

                    // Rows that fail to load are skipped silently, and the loop goes on to the
                    // next one.
                    if (lTransaction2.Load(Utils.SQLGetId(lReader3, 0)))
                    {

                        lTransaction2.Comments = "Unallocated";
                        // The row is switched to the Unallocated product, and the non-per-person
                        // levies are folded into its amount. For example, a 1000 room charge with
                        // 150 of such levies becomes a single 1150 unallocated row.
                        lTransaction2.ProductID = (int)Enums.ProductConsts.Unallocated;
                        lTransaction2.Amount += Utils.SQLGetDecimal(lReader3, 1);

                        // EditTransaction records the change against the active user with this
                        // reason.
                        lTransaction2.EditTransaction("Removed from calendar", pActiveUserID);
                    }
                }
                lReader3.Close();
                lConnection3.Close();
            }
            catch (Exception exc)
            {

                // The catch closes only the connection and rethrows with the original exception as
                // the inner one.
                lConnection3.Close();
                throw new Exception("Could not un-allocate transactions", exc);
            }

            return true;
        }


        /// <summary>
        /// Flags every uncancelled row on the POS tab as printed. When the flag is set, only rows
        /// with a null ProductID are flagged, so product lines stay unprinted.
        /// </summary>
        public static void UpdatePOSPrinted(int pPosTabID, bool pMarkPaymentsLeviesExpencesOnly = false)
        {
            string lSQL;

            SqlConnection lConnection = Utils.newConnection();

            lSQL = "UPDATE SdTransactions SET  IsPOSPrinted=" + Utils.SQLBoolean(true) + " WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL";
            if (pMarkPaymentsLeviesExpencesOnly)
            {
                lSQL = lSQL + " AND ProductID IS NULL";
            }
            lConnection.Open();
            new SqlCommand(lSQL, lConnection).ExecuteNonQuery();
            lConnection.Close();
        }

        /// <summary>
        /// Does nothing for a non-positive tab or a null or empty list. A row is flagged only when
        /// both the tab and its ID match.
        /// </summary>
        public static void updatePOSPlated(int pPosTabID, List<SdhTransaction> pTrans)
        {

            if (pPosTabID <= 0 || pTrans == null || pTrans.Count <= 0)
            {
                return;
            }



            SqlConnection lConnection = Utils.newConnection();

            // The IDs are joined into an IN list. For example, transactions 12 and 15 give
            // "TransactionID IN (12,15)".
            var lSQL = "UPDATE SdTransactions SET HasBeenPlated=" + Utils.SQLBoolean(true) + " WHERE PosTabID="
                            + pPosTabID.ToString() + " AND TransactionID IN ("
                            + string.Join(",", pTrans.Select(T => T.TransactionID.ToString()).ToArray())
                            + ")";
            lConnection.Open();
            new SqlCommand(lSQL, lConnection).ExecuteNonQuery();
            lConnection.Close();
        }



        /// <summary>
        /// Sets CreditNotePaid and turns a Pastel_ExportID of 0 into NULL, leaving any other export
        /// ID unchanged.
        /// </summary>
        public static void UpdateCreditNotePaid(int pTranID)
        {

            SqlConnection lConnection = Utils.newConnection();
            string lSQL = "UPDATE SdTransactions SET CreditNotePaid=" + Utils.SQLBoolean(true) + ", " + "Pastel_ExportID=(CASE WHEN Pastel_ExportID = 0 THEN NULL ELSE Pastel_ExportID END) WHERE TransactionID=" + pTranID.ToString();
            lConnection.Open();
            new SqlCommand(lSQL, lConnection).ExecuteNonQuery();
            lConnection.Close();
        }

        /// <summary>
        /// Uses this object's own mTransactionID, so the instance must already hold a saved or
        /// loaded row.
        /// </summary>
        public void UpdateCommPaid(bool pIsPaid)
        {

            SqlConnection lConnection = Utils.newConnection();
            string lSQL = "UPDATE SdTransactions SET CommissionPaid=" + Utils.SQLBoolean(pIsPaid) + " WHERE TransactionID=" + mTransactionID.ToString();
            lConnection.Open();
            new SqlCommand(lSQL, lConnection).ExecuteNonQuery();
            lConnection.Close();
        }

        /// <summary>
        /// Like UpdateCommPaid, this writes to the row identified by mTransactionID and nothing
        /// else.
        /// </summary>
        public void UpdateCommInvoiceID(int pInvID)
        {

            SqlConnection lConnection = Utils.newConnection();
            string lSQL = "UPDATE SdTransactions SET InvoiceID=" + pInvID.ToString() + " WHERE TransactionID=" + mTransactionID.ToString();
            lConnection.Open();
            new SqlCommand(lSQL, lConnection).ExecuteNonQuery();
            lConnection.Close();
        }

        /// <summary>
        /// Returns the ID of the first non-income row whose Comm_TransactionID points at pTranID,
        /// or 0 when there is none. Unlike CheckCommission, it does not filter out cancelled rows.
        /// </summary>
        private static int checkForCommission(int pTranID)
        {
            int lVal = 0;
            SqlDataReader lReader;

            SqlConnection lConnection = Utils.newConnection();

            try
            {

                string lSQL = "SELECT TransactionID FROM SdTransactions WHERE Comm_TransactionID=" + pTranID.ToString() + " AND IsIncome=" + Utils.SQLBoolean(false);

                lConnection.Open();
                SqlCommand lCmd = new SqlCommand(lSQL, lConnection);
                lReader = lCmd.ExecuteReader();
                // Only the first row is read, even if several rows are linked.
                if (lReader.Read())
                {

                    lVal = Utils.SQLGetId(lReader, 0);
                }
                lReader.Close();
                lConnection.Close();
            }
            catch (Exception lException)
            {

                lConnection.Close();
                throw new Exception("Could not check value", lException);
            }

            return lVal;
        }

        /// <summary>
        /// Returns the first uncancelled commission expense row of the reservation, or -1 when
        /// there is none. The -1 sentinel differs from the 0 that checkForCommission returns.
        /// </summary>
        public static int CheckCommission(int pResID)
        {
            int lVal = -1;
            SqlDataReader lReader;

            SqlConnection lConnection = Utils.newConnection();

            try
            {
                string lSQL = "SELECT TransactionID FROM SdTransactions WHERE ReservationID=" + pResID.ToString() +
                        " AND ExpenseTypeID=" + ((int)Enums.ExpenseTypes.Commission).ToString() + " AND Cancel_TransactionID IS NULL AND IsIncome=" + Utils.SQLBoolean(false);

                lConnection.Open();
                SqlCommand lCmd = new SqlCommand(lSQL, lConnection);
                lReader = lCmd.ExecuteReader();
                if (lReader.Read())
                {

                    lVal = Utils.SQLGetId(lReader, 0);
                }
                lReader.Close();
                lConnection.Close();
            }
            catch (Exception lException)
            {

                lConnection.Close();
                throw new Exception("Could not check value", lException);
            }

            return lVal;
        }

        /// <summary>
        /// Acts only for commission expense types; any other type returns before the database is
        /// touched.
        /// </summary>
        public static void ReverseCommPayment(int pActiveUserID, int pTransactionID, int pExpenseTypeID)
        {
            int lVal = -1;
            SqlDataReader lReader;

            SqlConnection lConnection = Utils.newConnection();
            if (pExpenseTypeID != (int)Enums.ExpenseTypes.Commission)
            {
                return;
            }
            try
            {

                // Looks for the first uncancelled row linked back to the given transaction through
                // Comm_TransactionID.
                string lSQL = "SELECT TransactionID FROM SdTransactions WHERE Comm_TransactionID=" + pTransactionID.ToString() + " AND Cancel_TransactionID IS NULL";

                lConnection.Open();
                SqlCommand lCmd = new SqlCommand(lSQL, lConnection);
                lReader = lCmd.ExecuteReader();
                if (lReader.Read())
                {

                    lVal = Utils.SQLGetId(lReader, 0);
                }
                lReader.Close();
                // The lookup connection is closed before the cancel, so CancelTransaction runs on
                // its own.
                lConnection.Close();

                if (lVal > 0)
                {
                    SdhTransaction lTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
                    if (lTransaction.Load(lVal))
                    {
                        lTransaction.CancelTransaction("Commission Updated", pActiveUserID);
                    }
                }
            }
            catch (Exception lException)
            {

                lConnection.Close();
                throw new Exception("Could not reverse commission paid", lException);
            }
        }

        /// <summary>
        /// Cancels the given transaction itself with the reason "Commission Updated". Nothing
        /// happens if it cannot be loaded.
        /// </summary>
        public static void ReverseComm(int pTranID, int pActiveUserID)
        {

            SdhTransaction lTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
            if (lTransaction.Load(pTranID))
            {

                lTransaction.CancelTransaction("Commission Updated", pActiveUserID);
            }
        }

        /// <summary>
        /// Reallocates a credit note in two saves. The loaded amount A is first saved negated as
        /// -A, with a credit-note comment naming the reservation and guest. If that save succeeds,
        /// both the original row and the saved row are marked credit-note-paid. The amount is then
        /// restored to A, dated to the arrival date, tied to the reservation's account or contact
        /// and saved again. Returns true only when the second save succeeds.
        /// </summary>
        static public bool AllocateCreditNoteToReservation(int pResID, int pTranID, int pActiveUserID, string pTerminalID)
        {

            SqlConnection lConnection = Utils.newConnection();
            SqlDataReader lReader = null;

            SdhTransaction lNewTran = null;

            if (lNewTran == null)
            {
                lNewTran = new SdhTransaction(Enums.TransactionTypes.Income);
            }

            // Returns false without saving anything when the load fails or pResID is not positive.
            if (lNewTran.Load(pTranID) && pResID > 0)
            {
                lNewTran.Amount = lNewTran.Amount * -1;
                // The original comment is kept so that the second save can restore it.
                var lOldComm = lNewTran.Comments;
                lNewTran.Comments = SdlCache.GetExpenseTypeDescription((int)Enums.ExpenseTypes.CreditNote) +
                    " - (" + pResID.ToString() + " - " + SdhReservation.GetGuestName(pResID) + ")";
                lNewTran.DateEffective = DateTime.Now;
                if (SaveReservationTransaction(ref lNewTran, pActiveUserID))
                {
                    UpdateCreditNotePaid(pTranID);
                    UpdateCreditNotePaid(lNewTran.TransactionID);

                    // Once opened, this connection is closed on every path.
                    string lSQL = "SELECT DateArrival, Agent_AccountID, ContactID, Conf_ReservationID, IsConfRoom " +
                        "FROM SdReservations WHERE ReservationID= " + pResID.ToString();
                    lConnection.Open();
                    try
                    {
                    SqlCommand lCmd = new SqlCommand(lSQL, lConnection);
                    lReader = lCmd.ExecuteReader();
                    if (lReader.Read())
                    {
                        // Negating again undoes the first negation, so the second save carries the
                        // original sign.
                        lNewTran.Amount = lNewTran.Amount * -1;
                        lNewTran.DateEffective = Utils.SQLGetDateTime(lReader, 0);
                        lNewTran.AccountID = Utils.SQLGetId(lReader, 1);
                        // The contact is used only when the reservation has no agent account.
                        if (lNewTran.AccountID <= 0)
                        {
                            lNewTran.ContactID = Utils.SQLGetId(lReader, 2);
                        }
                        lNewTran.OriginalAccountID = -1;
                        lNewTran.ReservationID = pResID;
                        lNewTran.ConfResID = Utils.SQLGetId(lReader, 3);
                        // For a conference room booking with a conference ID, the row is placed on
                        // the conference reservation instead.
                        if (lNewTran.ConfResID > 0 && Utils.SQLGetBoolean(lReader, 4))
                        {
                            lNewTran.ReservationID = lNewTran.ConfResID;
                        }
                        lNewTran.TerminalID = pTerminalID;
                        lNewTran.ExpenseTypeID = (int)Enums.ExpenseTypes.CreditNote;
                        lNewTran.Comments = lOldComm;
                        if (SaveReservationTransaction(ref  lNewTran, pActiveUserID))
                        {
                            return true;
                        }
                    }
                    }
                    finally
                    {
                        if (lReader != null)
                        {
                            lReader.Close();
                        }
                        lConnection.Close();
                    }
                }
            }
            // Also reached when the reservation row is missing or the second save fails; the first
            // save and both paid flags stay in place.
            return false;
        }

        /// <summary>
        /// The export date is passed as a typed DateTime parameter. The transaction ID is written
        /// into the statement text.
        /// </summary>
        static public void MarkExported(int pTranID, DateTime pExportDate)
        {
            SqlConnection lConnection = Utils.newConnection();

            try
            {

                string lSQL = "UPDATE SdTransactions SET ExportDate=@ExportDate WHERE TransactionID=" + pTranID.ToString();
                lConnection.Open();
                SqlCommand lCmd = new SqlCommand(lSQL, lConnection);
                lCmd.Parameters.Add("@ExportDate", SqlDbType.DateTime).Value = pExportDate;
                lCmd.ExecuteNonQuery();
                lConnection.Close();
            }
            catch (Exception lException)
            {

                lConnection.Close();
                throw new Exception("Error updating transaction as being exported", lException);
            }
        }

        /// <summary>
        /// Returns 0 when no linked non-income row exists, as checkForCommission does.
        /// </summary>
        public static int LoadCommTran(int pTransactionID)
        {
            return checkForCommission(pTransactionID);
        }

        /// <summary>
        /// Runs the cancellation steps in order: cancel the existing rows, then add both refunds,
        /// then add both cancellation fees. Any exception is logged and returns false, and steps
        /// finished before the failure are not undone here. The activity log entry is written only
        /// on success.
        /// </summary>
        public static bool ProcessCancellation(Structs.ProcessCancellationStruct pData)
        {

            try
            {
                // A conference master reservation, whose ID equals its conference ID, cancels the
                // whole conference's transactions.
                if (pData.Res.ConfResID > 0 && pData.Res.ReservationID == pData.Res.ConfResID)
                {
                    CancelConferenceTransactions(pData.Res.ConfResID, pData.ActiveUserID, true);
                }
                else
                {

                    // Cancellations of channel bookings, where ChannelID > 0, are attributed to
                    // the venue's interface user instead of the active user.
                    CancelAllTransactions(pData.Res.ReservationID, false, pData.CancelReason,
                                            pData.Res.ChannelID > 0 ? SdlCache.ActiveVenue.InterfaceUserID : pData.ActiveUserID, true);
                }
                // The conference ID is passed to the new rows only for conference reservations;
                // all other reservations get -1.
                int lConfResID = pData.Res.IsConference ? pData.Res.ConfResID : -1;
                if (pData.PayNow1)
                {

                    // The first refund uses account -1, while the second one goes to the agent's
                    // account.
                    createRefund(pData.Res.ReservationID, -1, pData.RefundAmmount1, pData.RefundTypeID1, pData.ActiveUserID, pData.TerminalID, lConfResID);
                }
                if (pData.PayNow2)
                {

                    createRefund(pData.Res.ReservationID, pData.Res.AgentID, pData.RefundAmmount2, pData.RefundTypeID2, pData.ActiveUserID, pData.TerminalID, lConfResID);
                }

                // Both fees are always requested, and a zero amount is skipped inside
                // CreateCancellationFee.
                CreateCancellationFee(pData.Res.ReservationID, -1, pData.CancellationFee1, pData.ActiveUserID, pData.TerminalID, lConfResID);
                CreateCancellationFee(pData.Res.ReservationID, pData.Res.AgentID, pData.CancellationFee2, pData.ActiveUserID, pData.TerminalID, lConfResID);
            }
            catch (Exception exc)
            {
                Utils.WriteLog("ProcessCancellation() failed " + exc, Utils.LogType.UserInterFace);
                return false;
            }

            SdlActivityLog.AddActivity("User cancelled reservation", Enums.ActivityCategory.Reservation, pData.Res.ReservationID, pData.ActiveUserID);
            return true;
        }

        /// <summary>
        /// A zero amount writes nothing, and the method returns true in every case without checking
        /// the save result.
        /// </summary>
        public static bool createRefund(int pResID, int pAccID, decimal pAmmount, int pRefundTypeID, int pActiveUserID, string pTerminalID, int pConfID)
        {

            if (pAmmount != 0)
            {

                SdhTransaction lTransaction = new SdhTransaction(Enums.TransactionTypes.Expense);
                lTransaction.Amount = pAmmount;
                lTransaction.AccountID = pAccID;
                lTransaction.OriginalAccountID = pAccID;
                lTransaction.ReservationID = pResID;
                lTransaction.ExpenseTypeID = pRefundTypeID;
                lTransaction.DateEffective = DateTime.Now;
                lTransaction.TerminalID = pTerminalID;
                // The comment has the form "refund type description - (reservation ID - guest
                // name)".
                lTransaction.Comments = SdlExpenseTypes.GetExpenseTypeDescription(pRefundTypeID) + " - ("
                                + pResID.ToString() + " - " + SdhReservation.GetGuestName(pResID) + ")";
                lTransaction.ConfResID = pConfID;
                // The save runs with the negative check on and is not a reversal, transfer or
                // refund save.
                lTransaction.SaveResTran(pActiveUserID, true);
            }
            return true;
        }

        /// <summary>
        /// Books a cancellation fee as an income row for the guest or the agent account. A zero
        /// amount writes nothing.
        /// </summary>
        public static void CreateCancellationFee(int pResID, int pAccID, decimal pAmmount, int pActiveUserID, string pTerminalID, int pConfID)
        {

            if (pAmmount != 0)
            {

                SdhTransaction lTransaction = new SdhTransaction(Enums.TransactionTypes.Income);
                lTransaction.Amount = pAmmount;
                lTransaction.AccountID = pAccID;
                lTransaction.OriginalAccountID = pAccID;
                lTransaction.ReservationID = pResID;
                lTransaction.ProductID = (int)Enums.ProductConsts.CancellationFee;
                lTransaction.TerminalID = pTerminalID;
                lTransaction.DateEffective = DateTime.Now;
                lTransaction.Comments = SdhProducts.GetProductDescription((int)Enums.ProductConsts.CancellationFee);
                lTransaction.ConfResID = pConfID;

                List<Structs.TaxInfo> lTaxInfos = SdhTaxes.GetTaxInfos(SdhProducts.GetProductTypeID(lTransaction.ProductID), pResID);
                if (lTaxInfos != null)
                {

                    // Only the first tax entry is applied, and only if it is active; any later
                    // entries are ignored.
                    for (int i = 0; i < lTaxInfos.Count; i++)
                    {

                        if (i == 0 && lTaxInfos[i].mIsActive)
                        {
                            lTransaction.Tax1ID = lTaxInfos[i].mTaxID;
                            bool IsLSUsed;
                            // The tax is worked out from the fee amount, product, rate name and
                            // effective date. The out flag sets IsLongStay.
                            lTransaction.Tax1 = CalcTax(lTransaction.Amount, lTaxInfos[i].mTaxID, lTransaction.ProductID, lTransaction.RateNameID, lTransaction.DateEffective, out IsLSUsed);
                            lTransaction.Tax1Perc = lTaxInfos[i].mPercentage;
                            lTransaction.IsLongStay = IsLSUsed;
                        }
                    }
                }

                lTransaction.SaveResTran(pActiveUserID, true);
            }
        }

        /// <summary>
        /// Changes the given transaction in place rather than copying it, so the caller's object
        /// becomes the gratuity row. It turns the object into a gratuity expense with TransactionID
        /// -1 and its levy, payment and product IDs reset to -1.
        /// </summary>
        public static bool AddGratuity(SdhTransaction pTran, decimal pAmount)
        {

            SdhTransaction lTransaction = pTran;
            lTransaction.TransactionType = Enums.TransactionTypes.Expense;
            lTransaction.Comments = SdlCache.GetExpenseTypeDescription((int)Enums.ExpenseTypes.Gratuity);
            lTransaction.TransactionID = -1;
            lTransaction.LevyID = lTransaction.PaymentTypeID = lTransaction.ProductID = -1;
            lTransaction.ExpenseTypeID = (int)Enums.ExpenseTypes.Gratuity;
            lTransaction.AmountInclLevies = 0;
            lTransaction.Amount = pAmount;
            lTransaction.Quantity = 1;
            lTransaction.DateEffective = DateTime.Now;

            // pTran and lTransaction are the same object, so the tip is credited to the
            // transaction's own user.
            lTransaction.Tip_UserID = pTran.UserID;
            lTransaction.IsPOSPrinted = true;

            // As with the cancellation fee, only the first active tax entry is used. It is
            // calculated for today's date with product -1.
            List<Structs.TaxInfo> lTaxInfos = SdlCache.GetExpenseTaxInfos((int)Enums.ExpenseTypes.Gratuity);
            if (lTaxInfos != null)
            {
                for (int i = 0; i < lTaxInfos.Count; i++)
                {
                    if (i == 0 && lTaxInfos[i].mIsActive)
                    {
                        lTransaction.Tax1ID = lTaxInfos[i].mTaxID;
                        bool IsLSUsed;
                        lTransaction.Tax1 = SdlCache.CalculateTax(out IsLSUsed, lTransaction.Amount, lTaxInfos[i].mTaxID, lTransaction.ProductID, DateTime.Now.Date, false, lTransaction.RateNameID);
                        lTransaction.Tax1Perc = lTaxInfos[i].mPercentage;
                        lTransaction.IsLongStay = IsLSUsed;
                    }
                }
            }

            // Saves under the transaction's own account, reservation, cash-sale flag and user.
            return lTransaction.SaveNew(lTransaction.AccountID, lTransaction.ReservationID, lTransaction.ProductID, lTransaction.PaymentTypeID, lTransaction.IsCashSale, lTransaction.UserID);
        }

        /// <summary>
        /// Returns true only for a positive ID with a linked non-income row. Cancelled commission
        /// rows also count, because checkForCommission does not filter them.
        /// </summary>
        public static bool CommissionOnTransaction(int pTransactionID)
        {
            if (pTransactionID <= 0)
            {
                return false;
            }
            if (checkForCommission(pTransactionID) <= 0)
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves using this object's own account, reservation, product and payment IDs, with every
        /// special-case flag off. Only the negative check can be changed.
        /// </summary>
        public bool SaveResTran(int pActiveUserID, bool pCheckNegative = true)
        {
            return doPrivateSave(mAccountID, mReservationID, mProductID, mPaymentTypeID, false, false, false, false, pActiveUserID, pCheckNegative);
        }

        /// <summary>
        /// Passes an explicit original reservation through Create, with the negative check left at
        /// its default.
        /// </summary>
        public bool SaveResTran(int pOriginalReserID, int pActiveUserID)
        {
            return Create(mAccountID, mReservationID, pOriginalReserID, mProductID, mPaymentTypeID, false, false, false, false, pActiveUserID);
        }

        /// <summary>
        /// Saves pTran, not this instance. When ESD is active and the saved row is a
        /// cancellation-fee expense with a credit note invoice, that invoice is printed to ESD on a
        /// background thread. The method returns true without waiting for the print.
        /// </summary>
        public bool SaveResTran(ref SdhTransaction pTran, int pActiveUserID)
        {
            if (pTran.SaveResTran(pActiveUserID))
            {

                // The ID is captured before the thread starts, so the print uses the ID of this
                // save.
                var lTransID = pTran.TransactionID;
                if (SdlCache.ActiveVenue.ESDActive && pTran.CreditNote_InvoiceID > 0 && pTran.ExpenseTypeID == (int)Enums.ExpenseTypes.CancellationFee)
                {
                    var lInv = new SdhInvoice(pTran.CreditNote_InvoiceID);

                    Thread lPrinterThread = new Thread(() =>
                   {
                       // As a background thread, the print does not keep the process alive.
                       Thread.CurrentThread.IsBackground = true;
                       Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                       lInv.PrintToESD(lTransID, pActiveUserID);
                   }
                   );
                    lPrinterThread.Start();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the save route from the payment device. A REPOS device saves directly. Other
        /// devices first run a sale through the socket connection whose DeviceID matches. With no
        /// device or payment type, the row is saved with an empty card reference. The same object
        /// is always returned, including when the terminal sale fails and nothing is saved.
        /// </summary>
        public static SdhTransaction SaveNewTransaction(SdhTransaction pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID)
        {

            try
            {
                if (pTran.PaymentDeviceID > 0 && pTran.PaymentTypeID > 0)
                {
                    if (SdlCache.GetPaymentDeviceType(pTran.PaymentDeviceID) == (int)Enums.PaymentDeviceTypes.REPOS)
                    {
                        pTran.SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
                    }
                    else
                    {
                        string lTTConnect = "";
                        if (SdlCache.SocketConnections != null && SdlCache.SocketConnections.Count > 0)
                        {

                            // Every connection in the list is checked; there is no early exit
                            // after a match.
                            for (int i = 0; i < SdlCache.SocketConnections.Count; i++)
                            {

                                if (SdlCache.SocketConnections[i].DeviceID == pTran.PaymentDeviceID)
                                {

                                    if (SdlCache.SocketConnections[i].Handler.Connected)
                                    {
                                        SuhPayBayInterface payBay = new SuhPayBayInterface(SdlCache.SocketConnections[i].Handler);
                                        decimal lTipAmount;
                                        decimal lCashOut;
                                        if (payBay.startTransaction(Enums.PayBayTransactionType.Sale, pTran, out lTTConnect, out lTipAmount, out lCashOut))
                                        {
                                            // The amount is replaced by the first amount the
                                            // terminal returns, and the card reference is set from
                                            // the terminal's reply.
                                            pTran.Amount = lTipAmount;
                                            pTran.CreditCardReference = lTTConnect;
                                            if (pTran.SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID))
                                            {
                                                if (lCashOut > 0)
                                                {
                                                    // AddGratuity rewrites pTran in place, so after a
                                                    // cash-out the returned object describes the
                                                    // gratuity, not the sale.
                                                    AddGratuity(pTran, lCashOut);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Utils.WriteLog("Trans Failed", Utils.LogType.Payment);
                                            // A failed sale is logged, and the socket is restarted
                                            // only if its handler has dropped.
                                            if (!payBay.Handler.Connected)
                                            {
                                                SdlCache.RestartSocketConection(SdlCache.SocketConnections[i]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Utils.WriteLog("Handler NOT Connected", Utils.LogType.Payment);
                                        SdlCache.RestartSocketConection(SdlCache.SocketConnections[i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            Utils.WriteLog("NO Socket Connections", Utils.LogType.Payment);
                        }
                    }
                }
                else
                {

                    pTran.CreditCardReference = String.Empty;
                    pTran.SaveNew(pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
                }
                return pTran;
            }
            catch (Exception exc)
            {

                // Any failure on these routes is rethrown wrapped, with the original exception
                // kept as the inner one.
                throw new Exception("Error saving transactions", exc);
            }
        }

        /// <summary>
        /// A plain new save with the given IDs: not a reversal, transfer or refund, and with the
        /// negative check on.
        /// </summary>
        public bool SaveNew(int pAccID, int pResID, int pProdID, int pPayID, bool isCashSale, int pActiveUserID)
        {
            return doPrivateSave(pAccID, pResID, pProdID, pPayID, isCashSale, false, false, false, pActiveUserID);
        }

        /// <summary>
        /// A row without a user is attributed to the interface user. The save keeps levies and
        /// turns the negative check off.
        /// </summary>
        public bool SaveCRSInterface(int pOriginalReserID)
        {

            if (mUserID <= 0)
            {
                mUserID = SdlCache.ActiveVenue.InterfaceUserID;
            }

            return saveTranQuote(false, DateTime.Now, mAccountID, mReservationID, pOriginalReserID,
                                mProductID, mPaymentTypeID, false, false, false, false, mUserID, false, false);
        }

        /// <summary>
        /// Uses no expense type (-1) and the interface user.
        /// </summary>
        public bool saveInterface(int pAccID, int pResID, int pProdID, int pPayID, bool isCashSale)
        {

            return saveInterface(pAccID, pResID, pProdID, -1, pPayID, isCashSale, SdlCache.ActiveVenue.InterfaceUserID);
        }

        /// <summary>
        /// The expense type is stored on the instance first, because saveTranQuote takes no expense
        /// parameter. The reservation ID also serves as the original reservation.
        /// </summary>
        public bool saveInterface(int pAccID, int pResID, int pProdID, int pExpID, int pPayID, bool isCashSale, int pUserID)
        {

            if (pUserID <= 0)
            {
                pUserID = SdlCache.ActiveVenue.InterfaceUserID;
            }

            mExpenseTypeID = pExpID;
            return saveTranQuote(false, DateTime.Now, pAccID, pResID, pResID, pProdID, pPayID, isCashSale, false, false, false, pUserID, false, true);
        }

        /// <summary>
        /// Same as SaveNew, but with the refund flag set.
        /// </summary>
        public bool SaveNewRefund(int pAccID, int pResID, int pProdID, int pPayID, bool isCashSale, int pActiveUserID)
        {
            return doPrivateSave(pAccID, pResID, pProdID, pPayID, isCashSale, false, false, true, pActiveUserID);
        }

        /// <summary>
        /// Credit note rows are saved with the reversal flag set.
        /// </summary>
        public bool SaveNewCreditNoteTransactions(int pAccID, int pResID, int pProdID, int pPayID, bool isCashSale, int pActiveUserID)
        {
            return doPrivateSave(pAccID, pResID, pProdID, pPayID, isCashSale, true, false, false, pActiveUserID);
        }

        /// <summary>
        /// The original reservation comes from mOriginalReservationID, not from a parameter.
        /// </summary>
        private bool doPrivateSave(int pAccntID, int pReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pActiveUserID, bool pCheckNegative = true)
        {
            return doSave(DateTime.Now, pAccntID, pReserID, mOriginalReservationID, pProductID, pPaymentID, isaCashSale, isaReversal, isaTransfer, isRefund, pActiveUserID, pCheckNegative);
        }

        /// <summary>
        /// Saves without levies, with the negative check on.
        /// </summary>
        public bool SaveExcludeLevy(int pAccntID, int pReserID, int pOriginalReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pActiveUserID)
        {
            return saveTranQuote(false, DateTime.Now, pAccntID, pReserID, pOriginalReserID, pProductID, pPaymentID, isaCashSale, isaReversal, isaTransfer, isRefund, pActiveUserID, true, true);
        }

        public bool Create(int pAccntID, int pReserID, int pOriginalReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pActiveUserID)
        {
            return doSave(DateTime.Now, pAccntID, pReserID, pOriginalReserID, pProductID, pPaymentID, isaCashSale, isaReversal, isaTransfer, isRefund, pActiveUserID);
        }

        /// <summary>
        /// Keeps the row's existing mDateCreated instead of the current time, with the negative
        /// check on and levy exclusion passed through.
        /// </summary>
        public bool CreateFromEdit(int pAccntID, int pReserID, int pOriginalReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pActiveUserID, bool pExcludeLevies)
        {
            return doSave(mDateCreated, pAccntID, pReserID, pOriginalReserID, pProductID, pPaymentID, isaCashSale, isaReversal, isaTransfer, isRefund, pActiveUserID, true, pExcludeLevies);
        }

        #region "INSERT NEW SAVES"

        /// <summary>
        /// The creation date comes from the caller, and the reservation ID also serves as the
        /// original reservation.
        /// </summary>
        public bool InsertNew(DateTime pDateCreated, int pAccID, int pResID, int pProdID, int pPayID, bool isCashSale, int pActiveUserID)
        {

            return doSave(pDateCreated, pAccID, pResID, pResID, pProdID, pPayID, isCashSale, false, false, false, pActiveUserID);
        }

        public bool InsertQuote(DateTime pDateCreated, int pAccID, int pResID, int pActiveUserID)
        {
            // Quote saves take product and payment from the instance, keep levies and check for
            // negatives.
            return saveTranQuote(true, pDateCreated, pAccID, pResID, mOriginalReservationID, mProductID, mPaymentTypeID, false, false, false, false, pActiveUserID, false, true);
        }

        public bool InsertQuote(DateTime pDateCreated, int pAccID, int pResID, int pOriginalReserID, int pActiveUserID)
        {

            return saveTranQuote(true, pDateCreated, pAccID, pResID, pOriginalReserID, mProductID, mPaymentTypeID, false, false, false, false, pActiveUserID, false, true);
        }

        /// <summary>
        /// This is the shared non-quote path. It reorders its arguments to fit saveTranQuote, which
        /// takes levy exclusion before the negative check.
        /// </summary>
        private bool doSave(DateTime pDateCreated, int pAccntID, int pReserID, int pOriginalReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pActiveUserID, bool pCheckNegative = true, bool pExcludeLevies = false)
        {
            return saveTranQuote(false, pDateCreated, pAccntID, pReserID, pOriginalReserID, pProductID, pPaymentID, isaCashSale, isaReversal, isaTransfer, isRefund, pActiveUserID, pExcludeLevies, pCheckNegative);
        }

        #endregion "INSERT NEW SAVES"

        /// <summary>
        /// Passes the quote flag through, keeps levies and leaves the negative check on.
        /// </summary>
        public bool SaveTipTran(bool pIsQuote, DateTime pDateCreated, int pAccntID, int pReserID, int pOriginalReserID, int pProductID, int pPaymentID, bool isaCashSale, bool isaReversal, bool isaTransfer, bool isRefund, int pUserID)
        {
            return saveTranQuote(pIsQuote, pDateCreated, pAccntID, pReserID, pOriginalReserID, pProductID, pPaymentID, isaCashSale, isaReversal, isaTransfer, isRefund, pUserID, false, true);
        }
    }
}
