/*
 * Reverses, re-dates and reassigns the charges and payments recorded against reservations, and
 * returns stock when a sold product is reversed. The CheckTransactionDates and ReverseAccom
 * overloads first pick a transaction list: a conference group, a group folio or a single
 * reservation. They then walk that list and call CancelTransaction, EditTransaction or
 * UpdateAccountID on each row that qualifies. cancelTransaction is the hub and refuses invoiced
 * rows: it cancels the tips and levies raised from a row, marks the row cancelled in
 * SdTransactions, follows its commission, change-facility and recipe-credit links, refreshes
 * balances and re-enters cost price into goods-received stock. UpdateID and updateLevySourceTrans
 * rewrite a row's product, payment type or folio and keep the names of linked levies in step.
 */
namespace BelraBex
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    public partial class SdhTransaction
    {
        #region Methods

        /// <summary>
        /// Re-points a reservation's transactions from one billing party to another. Levy rows are
        /// skipped. For every other row the rate name comes from the row itself on conference
        /// bookings and from the reservation otherwise. Commission rows move to the reservation's
        /// OtherAccID when they are not already on it. Other rows move only if they sit on
        /// pOldAccountID or, when there is no old account, on the reservation's contact. Invoiced
        /// rows stay as they are. Returns false only for a null list; every other run returns true.
        /// </summary>
        private static bool changeTransResponsable(int pOldAccountID, int pNewAccountID, SdhReservation pReser, List<SdhTransaction> pTransList, int pActiveUserID)
        {
            int mRateNameID = -1;
            //first check if we got s transaction list
            if (pTransList == null)
            {
                return false;
            }
            else
            {
                //skip levies
                for (int i = 0; i < pTransList.Count; i++)
                {
                    if (pTransList[i].LevyID <= 0)
                    {
                        if (pReser.IsConference)
                        {
                            mRateNameID = pTransList[i].mRateNameID;
                        }
                        else
                        {
                            mRateNameID = pReser.RateNameID;
                        }

                        // When moving from contact billing (old id <= 0) to an account,
                        // non-accommodation extras stay with the guest unless the rate is a
                        // package, in which case they move with the room charges.
                        if (pOldAccountID <= 0 && pNewAccountID > 0)
                        {
                            //only change accommodation types
                            if (SdhProducts.IsNonAccommodation(pTransList[i].ProductID) && !SdhRateNames.IsPackage(mRateNameID))
                            {
                                continue;
                            }
                        }
                        // Commission rows are handled only by this branch, so the old-account
                        // match below never applies to them, even when their AccountID equals
                        // pOldAccountID.
                        if (pTransList[i].ExpenseTypeID == Enums.ExpenseTypes.Commission)
                        {
                            //if this is the account we are switching off do not change it
                            {
                                // Nothing happens when the reservation has no other account
                                // (OtherAccID <= 0) or when the row already points at it.
                                if (pReser.OtherAccID > 0 && pTransList[i].AccountID != pReser.OtherAccID)
                                {
                                    if (!IsInvoiced(pTransList[i].TransactionID))
                                    {
                                        //need to update this one and the locator id
                                        pTransList[i].ContactID = -1;
                                        pTransList[i].AccountID = pReser.OtherAccID;
                                        pTransList[i].UpdateAccountID(pReser.OtherAccID, pActiveUserID);
                                    }
                                }
                            }
                        }
                        else if ((pOldAccountID > 0 && pTransList[i].AccountID == pOldAccountID) || (pOldAccountID <= 0 && pTransList[i].ContactID == pReser.ContactID))
                        {
                            if (!IsInvoiced(pTransList[i].TransactionID))
                            {
                                //need to update this one and the locator id if any
                                if (pNewAccountID <= 0) 
                                {
                                    pTransList[i].ContactID = pReser.ContactID;
                                }
                                else
                                {
                                    pTransList[i].ContactID = -1;
                                }

                                pTransList[i].AccountID = pNewAccountID;
                                // The in-memory fields are set before UpdateAccountID is called,
                                // so callers holding the list see the new values.
                                pTransList[i].UpdateAccountID(pNewAccountID, pActiveUserID);
                            }
                        }
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Discards the messages about extras that could not be moved.
        /// </summary>
        public static bool CheckTransactionDates(SdhReservation pReser, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            List<string> myMessages;
            return CheckTransactionDates(pReser, out myMessages, pActiveUserID, pOriginalDateArrival);
        }

        /// <summary>
        /// Picks the transaction set to check. It uses the conference group when ConfResID is set,
        /// the group folio's transactions when GroupReservationFolio is set and ChargeMaster is
        /// true, and otherwise the reservation's own group.
        /// </summary>
        public static bool CheckTransactionDates(SdhReservation pReser, out List<string> pMessages, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            // The out parameter must be assigned before the call; the inner overload always
            // replaces it with a new list, so callers never receive null.
            pMessages = null;
            List<SdhTransaction> myTranList;
            if (pReser.ConfResID > 0)
            {
                myTranList = GetResGroupTrans(pReser.ConfResID);
            }
            else if (pReser.GroupReservationFolio > 0 && pReser.ChargeMaster == true)
            {
                myTranList = SdhTransaction.GetResGroupTrans(pReser.GroupReservationFolio, true);
            }
            else
            {
                myTranList = GetResGroupTrans(pReser.ReservationID);
            }
            return CheckTransactionDates(pReser.ReservationID, pReser.Is24Hours, pReser.IsConfRoom, pReser.IsConference, pReser.DateArrival, pReser.DateDeparture, myTranList, out pMessages, pActiveUserID, pOriginalDateArrival);
        }

        /// <summary>
        /// Checks a list the caller supplies instead of loading one; the messages are discarded.
        /// </summary>
        public static bool CheckTransactionDates(SdhReservation pReser, List<SdhTransaction> pTransList, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            List<string> myMessages;
            return CheckTransactionDates(pReser.ReservationID, pReser.Is24Hours, pReser.IsConfRoom, pReser.IsConference, pReser.DateArrival, pReser.DateDeparture, pTransList, out myMessages, pActiveUserID, pOriginalDateArrival);
        }

        /// <summary>
        /// Brings a reservation's open transactions back inside new stay dates. Only rows that are
        /// not cancelled, not invoiced and belong to pReservationID are touched. Out-of-range
        /// expenses and payments are moved to the arrival date, and commission to the departure
        /// date. Accommodation and package rows outside the stay are cancelled, package meal items
        /// swap between arrival and departure, and stand-alone extras are shifted by the change in
        /// arrival. Returns false only for a null list.
        /// </summary>
        public static bool CheckTransactionDates(int pReservationID, bool pIs24Hours, bool pIsConfRoom, bool pIsConference, DateTime pDateArrival, DateTime pDateDeparture, List<SdhTransaction> pTransList, out List<string> pMessages, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            string eMessage = "The dates for this reservation were changed.";
            pMessages = new List<string>();
            // Collects the Comments of extras whose shifted date would still land after departure,
            // separated by commas, for the single message at the end.
            System.Text.StringBuilder myNFixSB = new StringBuilder();
            if (pTransList == null)
            {
                return false;
            }
            else
            {
                bool mThisRes = false;
                foreach (SdhTransaction tListTran in pTransList)
                {
                    // Rows that are already cancelled (positive CancelTransactionID) are skipped.
                    if (tListTran.CancelTransactionID <= 0)
                    {
                        mThisRes = false;
                        // A transferred row is judged by the reservation it came from
                        // (OriginalReservationID), not by the folio it sits on now.
                        if (tListTran.OriginalReservationID <= 0)
                        {
                            //this transaction belongs to the current reservation (Untransfered transaction)
                            if (tListTran.ReservationID == pReservationID)
                            {
                                mThisRes = true;
                            }
                        }
                        else
                        {
                            //this transaction belongs to the current reservation - Transfered transactions
                            if (tListTran.OriginalReservationID == pReservationID)
                            {
                                mThisRes = true;
                            }
                        }

                        if (mThisRes)
                        {
                            // Invoiced rows are never re-dated or cancelled. In the test below, &&
                            // binds tighter than ||, so a row qualifies either as a positive
                            // expense type other than gratuity, discount or a refund, or as any
                            // payment.
                            if (tListTran.IsInvoiced() == false)
                            {
                                //expense and payment transactions
                                if (tListTran.ExpenseTypeID > 0 && tListTran.ExpenseTypeID != Enums.ExpenseTypes.Gratuity && tListTran.ExpenseTypeID != Enums.ExpenseTypes.Discount && !SdlCache.IsRefund(tListTran.ExpenseTypeID) || tListTran.PaymentTypeID > 0)
                                {
                                    //check to see if it is not wihtin the dates
                                    if (tListTran.DateEffective < pDateArrival || tListTran.DateEffective > pDateDeparture)
                                    {
                                        //change the dates
                                        if (tListTran.ExpenseTypeID == Enums.ExpenseTypes.Commission)
                                        {
                                            // Out-of-range commission is pinned to the departure
                                            // date and every other qualifying row to the arrival
                                            // date. For example, with a stay of 10–12 Mar, a
                                            // payment dated 8 Mar moves to 10 Mar. A row dated
                                            // exactly at departure is kept because the test uses >
                                            // rather than >=.
                                            tListTran.DateEffective = pDateDeparture;
                                        }
                                        else
                                        {
                                            tListTran.DateEffective = pDateArrival;
                                        }
                                        // EditTransaction is called after the new date has been
                                        // set on the object, with the shared reason text.
                                        tListTran.EditTransaction(eMessage, pActiveUserID);
                                    }
                                }
                                else if (tListTran.PackageID > 0 || (tListTran.ProductID > 0 && !SdhProducts.IsNonAccommodation(tListTran.ProductID)))
                                {
                                    //accommodation and packages
                                    if (!pIs24Hours || pIsConfRoom || pIsConference)
                                    {
                                        //short stay, conference room or conference
                                        //if the "tran" is not within the dates then cancel it
                                        if (tListTran.DateEffective.Date < pDateArrival.Date || tListTran.DateEffective.Date > pDateDeparture)
                                        {
                                            // For short-stay, conference-room and conference
                                            // bookings, a row is cancelled when its calendar day
                                            // is before the arrival day or when it is later than
                                            // the full departure date-time. For example, with
                                            // arrival 10 Mar 08:00 and departure 10 Mar 17:00, a
                                            // row dated 10 Mar 00:00 is kept and one dated 11 Mar
                                            // is cancelled.
                                            tListTran.CancelTransaction(eMessage, pActiveUserID);
                                        }
                                    }
                                    else
                                    {
                                        //regular reservations
                                        //check to see if we got a package
                                        if (tListTran.PackageID > 0)
                                        {
                                            //check to see if it is a charge on arrival
                                            if (tListTran.ProductID > 0 && SdhProducts.IsNonAccommodation(tListTran.ProductID))
                                            {
                                                // On a regular stay, package meal items move by meal
                                                // category. Charge-on-arrival items found on the
                                                // departure day go to arrival. Other items found on
                                                // the arrival day go to departure. Rows already on
                                                // the right day are left alone, and continue skips
                                                // the checks below for them. Rows on any other day
                                                // fall through to the levy and range checks.
                                                if (SdhProducts.IsChargedOnArrival(tListTran.ProductID))
                                                {
                                                    if (tListTran.DateEffective.Date == pDateDeparture.Date)
                                                    {
                                                        //change the effective date to the new arrival date
                                                        tListTran.DateEffective = pDateArrival;

                                                        //now if a product or package transaction already exists on the new 
                                                        //effective date then just cancel it off the departure date
                                                        if (tListTran.PackageTranExist(tListTran.ProductID, tListTran.ReservationID, tListTran.DateEffective, false, tListTran.OriginalReservationID, tListTran.PackageID))
                                                        {
                                                            // PackageTranExist is asked about the new arrival
                                                            // date. When a matching package row already exists
                                                            // there, this row is cancelled instead of saved, so
                                                            // the item is not charged twice. The cancel UPDATE
                                                            // does not write the date change made on this
                                                            // object.
                                                            tListTran.CancelTransaction(eMessage, pActiveUserID);
                                                        }
                                                        else
                                                        {
                                                            tListTran.EditTransaction("System reversed off departure date and recharged to arrival date, products meal category is charge on arrival", pActiveUserID);
                                                        }
                                                        continue;
                                                    }
                                                    else if (tListTran.DateEffective.Date == pDateArrival.Date)
                                                    {
                                                        //do nothing because it was already recharged
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    //change date to the departure date
                                                    if (tListTran.DateEffective.Date == pDateArrival.Date)
                                                    {
                                                        //change the effective date to the departure date
                                                        tListTran.DateEffective = pDateDeparture;

                                                        //now if a product transaction already exists on the new effective date 
                                                        //then just cancel it off the arrival date (which is the original recharge)
                                                        if (tListTran.PackageTranExist(tListTran.ProductID, tListTran.ReservationID, tListTran.DateEffective, false, tListTran.OriginalReservationID, tListTran.PackageID))
                                                        {
                                                            // This mirrors the arrival case: when a matching row
                                                            // already sits on the departure date, the
                                                            // arrival-day copy is cancelled rather than moved.
                                                            tListTran.CancelTransaction(eMessage, pActiveUserID);
                                                        }
                                                        else
                                                        {
                                                            tListTran.EditTransaction("System reversed off arrival date and recharged to departure date, products meal category is charge on departure.", pActiveUserID);
                                                        }
                                                        continue;
                                                    }
                                                    else if (tListTran.DateEffective.Date == pDateDeparture.Date)
                                                    {
                                                        //do nothing because it was already recharged
                                                        continue;
                                                    }
                                                }
                                            }

                                            //levies
                                            if ((tListTran.LevyID > 0 && tListTran.DateEffective.Date == pDateDeparture.Date))
                                            {
                                                //check to see if levies product is not menu chargeable
                                                int mProductID = SdhTransaction.GetProductID(tListTran.LevySource_TransactionID);
                                                // A departure-day levy stays when its source
                                                // transaction's product is a charge-on-departure
                                                // extra, matching how that source is handled above.
                                                // GetProductID finds the product through
                                                // LevySource_TransactionID.
                                                if (mProductID > 0 && SdhProducts.IsNonAccommodation(mProductID) && !SdhProducts.IsChargedOnArrival(mProductID))
                                                {
                                                    continue;
                                                }
                                            }
                                        }

                                        //accommodation and packages this includes meal charges
                                        //if the "tran" is not within the dates then cancel it
                                        //New WE use an effective departure date(12:00) which we will not recharge or cancel
                                        if (tListTran.DateEffective < pDateArrival || tListTran.DateEffective >= pDateDeparture)
                                        {
                                            // Regular stays use a half-open range: a row at the
                                            // arrival moment is kept and a row at or after the
                                            // departure moment is cancelled. For example, with
                                            // arrival 10 Mar 14:00 and departure 12 Mar 10:00,
                                            // rows dated 10 and 11 Mar at 14:00 are kept and a row
                                            // dated 12 Mar 14:00 is cancelled.
                                            tListTran.CancelTransaction(eMessage, pActiveUserID);
                                        }
                                    }
                                }
                                else if (tListTran.PackageID <= 0 && tListTran.ProductID > 0 && SdhProducts.IsNonAccommodation(tListTran.ProductID) && pDateArrival != pOriginalDateArrival)
                                {
                                    //the above condition should only apply to extras and levies not linked to meal packages because they are linked with accommodation/packages
                                    //non accommodation other than meal packages
                                    //if the "tran" is not within the dates then cancel it
                                    if (tListTran.DateEffective < pDateArrival || tListTran.DateEffective > pDateDeparture)
                                    {
                                        //offset these items relatively, i.e. when the dates change to another year
                                        DateTime mNewDate = pDateArrival.AddDays((tListTran.DateEffective - pOriginalDateArrival).Days);
                                        // Extras keep their whole-day offset from the old arrival,
                                        // and this branch runs only when the arrival changed. For
                                        // example, old arrival 1 Mar 12:00, row 3 Mar 18:00 and
                                        // new arrival 1 Jun 14:00 give an offset of 2 days, so the
                                        // row moves to 3 Jun 14:00. TimeSpan.Days truncates toward
                                        // zero, and the time of day comes from the new arrival.
                                        if (mNewDate.Date <= pDateDeparture.Date)
                                        {
                                            tListTran.DateEffective = mNewDate;
                                            tListTran.EditTransaction(eMessage, pActiveUserID);
                                        }
                                        else
                                        {
                                            // Extras that would land after the departure day keep
                                            // their date and are only named in the returned
                                            // message.
                                            myNFixSB.Append(tListTran.Comments);
                                            if (tListTran.TransactionID != pTransList[pTransList.Count - 1].TransactionID)
                                            {
                                                myNFixSB.Append(",");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // At most one message is produced, and it lists every extra that could not be
                // moved.
                if (!String.IsNullOrEmpty(myNFixSB.ToString()))
                {
                    pMessages.Add("Extra products " + myNFixSB.ToString() + " effective dates falls outside the reservations dates. Please correct!");
                }
            }
            return true;
        }

        /// <summary>
        /// Reverses accommodation for the reservation's usual transaction group, without forcing a
        /// single reservation, and discards the messages.
        /// </summary>
        public static bool ReverseAccom(SdhReservation pReser, string pReason, int pActiveUserID)
        {
            List<string> myMessages;
            return ReverseAccom(pReser, out myMessages, pReason, pActiveUserID, false);
        }

        /// <summary>
        /// Picks the rows to reverse. With pForceSingleRes it uses only this reservation; otherwise
        /// it tries the conference group, then the group folio (here without the ChargeMaster test
        /// used by CheckTransactionDates), then the reservation's own group.
        /// </summary>
        public static bool ReverseAccom(SdhReservation pReser, out List<string> pMessages, string pReason, int pActiveUserID, bool pForceSingleRes = false)
        {
            List<SdhTransaction> myTranList;
            if (pForceSingleRes)
                myTranList = GetSingleResTrans(pReser.ReservationID);
            else if (pReser.ConfResID > 0)
            {
                myTranList = GetResGroupTrans(pReser.ConfResID);
            }
            else if (pReser.GroupReservationFolio > 0)
            {
                myTranList = SdhTransaction.GetResGroupTrans(pReser.GroupReservationFolio, true);
            }
            else
            {
                myTranList = GetResGroupTrans(pReser.ReservationID);
            }
            return SdhTransaction.ReverseAccom(pReser, out pMessages, pReason, pActiveUserID, myTranList);
        }

        /// <summary>
        /// Cancels every open row in the list that is a commission row, a package row that is
        /// neither payment nor expense, or an accommodation-product row, using pReason for each.
        /// Invoiced rows of those kinds are kept. Unless the reason is exactly "Pax was changed" or
        /// "Tax was changed", they are reported in one message. Returns false only for a null list.
        /// </summary>
        public static bool ReverseAccom(SdhReservation pReser, out List<string> pMessages, string pReason, int pActiveUserID, List<SdhTransaction> pTransList)
        {
            pMessages = new List<string>();
            bool invoiced = false;
            if (pTransList == null)
            {
                return false;
            }
            else
            {
                //"accommodation", "levy" and "packages"
                foreach (SdhTransaction tListTran in pTransList)
                {
                    if (tListTran.CancelTransactionID <= 0)
                    {
                        if ((tListTran.ExpenseTypeID > 0 && tListTran.ExpenseTypeID == Enums.ExpenseTypes.Commission)
                            || (tListTran.PackageID > 0 && tListTran.PaymentTypeID <= 0 && tListTran.ExpenseTypeID <= 0)
                            || (tListTran.ProductID > 0 && !SdhProducts.IsNonAccommodation(tListTran.ProductID)))
                        {
                            if (!tListTran.IsInvoiced())
                            {
                                tListTran.CancelTransaction(pReason, pActiveUserID);
                            }
                            else
                            {
                                // pReason is the same for every row, so each assignment gives the
                                // same value. The flag ends true when any matching row is invoiced
                                // and the reason is not one of the two exempt strings, compared
                                // exactly and case-sensitively.
                                invoiced = !(pReason == "Pax was changed" || pReason == "Tax was changed");

                            }
                        }
                    }

                }
                if (invoiced)
                {
                    pMessages.Add("One or more Transactions are on invoice.\nCannot reverse invoiced transactions!");
                }
            }
            return true;
        }

        /// <summary>
        /// Cancels every transaction whose id comes back in column 0 of pSQLString, with optional
        /// typed parameters. All ids are read and the connection is closed before any cancellation
        /// starts, because each CancelTransaction opens its own connection and may cascade further.
        /// Any failure is rethrown wrapped with the inner exception kept; otherwise the method
        /// returns true.
        /// </summary>
        private static bool CancelExtraTransactions(string pReason, string pSQLString, int pActiveUserID, List<Structs.DBParam> pSQLParamaters = null)
        {
            List<int> myIDs = new List<int>();

            SqlConnection myConnection;
            SqlCommand myCommand;
            SqlDataReader myReader;
            // One instance is reused for every id; Load replaces its state before each cancel.
            SdhTransaction myTran = new SdhTransaction(Enums.TransactionTypes.Income);

            myConnection = SBase.Utils.newConnection();
            try
            {
                string mSQL = pSQLString;
                myConnection.Open();
                myCommand = new SqlCommand(mSQL, myConnection);

                if (pSQLParamaters != null && pSQLParamaters.Count > 0)
                {
                    foreach (Structs.DBParam myParamater in pSQLParamaters)
                    {
                        myCommand.Parameters.Add(myParamater.Name, myParamater.DBType).Value = myParamater.Value;
                    }
                }
                myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    myIDs.Add(SBase.Utils.SQLGetId(myReader, 0));
                }
                myReader.Close();
                myConnection.Close();

                foreach (int myID in myIDs)
                {
                    myTran.Load(myID);
                    myTran.CancelTransaction(pReason, pActiveUserID);
                }
            }
            catch (Exception myException)
            {
                myConnection.Close();
                throw new Exception("Could not load tip transactions", myException);
            }

            return true;
        }

        /// <summary>
        /// Cancels the reservation's open accommodation rows dated on pForDate. A package row on
        /// that day instead cancels all of that package's rows on pForDate and the next day, and
        /// then the loop stops, so rows later in the list are not visited. A null list still
        /// returns true. Any exception is swallowed and gives false.
        /// </summary>
        public static bool CancelDayRateTransactionsForDate(int pReservationID, DateTime pForDate, string pReason, int pActiveUserID)
        {
            bool bretval = false;

            //get the transactions list for the reservation
            try
            {
                List<SdhTransaction> mTransactions = GetSingleResTrans(pReservationID);
                if (mTransactions != null)
                {
                    foreach (SdhTransaction trans in mTransactions)
                    {
                        if (trans.ProductID >= 0 && trans.CancelTransactionID <= 0)
                        {
                            if (!SdlCache.IsNonAccommodation(trans.ProductID))
                            {
                                if (trans.DateEffective.Date == pForDate.Date)
                                {
                                    if (trans.PackageID > 0)
                                    {
                                        // The filter picks the package's rows dated on this day
                                        // or the next one. Where() never returns null.
                                        List<SdhTransaction> mPackageRes = mTransactions.Where(T => (T.PackageID == trans.PackageID && T.DateEffective.Date == pForDate.Date) ||
                                            (T.PackageID == trans.PackageID && T.DateEffective.Date == pForDate.Date.AddDays(1))).ToList();
                                        if (mPackageRes == null)
                                        {
                                            break;
                                        }
                                        foreach (SdhTransaction mTran in mPackageRes)
                                        {
                                            // A row already cancelled in the database is not
                                            // written again: cancelTransaction finds its stored
                                            // Cancel_TransactionID and returns false.
                                            mTran.CancelTransaction(pReason, pActiveUserID);
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        trans.CancelTransaction(pReason, pActiveUserID);
                                    }
                                }
                            }
                        }
                    }
                }
                bretval = true;
            }
            catch
            {
                bretval = false;
            }

            return bretval;
        }

        /// <summary>
        /// Uses the stock rule inside cancelTransaction without forcing a stock update. Returns
        /// true once the cancel UPDATE has run and the follow-up steps have finished.
        /// </summary>
        public bool CancelTransaction(string pReason, int pActiveUserID)
        {
            return this.cancelTransaction(pReason, false, pActiveUserID, pUpdateStock: false);
        }

        /// <summary>
        /// When pUpdateStock is true, the cancel UPDATE also sets StockExcluded to false.
        /// </summary>
        public bool CancelTransaction(string pReason, int pActiveUserID, bool pUpdateStock)
        {
            return this.cancelTransaction(pReason, false, pActiveUserID, pUpdateStock);
        }

        /// <summary>
        /// Cancels this transaction and the rows tied to it. While the row is not invoiced, tips
        /// and levies raised from it are cancelled first through CancelExtraTransactions. A fresh
        /// copy is then loaded from the database. If that copy is already cancelled, its
        /// Cancel_TransactionID is copied here and false is returned; if it is invoiced, false is
        /// returned. pFromEditTranFunction only skips the change-facility step.
        /// </summary>
        private bool cancelTransaction(string pReason, bool pFromEditTranFunction, int pActiveUserID, bool pUpdateStock)
        {
            //check to see if we are cancelling tip transactions with this transaction
            bool mIsInvoiced = SdhTransaction.IsInvoiced(this.TransactionID);
            // Gratuity-debit products cascade to the tip rows that point at them through
            // TipPaid_TransactionID. Every product row cascades to its levies through
            // LevySource_TransactionID. The TransactionID<> filter stops a row from selecting
            // itself and recursing.
            if (this.mProductID > 0 && !mIsInvoiced)
            {
                if (this.mProductID == (int)Enums.ProductConsts.GratuityDebit)
                {
                    SdhTransaction.CancelExtraTransactions(pReason, "SELECT TransactionID FROM SdTransactions WHERE TipPaid_TransactionID=" + TransactionID.ToString() + " AND TransactionID<>" + TransactionID.ToString(), pActiveUserID);
                }

                //check for levy transactions which should be cancelled as well
                SdhTransaction.CancelExtraTransactions(pReason, "SELECT TransactionID FROM SdTransactions WHERE LevySource_TransactionID=" + TransactionID.ToString() + " AND TransactionID<>" + TransactionID.ToString(), pActiveUserID);
            }
            else if (this.mExpenseTypeID > 0 && this.mExpenseTypeID == Enums.ExpenseTypes.Gratuity && !mIsInvoiced)
            {
                // A gratuity expense row cascades to its tip rows in the same way but has no levy
                // cascade.
                SdhTransaction.CancelExtraTransactions(pReason, "SELECT TransactionID FROM SdTransactions WHERE TipPaid_TransactionID=" + TransactionID.ToString() + " AND TransactionID<>" + TransactionID.ToString(), pActiveUserID);
            }

            string mSQL;

            mSQL = "";
            // mCommTrans works as a scratch object. It first holds this row's stored state, then
            // in turn the commission, change-facility and recipe-credit partners.
            SdhTransaction mCommTrans = new SdhTransaction(Enums.TransactionTypes.Income);
            // we need to make sure that commission transaction is
            // also cancelled
            if (mCommTrans.Load(this.TransactionID))
            {
                if (mCommTrans.CancelTransactionID <= 0)
                {
                    //check if the transaction was invoiced
                    if (mCommTrans.IsInvoiced() == true)
                    {
                        // An invoiced transaction is never cancelled here, and its tips and levies
                        // were left as they are above.
                        return false;
                    }
                    int mRecipeCreditID = mCommTrans.RecipeCredit_TransactionID;

                    SqlConnection myConnection = SBase.Utils.newConnection();
                    string err = "Could not update the transaction";

                    try
                    {
                        // Cancel_TransactionID is set to this row's own id, which is how a
                        // reversed row is marked. The IS NULL guard in the WHERE clause means that
                        // if two callers race, ExecuteNonQuery returns 1 only for the one that
                        // wrote the row.
                        mSQL = "UPDATE SdTransactions SET Cancel_TransactionID=" + this.TransactionID + ",DateChanged=@DateChanged,Change_UserID=" + pActiveUserID.ToString() + ",ChangeReason=" + SBase.Utils.SQLString(pReason, true);

                        // StockExcluded is reset to false when the caller asks for a stock update,
                        // and for POS-tab rows posted to a reservation or an account.
                        if (pUpdateStock || (mPosTabID > 0 && (mReservationID > 0 || mAccountID > 0)))
                            mSQL += ",StockExcluded = " + SBase.Utils.SQLBoolean(false);

                        mSQL += " WHERE TransactionID=" + this.TransactionID + " AND Cancel_TransactionID IS NULL";
                        myConnection.Open();

                        SqlCommand myCommand = new SqlCommand(mSQL, myConnection);
                        myCommand.Parameters.Add("@DateChanged", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        // Only a write that changed exactly one row sets the in-memory cancel id
                        // and reverses the payment allocations linked to this transaction. The
                        // steps after this run either way.
                        if (myCommand.ExecuteNonQuery() == 1)
                        {
                            this.CancelTransactionID = this.TransactionID;

                            //allocate linked cash payments
                            SdhInvoice.ReversePaymentAllocation(this.TransactionID);
                        }
                        // The connection is closed before the partner cancellations below, each of
                        // which opens its own.
                        myConnection.Close();

                        //cancel commission transaction as well...
                        if (this.CommTransID > 0)
                        {
                            // With a stored commission link, the commission row is only flagged
                            // unpaid through UpdateCommPaid(false), not cancelled. Without one,
                            // checkForCommission looks up a commission by this id, and that row is
                            // cancelled recursively.
                            if (mCommTrans.Load(this.CommTransID))
                            {
                                mCommTrans.UpdateCommPaid(false);
                            }
                        }
                        else
                        {
                            int commtranid = checkForCommission(this.TransactionID);
                            if (commtranid > 0)
                            {
                                if (mCommTrans.Load(commtranid))
                                {
                                    mCommTrans.CancelTransaction(pReason, pActiveUserID);
                                }
                            }
                        }

                        // The change-facility step is skipped only on the edit path; both public
                        // CancelTransaction overloads pass false, so they always include it.
                        // ChangeTransactionID is read from whichever row mCommTrans holds now:
                        // this row's stored copy, or the commission loaded just above.
                        if (!pFromEditTranFunction)
                        {
                            //cancel "Change Facility" transaction
                            if (mCommTrans.ChangeTransactionID > 0)
                            {
                                if (mCommTrans.Load(mCommTrans.ChangeTransactionID))
                                {
                                    mCommTrans.CancelTransaction(pReason, pActiveUserID);
                                }
                            }

                        }

                        // Uses this transaction's own recipe credit, read before any partner was
                        // loaded into mCommTrans.
                        if (mRecipeCreditID > 0)
                        {
                            //Cancel "credit (+) recipe" transaction
                            if (mCommTrans.Load(mRecipeCreditID))
                            {
                                mCommTrans.CancelTransaction(pReason, pActiveUserID);
                            }
                        }

                        //update reservation balance
                        UpdateBalances(this.mReservationID);

                        // The reservation of the last row loaded into mCommTrans is refreshed as
                        // well, but only when it differs, so a partner on the same folio does not
                        // trigger a second balance update.
                        if (mCommTrans.ReservationID != this.mReservationID)
                        {
                            UpdateBalances(mCommTrans.mReservationID);
                        }

                        //put back the cost price
                        err = "Error re-entering cost price";
                        // From this point a failure is reported as a cost-price error, so the
                        // thrown message shows which phase broke. Only non-accommodation products
                        // with a positive stored cost price go back into stock.
                        if (this.ProductID > 0 && SdhProducts.IsNonAccommodation(this.mProductID) && this.mCostPrice > 0)
                        {
                            SdhProduct mProduct = SdhProducts.GetProduct(this.ProductID);

                            if (!mProduct.IsRecipe)
                            {
                                // The quantity is converted into the units that reEnterCostPrice
                                // adds to stock. For measurement type 1, bulk products are
                                // multiplied by 1000 and others by SalesQuantity. For type 2, bulk
                                // products are multiplied by 1,000,000 and others by
                                // SalesQuantity. Any other type keeps the raw quantity. For
                                // example, 2 of a type-1 product with SalesQuantity 750 gives
                                // 1500.
                                decimal mTotalQty = this.mQuantity;

                                switch (mProduct.MeasurementTypeID)
                                {
                                    case 1:
                                        if (mProduct.IsBulkProduct)
                                        {
                                            mTotalQty = this.mQuantity * 1000;
                                        }
                                        else
                                        {
                                            mTotalQty = (this.mQuantity * mProduct.SalesQuantity);
                                        }
                                        break;

                                    case 2:
                                        if (mProduct.IsBulkProduct)
                                        {
                                            mTotalQty = this.mQuantity * 1000000;
                                        }
                                        else
                                        {
                                            mTotalQty = (this.mQuantity * mProduct.SalesQuantity);
                                        }
                                        break;
                                }

                                this.reEnterCostPrice(mProduct, mTotalQty);
                            }
                            else
                            {
                                // A recipe returns each ingredient to stock instead: ingredient
                                // quantity times sold quantity, multiplied by 1000 for
                                // weight-measured ingredients, at the ingredient's cost from the
                                // recipe details. For example, 0.2 per portion × 3 portions = 0.6,
                                // or 600 for a weight ingredient. The details are read as of
                                // mCommTrans.DateCreated.
                                List<Structs.RecipeProductDetails> mRecipeDetails = Recipes.GetRecipeProductsDetails(mProduct.ProductID, mCommTrans.DateCreated);
                                for (int i = 0; i < mRecipeDetails.Count; i++)
                                {
                                    SdhProduct inRecipeProduct = SdhProducts.GetProduct(mRecipeDetails[i].ProductId);
                                    Decimal totalQty = mRecipeDetails[i].Qty * this.mQuantity;
                                    if (inRecipeProduct.MeasurementTypeID == 2)
                                    {
                                        totalQty *= 1000;
                                    }
                                    // mCostPrice is overwritten for each ingredient because
                                    // reEnterCostPrice reads the price from this field. After the
                                    // loop it holds the last ingredient's cost.
                                    this.mCostPrice = mRecipeDetails[i].CostPrice;
                                    this.reEnterCostPrice(inRecipeProduct, totalQty);
                                }
                            }
                        }

                        return true;
                    }
                    catch (Exception myException)
                    {
                        // Closing again covers a failure that happened before the earlier Close;
                        // the original exception is kept as the inner exception.
                        myConnection.Close();
                        throw new Exception(err, myException);
                    }
                }
                else
                {
                    // get the other transaction to get cancel connection
                    this.CancelTransactionID = mCommTrans.CancelTransactionID;
                }
            }
            // Reached when the row could not be loaded, or after copying an existing cancellation
            // id; false tells the caller that nothing new was cancelled.
            return false;
        }
        /// <summary>
        /// Reverses the selected transactions of a reservation and builds a message for the ones
        /// refused. Rows whose tip is paid, rows that were exported (Pastel_ExportID set) and
        /// invoiced rows are refused. The exception is an invoiced credit-note sale, allowed when
        /// ESD is active for the venue and the user has the permission. Canceled is true whenever
        /// no exception occurs, even if nothing was reversed.
        /// </summary>
        public static Structs.ReservationTransCanceledStruct CancelReservationTransactions(List<int> pTranIDs, string pReason, int pReservationID, int pActiveUserID)
        {
            bool depPaymentInvolved = false;
            List<int> myNewCanceledTrans = new List<int>();
            List<int> affectedReservationIds = new List<int>();

            //Messages to User
            var cancelMessage = new List<string>();
            var invoicedMessage = new List<string>();
            var exportedMessage = new List<string>();
            var posClosedMessage = new List<string>();

            try
            {
                //first get the result list because as soon as we cancel one transaction, then postransactionview won't show the rest.
                var transList = new SdhTransaction().LoadTransactions("WHERE SdTransactions.TransactionID IN (" + string.Join(", ", pTranIDs.Select(x => x.ToString()).ToArray()) + ")");

                //check whether the user may reverse credit notes
                bool canReverseCreditNote = SdlCache.UserMayExecute(pActiveUserID, Enums.Tasks.POSViewReversedTransactions.GetHashCode());
                foreach (SdhTransaction trans in transList)
                {
                    // The three refusal lists are keyed by Comments and skip duplicates, so
                    // several refused rows with the same description give one line.
                    if (trans.TipPaid)
                    {
                        if (!posClosedMessage.Contains(trans.Comments))
                        {
                            posClosedMessage.Add(trans.Comments);
                        }
                    }
                    else if (SBase.Utils.CountRows(SdlCache.GetSharedTableName("SdTransactions"), "WHERE Pastel_ExportID IS NOT NULL AND TransactionID = " + trans.TransactionID) > 0)
                    {
                        if (!exportedMessage.Contains(trans.Comments))
                        {
                            exportedMessage.Add(trans.Comments);
                        }
                    }
                    else
                    {
                        //Special handling for credit notes
                        bool discountViaCreditNote = trans.ExpenseTypeID == Enums.ExpenseTypes.CreditNoteSales && trans.CreditNote_InvoiceID > 0;

                        //Only reverse credit note transaction allocations if ESD is active & if the user has permission to do so
                        if ((discountViaCreditNote && SdlCache.ActiveVenue.ESDActive && canReverseCreditNote) || !SdhTransaction.IsInvoiced(trans.TransactionID))
                        {

                            //Reverse credit note transaction allocations if ESD is active
                            if (discountViaCreditNote)
                            {
                                // Before cancelling, this row's allocated link to the credit
                                // note's invoice is marked cancelled in the invoice-transaction
                                // table.
                                string mSQL = $"UPDATE {SdlCache.GetSharedTableName("SxInvoiceTransaction")} SET IsCancelled={SBase.Utils.SQLBoolean(true)} WHERE InvoiceID={trans.CreditNote_InvoiceID} AND IsAllocated={SBase.Utils.SQLBoolean(true)} AND TransactionID = {trans.TransactionID}";
                                using (var myConnection = SBase.Utils.newConnection())
                                using (SqlCommand myCommand = new SqlCommand(mSQL, myConnection))
                                {
                                    myConnection.Open();
                                    myCommand.ExecuteNonQuery();
                                }
                            }

                            // Only rows that cancelTransaction reports as cancelled are returned
                            // to the caller, but the reservation is recorded as affected either
                            // way.
                            if (trans.CancelTransaction(pReason, pActiveUserID))
                            {
                                myNewCanceledTrans.Add(trans.TransactionID);
                            }

                            if (!depPaymentInvolved)
                                depPaymentInvolved = (trans.IsDeposit && trans.PaymentTypeID > 0);

                            if (discountViaCreditNote)
                            {
                                SdlActivityLog.AddActivity("User reversed Credit Note", Enums.ActivityCategory.Reservation, pReservationID, pActiveUserID);
                            }

                            if (!affectedReservationIds.Contains(trans.ReservationID))
                            {
                                affectedReservationIds.Add(trans.ReservationID);
                            }
                        }
                        else if (!invoicedMessage.Contains(trans.Comments))
                        {
                            invoicedMessage.Add(trans.Comments);
                        }
                    }
                }

                //Update the balances
                SdhTransaction.UpdateBalances(affectedReservationIds);

                //Log user activity and return messages to UI.
                SdlActivityLog.AddActivity("User reversed transaction(s)", Enums.ActivityCategory.Reservation, pReservationID, pActiveUserID);
                // Message lines come in a fixed order: processed (tip paid), then closed
                // (exported), then invoiced, one line per refused description. For example: 'Bar
                // tab' has been processed, a newline, 'Room' has been invoiced, then a blank line
                // and " and may not be reversed." once at the end. With nothing refused the
                // message is empty.
                var myMessage = string.Empty;
                if (posClosedMessage != null && posClosedMessage.Count > 0)
                {
                    for (int i = 0; i < posClosedMessage.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(myMessage))
                        {
                            myMessage += Environment.NewLine;
                        }
                        myMessage += "'" + posClosedMessage[i] + "' has been processed";
                    }
                }
                if (exportedMessage != null && exportedMessage.Count > 0)
                {
                    for (int i = 0; i < exportedMessage.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(myMessage))
                        {
                            myMessage += Environment.NewLine;
                        }
                        myMessage += "'" + exportedMessage[i] + "' has been closed";
                    }
                }
                if (invoicedMessage != null && invoicedMessage.Count > 0)
                {
                    for (int i = 0; i < invoicedMessage.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(myMessage))
                        {
                            myMessage += Environment.NewLine;
                        }
                        myMessage += "'" + invoicedMessage[i] + "' has been invoiced";
                    }
                }

                if (!string.IsNullOrEmpty(myMessage))
                {
                    myMessage += Environment.NewLine + Environment.NewLine + " and may not be reversed.";
                }

                return new Structs.ReservationTransCanceledStruct()
                {
                    Canceled = true,
                    CanceledTransactionIDs = myNewCanceledTrans,
                    Message = myMessage
                };
            }
            catch (Exception myException)
            {
                // Any failure stops the remaining rows; rows cancelled before the failure are not
                // rolled back here.
                throw new Exception("Error reversing reservation transactions", myException);
            }
        }

        /// <summary>
        /// Returns pTotalQty of a reversed product to goods-received stock at the transaction's
        /// cost price, keeping small products under their master product. Nothing happens when no
        /// goods-received line exists for that product. When a line with exactly the converted unit
        /// price exists, its GoodsOnHand is increased; otherwise a new line is saved. Every
        /// exception is swallowed, so a failure here never stops a cancellation.
        /// </summary>
        private void reEnterCostPrice(SdhProduct pProduct, decimal pTotalQty)
        {
            SqlConnection myConnection = null;

            try
            {
                //first check if there is at least one existing GRV line
                if (SBase.Utils.CountRows("SdlGoodsReceivedDetail", "WHERE ProductId=" + SBase.Utils.SQLSetIdStr(pProduct.IsSmallProduct ? pProduct.MasterProductID : pProduct.ProductID)) <= 0)
                {
                    return;
                }

                List<Structs.DetailsStruct> myGHDetails = new List<Structs.DetailsStruct>();
                Structs.DetailsStruct myDetails;

                myDetails = new Structs.DetailsStruct();

                Decimal priceToSave = this.mCostPrice;
                myConnection = SBase.Utils.newConnection();
                myConnection.Open();
                //Do the unit conversion
                if (pProduct.IsSmallProduct && pProduct.MasterProductID > 0)
                {
                    //We are working with a shrinkage product
                    SdhProduct myMasterProduct = SdhProducts.GetProduct(pProduct.MasterProductID);
                    // A small product's cost is scaled to the master's unit before prices are
                    // matched. With a bulk master the factor is 1000 (volume) or 1,000,000
                    // (weight) over the small SalesQuantity; for example, a 250 ml item costing 10
                    // gives 1000 / 250 × 10 = 40. With a non-bulk master it is master over small
                    // SalesQuantity: 750 / 250 × 10 = 30. A zero small SalesQuantity throws, and
                    // the catch ends the method.
                    if (myMasterProduct.IsBulkProduct)
                    {
                        switch (myMasterProduct.MeasurementTypeID)
                        {
                            case 1: //Adding by volume
                                priceToSave = 1000 / pProduct.SalesQuantity * priceToSave;
                                break;
                            case 2: //Adding by weight
                                priceToSave = 1000000 / pProduct.SalesQuantity * priceToSave;
                                break;
                        } //Switch measurement type
                    } //Bulk Product
                    else
                    {
                        //Small to small
                        if (myMasterProduct.SalesQuantity > Decimal.Zero)
                        {
                            priceToSave = myMasterProduct.SalesQuantity / pProduct.SalesQuantity * priceToSave;
                        }
                    }
                } //Shrinkage product

                // The price is formatted with the invariant culture so the decimal separator is a
                // dot whatever the server culture. The match is exact, so 40 and 40.0001 count as
                // different lines.
                if (SBase.Utils.CountRows("SdlGoodsReceivedDetail", "WHERE ProductId=" + SBase.Utils.SQLSetIdStr(pProduct.IsSmallProduct ? pProduct.MasterProductID : pProduct.ProductID) + " AND UnitPrice=" + priceToSave.ToString(CultureInfo.InvariantCulture)) > 0)
                {
                    //just update the goods on hand
                    SqlCommand myCommand = new SqlCommand("UPDATE TOP (1) SdlGoodsReceivedDetail SET GoodsOnHand=(GoodsOnHand + @QtyUnits) WHERE ProductId=" + SBase.Utils.SQLSetIdStr(pProduct.IsSmallProduct ? pProduct.MasterProductID : pProduct.ProductID) + " AND UnitPrice=@CostPrice", myConnection);
                    // TOP (1) adds the returned quantity to a single matching line, even when
                    // several lines share the price.
                    myCommand.Parameters.Add("@QtyUnits", System.Data.SqlDbType.Decimal).Value = pTotalQty;
                    myCommand.Parameters.Add("@CostPrice", System.Data.SqlDbType.Decimal).Value = priceToSave;
                    myCommand.ExecuteNonQuery();
                }
                else
                {
                    //we need to add a new record                    
                    myDetails.ProductID = pProduct.IsSmallProduct ? pProduct.MasterProductID : pProduct.ProductID;
                    myDetails.TaxPercentage = this.mTax1Perc;
                    myDetails.TotalGoodsOnHand = pTotalQty;
                    myDetails.UnitPrice = priceToSave;
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5
                    // units are recorded as 2 while TotalGoodsOnHand keeps 2.5.
                    myDetails.TotalUnits = System.Convert.ToInt32(pTotalQty);
                    // UnitsReceived takes the transaction's raw quantity, not the converted one.
                    myDetails.UnitsReceived = this.mQuantity;

                    if (pProduct.MeasurementTypeID == 2) //weight measurement
                    {
                        // The first weight or volume entry whose amount equals the product's
                        // SalesQuantity supplies the measurement id. If none matches,
                        // MeasurementID keeps the value from new DetailsStruct().
                        foreach (ProductWeight mWeight in SdlCache.ProductWeights.Where(a => a.AmountInMG == pProduct.SalesQuantity))
                        {
                            myDetails.MeasurementID = mWeight.WeightID;
                            break;
                        }
                    }
                    else if (pProduct.MeasurementTypeID == 1) //Volume product
                    {
                        foreach (ProductVolume mVolume in SdlCache.ProductVolumes.Where(a => a.AmountInML == pProduct.SalesQuantity))
                        {
                            myDetails.MeasurementID = mVolume.VolumeID;
                            break;
                        }
                    }
                    else if (pProduct.MeasurementTypeID == 0) //Unit
                    {
                        myDetails.MeasurementID = 0;
                    }

                    myGHDetails.Add(myDetails);
                    GoodsReceivedDetails.Save(myGHDetails);
                }
                myConnection.Close();
            }
            catch
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Updates the id for a transaction,check to see which type you want to chnage with [UpdateType] param
        /// </summary>
        public static bool UpdateID(UpdateType pType, int pTranID, int pNewID, int pOriginalReservationID = -1)
        {
            // A non-positive transaction id returns false without touching the database.
            bool Op = false;
            if (pTranID <= 0) { return Op; }

            string mSQL;
            SqlConnection myConnection = SBase.Utils.newConnection();
            try
            {
                mSQL = "UPDATE SdTransactions";
                // Product and payment-type changes also overwrite Comments with the new item's
                // description; a folio change only moves ReservationID.
                switch (pType)
                {
                    case UpdateType.Product:
                        mSQL += " SET ProductID=" + SBase.Utils.SQLSetIdStr(pNewID) + ",Comments = " + Tables.SQLString("SdTransactions", "Comments", SdhProducts.GetProductDescription(pNewID), true);
                        break;
                    case UpdateType.PaymentType:
                        mSQL += " SET PaymentTypeID=" + SBase.Utils.SQLSetIdStr(pNewID) + ",Comments = " + Tables.SQLString("SdTransactions", "Comments", SdlPaymentTypes.GetPaymentTypeDescription(pNewID), true);
                        break;
                    case UpdateType.Folio:
                        mSQL += " SET ReservationID=" + SBase.Utils.SQLSetIdStr(pNewID);
                        break;
                }

                // The original reservation is appended after the chosen SET clause, so it is
                // written only together with one of the changes above.
                if (pOriginalReservationID > 0)
                {
                    mSQL += ",TransferedFrom_ReservationID=" + SBase.Utils.SQLSetIdStr(pOriginalReservationID);
                }
                mSQL += " WHERE TransactionID=@TranId";
                myConnection.Open();
                SqlCommand mCommand = new SqlCommand(mSQL, myConnection);
                mCommand.Parameters.Add("@TranId", System.Data.SqlDbType.Int).Value = pTranID;
                // Op is true when at least one row was updated.
                Op = mCommand.ExecuteNonQuery() > 0;
                myConnection.Close();

                //if this Is a levy transactions then we want to chnage the levy source 
                //transactions as well if any
                if (Op)
                {
                    // Only a product change renames the levy rows raised from this transaction;
                    // payment-type and folio changes leave them as they are.
                    if (pType == UpdateType.Product)
                    {
                        updateLevySourceTrans(pTranID, pNewID);
                    }
                }
            }
            catch (Exception myException)
            {
                myConnection.Close();
                throw new Exception("Could not update transaction", myException);
            }
            return Op;
        }

        /// <summary>
        /// Renames each open levy raised from pTranID to the levy name followed by the new product
        /// name in brackets; for example, levy L on product P becomes "L(P)". Rows with a
        /// non-positive id from the reader are skipped. A non-positive pTranID returns without a
        /// query, and failures are rethrown wrapped.
        /// </summary>
        private static bool updateLevySourceTrans(int pTranID, int pNewProductID)
        {
            bool mRetVal = false;
            if (pTranID <= 0)
            {
                return mRetVal;
            }

            int myID, myLevyID;
            SqlDataReader myReader;

            SqlConnection myConnection = SBase.Utils.newConnection();

            try
            {
                string mSQL = "SELECT TransactionID,LevyID FROM SdTransactions WHERE LevySource_TransactionID=" + pTranID.ToString() + " AND Cancel_TransactionID IS NULL";
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(mSQL, myConnection);
                myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    myID = SBase.Utils.SQLGetId(myReader, 0);
                    if (myID > 0)
                    {
                        myLevyID = SBase.Utils.SQLGetId(myReader, 1);
                        new SqlCommand("UPDATE SdTransactions SET Comments = " + Tables.SQLString("SdTransactions", "Comments", SdhLevies.GetLevyName(myLevyID) + "(" + SdhProducts.GetProductName(pNewProductID) + ")", true) + " WHERE TransactionID=" + myID.ToString(), myConnection).ExecuteNonQuery();
                    }
                }
                myReader.Close();
                myConnection.Close();

            }
            catch (Exception myException)
            {
                myConnection.Close();
                throw new Exception("Could not change transactions", myException);
            }

            return mRetVal;
        }

        #endregion
    }
}
