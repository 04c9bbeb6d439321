/*
 * Builds levy rows for a charge, moves group transactions between a group master and its member
 * reservations, and computes and stores reservation balances from SdTransactions.
 * GenerateLevyTrans takes levies off a charge amount. It hands the reduced charge and its tax back
 * through ref parameters and returns the levy rows as a list. The group and reservation balance
 * methods all call calcReservationBalance. That method sums guest rows (no AccountID) and account
 * rows separately, then adds debtor allocations, fetched on a second thread, to the account side.
 * UpdateBalances writes the two sums back to SdReservations, and the charge and payment Calc
 * methods each run one SUM query limited to the active venue and to uncancelled rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using SBase;
using System.Threading;
using System.Linq;


namespace BelraBex
{

    public partial class SdhTransaction
    {
        #region Generate Transaction Stuff

        /// <summary>
        /// Returns the levy rows made for pTran, or null when the product is not found, no levy
        /// list exists, or no row is produced. When levies exist, pAmount comes back as the base
        /// amount less every deducted levy, and pTaxAmount as the tax on that remainder. A negative
        /// incoming pAmount returns null at once and leaves both ref values untouched. Levies that
        /// are not Normal are handled in a first pass; Normal levies get a second pass, which only
        /// runs when their raw amounts sum above zero.
        /// </summary>
        public static List<SdhTransaction> GenerateLevyTrans(SdhTransaction pTran, ref decimal pAmount, ref decimal pTaxAmount)
        {
            try
            {
                if (pAmount < 0)
                    return null;

                // An edited charge starts from Amount; an unedited one starts from
                // AmountInclLevies when that is set. For example, AmountInclLevies 1150 wins over
                // Amount 1000. Only pAmount uses this base; the levy calculations below work from
                // pTran.Amount.
                if (pTran.ValueChanged)
                    pAmount = pTran.Amount;
                else
                    pAmount = (pTran.AmountInclLevies != 0) ? pTran.AmountInclLevies : pTran.Amount;
                // Until levies are applied, the tax handed back is the charge's own Tax1, and it
                // stays the result when no levy list is found.
                pTaxAmount = pTran.Tax1;

                SdhProduct product = SdhProducts.GetProduct(pTran.ProductID);
                if (product == null)
                    return null;

                List<SdhTransaction> lLevyTransactions = new List<SdhTransaction>();
                SdhTransaction lTran;

                // Levies come from the rate name when one is set, otherwise from the package. With
                // neither, lLevies is null, and the method returns null with pAmount and
                // pTaxAmount at their starting values.
                List<Structs.RateLevyInfo> lLevies = (pTran.RateNameID > 0) ? SdhLevies.GetLevies(pTran.RateNameID) : (pTran.PackageID > 0) ? SdhLevies.GetLevies(pTran.PackageID) : null;
                decimal lLevyAmount = 0;
                if (lLevies != null)
                {
                    if (lLevies.Count > 0)
                    {
                        // Only the first entry of this list is read, and only when it is active,
                        // in the inclusive branch below.
                        List<Structs.TaxInfo> lTaxInfos = SdhTaxes.GetTaxInfos(product.ProductTypeID, pTran.ReservationID);
                        // lNoTax makes the inclusive tax deduction happen once per call, so
                        // several inclusive levies all work from the same tax-excluded base.
                        bool lNoTax = false;
                        decimal lAmountExclTax = pTran.Amount;
                        decimal lTaxAmount = 0;
                        decimal lPercentageLevyAmount = 0;

                        for (int i = 0; i < lLevies.Count; i++)
                        {
                            // Accommodation-only levies are skipped for non-accommodation
                            // products, and inactive levies are skipped next; the second pass
                            // applies the same two filters.
                            if (SdhProducts.IsTypeNonAccommodation(product.ProductTypeID) && lLevies[i].mLevyInfo.mAccomOnly)
                                continue;

                            lTran = null;

                            if (!lLevies[i].mLevyInfo.mIsActive)
                                continue;

                            // The switch only gathers data. Normal levies add their raw amount to
                            // lPercentageLevyAmount, which later just decides whether the second
                            // pass runs. Inclusive levies set up the tax-excluded base.
                            switch (lLevies[i].mLevyRateType)
                            {
                                case 1: //Normal
                                    lPercentageLevyAmount += Convert.ToDecimal(lLevies[i].mLevyInfo.mAmount);
                                    break;
                                case 2: //Inclusive
                                    if (!lNoTax)
                                    {
                                        lNoTax = true;

                                        if (lTaxInfos != null && lTaxInfos.Count > 0 && lTaxInfos[0].mIsActive)
                                        {
                                            // The tax is worked out on the whole pTran.Amount,
                                            // with the levy percentage added to the tax
                                            // percentage. When this levy is a percentage type, the
                                            // inner loop adds the amount of every entry in
                                            // lLevies.
                                            decimal lTaxPerc = SdhTaxes.GetTaxPercentage(lTaxInfos[0].mTaxID, pTran.RateNameID);
                                            decimal lLevyPerc = 0;

                                            if (lLevies[i].mLevyInfo.mAmountType == Enums.LevyAmountTypes.Percentage)
                                            {
                                                for (int j = 0; j < lLevies.Count; j++)
                                                {
                                                    lLevyPerc += Convert.ToDecimal(lLevies[j].mLevyInfo.mAmount);
                                                }
                                            }

                                            lTaxAmount = CalcTax(pTran.Amount, (lTaxPerc + lLevyPerc));
                                        }
                                        // If the first tax info is missing or inactive, lTaxAmount
                                        // stays 0 and the base remains the full pTran.Amount.
                                        lAmountExclTax = lAmountExclTax - lTaxAmount;
                                    }
                                    break;
                                case 3: //Advance Charge/External Commission
                                    //Dont do anything here, the amount is accounted for when the transaction is create outside of this function.
                                    break;
                            }

                            // Do the actual calculation
                            if (lLevies[i].mLevyRateType != (int)Enums.LevyRateTypes.Normal)
                            {
                                // A percentage levy takes its share of the base. With
                                // lAmountExclTax at 1000 and a 2 percent levy, (1000 / 100) * 2 =
                                // 20, and pAmount drops by 20 unless the levy is an advance
                                // charge.
                                if (lLevies[i].mLevyInfo.mAmountType == Enums.LevyAmountTypes.Percentage)
                                    lLevyAmount = (lAmountExclTax / 100) * Convert.ToDecimal(lLevies[i].mLevyInfo.mAmount);
                                else
                                {
                                    // The duplicate check below matches existing rows by contact
                                    // when the charge has no account, otherwise by account.
                                    string lFilter = (pTran.AccountID <= 0) ? " AND ContactID=" + pTran.ContactID.ToString() : " AND AccountID=" + pTran.AccountID.ToString();
                                    // This check applies to accommodation charges not from a
                                    // split, on a reservation transferred from
                                    // OriginalReservationID. If an uncancelled levy row already
                                    // exists there for the same date, party makeup and contact or
                                    // account, the amount becomes -1. Then no row is built and
                                    // nothing is deducted, so the fixed levy is not charged again.
                                    if (!pTran.FromSplit && pTran.OriginalReservationID > 0 && SdlCache.IsAccommodation(pTran.ProductID) && SBase.Utils.CountRows("SdTransactions", pTran.DateEffective, " WHERE Adults=" + pTran.Adults + " AND Child1=" + pTran.Child1 + " AND Child2=" + pTran.Child2 + " AND Child3=" + pTran.Child3 + " AND LevyID IS NOT NULL AND Cancel_TransactionID IS NULL AND TransferedFrom_ReservationID=" + pTran.OriginalReservationID.ToString() + " AND DateEffective=@DateEff" + lFilter, "@DateEff") > 0)
                                        lLevyAmount = -1;
                                    else
                                        lLevyAmount = Convert.ToDecimal(lLevies[i].mLevyInfo.mAmount);
                                }

                                // Were we able calculate the levy amounts
                                if (lLevyAmount >= 0)
                                {
                                    //If the direct post transaction is changed in MC, they do not remove amount from original transaction, thus no point in deducting from primary amount here
                                    if (lLevies[i].mLevyRateType != (int)Enums.LevyRateTypes.AdvanceCharge)
                                        pAmount -= lLevyAmount;

                                    // Each levy row is an income transaction with ProductID -1,
                                    // quantity 1 and the levy amount. Its comment is the levy
                                    // description with the product name in brackets. Reservation,
                                    // contact, account, rate, package, venue and POS fields are
                                    // copied from pTran, so the row sits on the same folio as the
                                    // charge.
                                    lTran = new SdhTransaction(Enums.TransactionTypes.Income);
                                    lTran.LevyRateType = lLevies[i].mLevyRateType;
                                    lTran.ProductID = -1;
                                    lTran.Amount = lLevyAmount;
                                    lTran.DateEffective = pTran.DateEffective;
                                    lTran.LevyID = lLevies[i].mLevyInfo.mLevyID;
                                    lTran.Comments = lLevies[i].mLevyInfo.mDescription + " (" + product.Name + ")";
                                    lTran.Quantity = 1;
                                    lTran.ReservationID = pTran.ReservationID;
                                    lTran.ContactID = pTran.ContactID;
                                    lTran.AccountID = pTran.AccountID;
                                    lTran.OriginalAccountID = pTran.OriginalAccountID;
                                    lTran.OriginalReservationID = pTran.OriginalReservationID;
                                    lTran.RateNameID = pTran.RateNameID;
                                    lTran.PackageID = pTran.PackageID;
                                    lTran.ConfResID = pTran.ConfResID;
                                    lTran.UserID = pTran.UserID;
                                    lTran.VenueID = pTran.VenueID;
                                    lTran.Room_ProductID = pTran.Room_ProductID;
                                    lTran.PosTabID = pTran.PosTabID;
                                    lTran.IsPOSPrinted = pTran.IsPOSPrinted;
                                    lTran.IsCashSale = pTran.IsCashSale;
                                    // Only the levy's first tax entry is applied, and only when it
                                    // is active. Otherwise the row keeps no tax fields.
                                    List<Structs.TaxInfo> lLevyTaxes = lLevies[i].mTaxes;
                                    bool lIsLongStay;
                                    if (lLevyTaxes != null && lLevyTaxes.Count > 0 && lLevyTaxes[0].mIsActive)
                                    {
                                        lTran.Tax1ID = lLevyTaxes[0].mTaxID;
                                        lTran.Tax1 = CalcTax(lLevyAmount, lLevyTaxes[0].mTaxID, pTran.RateNameID, out lIsLongStay);
                                        lTran.Tax1Perc = lLevyTaxes[0].mPercentage;
                                        lTran.IsLongStay = lIsLongStay;
                                    }
                                    lLevyTransactions.Add(lTran);
                                }
                            }
                        }

                        //Percentage amounts
                        if (lPercentageLevyAmount > 0)
                        {
                            // The second pass bases percentages on the full stored mAmount, not on
                            // the tax-excluded base that inclusive levies use. For example,
                            // mAmount 1000 with a 10 percent Normal levy gives 100.
                            lAmountExclTax = pTran.mAmount;
                            for (int i = 0; i < lLevies.Count; i++)
                            {
                                if (SdhProducts.IsTypeNonAccommodation(product.ProductTypeID) && lLevies[i].mLevyInfo.mAccomOnly)
                                    continue;

                                lTran = null;

                                // Only active Normal levies pass this filter; the amount
                                // calculation and row building below repeat the first pass line
                                // for line.
                                if (!lLevies[i].mLevyInfo.mIsActive || lLevies[i].mLevyRateType != (int)Enums.LevyRateTypes.Normal)
                                    continue;

                                if (lLevies[i].mLevyInfo.mAmountType == Enums.LevyAmountTypes.Percentage)
                                    lLevyAmount = (lAmountExclTax / 100) * Convert.ToDecimal(lLevies[i].mLevyInfo.mAmount);
                                else
                                {
                                    string lFilter = (pTran.AccountID <= 0) ? " AND ContactID=" + pTran.ContactID.ToString() : " AND AccountID=" + pTran.AccountID.ToString();
                                    // The same transferred-reservation check as the first pass: a
                                    // match sets -1, so this fixed levy is neither posted nor
                                    // deducted.
                                    if (!pTran.FromSplit && pTran.OriginalReservationID > 0 && SdlCache.IsAccommodation(pTran.ProductID) && SBase.Utils.CountRows("SdTransactions", pTran.DateEffective, " WHERE Adults=" + pTran.Adults + " AND Child1=" + pTran.Child1 + " AND Child2=" + pTran.Child2 + " AND Child3=" + pTran.Child3 + " AND LevyID IS NOT NULL AND Cancel_TransactionID IS NULL AND TransferedFrom_ReservationID=" + pTran.OriginalReservationID.ToString() + " AND DateEffective=@DateEff" + lFilter, "@DateEff") > 0)
                                        lLevyAmount = -1;
                                    else
                                        lLevyAmount = Convert.ToDecimal(lLevies[i].mLevyInfo.mAmount);
                                }

                                // Were we able calculate the levy amounts
                                if (lLevyAmount >= 0)
                                {
                                    //If the direct post transaction is changed in MC, they do not remove amount from original transaction, thus no point in deducting from primary amount here
                                    if (lLevies[i].mLevyRateType != (int)Enums.LevyRateTypes.AdvanceCharge)
                                        pAmount -= lLevyAmount;

                                    // The levy row is built exactly as in the first pass, with the
                                    // same copied fields and first-tax rule.
                                    lTran = new SdhTransaction(Enums.TransactionTypes.Income);
                                    lTran.LevyRateType = lLevies[i].mLevyRateType;
                                    lTran.ProductID = -1;
                                    lTran.Amount = lLevyAmount;
                                    lTran.DateEffective = pTran.DateEffective;
                                    lTran.LevyID = lLevies[i].mLevyInfo.mLevyID;
                                    lTran.Comments = lLevies[i].mLevyInfo.mDescription + " (" + product.Name + ")";
                                    lTran.Quantity = 1;
                                    lTran.ReservationID = pTran.ReservationID;
                                    lTran.ContactID = pTran.ContactID;
                                    lTran.AccountID = pTran.AccountID;
                                    lTran.OriginalAccountID = pTran.OriginalAccountID;
                                    lTran.OriginalReservationID = pTran.OriginalReservationID;
                                    lTran.RateNameID = pTran.RateNameID;
                                    lTran.PackageID = pTran.PackageID;
                                    lTran.ConfResID = pTran.ConfResID;
                                    lTran.UserID = pTran.UserID;
                                    lTran.VenueID = pTran.VenueID;
                                    lTran.Room_ProductID = pTran.Room_ProductID;
                                    lTran.PosTabID = pTran.PosTabID;
                                    lTran.IsPOSPrinted = pTran.IsPOSPrinted;
                                    lTran.IsCashSale = pTran.IsCashSale;
                                    List<Structs.TaxInfo> lLevyTaxes = lLevies[i].mTaxes;
                                    bool lIsLongStay;
                                    if (lLevyTaxes != null && lLevyTaxes.Count > 0 && lLevyTaxes[0].mIsActive)
                                    {
                                        lTran.Tax1ID = lLevyTaxes[0].mTaxID;
                                        lTran.Tax1 = CalcTax(lLevyAmount, lLevyTaxes[0].mTaxID, pTran.RateNameID, out lIsLongStay);
                                        lTran.Tax1Perc = lLevyTaxes[0].mPercentage;
                                        lTran.IsLongStay = lIsLongStay;
                                    }
                                    lLevyTransactions.Add(lTran);
                                }
                            }
                        }
                        // The charge's tax is recomputed on the reduced pAmount with its own
                        // Tax1Perc, so the tax shrinks along with the amount.
                        pTaxAmount = CalcTax(pAmount, Convert.ToDecimal(pTran.Tax1Perc));
                        if (lLevyTransactions.Count > 0)
                        {
                            // The rows go back in a new list copied from the working list.
                            List<SdhTransaction> lTrans = new List<SdhTransaction>();
                            for (int i = 0; i < lLevyTransactions.Count; i++)
                                lTrans.Add(lLevyTransactions[i]);
                            // Levies larger than the charge push pAmount below zero. For example,
                            // a 50 charge with 60 of fixed levies leaves -10, which is reported as
                            // amount 0 and tax 0.
                            if (pAmount < 0)
                                pAmount = pTaxAmount = 0;
                            return lTrans;
                        }
                        else if (pAmount < 0)
                            pAmount = pTaxAmount = 0;
                    }
                    else if (pAmount < 0)
                        pAmount = pTaxAmount = 0;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged here, then rethrown wrapped under one message with the
                // cause inside.
                SBase.Utils.WriteLog(ex);
                throw new Exception("Error generating levy transactions", ex);
            }

            // This is reached when the levy list is empty or no levy produced a row; pAmount and
            // pTaxAmount keep the values set above.
            return null;
        }

        #endregion Generate Transaction Stuff

        #region Group Stuff

        /// <summary>
        /// Takes the group folio and charge-master flag from the reservation; a reservation whose
        /// folio is 0 or less is left alone.
        /// </summary>
        public static void ChangeGroupAllocation(SdhReservation pRes, int pActiveUserID)
        {
            if (pRes.GroupReservationFolio <= 0)
                return;

            // The group's transactions are loaded with GetResGroupTrans, passing true, and that
            // list drives the moves in the main overload.
            List<SdhTransaction> lTransList = GetResGroupTrans(pRes.GroupReservationFolio, true);

            ChangeGroupAllocation(pRes.GroupReservationFolio, pRes.ChargeMaster, lTransList, pActiveUserID);
        }

        /// <summary>
        /// Same as the reservation overload, but the group id and flag are passed in directly; the
        /// main overload rejects a non-positive id.
        /// </summary>
        public static void ChangeGroupAllocation(int pGroupResID, bool pChargeMaster, int pActiveUserID)
        {
            List<SdhTransaction> lTransList = GetResGroupTrans(pGroupResID, true);

            ChangeGroupAllocation(pGroupResID, pChargeMaster, lTransList, pActiveUserID);
        }

        /// <summary>
        /// Updates the group record first, then moves eligible uninvoiced transactions. With
        /// pChargeMaster set, they go to the group reservation; with it cleared, each goes back to
        /// its OriginalReservationID. Eligible rows are package rows, commission expenses, and
        /// product rows that are not non-accommodation. Levies whose source charge in the same list
        /// is such a product are also eligible.
        /// </summary>
        public static void ChangeGroupAllocation(int pGroupResID, bool pChargeMaster, List<SdhTransaction> pTransList, int pActiveUserID)
        {
            if (pGroupResID <= 0)
                return;

            // The group record is changed before any transaction moves, even when pTransList is
            // null.
            SdhGroupReservation.ChangeGroupAllocation(pGroupResID, pChargeMaster);

            SdhTransaction lTran = new SdhTransaction(Enums.TransactionTypes.Income);

            if (pTransList != null)
            {
                foreach (SdhTransaction transaction in pTransList)
                {
                    bool lIsHouse = false;
                    // A levy counts as a house charge only when its LevySource_TransactionID
                    // matches a transaction in the same list with a positive ProductID that is not
                    // non-accommodation. A source missing from the list leaves lIsHouse false.
                    if (transaction.LevyID > 0)
                    {
                        foreach (SdhTransaction mTran in pTransList)
                        {
                            if (transaction.LevySource_TransactionID == mTran.TransactionID)
                            {
                                if (mTran.ProductID <= 0 || SdlCache.IsNonAccommodation(mTran.ProductID))
                                    break;
                                lIsHouse = true;
                                break;
                            }
                        }
                    }

                    if (lIsHouse || transaction.PackageID > 0 || ((transaction.ExpenseTypeID > 0 && (int)Enums.ExpenseTypes.Commission == transaction.ExpenseTypeID) || (transaction.ProductID > 0 && !SdhProducts.IsNonAccommodation(transaction.ProductID))))
                    {
                        // Invoiced transactions stay put in both directions.
                        if (!transaction.IsInvoiced())
                        {
                            if (pChargeMaster)
                            {
                                // Rows already on the group reservation stay. Commission expenses
                                // on member reservations are cancelled with the reason "Group
                                // allocation changed" rather than transferred.
                                if (transaction.ReservationID != pGroupResID)
                                {
                                    if (transaction.ExpenseTypeID > 0 && (int)Enums.ExpenseTypes.Commission == transaction.ExpenseTypeID)
                                        transaction.CancelTransaction("Group allocation changed", pActiveUserID);
                                    else
                                        TransferTrans(transaction.TransactionID, pGroupResID, pActiveUserID);
                                }
                            }
                            else
                            {
                                // Only rows with an original reservation other than the group go
                                // back to it; the rest stay where they are.
                                if (transaction.OriginalReservationID > 0 && transaction.OriginalReservationID != pGroupResID)
                                    TransferTrans(transaction.TransactionID, transaction.OriginalReservationID, pActiveUserID);
                            }
                        }
                    }
                }
            }
        }

        #endregion Group Stuff

        #region Balance stuff

        /// <summary>
        /// Recomputes and stores the balances for each reservation id in turn; the computed values
        /// are discarded.
        /// </summary>
        public static void UpdateBalances(List<int> pReservationIDs)
        {
            foreach (var lResID in pReservationIDs)
            {
                decimal lGuestBalance = decimal.Zero;
                decimal lAccountBalance = decimal.Zero;
                UpdateBalances(lResID, ref lGuestBalance, ref lAccountBalance);
            }
        }

        /// <summary>
        /// The form for callers that only need the stored balance columns refreshed.
        /// </summary>
        public static void UpdateBalances(int pReservationID)
        {
            decimal lGuestBalance = decimal.Zero;
            decimal lAccountBalance = decimal.Zero;
            UpdateBalances(pReservationID, ref lGuestBalance, ref lAccountBalance);
        }

        /// <summary>
        /// Lists an account's uncancelled transactions that have no reservation and are not on a
        /// live invoice, oldest first, each with Selected cleared. NewToDebtorInvoice expense rows
        /// are always left out. Commission rows are left out unless pShowComm is true.
        /// </summary>
        public static List<Structs.DebtorUninvoicedTransactions> GetDebtorUninvoicedTransactions(int pAccountID, bool pShowComm)
        {
            List<Structs.DebtorUninvoicedTransactions> lTransactions = new List<Structs.DebtorUninvoicedTransactions>();
            try
            {
                DataSet lDSData = new DataSet();
                // The three CASE subqueries supply the product, payment type and levy
                // descriptions; each is NULL when its id column is NULL. The reads below go by
                // position: id, date, product, payment, levy, comments, amount. An invoice link
                // excludes a row only while its IsCancelled is false, so rows from cancelled
                // invoices show up again.
                string lSQL = "SELECT SdTransactions.TransactionID,SdTransactions.DateEffective,(CASE WHEN SdTransactions.ProductID IS NOT NULL THEN (SELECT P.Description FROM SdlProducts P WHERE P.ProductID = SdTransactions.ProductID) END) AS ProductDescription,(CASE WHEN SdTransactions.PaymentTypeID IS NOT NULL THEN (SELECT PT.Description FROM SdlPaymentTypes PT WHERE PT.PaymentTypeID = SdTransactions.PaymentTypeID) END) AS PaymentDescription,(CASE WHEN SdTransactions.LevyID IS NOT NULL THEN (SELECT L.Description FROM SdlLevies L WHERE L.LevyID = SdTransactions.LevyID) END) AS LevyDescription,SdTransactions.Comments,SdTransactions.Amount FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND AccountID=" + pAccountID.ToString() + " AND ReservationID IS NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")" + " AND (SdTransactions.ExpenseTypeID IS NULL OR SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.NewToDebtorInvoice).ToString() + ")";
                if (!pShowComm)
                    lSQL += " AND (SdTransactions.ExpenseTypeID IS NULL OR SdTransactions.ExpenseTypeID<>" + ((int)Enums.ExpenseTypes.Commission).ToString() + ")";
                lSQL += " ORDER BY SdTransactions.DateEffective";

                // The using blocks dispose the connection, command and adapter once Fill finishes
                // or throws.
                using (SqlConnection lConn = Utils.newConnection())
                {
                    lConn.Open();
                    using (SqlCommand myCommand = new SqlCommand(lSQL.ToString(), lConn))
                    using (SqlDataAdapter myDA = new SqlDataAdapter(myCommand))
                        myDA.Fill(lDSData);
                }

                DataTable dt = new DataTable();

                if (lDSData != null && lDSData.Tables != null)
                    dt = lDSData.Tables[0];

                if (dt.Rows != null)
                {
                    foreach (DataRow lUninvoicedTransactions in dt.Rows)
                    {
                        Structs.DebtorUninvoicedTransactions lUninvoicedTran = new Structs.DebtorUninvoicedTransactions();
                        lUninvoicedTran.TransactionID = Convert.ToInt32(lUninvoicedTransactions[0]);
                        lUninvoicedTran.DateEffective = Convert.ToDateTime(lUninvoicedTransactions[1]);

                        // Convert.ToString turns DBNull into an empty string. A row is therefore
                        // classed by its first non-empty description, in the order product,
                        // payment, levy; a row with none is a comment. The chosen description is
                        // joined to the comments, so description "X" with comments "Y" gives "X -
                        // Y".
                        if (!String.IsNullOrEmpty(Convert.ToString(lUninvoicedTransactions[2])))
                        {
                            lUninvoicedTran.ProductDesc = Convert.ToString(lUninvoicedTransactions[2]) + " - " + Convert.ToString(lUninvoicedTransactions[5]);
                            lUninvoicedTran.IsProduct = true;
                            lUninvoicedTran.LevyDesc = "";
                            lUninvoicedTran.PaymentDesc = "";
                        }
                        else if (!String.IsNullOrEmpty(Convert.ToString(lUninvoicedTransactions[3])))
                        {
                            lUninvoicedTran.PaymentDesc = Convert.ToString(lUninvoicedTransactions[3]) + " - " + Convert.ToString(lUninvoicedTransactions[5]);
                            lUninvoicedTran.IsPayment = true;
                            lUninvoicedTran.LevyDesc = "";
                            lUninvoicedTran.ProductDesc = "";
                        }
                        else if (!String.IsNullOrEmpty(Convert.ToString(lUninvoicedTransactions[4])))
                        {
                            lUninvoicedTran.LevyDesc = Convert.ToString(lUninvoicedTransactions[4]) + " - " + Convert.ToString(lUninvoicedTransactions[5]);
                            lUninvoicedTran.IsLevy = true;
                            lUninvoicedTran.ProductDesc = "";
                            lUninvoicedTran.PaymentDesc = "";
                        }
                        else
                        {
                            lUninvoicedTran.IsComment = true;
                            lUninvoicedTran.LevyDesc = "";
                            lUninvoicedTran.IsLevy = false;
                            lUninvoicedTran.PaymentDesc = "";
                            lUninvoicedTran.IsPayment = false;
                            lUninvoicedTran.ProductDesc = "";
                            lUninvoicedTran.IsProduct = false;
                        }

                        // Comments and amount are copied for every row, whatever its class.
                        lUninvoicedTran.Comments = Convert.ToString(lUninvoicedTransactions[5]);
                        lUninvoicedTran.Selected = false;
                        lUninvoicedTran.Amount = Convert.ToDecimal(lUninvoicedTransactions[6]);
                        lTransactions.Add(lUninvoicedTran);
                    }
                }
            }
            catch (Exception lEx)
            {
                // Any failure, the query included, comes out as one wrapped exception; nothing is
                // logged here.
                throw new Exception("Could not load Transactions", lEx);
            }
            return lTransactions;
        }

        /// <summary>
        /// Both ref values are zeroed first. When MayCalculateBalance is false, the caller gets
        /// zeros and SdReservations is not touched. Otherwise the guest and account balances are
        /// computed and written to BalanceGuest and BalanceCompany.
        /// </summary>
        public static void UpdateBalances(int pReservationID, ref decimal pGuestBalance, ref decimal pAccountBalance)
        {
            pGuestBalance = 0;
            pAccountBalance = 0;

            if (!MayCalculateBalance)
                return;

            SqlConnection myConn = Utils.newConnection();

            // The balances are computed before this connection is opened, so it is not held open
            // while calcReservationBalance runs its own query and the debtor lookup.
            CalcReservationBalance(pReservationID, ref pGuestBalance, ref pAccountBalance);
            decimal guestBalance = pGuestBalance;
            decimal accountBalance = pAccountBalance;

            string mySQL = "UPDATE SdReservations SET BalanceGuest=@BalanceGuest,BalanceCompany=@BalanceCompany" + " WHERE ReservationID=" + pReservationID.ToString();

            myConn.Open();

            SqlCommand myCommand = new SqlCommand(mySQL, myConn);
            // The balances go in as Money parameters, while the reservation id is joined into the
            // text as an integer.
            myCommand.Parameters.Add("@BalanceGuest", SqlDbType.Money).Value = guestBalance;
            myCommand.Parameters.Add("@BalanceCompany", SqlDbType.Money).Value = accountBalance;

            myCommand.ExecuteNonQuery();
            myConn.Close();
        }

        /// <summary>
        /// Appends " (receipt id)" to this transaction's in-memory comments and writes the result
        /// over the stored Comments. mComments itself is unchanged, so each call starts again from
        /// the same text. For example, "Deposit" with 12 and then 13 leaves "Deposit (13)".
        /// </summary>
        private void updateReceiptID(int pReceiptID)
        {
            SqlConnection myConn = Utils.newConnection();

            string mySQL = "UPDATE SdTransactions SET Comments=" + Tables.SQLString("SdTransactions", "Comments", mComments + " (" + pReceiptID.ToString() + ")", true) + " WHERE TransactionID=" + mTransactionID.ToString();
            myConn.Open();
            new SqlCommand(mySQL, myConn).ExecuteNonQuery();
            myConn.Close();
        }

        /// <summary>
        /// Returns mAmount times the venue's TomsaPercentage divided by 100, or 0 when the
        /// percentage is not positive. For example, 1000 at 1.5 gives 15.
        /// </summary>
        private decimal calcTomsaLevy(SdlVenueInfo pActiveVenue)
        {
            decimal lAmount = 0;
            if (pActiveVenue.TomsaPercentage > 0)
            {
                lAmount = mAmount * Convert.ToDecimal(pActiveVenue.TomsaPercentage);
                lAmount = lAmount / 100;
            }
            return lAmount;
        }

        /// <summary>
        /// Returns 0 unless TomsaPercentage is positive; otherwise it divides mAmount by (100 +
        /// TomsaPercentage). For example, 1010 with 1 gives 10.
        /// </summary>
        private decimal calcTomsaLevyIncluded(SdlVenueInfo pActiveVenue)
        {
            decimal lAmount = 0;
            if (pActiveVenue.TomsaPercentage > 0)
            {
                lAmount = mAmount / (100 + Convert.ToDecimal(pActiveVenue.TomsaPercentage));
            }
            return lAmount;
        }

        /// <summary>
        /// The group total is the guest plus account balance over every reservation whose
        /// Group_ReservationID is pGroupResID. Debtor allocations for the group id are included. A
        /// non-positive id returns 0.
        /// </summary>
        public static decimal CalcBalanceOnGroup(int pGroupResID)
        {
            decimal guestBalance = 0;
            decimal accBalance = 0;

            if (pGroupResID <= 0)
                return 0;

            calcReservationBalance(pGroupResID, ref guestBalance, ref accBalance, true, false, -1, -1);
            return (guestBalance + accBalance);
        }

        /// <summary>
        /// Returns only the guest part of the group balance: rows without an account across all
        /// group members.
        /// </summary>
        public static decimal CalcBalanceGuestOnGroup(int pGroupResID)
        {
            decimal guestBalance = 0;
            decimal accBalance = 0;

            if (pGroupResID <= 0)
                return 0;

            calcReservationBalance(pGroupResID, ref guestBalance, ref accBalance, true, false, -1, -1);
            return (guestBalance);
        }

        /// <summary>
        /// Returns only the account part of the group balance, which includes the debtor
        /// allocations looked up for the group id.
        /// </summary>
        public static decimal CalcBalanceCompanyOnGroup(int pGroupResID)
        {
            decimal guestBalance = 0;
            decimal accBalance = 0;

            if (pGroupResID <= 0)
                return 0;

            calcReservationBalance(pGroupResID, ref guestBalance, ref accBalance, true, false, -1, -1);
            return (accBalance);
        }

        /// <summary>
        /// Returns the guest plus account balance of one reservation, allocations included; a
        /// non-positive id returns 0 without querying.
        /// </summary>
        public static decimal CalcReservationBalance(int pResID)
        {
            if (pResID <= 0)
                return 0;

            decimal guestBalance = 0;
            decimal accBalance = 0;

            calcReservationBalance(pResID, ref guestBalance, ref accBalance, false, false, -1, -1);
            return (guestBalance + accBalance);
        }

        /// <summary>
        /// A positive pContactID narrows the guest sum to that contact, and a positive pAccountID
        /// narrows the account sum to that account. pReturnContactBalance picks which part is
        /// returned. The account part still adds all debtor allocations for the reservation. With
        /// both ids non-positive, it returns 0 without querying.
        /// </summary>
        public static decimal CalcReservationContactAccountBalance(int pResID, int pContactID, int pAccountID, bool pReturnContactBalance)
        {
            if (pResID <= 0 || (pContactID <= 0 && pAccountID <= 0))
                return 0;

            decimal guestBalance = 0;
            decimal accBalance = 0;

            calcReservationBalance(pResID, ref guestBalance, ref accBalance, false, false, pContactID, pAccountID);

            if (pReturnContactBalance)
                return (guestBalance);
            else
                return (accBalance);
        }

        /// <summary>
        /// pIsGroup switches the scope from the single reservation to every reservation in the
        /// group; the results come back through the refs.
        /// </summary>
        public static void CalcReservationBalance(int pReservationID, ref decimal pGuestBalance, ref decimal pAccountBalance, bool pIsGroup = false)
        {
            calcReservationBalance(pReservationID, ref pGuestBalance, ref pAccountBalance, pIsGroup, false, -1, -1);
        }

        /// <summary>
        /// Returns the same single-reservation sums as a struct, with their total filled in.
        /// </summary>
        public static Structs.ReservationBalances CalcReservationBalances(int pReservationID)
        {
            decimal guestBalance = 0;
            decimal accBalance = 0;

            calcReservationBalance(pReservationID, ref guestBalance, ref accBalance, false, false, -1, -1);
            return new Structs.ReservationBalances { GuestBalance = guestBalance, AccountBalance = accBalance, TotalBalance = guestBalance + accBalance };
        }

        /// <summary>
        /// Conference scope covers reservations whose Conf_ReservationID is this id and that are
        /// flagged as conference or conference room.
        /// </summary>
        public static void CalcReservationBalanceOnConf(int pReservationID, ref decimal pGuestBalance, ref decimal pAccountBalance)
        {
            calcReservationBalance(pReservationID, ref pGuestBalance, ref pAccountBalance, false, true, -1, -1);
        }

        /// <summary>
        /// Runs the debtor allocation lookup on a second thread while one SQL round trip reads both
        /// sums. The thread must be joined before threadValue or threadError is read. Scope comes
        /// from isConf first, then isGroup, else the single reservation, so both flags set means
        /// conference scope. Guest rows have no AccountID, account rows have one, and both sums
        /// count only uncancelled rows at the active venue.
        /// </summary>
        private static void calcReservationBalance(int pReservationID, ref decimal pGuestBalance, ref decimal pAccountBalance, bool isGroup, bool isConf, int pContactID, int pAccountID)
        {
            decimal threadValue = 0;
            pGuestBalance = 0;
            pAccountBalance = 0;

            // A non-positive id leaves both balances at zero and starts no thread.
            if(pReservationID <= 0)
                return;

            try
            {
                threadValue = 0;
                Exception threadError = null;
                // Exceptions in the worker are caught and stored, not left to escape the thread,
                // so they can be rethrown on the calling thread after Join.
                var t1 = new Thread(() =>
                {
                    try
                    {
                        // Allocations are fetched for pReservationID in every scope, including
                        // group and conference, and are added only to the account side.
                        threadValue = SdhDebtor.GetDebtorAlloctions(pReservationID);
                    }
                    catch (Exception lEx)
                    {
                        threadError = lEx;
                    }
                });
                t1.Start();

                string guestSQL = "SELECT SUM(SdTransactions.Amount) FROM SdTransactions";
                guestSQL += " INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID";
                if (isConf)
                    guestSQL += " WHERE SdReservations.Conf_ReservationID=" + pReservationID.ToString() + " AND (IsConference=" + Utils.SQLBoolean(true) + " OR IsConfRoom=" + Utils.SQLBoolean(true) + ")";
                else if (isGroup)
                    guestSQL += " WHERE SdReservations.Group_ReservationID=" + pReservationID.ToString();
                else
                    guestSQL += " WHERE SdTransactions.ReservationID=" + pReservationID.ToString();

                // The venue comes from the cache at call time, so balances count only the venue
                // that is active for this process.
                guestSQL += " AND SdTransactions.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND SdTransactions.AccountID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL";
                if (pContactID > 0)
                    guestSQL += " AND SdTransactions.ContactID=" + pContactID.ToString();

                string accSQL = "SELECT SUM(SdTransactions.Amount) FROM SdTransactions";
                accSQL += " INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID";
                if (isConf)
                    accSQL += " WHERE SdReservations.Conf_ReservationID=" + pReservationID.ToString() + " AND (IsConference=" + Utils.SQLBoolean(true) + " OR IsConfRoom=" + Utils.SQLBoolean(true) + ")";
                else if (isGroup)
                    accSQL += " WHERE SdReservations.Group_ReservationID=" + pReservationID.ToString();
                else
                    accSQL += " WHERE SdTransactions.ReservationID=" + pReservationID.ToString();

                // A positive pAccountID limits the account sum to that account; otherwise the sum
                // covers every row that has an account.
                accSQL += " AND SdTransactions.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND " + (pAccountID > 0 ? "SdTransactions.AccountID=" + Utils.SQLSetIdStr(pAccountID) : "SdTransactions.AccountID IS NOT NULL") + " AND SdTransactions.Cancel_TransactionID IS NULL";

                // Both sums are scalar subqueries with their own filters. The outer query has no
                // FROM, so exactly one row always comes back, also for a group or conference
                // whose master reservation has no SdTransactions rows.
                string mySQL = "SELECT (" + guestSQL + ") AS resBalance,(" + accSQL + ") AS accBalance";

                using (SqlConnection myConn = Utils.newConnection())
                using (SqlCommand myCommand = new SqlCommand(mySQL, myConn))
                {
                    // A CommandTimeout of 0 lets the query run with no client-side timeout.
                    myCommand.CommandTimeout = 0;
                    myConn.Open();

                    using (SqlDataReader myReader = myCommand.ExecuteReader())
                    {
                        if (myReader.Read())
                        {
                            // Column 0 is the guest sum and column 1 the account sum, matching the
                            // aliases in mySQL.
                            pGuestBalance = Utils.SQLGetDecimal(myReader, 0);
                            pAccountBalance = Utils.SQLGetDecimal(myReader, 1);
                        }
                    }
                }

                 // Join waits for the allocation thread, and an error from it is rethrown here and
                 // then wrapped below. The allocations are then added to the account balance:
                 // account rows of 500 with 200 of allocations give 700.
                 t1.Join();
                 if (threadError != null)
                     throw threadError;
                 pAccountBalance = pAccountBalance + threadValue;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown wrapped; the refs may already hold the sums
                // read before the failure.
                Utils.WriteLog(ex);
                throw new Exception("Could not calculate balance", ex);
            }
        }

        /// <summary>
        /// Sums uncancelled product and levy rows on the reservation at the active venue. With pAll
        /// false, only guest rows (AccountID NULL) count. A non-positive id returns 0 at once.
        /// </summary>
        public static decimal CalcChargesOnReservation(int pReservationID, bool pAll)
        {
            object myScalar;
            decimal amount = 0;
            SqlConnection myConn = Utils.newConnection();

            if (pReservationID <= 0)
                return 0.0M;

            try
            {
                string mySQL = "SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=" + pReservationID.ToString() + " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND Cancel_TransactionID IS NULL AND (ProductID IS NOT NULL OR LevyID IS NOT NULL)";
                if (!pAll)
                    mySQL += " AND AccountID IS NULL";
                myConn.Open();
                myScalar = new SqlCommand(mySQL, myConn).ExecuteScalar();
                // SUM over no matching rows gives DBNull, which is reported as 0.
                if (myScalar != null && myScalar != DBNull.Value)
                    amount = (decimal)myScalar;
                myConn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before the error is wrapped, since this method has no
                // using block.
                myConn.Close();
                throw new Exception("Could not calculate balance", ex);
            }

            return amount;
        }

        /// <summary>
        /// Sums the stay-related amounts on a reservation: product rows on a package rate, product
        /// rows whose product type is accommodation, and every levy row. Only uncancelled rows at
        /// the active venue count, whether they are guest or account rows.
        /// </summary>
        public static decimal CalcStayChangeNewAmount(int pReservationID)
        {
            object myScalar;
            decimal amount = 0;
            SqlConnection myConn = Utils.newConnection();

            if (pReservationID <= 0)
                return 0.0M;

            try
            {
                // AND binds tighter than OR, so the clause reads (ProductID set AND (package rate
                // OR accommodation type)) OR LevyID set. The cancel and venue filters still apply
                // to both sides. The product type lookup reads with NOLOCK.
                string mySQL = "SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=" + pReservationID.ToString() + " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND Cancel_TransactionID IS NULL AND (ProductID IS NOT NULL AND" +

                     "((Package_RateNameID IS NOT NULL)" +

                 " OR" +
                   " (((SELECT SdlProductTypes.ProductTypeType FROM SdlProducts WITH (NOLOCK) INNER JOIN SdlProductTypes WITH (NOLOCK) ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID WHERE SdlProducts.ProductID = SdTransactions.ProductID) = " + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + ")))" +

                " OR LevyID IS NOT NULL)";
                myConn.Open();
                myScalar = new SqlCommand(mySQL, myConn).ExecuteScalar();
                // No matching rows gives DBNull, which is reported as 0.
                if (myScalar != null && myScalar != DBNull.Value)
                    amount = (decimal)myScalar;
                myConn.Close();
            }
            catch (Exception ex)
            {
                myConn.Close();
                throw new Exception("Could not calculate balance", ex);
            }

            return amount;
        }

        /// <summary>
        /// Sums payment rows, meaning rows with PaymentTypeID set. With pInternetCCOnly false, it
        /// counts every other payment type plus NewToInternetHold rows below zero; with it true,
        /// only those negative NewToInternetHold rows. For example, rows of 300 (another type), 100
        /// (hold) and -100 (hold) give 200 or -100.
        /// </summary>
        public static decimal CalcPaymentsOnReservation(int reservationID, bool all, bool pInternetCCOnly)
        {
            object myScalar;
            decimal amount = 0;
            string mySQL;
            SqlConnection myConn = Utils.newConnection();

            if (reservationID <= 0)
                return 0.0M;

            try
            {
                myConn.Open();
                // The connection opens before the text is built; the parentheses keep the type
                // alternatives together, so the cancel, venue and PaymentTypeID filters apply to
                // all of them.
                mySQL = "SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID=" + reservationID.ToString() + " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND Cancel_TransactionID IS NULL AND (" + (!pInternetCCOnly ? "(PaymentTypeID<>" + ((int)Enums.PaymentTypes.NewToInternetHold).ToString() + ") OR " : "") + "((PaymentTypeID=" + ((int)Enums.PaymentTypes.NewToInternetHold).ToString() + ") AND (Amount < 0))) AND PaymentTypeID IS NOT NULL";
                // With all false, only guest rows (AccountID NULL) are summed.
                if (!all)
                    mySQL += " AND AccountID IS NULL";
                myScalar = new SqlCommand(mySQL, myConn).ExecuteScalar();
                if (myScalar != null && myScalar != DBNull.Value)
                    amount = (decimal)myScalar;
                myConn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed on failure, then the error is rethrown wrapped.
                myConn.Close();
                throw new Exception("Could not calculate balance", ex);
            }

            return amount;
        }

        #endregion Balance stuff
    }
}
