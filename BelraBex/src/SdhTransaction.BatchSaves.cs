/*
 * Provides static batch operations that create, change or cancel transaction rows and return a
 * success flag, a list or an id. CancelModifierExpenseTransaction and UpdateTransaction work
 * directly on the SdTransactions table. SaveChargeProductTransactions builds income transactions
 * and saves each one through SaveReservationTransaction. That method either saves directly or
 * first runs a sale on a socket-connected payment device. AutoCharge generates accommodation
 * charges with SdhTransactionGenerate and checks them with checkRatesDefined, while
 * SaveEditedTransactions recomputes signs and taxes before saving edits.
 * InvoiceRefundedZeroBalancedBooking turns a booking with a zero balance into an invoice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// Finds the uncancelled transactions that a CopyWithReplace or MarkUp modifier rule
        /// produced for expense transaction pTranID. It cancels each one with pReason and returns a
        /// snapshot of each cancelled transaction. If nothing matches, the returned list is empty.
        /// </summary>
        public static List<SdhTransaction> CancelModifierExpenseTransaction(int pTranID, string pReason, int pActiveUserId)
        {
            List<SdhTransaction> list = new List<SdhTransaction>();
            // One instance is reused for every id. Each pass loads into it and cancels it, and
            // MemberwiseClone then takes a shallow copy, so each list entry keeps the state of its
            // own pass.
            SdhTransaction modifier_trans = new SdhTransaction();
            // A row qualifies only under these conditions. It has no time window, or its
            // DateCreated lies strictly between that day plus ValueFrom and that day plus ValueTo.
            // Its WeekDays flag at position (weekday * 2 - 1) is '1'; for weekday 3 that is
            // character 5. The rule must be active and share the expense transaction's product. At
            // most ReplaceValueX uncancelled transactions may already point to the expense
            // transaction.
            string sql = "SELECT SdTransactions.TransactionID FROM SdTransactions (NOLOCK) INNER JOIN SxModifierRules ON SxModifierRules.ModifierRuleID = SdTransactions.ModifierRuleID WHERE ModifierExpenseTranID = " + SBase.Utils.SQLSetIdStr(pTranID) + " AND SdTransactions.ModifierRuleID IN ( " + ((int)Enums.ModifierRulesEditIDs.CopyWithReplace).ToString() + " , " + ((int)Enums.ModifierRulesEditIDs.MarkUp).ToString() + " ) AND ((ValueFrom IS NULL) OR (ValueTo IS NULL) OR ((ValueFrom IS NOT NULL) AND (ValueTo IS NOT NULL) AND (SdTransactions.DateCreated < CONVERT(DATETIME, Convert(varchar(12), SdTransactions.DateCreated, 100) + ValueTo, 100) AND SdTransactions.DateCreated > CONVERT(DATETIME, Convert(varchar(12), SdTransactions.DateCreated, 100) + ValueFrom, 100)))) AND (SUBSTRING(WeekDays, ((DATEPART(dw, SdTransactions.DateCreated) * 2) - 1), 1) = '1') AND IsActive = 1 AND SxModifierRules.ProductID = (SELECT ProductID FROM SdTransactions T (NOLOCK) WHERE (T.TransactionID = SdTransactions.ModifierExpenseTranID)) AND ((SELECT COUNT(*) FROM SdTransactions T WHERE T.Modifier_TransactionID = SdTransactions.ModifierExpenseTranID AND Cancel_TransactionID IS NULL) <= SxModifierRules.ReplaceValueX) AND Cancel_TransactionID IS NULL";
            try
            {
                List<int> tranIDs = new List<int>();
                // The ids are read in full and the connection is disposed before any cancelling
                // starts. Load and CancelTransaction then run without this reader still open.
                using (SqlConnection conn = SBase.Utils.newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                int id = SBase.Utils.SQLGetId(rdr, 0);
                                // Only positive ids are kept, so a value of zero or below from
                                // SQLGetId is skipped rather than loaded.
                                if (id > 0)
                                {
                                    tranIDs.Add(id);
                                }
                            }
                        }
                    }
                }
                if (tranIDs != null && tranIDs.Count > 0)
                {
                    foreach (int tranID in tranIDs)
                    {
                        // Load must come first, because CancelTransaction acts on whatever
                        // transaction the shared instance currently holds.
                        modifier_trans.Load(tranID);
                        modifier_trans.CancelTransaction(pReason, pActiveUserId);
                        list.Add((SdhTransaction)modifier_trans.MemberwiseClone());
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the query, a load or a cancel is rethrown wrapped. The list built
                // so far is not returned, and this method does not undo cancels that ran before
                // the failure.
                throw new Exception("Could not cancel modifier transactions", ex);
            }
            return list;
        }

        /// <summary>
        /// Overwrites Quantity, Amount and Tax1 of one row with the given values, using SQL
        /// parameters. No tax or levy is recalculated here. It returns true when at least one row
        /// was updated, so an unknown pTranID yields false rather than an exception.
        /// </summary>
        public static bool UpdateTransaction(int pTranID, decimal pQty, decimal pAmount, decimal pTax1)
        {
            // The connection is created outside the try, so the catch can close it before
            // rethrowing.
            SqlConnection oConn = SBase.Utils.newConnection();
            bool ok;
            string sql = "UPDATE " +
                          "SdTransactions SET " +
                            "Quantity=@Qty," +
                            "Amount=@Amount," +
                            "Tax1=@Tax1 " +
                            "WHERE TransactionID=@TranId";
            try
            {
                oConn.Open();
                SqlCommand cmd = new SqlCommand(sql, oConn);
                cmd.Parameters.Add("@TranId", SqlDbType.Int).Value = pTranID;
                cmd.Parameters.Add("@Qty", SqlDbType.Decimal).Value = pQty;
                cmd.Parameters.Add("@Amount", SqlDbType.Decimal).Value = pAmount;
                cmd.Parameters.Add("@Tax1", SqlDbType.Decimal).Value = pTax1;
                ok = (cmd.ExecuteNonQuery() > 0);
                oConn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed on the failure path as well, and the error is rethrown
                // wrapped with the original as inner exception.
                oConn.Close();
                throw new Exception("Could not update transaction", ex);
            }
            return ok;
        }
        /// <summary>
        /// Saves a reservation transaction, going through a payment device first when both
        /// PaymentDeviceID and PaymentTypeID are positive. pTran is passed by ref because a device
        /// sale rewrites its Amount and CreditCardReference before SaveResTran stores it.
        /// </summary>
        public static bool SaveReservationTransaction(ref SdhTransaction pTran, int pActiveUserID)
        {
            if (pTran.PaymentDeviceID > 0 && pTran.PaymentTypeID > 0) // Pay Bay Transaction 
            {
                // A device of type Super skips the socket sale and is saved directly, like a
                // transaction with no device.
                int pd_type = SdlCache.GetPaymentDeviceType(pTran.PaymentDeviceID);
                if (pd_type == (int)Enums.PaymentDeviceTypes.Super)
                {
                    return pTran.SaveResTran(ref pTran, pActiveUserID);
                }
                else
                {
                    string reference;
                    decimal refundAmount, gratuityAmount;

                    if (SdlCache.SocketConnections != null && SdlCache.SocketConnections.Count > 0)
                    {
                        // Only the first cached connection whose DeviceID matches decides the
                        // outcome. That pass returns either the save result or false, and later
                        // connections are not tried.
                        for (int i = 0; i < SdlCache.SocketConnections.Count; i++)
                        {
                            if (SdlCache.SocketConnections[i].DeviceID == pTran.PaymentDeviceID)
                            {
                                if (SdlCache.SocketConnections[i].Handler.Connected)
                                {
                                    SuhPayBayInterface pbHandler = new SuhPayBayInterface(SdlCache.SocketConnections[i].Handler);
                                    // Runs a Sale on the device. On approval, the device supplies
                                    // the card reference, the amount to store and any gratuity
                                    // through the out parameters.
                                    if (pbHandler.startTransaction(Enums.PayBayTransactionType.Sale, pTran, out reference, out refundAmount, out gratuityAmount))
                                    {
                                        // BANK APPROVED THE TRANSACTION 
                                        pTran.Amount = refundAmount;
                                        pTran.CreditCardReference = reference;
                                        bool saveOk = pTran.SaveResTran(ref pTran, pActiveUserID);
                                        // A gratuity is posted only after the main save succeeds.
                                        // The method's result reflects the main save alone, not
                                        // the gratuity.
                                        if (saveOk && gratuityAmount > decimal.Zero)
                                        {
                                            // ADD GRATUITY AS SEPARATE TRANSACTION
                                            AddGratuity(pTran, gratuityAmount);
                                        }
                                        return saveOk;
                                    }
                                    else
                                    {
                                        SBase.Utils.WriteLog("Trans Failed", SBase.Utils.LogType.PayBayLog);
                                        // After a declined or failed sale, the socket is restarted
                                        // only if it has dropped. The transaction is not saved,
                                        // and the method returns false without retrying.
                                        if (!pbHandler.Handler.Connected)
                                        {
                                            SdlCache.RestartSocketConection(SdlCache.SocketConnections[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    SBase.Utils.WriteLog("Handler NOT Connected", SBase.Utils.LogType.PayBayLog);
                                    // A matching device whose socket is down gets a restart
                                    // request. The charge is not saved, so the caller sees false
                                    // and must try again.
                                    SdlCache.RestartSocketConection(SdlCache.SocketConnections[i]);
                                }
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // With no socket connections at all, the failure is only logged, and
                        // control falls through to the final false.
                        SBase.Utils.WriteLog("NO Socket Connections", SBase.Utils.LogType.PayBayLog);
                    }
                }
            }
            else // NO PAY BAY - NORMAL 
            {
                return pTran.SaveResTran(ref pTran, pActiveUserID);
            }
            // Reached when no cached connection matches the device, or when none exist.
            return false;
        }
        /// <summary>
        /// Charges accommodation for a conference's reservations and checks their transaction
        /// dates. It stops with false at the first blocking problem, with the reasons in pMessages.
        /// pMessages is created before any check, so callers can read it on every return path.
        /// </summary>
        public static bool AutoCharge(int pConferenceID, string pTerminalNo, out List<string> pMessages, int pActiveUserID, DateTime pOriginalDateArrival)
        {
            pMessages = new List<string>();
            SdhReservation conference = new SdhReservation(pConferenceID);
            List<SdhReservation> resers = SdhReservation.GetConfResers(pConferenceID, true);
            SdhTransactionGenerate gen = new SdhTransactionGenerate(pTerminalNo);
            // Accommodation is generated only when the venue's automation setting for this
            // conference is Always. Date checks below run even when it is not.
            bool autoChargeAccom = (SdlCache.ActiveVenue.AutomateTransactions(conference) == Enums.AutomateTransConsts.Always);
            if (resers != null && resers.Count > 0)
            {
                List<SdhReservation> confRooms = new List<SdhReservation>();
                List<SdhReservation> normalResers = new List<SdhReservation>();
                // Only active reservations are used. Conference reservations are excluded from
                // both lists here and are handled separately further down.
                confRooms.AddRange(resers.Where(a => a.IsConfRoom && a.IsActive));
                normalResers.AddRange(resers.Where(a => !a.IsConfRoom && !a.IsConference && a.IsActive));
                // Normal rooms are processed only when the venue automates accommodation charges
                // and the conference itself is a charge master.
                if (SdlCache.ActiveVenue.CMSAutomateAccomChg && conference.ChargeMaster && normalResers.Count > 0)
                {
                    foreach (SdhReservation normalRoom in normalResers)
                    {
                        // Charges are generated only for a conference without a group reservation
                        // folio, that is, a GroupReservationFolio of zero or below.
                        if (autoChargeAccom && conference.GroupReservationFolio <= 0)
                        {
                            // The room takes on the conference's charge-master setting and is
                            // saved before its charges are generated. A failed save ends the run
                            // with false.
                            if (!normalRoom.ChargeMaster && conference.ChargeMaster)
                            {
                                normalRoom.ChargeMaster = true;
                                if (!normalRoom.Save(pActiveUserID))
                                {
                                    pMessages.Add("Could not save conference !");
                                    return false;
                                }
                            }
                            List<SdhTransaction> accom_trans = gen.ChargeReservation(normalRoom, true, normalRoom.RateNameID, pActiveUserID, true, false);
                            // Any zero-amount charge for a non-room-block conference makes
                            // checkRatesDefined return text. The run then ends with a generic
                            // message, and the detailed list is not passed on. This method does
                            // not reverse charges made for earlier rooms.
                            if (!string.IsNullOrEmpty(checkRatesDefined(conference.ResTypeID, accom_trans)))
                            {
                                pMessages.Add("Could not save conference !");
                                return false;
                            }
                        }
                        List<String> changedDates;
                        // CheckTransactionDates fills changedDates for the room. Any entry stops
                        // the run, and the entries become the caller's messages.
                        CheckTransactionDates(normalRoom, out changedDates, pActiveUserID, pOriginalDateArrival);
                        if (changedDates.Count > 0)
                        {
                            pMessages.AddRange(changedDates);
                            return false;
                        }
                    }
                }
                // Conference rooms are gated only by the venue's conference-charge setting, not by
                // the charge-master checks used for normal rooms.
                if (SdlCache.ActiveVenue.CMSAutomateConfChg)
                {
                    if (confRooms.Count > 0)
                    {
                        bool autoCharge = true;
                        foreach (SdhReservation confRoom in confRooms)
                        {
                            if (autoCharge && autoChargeAccom && conference.GroupReservationFolio <= 0)
                            {
                                List<SdhTransaction> cr_trans = gen.ChargeReservation(confRoom, true, confRoom.RateNameID, pActiveUserID, true, false);
                                // The result of the rate check is not used here, so missing rates
                                // on conference rooms do not stop the run.
                                checkRatesDefined(conference.ResTypeID, cr_trans);
                            }
                            List<String> changedDates;
                            CheckTransactionDates(confRoom, out changedDates, pActiveUserID, pOriginalDateArrival);
                            if (changedDates.Count > 0)
                            {
                                pMessages.AddRange(changedDates);
                                return false;
                            }
                        }
                    }
                    // CHECK FOR ANY CONFERENCES AS THIS ONE'S ROOM BLOCK CAN BE EXTENDED AND WILL HAVE SOME DIFFERENCES 
                    List<SdhReservation> confs = new List<SdhReservation>();
                    // Messages from nested conference reservations are collected but do not cause
                    // a false return, so the method still ends with true.
                    confs.AddRange(resers.Where(a => a.IsConference && a.IsActive));
                    if (confs.Count > 0)
                    {
                        List<string> changedConfs = new List<string>();
                        foreach (SdhReservation conf in confs)
                        {
                            CheckTransactionDates(conf, out changedConfs, pActiveUserID, pOriginalDateArrival);
                            pMessages.AddRange(changedConfs);
                        }
                    }
                }
            }
            // A conference with no reservations at all also returns true, with no messages.
            return true;
        }
        /// <summary>
        /// Returns a message listing every transaction with a zero Amount, each as date, product
        /// name and product description. It returns an empty string for room-block types, for a
        /// null list, or when every amount is non-zero.
        /// </summary>
        private static string checkRatesDefined(int pResTypeID, List<SdhTransaction> pTrans)
        {
            List<SdhTransaction> lstTrans = pTrans;
            if (pResTypeID != (int)Enums.ResTypes.ROOMBLOCK && lstTrans != null) // LIST INVALID RULES
            {
                SdhProduct product;
                bool has_error = false;
                string msg = "No rate has been defined for the following:\n";
                for (int cnt = 0; cnt < lstTrans.Count; cnt++)
                {
                    if (lstTrans[cnt].Amount == decimal.Zero) // SKIP IF THERE ARE NO RULES  
                    {
                        // First throws if the product is not in SdlCache.Products, and this method
                        // does not catch it.
                        product = SdlCache.Products.First(P => P.ProductID == lstTrans[cnt].ProductID);
                        has_error = true;
                        msg += "\n" + lstTrans[cnt].DateEffective.ToString("dd MMMM yyyy") + " - " + product.Name + " - " + product.Description;
                    }
                }
                // The header text is returned only when at least one zero-amount line was found.
                return (has_error) ? msg : "";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// For each edited transaction, loads the stored version, from the quote when pQuoteID is
        /// positive and otherwise by id. Transactions with no change are skipped. For changed ones
        /// it normalises the sign, recomputes levies and tax, then saves. A failed save sets the
        /// result to false, and the remaining transactions are still processed.
        /// </summary>
        public static bool SaveEditedTransactions(List<SdhTransaction> pTrans, int pResID, int pRateNameID, string pTerminalNo, bool pCommissionRecalc, int pQuoteID, int pQuoteOtherAccID, int pActiveUserID)
        {
            bool ok = true;
            try
            {
                for (int i = 0; i < pTrans.Count; i++)
                {
                    // In quote mode, if GetQuoteTransaction finds nothing, currTran stays this
                    // blank instance and is compared as it is.
                    SdhTransaction currTran = new SdhTransaction(pTrans[i].TransactionType);
                    SdhTransaction newTran;
                    if (pQuoteID > 0)
                    {
                        List<SdhTransaction> trans = GetQuoteTransaction(pTrans[i].TransactionID);
                        if (trans.Count > 0)
                        {
                            currTran = trans[0];
                        }
                    }
                    else
                    {
                        currTran.Load(pTrans[i].TransactionID);
                    }
                    // Check if something changed 
                    if (currTran == null || pTrans[i].DateEffective != currTran.DateEffective || pTrans[i].BankDate != currTran.BankDate || pTrans[i].Comments != currTran.Comments
                        || pTrans[i].Amount != (currTran.Amount * currTran.Quantity) || pTrans[i].Quantity != currTran.Quantity)
                    {
                        if (pTrans[i].Amount != decimal.Zero)
                        {
                            // The sign is decided before the amount is multiplied by quantity. A
                            // comment of exactly "General Discount" forces a negative result even
                            // for a positive entry.
                            bool isNeg = (pTrans[i].Amount < decimal.Zero || pTrans[i].Comments == "General Discount");
                            // Multiplies by the newly entered quantity. For
                            // example, -5 with a quantity of 2 gives -10, which is already
                            // negative and so stays as it is.
                            pTrans[i].Amount = pTrans[i].Amount * pTrans[i].Quantity;
                            // Both branches make the product's sign match isNeg. For example, 5
                            // with quantity -2 gives -10, and isNeg is false, so it becomes 10. A
                            // "General Discount" of 5 with quantity 2 gives 10, which becomes -10.
                            if (isNeg && pTrans[i].Amount > decimal.Zero)
                            {
                                pTrans[i].Amount = pTrans[i].Amount * decimal.MinusOne;
                            }
                            else if (!isNeg && pTrans[i].Amount < decimal.Zero)
                            {
                                pTrans[i].Amount = pTrans[i].Amount * decimal.MinusOne;
                            }
                            // An expense type overrides the sign chosen above: credit types end
                            // negative and all other expense types end positive.
                            if (pTrans[i].ExpenseTypeID > 0)
                            {
                                SdlExpenseType et = SdlExpenseTypes.GetExpenseType(pTrans[i].ExpenseTypeID);
                                if ((et.IsCredit && pTrans[i].Amount > decimal.Zero) || (!et.IsCredit && pTrans[i].Amount < decimal.Zero))
                                {
                                    pTrans[i].Amount = pTrans[i].Amount * decimal.MinusOne;
                                }
                            }
                        }
                        else
                        {
                            // A zero amount clears every tax field, so no stale tax survives on a
                            // line that was zeroed out.
                            pTrans[i].Amount = decimal.Zero;
                            pTrans[i].Tax1 = decimal.Zero;
                            pTrans[i].Tax1ID = -1;
                            pTrans[i].Tax1Perc = 0;
                        }
                        if (currTran != null)
                        {
                            // Amounts are compared as two-decimal strings. For example, 10.004 and
                            // 10.001 both read 10.00, so they do not count as a change.
                            pTrans[i].ValueChanged = (currTran.Quantity != pTrans[i].Quantity || currTran.Amount.ToString("0.00") != pTrans[i].Amount.ToString("0.00") || currTran.AmountInclLevies.ToString("0.00") != pTrans[i].AmountInclLevies.ToString("0.00"));
                        }
                        // Tax source is chosen in priority order: product or levy first, then
                        // expense type, then payment type. A transaction that is none of these
                        // keeps its existing tax fields.
                        if (pTrans[i].ProductID > 0 || pTrans[i].LevyID > 0)
                        {
                            List<Structs.TaxInfo> infos = null;
                            if (pTrans[i].ProductID > 0)
                            {
                                // Accommodation products take tax from their product type. Other
                                // products use CategoryID when it is positive and fall back to the
                                // product type otherwise.
                                if (SdlCache.IsAccommodation(pTrans[i].ProductID))
                                {
                                    infos = SdhTaxes.GetTaxInfos(SdlCache.GetProductTypeID(pTrans[i].ProductID), pResID);
                                }
                                else
                                {
                                    infos = SdhTaxes.GetTaxInfos((pTrans[i].CategoryID > 0) ? pTrans[i].CategoryID : SdlCache.GetProductTypeID(pTrans[i].ProductID), pResID);
                                }
                            }
                            else if (pTrans[i].LevyID > 0)
                            {
                                infos = SdhTaxes.GetLevyTaxInfos(pTrans[i].LevyID);
                            }
                            // GenerateLevyTran gets a local copy of the amount. Anything it writes
                            // back through ref stays in amt and does not reach the transaction's
                            // Amount.
                            decimal amt = pTrans[i].Amount;
                            pTrans[i].LevyTrans = SdhTransactionGenerate.GenerateLevyTran(ref amt, pTrans[i].Quantity, pResID, pTrans[i].ProductID, pTrans[i].DateEffective, SdhLevies.GetLevies(pRateNameID), pTerminalNo);
                            if (infos != null)
                            {
                                for (int j = 0; j < infos.Count; j++)
                                {
                                    // Only the first tax entry is applied, and only if it is
                                    // active; later entries are ignored. Here Tax1Perc takes the
                                    // plain percentage even when isLongStay is set.
                                    if (j == 0 && infos[j].mIsActive)
                                    {
                                        pTrans[i].Tax1ID = infos[j].mTaxID;
                                        bool isLongStay;
                                        pTrans[i].Tax1 = SdlCache.CalculateTax(out isLongStay, pTrans[i].Amount, infos[j].mTaxID, pTrans[i].ProductID, pTrans[i].DateEffective, false, pTrans[i].RateNameID);
                                        pTrans[i].Tax1Perc = infos[j].mPercentage;
                                        pTrans[i].IsLongStay = isLongStay;
                                    }
                                }
                            }
                        }
                        else if (pTrans[i].ExpenseTypeID > 0)
                        {
                            // Tax is cleared first, so a non-taxable expense type or an empty tax
                            // list leaves the line with no tax.
                            pTrans[i].Tax1 = decimal.Zero;
                            pTrans[i].Tax1ID = -1;
                            pTrans[i].Tax1Perc = 0;
                            if (SdlCache.GetExpenseTypeIsTaxable(pTrans[i].ExpenseTypeID))
                            {
                                List<Structs.TaxInfo> taxInfos = SdlCache.GetExpenseTaxInfos(pTrans[i].ExpenseTypeID);
                                if (taxInfos != null)
                                {
                                    for (int j = 0; j < taxInfos.Count; j++)
                                    {
                                        if (taxInfos[j].mIsActive && j == 0 && taxInfos[j].mIsActive)
                                        {
                                            pTrans[i].Tax1ID = taxInfos[j].mTaxID;
                                            bool isLongStay;
                                            pTrans[i].Tax1 = SdlCache.CalculateTax(out isLongStay, pTrans[i].Amount, taxInfos[j].mTaxID, pTrans[i].ProductID, pTrans[i].DateEffective, false, pTrans[i].RateNameID);
                                            pTrans[i].Tax1Perc = taxInfos[j].mPercentage;
                                            pTrans[i].IsLongStay = isLongStay;
                                        }
                                    }
                                }
                            }
                        }
                        else if (pTrans[i].PaymentTypeID > 0)
                        {
                            // Payments are stored as negative amounts
                            if (pTrans[i].Amount > decimal.Zero)
                            {
                                pTrans[i].Amount = 0 - pTrans[i].Amount;
                            }
                            pTrans[i].Tax1 = decimal.Zero;
                            pTrans[i].Tax1ID = -1;
                            pTrans[i].Tax1Perc = 0;
                        }
                        // For a booking-commission edit, the reservation's commission-recalc flag
                        // is turned off once. The parameter is set to false so later transactions
                        // in the same batch skip this call.
                        if (pTrans[i].ExpenseTypeID == (int)Enums.ExpenseTypes.BookingCommision)
                        {
                            if (pCommissionRecalc)
                            {
                                pCommissionRecalc = false;
                                SdhReservation.SetCommissionRecalc(pResID, pCommissionRecalc);
                            }
                        }
                        newTran = pTrans[i];
                        if (pQuoteID > 0)
                        {
                            // A quote edit replaces the row: the stored quote transaction is
                            // deleted, then the edited one is inserted. A failed insert only sets
                            // ok to false.
                            SdhQuote.DeleteTransaction(newTran.TransactionID);
                            if (!newTran.InsertQuote(DateTime.Now, pQuoteOtherAccID, pQuoteID, pActiveUserID))
                            {
                                ok = false;
                            }
                        }
                        else if (!newTran.EditTransaction("Transaction edited", pActiveUserID))
                        {
                            // A failed normal edit marks the batch as not fully saved, and the
                            // loop continues with the next transaction.
                            ok = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the batch, and transactions saved before it keep their
                // changes in this method.
                throw new Exception("Could not save edited transactions", ex);
            }
            // The activity entry is written whenever the loop finishes without an exception, even
            // when nothing changed or a save failed.
            SdlActivityLog.AddActivity("Reservation transaction(s) were edited", Enums.ActivityCategory.Reservation, pResID, pActiveUserID);
            return ok;
        }

        /// <summary>
        /// Builds income transactions from charge lines and saves them to a quote, a reservation or
        /// an account. The reservation and quote are taken from the first line only, for the whole
        /// batch. With pRepeatCharges, every line is charged once per date of the stay; otherwise
        /// each line is charged once.
        /// </summary>
        public static bool SaveChargeProductTransactions(List<Structs.ChargeProductTransStruct> pProdInfos, int pAccountID, int pContactID, string pTerminalNo, bool pRepeatCharges, int pActiveUserID)
        {
            if (pProdInfos.Count <= 0)
            {
                // An empty batch counts as success and writes no activity entry.
                return true;
            }
            // ok holds the result of the last save attempted. For example, if the first of three
            // lines fails and the third succeeds, the method returns true. Lines that are skipped
            // leave ok unchanged.
            bool ok = false;
            int qty;
            decimal amt;
            SdhTransaction newTran;
            SdhReservation res = null;
            SdhQuote quote = null;
            if (pProdInfos[0].ReservationID > 0)
            {
                res = new SdhReservation(pProdInfos[0].ReservationID);
            }
            else
            {
                // res is never null after this, which lets the routing below test
                // res.ReservationID even for account-only charges.
                res = new SdhReservation();
            }
            if (pProdInfos[0].QuoteID > 0)
            {
                quote = new SdhQuote(pProdInfos[0].QuoteID, Enums.ShAppTypes.RES);
            }
            try
            {
                if (pRepeatCharges)
                {
                    // One round of all lines is charged for each date GetDates yields from arrival
                    // to departure. The conference flag is passed so conference stays can be
                    // counted differently.
                    List<DateTime> dateList2 = SdlCache.GetDates(res.DateArrival, res.DateDeparture, res.IsConference || res.IsConfRoom);
                    if (dateList2 != null)
                    {
                        for (int i = 0; i < dateList2.Count; i++)
                        {
                            foreach (Structs.ChargeProductTransStruct prodInfo in pProdInfos)
                            {
                                qty = 0;
                                amt = default(decimal);
                                newTran = new SdhTransaction(Enums.TransactionTypes.Income);
                                // Ids of zero or below are stored as -1, and CategoryID is stored
                                // as 0, so later checks can rely on a positive value meaning the
                                // id is set.
                                newTran.ReservationID = (prodInfo.ReservationID > 0) ? prodInfo.ReservationID : -1;
                                newTran.ProductID = (prodInfo.ProductID > 0) ? prodInfo.ProductID : -1;
                                newTran.PackageID = (prodInfo.PackageID > 0) ? prodInfo.PackageID : -1;
                                newTran.LevyID = (prodInfo.LevyID > 0) ? prodInfo.LevyID : -1;
                                newTran.ExpenseTypeID = (prodInfo.ExpenseTypeID > 0) ? prodInfo.ExpenseTypeID : -1;
                                // The effective date follows the date of the loop.
                                newTran.DateEffective = dateList2[i];
                                newTran.Comments = (!string.IsNullOrEmpty(prodInfo.Comments)) ? prodInfo.Comments : "";
                                newTran.Adults = ((prodInfo.Adults > 0) ? prodInfo.Adults : Convert.ToInt16(0));
                                newTran.Child1 = Convert.ToInt16(0);
                                newTran.Child2 = Convert.ToInt16(0);
                                newTran.Child3 = Convert.ToInt16(0);
                                // Child counts are copied only when there are no adults. A line
                                // with adults always stores zero children.
                                if (newTran.Adults <= 0)
                                {
                                    newTran.Child1 = ((prodInfo.Child1 > 0) ? prodInfo.Child1 : Convert.ToInt16(0));
                                    newTran.Child2 = ((prodInfo.Child2 > 0) ? prodInfo.Child2 : Convert.ToInt16(0));
                                    newTran.Child3 = ((prodInfo.Child3 > 0) ? prodInfo.Child3 : Convert.ToInt16(0));
                                }
                                newTran.RateNameID = ((prodInfo.RateNameID > 0) ? prodInfo.RateNameID : -1);
                                newTran.StorageAreaID = ((prodInfo.StorageAreaID > 0) ? prodInfo.StorageAreaID : -1);
                                newTran.CategoryID = (prodInfo.CategoryID > 0) ? prodInfo.CategoryID : 0;
                                // The repeat path charges only lines with a positive quantity and
                                // a positive amount; other lines are skipped for every date.
                                if (prodInfo.Quantity > 0 && prodInfo.Amount > decimal.Zero)
                                {
                                    qty = prodInfo.Quantity;
                                    amt = prodInfo.Amount;
                                    if (qty > 0)
                                    {
                                        // Amount and AmountInclLevies are both per-unit values
                                        // scaled to the line total. For example, 12.50 at quantity
                                        // 3 gives 37.50.
                                        amt *= qty;
                                        newTran.Amount = amt;
                                        newTran.AmountInclLevies = prodInfo.AmountInclLevies * qty;
                                        List<Structs.TaxInfo> infos = null;
                                        if (newTran.ProductID > 0)
                                        {
                                            infos = SdhTaxes.GetTaxInfos((newTran.CategoryID > 0) ? newTran.CategoryID : SdlCache.GetProductTypeID(newTran.ProductID), res.ReservationID);
                                        }
                                        else if (newTran.LevyID > 0)
                                        {
                                            infos = SdhTaxes.GetLevyTaxInfos(newTran.LevyID);
                                        }
                                        if (infos != null)
                                        {
                                            for (int j = 0; j < infos.Count; j++)
                                            {
                                                if (j == 0 && infos[j].mIsActive)
                                                {
                                                    newTran.Tax1ID = infos[j].mTaxID;
                                                    bool isLongStay;
                                                    // On the repeat path, tax is calculated against each
                                                    // charge's own effective date.
                                                    newTran.Tax1 = SdlCache.CalculateTax(out isLongStay, newTran.Amount, infos[j].mTaxID, newTran.ProductID, newTran.DateEffective, false, newTran.RateNameID);
                                                    // A long-stay result switches the stored percentage
                                                    // to the rule percentage rather than the plain one.
                                                    newTran.Tax1Perc = (isLongStay) ? infos[j].mRulePercentage : infos[j].mPercentage;
                                                    newTran.IsLongStay = isLongStay;
                                                }
                                            }
                                        }
                                        newTran.AccountID = pAccountID;
                                        newTran.ContactID = pContactID;
                                        newTran.Quantity = Convert.ToInt16(qty);
                                        newTran.TerminalID = pTerminalNo;
                                        if (res != null && res.IsConference)
                                        {
                                            newTran.ConfResID = res.ConfResID;
                                        }
                                        // Routing order is: quote first, then reservation through
                                        // SaveReservationTransaction, which may run a device sale,
                                        // then account through SaveNewTransaction. With none of
                                        // these, nothing is saved.
                                        if (quote != null)
                                        {
                                            ok = newTran.InsertQuote(DateTime.Now, newTran.AccountID, pProdInfos[0].QuoteID, pActiveUserID);
                                        }
                                        else if (res.ReservationID > 0)
                                        {
                                            ok = SaveReservationTransaction(ref newTran, pActiveUserID);
                                        }
                                        else if (pAccountID > 0)
                                        {
                                            if (SaveNewTransaction(newTran, pAccountID, -1, newTran.ProductID, -1, false, pActiveUserID) != null)
                                            {
                                                ok = true;
                                            }
                                        }
                                        // Stock is updated after the save call, whether or not
                                        // that save succeeded. Minibar lines with a storage area
                                        // lower stock on hand by the quantity. Other lines record
                                        // recipe sales using the TransactionID the save produced.
                                        if (prodInfo.IsMiniBarProduct && newTran.StorageAreaID > 0)
                                        {
                                            SdhProduct.UpdateStockOnHand(newTran.ProductID, newTran.StorageAreaID, (newTran.Quantity * -1), false, pActiveUserID);
                                        }
                                        else
                                        {
                                            Recipes.SaveRecipeSalesData(newTran.TransactionID, newTran.ProductID, newTran.StorageAreaID, newTran.Quantity);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (Structs.ChargeProductTransStruct prodInfo2 in pProdInfos)
                    {
                        qty = 0;
                        amt = default(decimal);
                        newTran = new SdhTransaction(Enums.TransactionTypes.Income);
                        newTran.ReservationID = (prodInfo2.ReservationID > 0) ? prodInfo2.ReservationID : -1;
                        newTran.ProductID = (prodInfo2.ProductID > 0) ? prodInfo2.ProductID : -1;
                        newTran.PackageID = (prodInfo2.PackageID > 0) ? prodInfo2.PackageID : -1;
                        newTran.LevyID = (prodInfo2.LevyID > 0) ? prodInfo2.LevyID : -1;
                        newTran.ExpenseTypeID = (prodInfo2.ExpenseTypeID > 0) ? prodInfo2.ExpenseTypeID : -1;
                        // DateTime.MinValue means no date was given, so the charge falls on the
                        // reservation's arrival date.
                        newTran.DateEffective = (prodInfo2.EffectiveDate != DateTime.MinValue) ? prodInfo2.EffectiveDate : res.DateArrival;
                        newTran.Comments = (!string.IsNullOrEmpty(prodInfo2.Comments)) ? prodInfo2.Comments : "";
                        newTran.Adults = ((prodInfo2.Adults > 0) ? prodInfo2.Adults : Convert.ToInt16(0));
                        newTran.Child1 = Convert.ToInt16(0);
                        newTran.Child2 = Convert.ToInt16(0);
                        newTran.Child3 = Convert.ToInt16(0);
                        if (newTran.Adults <= 0)
                        {
                            newTran.Child1 = ((prodInfo2.Child1 > 0) ? prodInfo2.Child1 : Convert.ToInt16(0));
                            newTran.Child2 = ((prodInfo2.Child2 > 0) ? prodInfo2.Child2 : Convert.ToInt16(0));
                            newTran.Child3 = ((prodInfo2.Child3 > 0) ? prodInfo2.Child3 : Convert.ToInt16(0));
                        }
                        newTran.RateNameID = ((prodInfo2.RateNameID > 0) ? prodInfo2.RateNameID : -1);
                        newTran.StorageAreaID = ((prodInfo2.StorageAreaID > 0) ? prodInfo2.StorageAreaID : -1);
                        newTran.CategoryID = (prodInfo2.CategoryID > 0) ? prodInfo2.CategoryID : 0;
                        // This path accepts a zero quantity or a zero amount, but only lines with
                        // a positive quantity are saved below. A zero-amount line with quantity 1
                        // is saved at zero.
                        if (prodInfo2.Quantity > -1 && prodInfo2.Amount > decimal.MinusOne)
                        {
                            qty = prodInfo2.Quantity;
                            amt = prodInfo2.Amount;
                            newTran.AmountInclLevies = prodInfo2.AmountInclLevies;
                            if (qty > 0)
                            {
                                amt *= qty;
                                // AmountInclLevies is a per-unit value and is scaled to the line
                                // total, as on the repeat path.
                                newTran.AmountInclLevies *= qty;
                                newTran.Amount = amt;
                                List<Structs.TaxInfo> infos = null;
                                if (newTran.ProductID > 0)
                                {
                                    infos = SdhTaxes.GetTaxInfos((newTran.CategoryID > 0) ? newTran.CategoryID : SdlCache.GetProductTypeID(newTran.ProductID), (res != null) ? res.ReservationID : -1);
                                }
                                else if (newTran.LevyID > 0)
                                {
                                    infos = SdhTaxes.GetLevyTaxInfos(newTran.LevyID);
                                }
                                if (infos != null)
                                {
                                    for (int j = 0; j < infos.Count; j++)
                                    {
                                        if (j == 0 && infos[j].mIsActive)
                                        {
                                            newTran.Tax1ID = infos[j].mTaxID;
                                            bool isLongStay;
                                            if (quote != null)
                                            {
                                                // A quote is taxed over its stay dates without
                                                // forcing the long-stay rule. A reservation uses its
                                                // own dates and its ForceLongStayRule setting.
                                                newTran.Tax1 = SdlCache.CalculateTax(out isLongStay, newTran.Amount, infos[j].mTaxID, newTran.ProductID, quote.DateArrival, quote.DateDeparture, false, newTran.RateNameID);
                                            }
                                            else
                                            {
                                                newTran.Tax1 = SdlCache.CalculateTax(out isLongStay, newTran.Amount, infos[j].mTaxID, newTran.ProductID, res.DateArrival, res.DateDeparture, res.ForceLongStayRule, newTran.RateNameID);
                                            }
                                            newTran.Tax1Perc = (isLongStay) ? infos[j].mRulePercentage : infos[j].mPercentage;
                                            newTran.IsLongStay = isLongStay;
                                        }
                                    }
                                }
                                newTran.AccountID = pAccountID;
                                newTran.ContactID = pContactID;
                                newTran.Quantity = Convert.ToInt16(qty);
                                newTran.TerminalID = pTerminalNo;
                                if (res != null && res.IsConference)
                                {
                                    newTran.ConfResID = res.ConfResID;
                                }
                                if (quote != null)
                                {
                                    ok = newTran.InsertQuote(DateTime.Now, newTran.AccountID, pProdInfos[0].QuoteID, pActiveUserID);
                                }
                                else if (res.ReservationID > 0)
                                {
                                    ok = SaveReservationTransaction(ref newTran, pActiveUserID);
                                }
                                else if (pAccountID > 0)
                                {
                                    if (SaveNewTransaction(newTran, pAccountID, -1, newTran.ProductID, -1, false, pActiveUserID) != null)
                                    {
                                        ok = true;
                                    }
                                }
                                // Levy transactions are cleared after saving, so they are not
                                // carried with this transaction once it has been stored.
                                newTran.LevyTrans = null;
                                if (prodInfo2.IsMiniBarProduct && newTran.StorageAreaID > 0)
                                {
                                    SdhProduct.UpdateStockOnHand(newTran.ProductID, newTran.StorageAreaID, (newTran.Quantity * -1), false, pActiveUserID);
                                }
                                else
                                {
                                    Recipes.SaveRecipeSalesData(newTran.TransactionID, newTran.ProductID, newTran.StorageAreaID, newTran.Quantity);
                                }
                            }
                        }
                    }
                }
                // One activity entry is written per batch, and only when the last save succeeded.
                // Its target follows the same routing order as the saves.
                if (ok)
                {
                    if (quote != null)
                    {
                        SdlActivityLog.AddActivity("User added charges to " + ((quote.IsWaitlist) ? "waitlist" : "quote") + " #" + res.ReservationID, Enums.ActivityCategory.Reservation, -1, pActiveUserID);
                    }
                    else if (res.ReservationID > 0)
                    {
                        SdlActivityLog.AddActivity("User added charges to reservation", Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);
                    }
                    else if (pAccountID > 0)
                    {
                        SdlActivityLog.AddActivity("User added charges to account", Enums.ActivityCategory.Account, pAccountID, pActiveUserID);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not save charge products transactions", ex);
            }
            return ok;
        }
        /// <summary>
        /// Invoices a booking that has no payments on the venue account and a zero balance. It
        /// returns the new invoice id, or -1 when the reservation id is not positive or no invoice
        /// was saved. The guest side is tried first, then the account side.
        /// </summary>
        public static int InvoiceRefundedZeroBalancedBooking(SdhReservation pRes, int pActiveUserID, int pAccID = -1)
        {
            if (pRes.ReservationID <= 0)
            {
                return -1;
            }
            if (pAccID <= 0)
            {
                // Without an explicit account, the reservation's agent is used for the
                // account-side attempt.
                pAccID = pRes.AgentID;
            }
            // Any uncancelled payment for this reservation posted to the venue's own account
            // blocks invoicing entirely.
            int count = SBase.Utils.CountRows("SdTransactions", " WHERE Cancel_TransactionID IS NULL AND PaymentTypeID IS NOT NULL AND ReservationID=" + pRes.ReservationID.ToString() + " AND AccountID=" + SdlCache.ActiveVenue.AccountID.ToString());
            if (count > 0)
            {
                return -1;
            }
            // The guest-side invoice is addressed to the reservation's contact, with no account.
            // If its save fails, the account-side attempt still runs.
            if (getBalance(pRes, false) == decimal.Zero)
            {
                List<SdhTransaction> trans = getAllTransactions(pRes, -1);
                if (trans != null && trans.Count > 0)
                {
                    SdhInvoice invoice = new SdhInvoice();
                    invoice.ReservationID = pRes.ReservationID;
                    invoice.AccountID = -1;
                    invoice.ContactID = SdhReservation.GetContactID(pRes.ReservationID);
                    invoice.VenueID = SdlCache.ActiveVenue.VenueID;
                    invoice.Comments = "Folio: " + pRes.ReservationID.ToString() + " - " + SdhReservation.GetGuestName(pRes.ReservationID);
                    invoice.Transactions = trans;
                    string errMsg = string.Empty;
                    if (invoice.SaveInvoice(pActiveUserID, out errMsg))
                    {
                        return invoice.InvoiceID;
                    }
                }
            }
            // The account-side attempt needs a positive account and a zero balance from getBalance
            // with its flag set to true. The invoice covers the transactions getAllTransactions
            // returns for that account.
            if (pAccID > 0 && getBalance(pRes, true) == decimal.Zero)
            {
                List<SdhTransaction> trans = getAllTransactions(pRes, pAccID);
                if (trans != null && trans.Count > 0)
                {
                    SdhInvoice invoice = new SdhInvoice();
                    invoice.ReservationID = pRes.ReservationID;
                    invoice.AccountID = (pAccID > 0) ? pAccID : -1;
                    // pAccID is positive in this branch, so the invoice is addressed to the
                    // account with no contact, and the comment shows the account name.
                    invoice.ContactID = (pAccID > 0) ? -1 : SdhReservation.GetContactID(pRes.ReservationID);
                    invoice.VenueID = SdlCache.ActiveVenue.VenueID;
                    invoice.Comments = "Folio: " + pRes.ReservationID.ToString() + " - " + ((pAccID > 0) ? SdlAccount.GetName(pAccID) : SdhReservation.GetGuestName(pRes.ReservationID));
                    invoice.Transactions = trans;
                    string errMsg = string.Empty;
                    if (invoice.SaveInvoice(pActiveUserID, out errMsg))
                    {
                        return invoice.InvoiceID;
                    }
                }
            }
            // -1 covers both a non-zero balance and an invoice save that failed on both sides.
            return -1;
        }
    }
}
