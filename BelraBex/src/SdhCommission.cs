/*
 * Works out the commission expenses that reservations owe to an associated account (OtherAccID),
 * and keeps them in step with the database and with an in-memory transaction list.
 * CheckCommissionForReservation is the main path. It finds any existing commission in the list
 * with commissionTranExist, then recomputes the amount with SetCommissionValues, which sums
 * eligible transactions through getCommissionableAmount and applies either the account's
 * commission percentage or the reservation's online commission. It then updates, saves or cancels
 * the expense and writes the result back into the list. RemoveCommIfExist does the same for each
 * member of a conference, and GetCommissionTrans together with FixTax adds tax to taxed commission
 * expenses recorded without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using SBase;
using static BelraBex.Structs;

namespace BelraBex
{
    /// <summary>
    /// All members except the empty constructor are static. Shared state lives in SdlCache and the
    /// database.
    /// </summary>
    public class SdhCommission
    {
        public SdhCommission()
        {
        }

        /// <summary>
        /// Reloads the expense comm.mTransactionID, sets its tax from the first expense tax when
        /// that tax is active, adds the tax to the stored amount and saves the result with an edit
        /// note. Returns "Updated : " followed by the transaction comments and a newline. Returns
        /// an empty string when comm.mAmount is 0 or when no expense tax info exists. When the
        /// first tax info is inactive, the Tax1 already loaded on the transaction is still added.
        /// </summary>
        public static String FixTax(CommFixTax comm, int pActiveUserID)
        {
            String UpdatedTrans = "";

            if (comm.mAmount != 0)
            {
                SdhTransaction Trans = new SdhTransaction(Enums.TransactionTypes.Expense);
                Trans.Load(comm.mTransactionID);

                List<TaxInfo> ExpenseTaxInfos = SdhTaxes.GetExpenseTaxInfos((int)Enums.TransactionTypes.Expense);
                if (ExpenseTaxInfos != null)
                {
                    for (int Num = 0; Num < ExpenseTaxInfos.Count; Num++)
                    {
                        // Only index 0 can pass this test, so only the first expense tax is ever
                        // applied; later entries are skipped even when they are active.
                        if ((ExpenseTaxInfos[Num].mIsActive) && (Num == 0) && (ExpenseTaxInfos[Num].mIsActive))
                        {
                            Trans.Tax1ID = ExpenseTaxInfos[Num].mTaxID;
                            Trans.Tax1 = SdhTransaction.CalcTax(Trans.Amount, ExpenseTaxInfos[Num].mTaxID, Trans.RateNameID, out bool IsLongStay);
                            Trans.Tax1Perc = ExpenseTaxInfos[Num].mPercentage;
                            Trans.IsLongStay = IsLongStay;
                        }
                    }

                    // The saved amount includes the tax: if CalcTax returns -15 for an amount of
                    // -100, the saved amount is -115.
                    Trans.Amount = Trans.Amount + Trans.Tax1;
                    Trans.EditTransaction("Amount changed to " + Trans.Amount.ToString("0.00"), pActiveUserID);

                    UpdatedTrans = UpdatedTrans + "Updated : " + Trans.Comments + "\n";
                }
            }
            return UpdatedTrans;
        }

        /// <summary>
        /// Lists uncancelled commission and online commission expenses that have zero Tax1 and
        /// whose account is marked taxed; these are the candidates for FixTax. Returns null, not an
        /// empty list, when no row qualifies. Rows with a NULL amount are skipped.
        /// </summary>
        public static List<CommFixTax> GetCommissionTrans()
        {
            SqlDataReader Reader;
            List<CommFixTax> CommArr = null;

            CommFixTax CommNew;
            SqlConnection Conn = Utils.newConnection();
            try
            {
                // The accounts table name comes from SdlCache.GetSharedTableName and appears three
                // times. The expense type IDs and the boolean are formatted directly into the
                // query text.
                String SqlComm = "SELECT SdTransactions.TransactionID,SdTransactions.AccountID,SdTransactions.Comments,SdTransactions.Amount " +
                    "FROM SdTransactions INNER JOIN " + SdlCache.GetSharedTableName("SdAccounts") + " ON SdTransactions.AccountID=" + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID " +
                    "WHERE SdTransactions.Cancel_TransactionID IS NULL AND (Tax1=0) AND " + SdlCache.GetSharedTableName("SdAccounts") + ".Taxed=" + Utils.SQLBoolean(true) + " " +
                    "AND (SdTransactions.ExpenseTypeID=" + ((int)Enums.ExpenseType.Commission).ToString() + " " +
                    "OR SdTransactions.ExpenseTypeID=" + ((int)Enums.ExpenseType.Online_Commission).ToString() + ")";
                SqlCommand Cmd = new SqlCommand(SqlComm, Conn);

                Conn.Open();
                Reader = Cmd.ExecuteReader();
                while (Reader.Read())
                {
                    if (Reader.IsDBNull(3) == false)
                    {
                        CommNew = initFixTax();
                        CommNew.mTransactionID = Utils.SQLGetId(Reader, 0);
                        CommNew.mAccountID = Utils.SQLGetId(Reader, 1);
                        CommNew.mComments = Utils.SQLGetString(Reader, 2);
                        CommNew.mAmount = Reader.IsDBNull(3) ? 0 : Reader.GetDecimal(3);
                        // addComm creates the list on the first row, so CommArr stays null if the
                        // loop adds nothing.
                        addComm(CommNew, ref CommArr);
                    }

                }

                Reader.Close();
                Conn.Close();
            }
            catch (System.Exception e)
            {
                Conn.Close();
                throw new System.Exception("Could not get commission transaction IDs", e);
            }

            return CommArr;
        }

        /// <summary>
        /// Recomputes each non-conference member's commission for the conference reservation
        /// pConfResID, against the conference's transactions. A zero amount, or no associated
        /// account, cancels the member's uninvoiced commissions. A changed amount updates the
        /// existing commission, and a missing one is saved with ConfResID set. Returns the possibly
        /// updated list; it is null when the conference has no transactions or when cancelling
        /// emptied a one-item list.
        /// </summary>
        public static List<SdhTransaction> RemoveCommIfExist(int pConfResID, int pActiveUserID)
        {
            List<SdhTransaction> tranArray = SdhTransaction.GetConfTrans(pConfResID);
            if (tranArray != null)
            {
                List<SdhReservation> rmMembers = SdhReservation.GetConfResers(pConfResID, true);
                if (rmMembers != null && rmMembers.Count > 0)
                {
                    foreach (SdhReservation res in rmMembers)
                    {
                        if (res.IsConference) continue;

                        if (res.OtherAccID > 0)
                        {
                            SdhTransaction commTrans = new SdhTransaction(Enums.TransactionTypes.Expense);
                            commTrans.AccountID = res.OtherAccID;
                            // SetCommissionValues fills in the amount, tax and comments. The
                            // assignments after it point ReservationID at the conference, while
                            // OriginalReservationID keeps the member.
                            commTrans.TerminalID = SetCommissionValues(ref commTrans, res, tranArray);
                            commTrans.ExpenseTypeID = (int)Enums.ExpenseType.Commission;
                            commTrans.DateEffective = res.DateDeparture;
                            commTrans.OriginalReservationID = res.ReservationID;
                            commTrans.ReservationID = pConfResID;

                            if (commTrans.Amount == 0)
                            {
                                removeCommIfExist(ref tranArray, res.ReservationID, pActiveUserID);
                            }
                            else
                            {
                                // A result of 0 counts as no existing commission, so existing
                                // commissions that add up to exactly 0 lead to a new one being
                                // saved below.
                                decimal resTran = SdlCache.CommissionTranExist(ref commTrans, tranArray, res.ReservationID);
                                if (resTran != 0)
                                {
                                    // Both sides are rounded to two decimals through their text
                                    // form before the comparison: -12.341 and -12.344 both become
                                    // -12.34, so no update is made.
                                    if (decimal.Parse(commTrans.Amount.ToString("0.00")) != decimal.Parse(resTran.ToString("0.00")))
                                    {
                                        commTrans.UpdateCommissionAmount(pActiveUserID);

                                        if (tranArray != null)
                                        {
                                            // Replaces the first commission entry in the list,
                                            // whichever reservation it belongs to. If that first
                                            // entry is invoiced, the list is left as it was.
                                            for (int i = 0; i < tranArray.Count; i++)
                                            {
                                                if (tranArray[i].ExpenseTypeID == (int)Enums.ExpenseType.Commission)
                                                {
                                                    if (SdhTransaction.IsInvoiced(tranArray[i].TransactionID))
                                                        break;

                                                    tranArray[i] = commTrans;
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                }
                                else if (commTrans.Amount != 0)
                                {
                                    // After it is saved, the new expense is added to tranArray, so
                                    // members handled later in the loop see it in the list.
                                    commTrans.ConfResID = res.ConfResID;
                                    SdhTransaction.SaveReservationTransaction(ref commTrans, pActiveUserID);

                                    if (tranArray != null)
                                    {
                                        SdlCache.AddTranToTranArray(commTrans, ref tranArray);
                                    }
                                }
                            }
                        }
                        else
                        {
                            removeCommIfExist(ref tranArray, res.ReservationID, pActiveUserID);
                        }
                    }
                }
            }

            return tranArray;
        }

        /// <summary>
        /// Cancels the uninvoiced commission expenses that belong to pReservationID, then reloads
        /// the list. A list holding just that one commission has it cancelled the same way and is
        /// then set to null.
        /// </summary>
        private static void removeCommIfExist(ref List<SdhTransaction> tranArray, int pReservationID, int pActiveUserID)
        {
            string Comments = "Commission reversed due to change in account.";

            if (tranArray != null)
            {
                if (tranArray.Count == 1 && tranArray[0].ExpenseTypeID == (int)Enums.ExpenseType.Commission)
                {
                    // A transaction belongs to a reservation through OriginalReservationID when
                    // that value is positive, and otherwise through ReservationID. The same
                    // matching rule is used throughout this class.
                    if ((tranArray[0].OriginalReservationID > 0 && tranArray[0].OriginalReservationID == pReservationID)
                        || (tranArray[0].OriginalReservationID <= 0 && tranArray[0].ReservationID == pReservationID))
                    {
                        if (!tranArray[0].IsInvoiced())
                            tranArray[0].CancelTransaction(Comments, pActiveUserID);
                        // The list becomes null even when the commission was invoiced and
                        // therefore left uncancelled.
                        tranArray = null;
                    }
                }
                else
                {
                    for (int i = 0; i < tranArray.Count; i++)
                    {
                        if ((tranArray[i].OriginalReservationID > 0 && tranArray[i].OriginalReservationID == pReservationID)
                        || (tranArray[i].OriginalReservationID <= 0 && tranArray[i].ReservationID == pReservationID))
                        {
                            if (tranArray[i].ExpenseTypeID == (int)Enums.ExpenseType.Commission)
                            {
                                if (tranArray[i].IsInvoiced())
                                    continue;

                                tranArray[i].CancelTransaction(Comments, pActiveUserID);
                            }
                        }
                    }

                    // The list is refreshed even when nothing was cancelled.
                    SdhTransaction.RefreshTranArray(ref tranArray);
                }
            }
        }

        /// <summary>
        /// Cancels every uninvoiced commission expense of res in resTranArray. Only if at least one
        /// was cancelled does it reload the list from the database, by group folio or by
        /// reservation, as loadTranArray does. Invoiced commissions are kept, and a null list is
        /// left untouched.
        /// </summary>
        private static void removeCommIfExist(ref List<SdhTransaction> resTranArray, SdhReservation res, int pActiveUserID)
        {
            bool CommExists = false;
            string Comments = "Commission reversed due to change in account.";

            if (resTranArray != null)
            {
                for (int i = 0; i < resTranArray.Count; i++)
                {
                    if ((resTranArray[i].OriginalReservationID > 0 && resTranArray[i].OriginalReservationID == res.ReservationID)
                         || (resTranArray[i].OriginalReservationID <= 0 && resTranArray[i].ReservationID == res.ReservationID))
                    {
                        if (resTranArray[i].ExpenseTypeID == (int)Enums.ExpenseType.Commission)
                        {
                            //If invoiced - dont cancel it
                            if (resTranArray[i].IsInvoiced())
                                continue;

                            resTranArray[i].CancelTransaction(Comments, pActiveUserID);
                            CommExists = true;
                        }
                    }
                }
            }

            if (CommExists)
            {
                if (res.GroupReservationFolio > 0)
                {
                    resTranArray = SdhTransaction.GetResGroupTrans(res.GroupReservationFolio, true);
                }
                else
                {
                    resTranArray = SdhTransaction.GetResGroupTrans(res.ReservationID, false);
                }
            }
        }

        /// <summary>
        /// Loads the reservation and its transaction list, then runs the main check. The updated
        /// list is discarded afterwards, so only the database changes remain.
        /// </summary>
        public static void CheckCommissionForReservation(int pResID, int pActiveUserID)
        {
            SdhReservation Res = new SdhReservation(pResID);
            List<SdhTransaction> tranArray = loadTranArray(Res);

            CheckCommissionForReservation(ref tranArray, Res, pActiveUserID);
        }

        /// <summary>
        /// Leaves no-show reservations untouched. Cancels uninvoiced commissions when the
        /// reservation excludes commission or has no associated account, and otherwise recomputes
        /// the commission. An existing commission is left alone when recalculation is off, when it
        /// is marked paid or when it is on an invoice. Otherwise a zero result cancels it, a
        /// changed amount updates it and a missing one is saved. pTranArray is updated in place by
        /// replacing or adding the commission entry.
        /// </summary>
        public static void CheckCommissionForReservation(ref List<SdhTransaction> pTranArray, SdhReservation pRes, int pActiveUserID)
        {

            if (pRes.ReservationStatusID == (int)Enums.ReservationStatus.NoShow)
            {
                return;
            }

            if (pRes.ExcludeCommission)
            {
                removeCommIfExist(ref pTranArray, pRes, pActiveUserID);
                return;
            }

            if (pRes.OtherAccID > 0)
            {
                int Comm3Tran;
                SdhTransaction Comm3Trans = new SdhTransaction(Enums.TransactionTypes.Expense);
                // Comm3Tran receives the ID of the last matching commission, or -1 when there is
                // none. When a commission exists, Comm3Trans becomes that same list element, so
                // the changes below modify the list's object directly.
                decimal CommissionTran = commissionTranExist(pRes, out Comm3Tran, ref Comm3Trans, pTranArray);

                if (Comm3Tran > 0)
                {
                    if (pRes.CommissionRecalc == false)
                    {
                        return;
                    }

                    if (Comm3Trans.CommissionPaid == true)
                    {
                        return;
                    }

                    if (SdhTransaction.IsOnInvoice(Comm3Tran))
                    {
                        return;
                    }
                }
                else
                {
                    // When no commission exists yet, a reservation without a web reservation
                    // number has recalculation switched on and saved.
                    if (String.IsNullOrEmpty(pRes.WebResNumber) && pRes.CommissionRecalc == false)
                    {
                        pRes.CommissionRecalc = true;
                        SdhReservation.SetCommissionRecalc(pRes.ReservationID, pRes.CommissionRecalc);
                    }
                }

                /* If a reservation has CommissionRecalc set to False we should not create a commission transaction. 
                 * However in the case of webres, we have to be able to create a commission and set it to false.
                 * Since webbooking checks all aspects of a reservation and sets to false
                 * there is no way of knowing that data entry users wanted to recalculate it.
                 * However, if commission recalc cannot be set to true (by data entry users), wrong commissions will be added
                 * if not the right account.
                  */
                if (pRes.CommissionRecalc && SdlCache.ActiveVenue.FixCommission && !string.IsNullOrEmpty(pRes.WebResNumber))
                {
                    // This runs after the checks on an existing commission, so the commission is
                    // still computed on this call. Only later calls that find an existing
                    // commission stop at the CommissionRecalc check.
                    pRes.CommissionRecalc = false;
                    SdhReservation.SetCommissionRecalc(pRes.ReservationID, pRes.CommissionRecalc);
                }

                Comm3Trans.AccountID = pRes.OtherAccID;
                // Recomputes the amount, tax, comments, date and ReservationID on Comm3Trans. The
                // returned terminal ID comes from the commissionable transactions.
                Comm3Trans.TerminalID = SetCommissionValues(ref Comm3Trans, pRes, pTranArray);

                if (Comm3Trans.Amount == 0)
                {
                    removeCommIfExist(ref pTranArray, pRes, pActiveUserID);
                    return;
                }

                // Commissions are negative, so CommAmount is the positive size: an amount of -25
                // gives 25. Below it is only tested for being nonzero.
                decimal CommAmount = Comm3Trans.Amount * -1;
                Boolean IsComm = SdhAccountRates.GetCommDeducted(pRes.OtherAccID, pRes.RateNameID);
                if (pRes.OnlineDepositTotal != 0 && CommAmount != 0 && IsComm == true)
                {
                    // When an online deposit exists and the account has commission deducted, the
                    // expense is dated today instead of at the departure date set by
                    // SetCommissionValues.
                    Comm3Trans.DateEffective = DateTime.Now.Date;
                }

                // CommissionTran is the sum of all matching commissions, so two existing entries
                // of -10 and -5 are compared as -15 against the new amount.
                if (Comm3Tran > 0)
                {
                    // Amounts differ so update
                    if (decimal.Parse(Comm3Trans.Amount.ToString("0.00")) != decimal.Parse(CommissionTran.ToString("0.00")))
                    {
                        Comm3Trans.UpdateCommissionAmount(pActiveUserID);
                    }
                }
                else
                {
                    Comm3Trans.SaveResTran(pActiveUserID, true);
                }

                if (pRes.OnlineDepositTotal != 0 && CommAmount != 0 && IsComm == true)
                {
                    // Adds an Internet CC income equal to the online deposit, booked on the
                    // associated account and dated at departure. It is skipped when the list
                    // already holds one for this reservation and account. The new income is then
                    // added to the list, so a second call does not add it again.
                    if (InternetCCExist(pTranArray, pRes.ReservationID, pRes.OtherAccID) == false)
                    {
                        SdhTransaction CCTrans = new SdhTransaction(Enums.TransactionTypes.Income);
                        CCTrans.PaymentTypeID = (int)Enums.PaymentTypeConsts.InternetCC;
                        CCTrans.ReservationID = pRes.ReservationID;
                        CCTrans.AccountID = pRes.OtherAccID;
                        CCTrans.Comments = SdlPaymentTypes.GetPaymentTypeDescription(CCTrans.PaymentTypeID) + " on Folio: " + pRes.ReservationID.ToString();
                        CCTrans.Amount = pRes.OnlineDepositTotal;
                        CCTrans.DateEffective = pRes.DateDeparture;
                        CCTrans.UserID = pRes.UserID;
                        CCTrans.SaveResTran(pActiveUserID, false);
                        SdhTransaction.AddTranToTranArray(CCTrans, ref pTranArray);
                    }
                }

                if (pTranArray != null)
                {
                    if (Comm3Tran > 0)
                    {
                        // Replaces the first commission of this reservation with the updated
                        // object and returns. This match does not treat ChargeMaster specially,
                        // unlike commissionTranExist.
                        for (int Num = 0; Num < pTranArray.Count; Num++)
                        {
                            if (pTranArray[Num].ExpenseTypeID == (int)Enums.ExpenseType.Commission)
                            {
                                if ((pTranArray[Num].OriginalReservationID > 0 && pTranArray[Num].OriginalReservationID == pRes.ReservationID)
                                    || (pTranArray[Num].OriginalReservationID <= 0 && pTranArray[Num].ReservationID == pRes.ReservationID))
                                {
                                    pTranArray[Num] = Comm3Trans;
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        SdhTransaction.AddTranToTranArray(Comm3Trans, ref pTranArray);
                    }
                }
            }
            else
            {
                removeCommIfExist(ref pTranArray, pRes, pActiveUserID);
            }
        }

        /// <summary>
        /// Returns true when any transaction in the list is an Internet CC payment for the given
        /// reservation and account, and false for a null list.
        /// </summary>
        private static bool InternetCCExist(List<SdhTransaction> pTranArray, int pResID, int pAccID)
        {
            if (pTranArray != null)
            {
                for (int i = 0; i < pTranArray.Count; i++)
                {
                    if (pTranArray[i].PaymentTypeID == (int)Enums.PaymentTypeConsts.InternetCC
                        && pTranArray[i].ReservationID == pResID && pTranArray[i].AccountID == pAccID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the defaults: IDs of -1, empty comments and an amount of 0. CommFixTax is built
        /// without new, so C# requires every field to be assigned before the value is returned; any
        /// field added to the struct must be set here.
        /// </summary>
        private static CommFixTax initFixTax()
        {
            CommFixTax Comm;
            Comm.mTransactionID = -1;
            Comm.mAccountID = -1;
            Comm.mComments = "";
            Comm.mAmount = 0;

            return Comm;
        }

        /// <summary>
        /// Appends comm by copying the existing entries into a new list and replacing the caller's
        /// reference, so each call copies the whole list. A null list is created with comm as its
        /// only entry.
        /// </summary>
        private static void addComm(CommFixTax comm, ref List<CommFixTax> commArr)
        {
            List<CommFixTax> newCommArr = null;
            if (commArr == null)
            {
                commArr = new List<CommFixTax>();
                commArr.Add(comm);
            }
            else
            {
                newCommArr = new List<CommFixTax>();
                for (int i = 0; i < commArr.Count; i++)
                {
                    newCommArr.Add(commArr[i]);
                }
                newCommArr.Add(comm);
            }
            if (newCommArr != null) commArr = newCommArr;
        }

        /// <summary>
        /// Group members read the transactions of the whole group folio; other reservations read
        /// their own. The empty list created first is always replaced by the result of the call.
        /// </summary>
        private static List<SdhTransaction> loadTranArray(SdhReservation pRes)
        {
            List<SdhTransaction> tranArray = new List<SdhTransaction>();
            if (pRes.GroupReservationFolio > 0)
            {
                tranArray = SdhTransaction.GetResGroupTrans(pRes.GroupReservationFolio, true);
            }
            else
            {
                tranArray = SdhTransaction.GetResGroupTrans(pRes.ReservationID, false);
            }
            return tranArray;
        }

        /// <summary>
        /// Adds up the amounts of the reservation's commission expenses and returns the sum.
        /// transactionID and pTran are set to the last match; when there is none, transactionID is
        /// -1 and pTran is unchanged. For a charge-master member of a group, every commission in
        /// the list counts. Example: matches of -10 and then -5 return -15 with the second one's
        /// ID.
        /// </summary>
        public static decimal commissionTranExist(SdhReservation res, out int transactionID, ref SdhTransaction pTran, List<SdhTransaction> tranArray)
        {
            decimal tranAmount = 0;

            transactionID = -1;
            if (tranArray != null)
            {
                for (int i = 0; i < tranArray.Count; i++)
                {
                    if (tranArray[i].ExpenseTypeID == (int)Enums.ExpenseType.Commission)
                    {
                        if (res.ChargeMaster && res.GroupReservationFolio > 0)
                        {
                            pTran = tranArray[i];
                            tranAmount += tranArray[i].Amount;
                            transactionID = tranArray[i].TransactionID;
                        }
                        else if ((tranArray[i].OriginalReservationID > 0 && tranArray[i].OriginalReservationID == res.ReservationID)
                            || (tranArray[i].OriginalReservationID <= 0 && tranArray[i].ReservationID == res.ReservationID))
                        {
                            pTran = tranArray[i];
                            tranAmount += tranArray[i].Amount;
                            transactionID = tranArray[i].TransactionID;
                        }
                    }
                }
            }

            return tranAmount;
        }

        /// <summary>
        /// Returns the computed commission amount, negative or 0, without saving anything. A
        /// positive pQuoteID uses that quote's transactions; otherwise the reservation's own list
        /// is loaded.
        /// </summary>
        public static decimal SetCommissionValues(int pQuoteID, SdhReservation pRes)
        {
            SdhTransaction CommTrans = new SdhTransaction(Enums.TransactionTypes.Income);

            SdhReservation Res = pRes;
            List<SdhTransaction> TranArray = null;


            if (pQuoteID > 0)
            {
                // AccountID is set only on the quote path. SetCommissionValues takes the account
                // from pRes.OtherAccID either way.
                CommTrans.AccountID = Res.OtherAccID;
                TranArray = SdhTransaction.GetQuoteTransactions(pQuoteID);
            }
            else
            {
                TranArray = loadTranArray(Res);
            }
            SetCommissionValues(ref CommTrans, Res, TranArray);

            if (CommTrans.Amount != 0)
                return CommTrans.Amount;
            else
                return 0;
        }

        /// <summary>
        /// Resets pTran's amount and tax. When the reservation has an associated account, sets the
        /// amount to minus the commission, day by day when ReservationRates exist and in one step
        /// otherwise, and adds tax where it applies. Always sets the date, comments, ReservationID
        /// and expense type. Returns a terminal ID taken from the commissionable transactions,
        /// which is empty when there are none.
        /// </summary>
        public static String SetCommissionValues(ref SdhTransaction pTran, SdhReservation pRes, List<SdhTransaction> pTranArray)
        {
            decimal ComAmount = 0;
            string TerminalID = "";

            SdlExpenseType ExpType = SdlExpenseTypes.GetExpenseType((int)Enums.ExpenseType.Commission);

            pTran.Amount = 0;
            pTran.Tax1 = 0;
            pTran.Tax1ID = -1; //-1 = no taxes setup for this transaction
            pTran.Tax1Perc = 0;

            if (pRes.OtherAccID > 0)
            {
                bool IsTaxTran = SdlAccount.IsTaxable(pRes.OtherAccID);
                double dRate = 0;

                if (pRes.ReservationRates != null && pRes.ReservationRates.Count > 0)
                {
                    List<SdhTransaction> rateTranArray = null;
                    foreach (ReservationRates dayRate in pRes.ReservationRates)
                    {
                        // A nonzero OnlineCommissionAmount takes the place of the percentage:
                        // dRate stays 0 and the online amount is used instead.
                        if (SdlCache.IsZero(pRes.OnlineCommissionAmount))
                        {
                            dRate = SdhAccountRates.GetCommPercentage(pRes.OtherAccID, dayRate.RateNameID);
                        }

                        if (pTranArray != null && pTranArray.Count > 0)
                        {
                            // Each day's rate applies only to transactions effective on that date;
                            // days with no transactions add nothing.
                            rateTranArray = pTranArray.Where(T => T.DateEffective.Date == dayRate.Date).ToList();
                            if (rateTranArray.Count > 0)
                            {
                                ComAmount = getCommissionableAmount(rateTranArray, pRes, IsTaxTran, out TerminalID);

                                if (dRate > 0 || pRes.OnlineCommissionAmount > 0)
                                {
                                    if (pRes.OnlineCommissionAmount > 0)
                                    {
                                        // The online amount is added once for each day that has
                                        // transactions, so 20 over three such days gives -60.
                                        pTran.Amount += pRes.OnlineCommissionAmount * -1;
                                    }
                                    else
                                    {
                                        // The percentage is applied to the day's amount, computed
                                        // in float and converted back to decimal: 250 at a rate of
                                        // 10 adds -25. TerminalID ends up holding the value found
                                        // for the last day processed.
                                        pTran.Amount += ((decimal)((float)ComAmount * dRate / 100)) * -1;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without daily rates, the whole list is taken at the reservation's own rate
                    // name, and the amount is assigned rather than added to.
                    ComAmount = getCommissionableAmount(pTranArray, pRes, IsTaxTran, out TerminalID);

                    if (SdlCache.IsZero(pRes.OnlineCommissionAmount))
                    {
                        dRate = SdhAccountRates.GetCommPercentage(pRes.OtherAccID, pRes.RateNameID);
                    }

                    if (dRate > 0 || pRes.OnlineCommissionAmount > 0)
                    {
                        if (pRes.OnlineCommissionAmount > 0)
                        {
                            pTran.Amount = pRes.OnlineCommissionAmount * -1;
                        }
                        else
                        {
                            pTran.Amount = ((decimal)((float)ComAmount * dRate / 100)) * -1;
                        }
                    }
                }

                if (pTran.Amount != 0)
                {
                    // Tax applies only when both the account and the commission expense type are
                    // taxable, and then only from the first expense tax when it is active.
                    if ((IsTaxTran) && (ExpType.IsTaxable))
                    {
                        List<TaxInfo> ExpenseTaxInfos = SdhTaxes.GetExpenseTaxInfos((int)Enums.TransactionTypes.Expense);
                        if (ExpenseTaxInfos != null)
                        {
                            for (int Num = 0; Num < ExpenseTaxInfos.Count; Num++)
                            {
                                if ((ExpenseTaxInfos[Num].mIsActive) && (Num == 0))
                                {
                                    pTran.Tax1ID = ExpenseTaxInfos[Num].mTaxID;
                                    pTran.Tax1 = SdhTransaction.CalcTax(pTran.Amount, ExpenseTaxInfos[Num].mTaxID, pTran.RateNameID, out bool IsLongStay);
                                    pTran.Tax1Perc = ExpenseTaxInfos[Num].mPercentage;
                                    pTran.IsLongStay = IsLongStay;
                                }
                            }
                        }
                    }
                }
            }
            pTran.DateEffective = pRes.DateDeparture;
            pTran.Comments = ExpType.Description + " on Folio: " + pRes.ReservationID.ToString();
            // A charge-master group member books the commission on the group folio rather than on
            // its own reservation.
            if (pRes.ChargeMaster && pRes.GroupReservationFolio > 0)
            {
                pTran.ReservationID = pRes.GroupReservationFolio;
            }
            else
            {
                pTran.ReservationID = pRes.ReservationID;
            }
            pTran.ExpenseTypeID = (int)Enums.ExpenseType.Commission;

            return TerminalID;
        }

        /// <summary>
        /// Adds up the amounts of the reservation's commissionable transactions. These are
        /// accommodation products, levies whose rate type carries commission for the reservation's
        /// rate and, when the venue does not limit commission to accommodation, the product or levy
        /// lines of the reservation's package rate. Returns 0 for a null list. pTerminalID gets the
        /// terminal of the first included transaction.
        /// </summary>
        private static decimal getCommissionableAmount(List<SdhTransaction> pTranArray, SdhReservation pRes, bool pIsTaxable, out String pTerminalID)
        {
            decimal ComAmount = 0;
            decimal TaxAmount = 0;
            pTerminalID = "";
            List<int> LevylIDArr = new List<int>(); ;
            if (pTranArray != null)
            {

                List<RateLevyInfo> rlis = SdhLevies.GetLevies(pRes.RateNameID);

                if (rlis != null)
                {
                    foreach (RateLevyInfo rli in rlis)
                    {
                        // Collects each levy ID once, keeping only levies charged with a
                        // commission rate type.
                        if (LevylIDArr.Contains(rli.mLevyInfo.mLevyID)) continue;

                        if (rli.mLevyRateType == (int)Enums.LevyRateTypes.RateValueCommission
                            || rli.mLevyRateType == (int)Enums.LevyRateTypes.CustomRateCommission)
                        {
                            LevylIDArr.Add(rli.mLevyInfo.mLevyID);
                        }
                    }
                }

                for (int i = 0; i < pTranArray.Count; i++)
                {
                    // Conference reservations take every transaction in the list, as do
                    // charge-master group members that are neither a conference room nor linked to
                    // a conference. Other reservations take only their own transactions, by the
                    // usual reservation match.
                    if (pRes.IsConference || (pRes.ChargeMaster && pRes.GroupReservationFolio > 0 && !pRes.IsConfRoom && pRes.ConfResID <= 0)
                        || ((pTranArray[i].OriginalReservationID > 0 && pTranArray[i].OriginalReservationID == pRes.ReservationID)
                        || (pTranArray[i].OriginalReservationID <= 0 && pTranArray[i].ReservationID == pRes.ReservationID)))
                    {
                        if ((pTranArray[i].ProductID > 0 && !SdhProducts.IsNonAccommodation(pTranArray[i].ProductID))
                                    || (pTranArray[i].LevyID >= 0 && LevylIDArr.Contains(pTranArray[i].LevyID)))
                        {
                            if (String.IsNullOrEmpty(pTerminalID))
                            {
                                pTerminalID = pTranArray[i].TerminalID;
                            }
                            ComAmount += pTranArray[i].Amount;
                            TaxAmount += pTranArray[i].Tax1;
                        }
                        else if (SdlCache.ActiveVenue.CommOnAccomOnly == false)
                        {
                            if (pTranArray[i].PackageID == pRes.RateNameID)
                            {
                                if (SdhRateNames.IsPackage(pRes.RateNameID, pRes.CustomRateID))
                                {
                                    if (pTranArray[i].ProductID > 0 || pTranArray[i].LevyID > 0)
                                    {
                                        if (String.IsNullOrEmpty(pTerminalID))
                                        {
                                            pTerminalID = pTranArray[i].TerminalID;
                                        }
                                        ComAmount += pTranArray[i].Amount;
                                        TaxAmount += pTranArray[i].Tax1;
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // For a non-taxable account the summed Tax1 is subtracted: 200 with 26 of tax gives
            // 174, while a taxable account keeps 200.
            if (pIsTaxable == false)
            {
                ComAmount -= TaxAmount;
            }

            return ComAmount;
        }
    }
}
