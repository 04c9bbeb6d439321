/*
 * Holds a set of static and instance helpers for the transaction type. They save revenue-centre
 * flags, spread a payment across open invoices, refresh tax on transactions and cancel package
 * charges. They also check whether charges, invoices, receipts and other rows exist, and move a
 * reservation's charges between bill accounts, contacts, reservations or a POS tab. Most database
 * helpers open their own connection from Utils.newConnection, build the SQL text and close the
 * connection again. Errors are rethrown wrapped in an Exception with a short message. The transfer
 * helpers share one rule: they read the reservation's group transactions and change only rows
 * whose ReservationID is the paying reservation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SBase;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// Saves a revenue centre. A positive PosRevenueID updates the existing row; anything else
        /// inserts a new row. With pAllocateID 1 it sets only the accommodation/conference pair. If
        /// neither IsAccom nor IsConf is set, no SQL is built and the method returns false without
        /// touching the database. With pAllocateID 2 it rewrites the allocation flags, the name and
        /// IsActive. Any other pAllocateID for an existing row also returns false.
        /// </summary>
        public static bool SaveRevenueDetails(Structs.RevenueDetails pRevenueCentre, int pAllocateID)
        {
            string m_SQL = "";
            bool ret = false;
            try
            {
                // An existing centre is updated by several single-column UPDATE statements joined
                // with semicolons, sent in one command.
                if (pRevenueCentre.PosRevenueID > 0)
                {
                    if (pAllocateID == 1)
                    {
                        // IsAccom is tested first, so a centre with both flags set is saved as
                        // accommodation only under allocation 1.
                        if (pRevenueCentre.IsAccom)
                        {
                            m_SQL = " UPDATE SdlPOSRevenueCentres SET Accomodation = " + Utils.SQLBoolean(true) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET Conference = " + Utils.SQLBoolean(false) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                        }
                        else if (pRevenueCentre.IsConf)
                        {
                            m_SQL = " UPDATE SdlPOSRevenueCentres SET Accomodation = " + Utils.SQLBoolean(false) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET Conference = " + Utils.SQLBoolean(true) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                        }
                    }
                    else if (pAllocateID == 2)
                    {
                        // Only the combination of both flags gives accommodation plus conference
                        // with POS off. Any other mix falls to the else branch. For example,
                        // IsAccom true and IsConf false clears both flags and turns POS on.
                        if (pRevenueCentre.IsAccom && pRevenueCentre.IsConf)
                        {
                            m_SQL = " UPDATE SdlPOSRevenueCentres SET Accomodation = " + Utils.SQLBoolean(true) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET Conference = " + Utils.SQLBoolean(true) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET POS = " + Utils.SQLBoolean(false) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                        }
                        else
                        {
                            m_SQL = " UPDATE SdlPOSRevenueCentres SET Accomodation = " + Utils.SQLBoolean(false) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET Conference = " + Utils.SQLBoolean(false) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET POS = " + Utils.SQLBoolean(true) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                        }
                        // The name goes in through the @Name parameter, which is added to the
                        // command further down.
                        m_SQL += " UPDATE SdlPOSRevenueCentres SET Name = @Name WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString() + ";";
                        if (pRevenueCentre.IsActive)
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET IsActive = " + Utils.SQLBoolean(true) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString();
                        else
                            m_SQL += " UPDATE SdlPOSRevenueCentres SET IsActive = " + Utils.SQLBoolean(false) + " WHERE POSRevenueID = " + pRevenueCentre.PosRevenueID.ToString();
                    }
                }
                else
                {
                    // A new id comes from SdlSequence for this table. New centres always start
                    // active, whatever IsActive holds, and the name is embedded through
                    // Utils.SQLString rather than @Name.
                    m_SQL = "INSERT INTO SdlPOSRevenueCentres (POSRevenueID, Name, IsActive, Accomodation, Conference, POS) VALUES (" + Utils.SQLSetIdStr(SdlSequence.GetNextValue("SdlPOSRevenueCentres")) + "," + Utils.SQLString(pRevenueCentre.Name, false) + "," + Utils.SQLBoolean(true) + "," + Utils.SQLBoolean(pRevenueCentre.IsAccom) + "," + Utils.SQLBoolean(pRevenueCentre.IsConf) + "," + Utils.SQLBoolean(pRevenueCentre.IsPos) + ")";
                }

                // An empty statement here means allocation 1 with neither flag set, or an
                // unrecognised pAllocateID for an existing centre.
                if (m_SQL == "")
                    return false;

                using (SqlConnection Conn = Utils.newConnection())
                {
                    using (SqlCommand Q = new SqlCommand(m_SQL, Conn))
                    {
                        // @Name is added for every path, even the insert and allocation-1 batches
                        // that never reference it. A null name is sent as an empty string.
                        Q.Parameters.AddWithValue("@Name", (object)pRevenueCentre.Name ?? "");
                        Conn.Open();
                        // The result is true when ExecuteNonQuery reports more than zero affected
                        // rows for the batch.
                        ret = (Q.ExecuteNonQuery() > 0);
                        Conn.Close();
                    }
                }
            }
            catch (Exception e1)
            {
                throw new Exception("Could not add Revenue Centre", e1);
            }
            return ret;
        }

        /// <summary>
        /// Spreads a payment over the given invoices in list order. The list order decides which
        /// invoices are paid first. pTranAmount is the payment amount as stored, negative for money
        /// received, so it is negated into a positive remaining balance. Example: pTranAmount -500
        /// with invoice balances 300 and 400 posts 300 to the first invoice and 200 to the second,
        /// then stops. Returns false if any single allocation failed; the others are still posted.
        /// </summary>
        public static bool DoDebtorInvoiceAllocation(int pTransactionID, int pTranAmount, int pResID, int pActiveUserID, List<Structs.Invoice> invoices)
        {
            decimal m_Balance = pTranAmount * (-1);
            decimal m_Amount = 0;
            bool INVOK = true;
            foreach (Structs.Invoice m_Invoice in invoices)
            {
                // A zero or negative starting balance, from a non-negative pTranAmount, allocates
                // nothing and returns true.
                if (m_Balance <= 0)
                    break;

                m_Amount = (m_Balance <= m_Invoice.Balance) ? m_Balance : m_Invoice.Balance; // if balance is less than invoice balance, post balance
                // The balance is reduced before the save result is known. A failed allocation
                // still uses up its share, and later invoices get only what is left.
                m_Balance = m_Balance - m_Amount;

                // The allocation is stored with the sign flipped back to negative. For each
                // successful invoice, reservation balances are recalculated when there is a
                // reservation, and an activity entry is logged against the invoice ID.
                if (!SdhAccReceivable.SavePaymentAllocation(pTransactionID, m_Invoice.ID, Convert.ToDecimal(m_Amount * (-1)), DateTime.Now))
                {
                    INVOK = false;
                }
                else
                {
                    if (pResID > 0)
                        UpdateBalances(pResID);
                    SdlActivityLog.AddActivity("User allocated payment(s)", Enums.ActivityCategory.Reservation, m_Invoice.ID, pActiveUserID);
                }
            }
            return INVOK;
        }

        /// <summary>
        /// Recomputes the first tax on each non-zero transaction in the list and saves it. The tax
        /// list comes from the product type and reservation, the levy, or the expense type, checked
        /// in that order of precedence. The list reference itself is never replaced; only the
        /// transactions inside it are changed.
        /// </summary>
        public static void FixTranTax(ref List<SdhTransaction> pTranArr, int pActiveUserID)
        {
            if (pTranArr != null)
            {
                foreach (SdhTransaction m_Trans in pTranArr)
                {
                    if (m_Trans.Amount != 0)
                    {
                        List<Structs.TaxInfo> m_Taxes = null;
                        // Only one source is used per transaction. A transaction with a ProductID
                        // ignores any LevyID or ExpenseTypeID it also carries.
                        if (m_Trans.ProductID > 0)
                            m_Taxes = SdhTaxes.GetTaxInfos(SdhProducts.GetProductTypeID(m_Trans.ProductID), m_Trans.ReservationID);
                        else if (m_Trans.LevyID > 0)
                            m_Taxes = SdhTaxes.GetLevyTaxInfos(m_Trans.LevyID);
                        else if (m_Trans.ExpenseTypeID > 0)
                            m_Taxes = SdhTaxes.GetExpenseTaxInfos(m_Trans.ExpenseTypeID);

                        if (m_Taxes != null)
                        {
                            for (int x = 0; x < m_Taxes.Count; x++)
                            {
                                // Only the first tax entry is applied, and only when it is active.
                                // Later entries in the list are skipped, as is an inactive first
                                // entry.
                                if (x == 0 && m_Taxes[x].mIsActive)
                                {
                                    m_Trans.Tax1ID = m_Taxes[x].mTaxID;
                                    bool m_IsLong = false;
                                    // CalcTax also reports through m_IsLong whether long-stay
                                    // rules applied, and that flag is copied onto the transaction.
                                    m_Trans.Tax1 = CalcTax(m_Trans.Amount, m_Taxes[x].mTaxID, m_Trans.ProductID, m_Trans.RateNameID, m_Trans.DateEffective, out m_IsLong);
                                    m_Trans.Tax1Perc = m_Taxes[x].mPercentage;
                                    m_Trans.IsLongStay = m_IsLong;
                                }
                            }
                        }
                        // The edit is saved for every non-zero transaction, including those whose
                        // tax list was null or whose first tax was inactive and so left unchanged.
                        m_Trans.EditTransaction("Tax changed", pActiveUserID);
                    }
                }
            }
        }
        /// <summary>
        /// Cancels the package charges of one reservation for a single day. A transaction qualifies
        /// only if it is saved, carries a product, belongs to pResID and is not already cancelled.
        /// Its effective date must also match by date part only, and its PackageID must equal
        /// pPackageID.
        /// </summary>
        public static void ReversePackage(int pPackageID, int pResID, DateTime pEffectiveDate, string pReason, ref List<SdhTransaction> pTranArr, int pActiveUserID)
        {
            if (pTranArr != null)
            {
                foreach (BelraBex.SdhTransaction m_Trans in pTranArr)
                {
                    if (m_Trans.TransactionID > 0 && m_Trans.ProductID > 0 && m_Trans.ReservationID > 0 && m_Trans.ReservationID == pResID && !m_Trans.IsCancelled)
                    {
                        if (m_Trans.DateEffective.Date == pEffectiveDate.Date && m_Trans.PackageID == pPackageID)
                        {
                            m_Trans.CancelTransaction(pReason, pActiveUserID);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Asks tranExist whether a package charge exists. The package and original-reservation
        /// filters are passed on, and the found transaction ID is discarded.
        /// </summary>
        public bool PackageTranExist(int pProductID, int pQuoteResID, DateTime pEffectiveDate, bool pIsQuote, int pOriginalResID, int pPackageID)
        {
            int m_TranID = -1;
            return tranExist(pProductID, pQuoteResID, pEffectiveDate, pIsQuote, out m_TranID, pOriginalResID, pPackageID);
        }
        /// <summary>
        /// Looks up an existing charge and, when found, loads it into a new income-type transaction
        /// returned through pTran. pTran stays null when nothing was found.
        /// </summary>
        public bool TranExist(int pProductID, int pQuoteResID, DateTime pEffectiveDate, bool pIsQuote, out SdhTransaction pTran)
        {
            int m_TranID = -1;
            pTran = null;
            bool ret = tranExist(pProductID, pQuoteResID, pEffectiveDate, pIsQuote, out m_TranID);
            if (ret && m_TranID > 0)
            {
                pTran = new SdhTransaction(Enums.TransactionTypes.Income);
                pTran.Load(m_TranID);
            }
            return ret;
        }
        /// <summary>
        /// Static check without a loaded result. pOriginalResID narrows group and conference
        /// lookups to charges transferred from that reservation.
        /// </summary>
        public static bool TranExist(int pProductID, int pQuoteResID, DateTime pEffectiveDate, bool pIsQuote, int pOriginalResID = 0)
        {
            int m_TranID = -1;
            return tranExist(pProductID, pQuoteResID, pEffectiveDate, pIsQuote, out m_TranID, pOriginalResID);
        }
        /// <summary>
        /// Finds the first matching charge and returns its ID through pTranID, or -1 when none is
        /// found. The date is passed as a parameter truncated to midnight, so only charges stored
        /// with that exact DateEffective match. Quotes search the quote transactions table by quote
        /// and product. Reservations use a CASE on the reservation's NoShow flag, so the query
        /// shape depends on that flag in the database.
        /// </summary>
        private static bool tranExist(int pProductID, int pQuoteResID, DateTime pEffectiveDate, bool pIsQuote, out int pTranID, int pOriginalResID = 0, int pPackageID = 0)
        {
            pTranID = -1;
            string m_SQL = "";
            SqlDataReader R1;
            SqlConnection Conn = Utils.newConnection();

            try
            {
                if (pIsQuote)
                {
                    m_SQL = "SELECT TOP 1 QuoteTransactionID FROM SdQuoteTransactions WHERE DateEffective=@DateEffective AND QuoteID=" + pQuoteResID.ToString() + " AND ProductID=" + pProductID.ToString();
                }
                else
                {
                    // For a no-show reservation, the THEN branch looks for any uncancelled charge
                    // of the product on that date. The conference, group and package filters below
                    // are added only to the ELSE branch, so they do not apply to no-show
                    // reservations.
                    m_SQL = "SELECT";
                    m_SQL += " CASE WHEN  (SELECT NoShow FROM SdReservations WHERE ReservationID=" + pQuoteResID.ToString() + ")=" + Utils.SQLBoolean(true);
                    m_SQL += " THEN";
                    m_SQL += " (SELECT TOP 1 TransactionID FROM SdTransactions WHERE DateEffective=@DateEffective AND Cancel_TransactionID IS NULL";
                    m_SQL += " AND ReservationID IS NOT NULL AND ProductID=" + pProductID.ToString() + " AND ReservationID=" + pQuoteResID.ToString() + ")";
                    m_SQL += " ELSE";
                    m_SQL += "(SELECT TOP 1 TransactionID FROM SdTransactions WHERE DateEffective=@DateEffective";
                    // For reservations that are not no-shows, an existing NoShow product charge on
                    // the date also counts as a match for the requested product.
                    m_SQL += " AND Cancel_TransactionID IS NULL AND ReservationID IS NOT NULL AND (ProductID=" + pProductID.ToString() + " OR ProductID=" + ((int)Enums.Products.NoShow).ToString() + ")";
                    m_SQL += " AND ReservationID=" + pQuoteResID.ToString() + " AND (SELECT NoShow FROM SdReservations WHERE ReservationID=SdTransactions.ReservationID)=" + Utils.SQLBoolean(false);
                    // Conference products are narrowed to charges transferred from pOriginalResID
                    // when one is given. Otherwise, in a group booking, the same narrowing applies
                    // only when an original reservation is given.
                    if (SdhProducts.IsConference(pProductID))
                    {
                        m_SQL += " AND ReservationID=" + pQuoteResID.ToString();
                        if (pOriginalResID > 0)
                        {
                            m_SQL += " AND TransferedFrom_ReservationID=" + pOriginalResID.ToString();
                        }
                    }
                    else if (SdhReservation.IsGroupBooking(pQuoteResID) > 0 && pOriginalResID > 0)
                    {
                        m_SQL += " AND TransferedFrom_ReservationID=" + pOriginalResID.ToString();
                    }

                    // A package lookup adds the package rate-name filter. It can add the
                    // transferred-from condition a second time alongside the conference or group
                    // one; the repeated condition is the same test.
                    if (pPackageID > 0)
                    {
                        m_SQL += " AND Package_RateNameID=" + pPackageID.ToString();
                        if (pOriginalResID > 0)
                        {
                            m_SQL += " AND TransferedFrom_ReservationID=" + pOriginalResID.ToString();
                        }
                    }
                    // Closes the ELSE subquery. The CASE returns a single value: the found ID, or
                    // NULL when the subquery finds nothing.
                    m_SQL += ")";
                    m_SQL += " END";
                }

                Conn.Open();
                SqlCommand cmd=new SqlCommand(m_SQL, Conn);
                cmd.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = pEffectiveDate.Date;
                R1 = cmd.ExecuteReader();
                // The CASE query yields one row even when nothing matched, so the ID read from it
                // decides the result, not whether a row exists.
                if (R1.Read())
                {
                    pTranID = Utils.SQLGetId(R1, 0);
                }
                R1.Close();
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not check if charge exists", e1);
            }
            return (pTranID > 0);
        }
        /// <summary>
        /// True when the reservation has at least one non-cancelled invoice. An account ID takes
        /// precedence over a contact ID. With neither given, any invoice on the reservation counts.
        /// </summary>
        public static bool TranInvoicedOnBillAccount(int pResID, int pAccountID, int pContactID)
        {
            string m_SQL = " WHERE IsCancelled=" + Utils.SQLBoolean(false) + " AND ReservationID=" + pResID.ToString();
            if (pAccountID > 0)
                m_SQL += " AND AccountID=" + pAccountID.ToString();
            else if (pContactID > 0)
                m_SQL += " AND ContactID=" + pContactID.ToString();

            return (Utils.CountRows("SdInvoices", m_SQL) > 0);
        }
        /// <summary>
        /// Overload that checks any product, by passing -1 as the product.
        /// </summary>
        public static bool CheckTransactionsExist(int pResID, int pAccountID, int pContactID)
        {
            return CheckTransactionsExist(pResID, pAccountID, pContactID, -1);
        }
        /// <summary>
        /// Counts uncancelled transactions on the reservation. A contact filter also requires
        /// AccountID to be NULL, so charges billed to an account are not counted against the
        /// contact.
        /// </summary>
        public static bool CheckTransactionsExist(int pResID, int pAccountID, int pContactID, int pProductID)
        {
            string m_SQL = " WHERE ReservationID=" + pResID.ToString() + " AND Cancel_TransactionID IS NULL";
            if (pAccountID > 0)
                m_SQL += " AND AccountID=" + pAccountID.ToString();
            else if (pContactID > 0)
                m_SQL += " AND AccountID IS NULL AND ContactID=" + pContactID.ToString();
            if (pProductID > 0)
                m_SQL += " AND ProductID=" + pProductID.ToString();
            return (Utils.CountRows("SdTransactions", m_SQL) > 0);
        }
        /// <summary>
        /// Overload of the extra-charge check for any product.
        /// </summary>
        public static bool CheckExtraTransactionsExist(int pResID, int pAccountID, int pContactID)
        {
            return CheckExtraTransactionsExist(pResID, pAccountID, pContactID, -1);
        }
        /// <summary>
        /// Like CheckTransactionsExist, but counts only charges whose product type is of the Food
        /// type. Unlike that method, the contact filter here does not require AccountID to be NULL.
        /// </summary>
        public static bool CheckExtraTransactionsExist(int pResID, int pAccountID, int pContactID, int pProductID)
        {
            string m_SQL = " WHERE ReservationID=" + pResID.ToString() + " AND Cancel_TransactionID IS NULL AND ProductID IN (SELECT ProductID FROM SdlProducts WHERE SdTransactions.ProductID = SdlProducts.ProductID AND SdlProducts.ProductTypeID IN";
            m_SQL += " (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE ProductTypeType =" + ((int)Enums.ProdTypeTypes.Food).ToString() + "))";
            if (pAccountID > 0)
                m_SQL += " AND AccountID=" + pAccountID.ToString();
            else if (pContactID > 0)
                m_SQL += " AND ContactID=" + pContactID.ToString();
            if (pProductID > 0)
                m_SQL += " AND ProductID=" + pProductID.ToString();
            return (Utils.CountRows("SdTransactions", m_SQL) > 0);
        }

        /// <summary>
        /// For a group member that is not the charge master, looks for any uncancelled
        /// accommodation or package charge on any reservation in the group folio. Otherwise, and
        /// for ungrouped reservations, it checks the reservation's own charges on any date.
        /// </summary>
        public static bool GroupAccomChargeExist(SdhReservation pRes)
        {
            if (pRes.GroupReservationFolio > 0 && !pRes.ChargeMaster)
            {
                string m_SQL = " INNER JOIN SdReservations ON SdTransactions.ReservationID=SdReservations.ReservationID";
                m_SQL += " INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID";
                m_SQL += " INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.Cancel_TransactionID IS NULL";
                m_SQL += " AND (SdReservations.Group_ReservationID=" + pRes.GroupReservationFolio.ToString() + ")";
                m_SQL += " AND (SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + " OR SdlProductTypes.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Package).ToString() + ")";
                return (Utils.CountRows("SdTransactions", m_SQL) > 0);
            }
            else if (AccomChargeExist(pRes.ReservationID))
                return true;
            return false;
        }
        /// <summary>
        /// The public transfer and cancel wrappers pass -1 for each argument that does not apply.
        /// transferBillAccountTransactions then picks its branch by which arguments are positive.
        /// </summary>
        public static void TransferContactTransactions(int pResID, int oldContactID, int newContactID, int pActiveUserID)
        {
            transferBillAccountTransactions(pResID, -1, -1, oldContactID, newContactID, -1, pActiveUserID);
        }
        public static void TransferAccountTransactions(int pResID, int oldAccountID, int newAccountID, int pActiveUserID)
        {
            transferBillAccountTransactions(pResID, oldAccountID, newAccountID, -1, -1, -1, pActiveUserID);
        }
        /// <summary>
        /// Passing the contact as old with no new contact or account leads to cancellation of that
        /// contact's charges.
        /// </summary>
        public static void CancelContactTransactions(int pResID, int pContactID, int pActiveUserID)
        {
            transferBillAccountTransactions(pResID, -1, -1, pContactID, -1, -1, pActiveUserID);
        }
        /// <summary>
        /// Passing the account as old with no new contact or account cancels the charges billed to
        /// it.
        /// </summary>
        public static void CancelAccountTransactions(int pResID, int pAccountID, int pActiveUserID)
        {
            transferBillAccountTransactions(pResID, pAccountID, -1, -1, -1, -1, pActiveUserID);
        }
        /// <summary>
        /// A positive pNewResID selects the charge-to-room branch. Here pContactID is used to match
        /// the transactions to move, not as a new contact.
        /// </summary>
        public static void TransferContactTransactionsToReservation(int pResID, int pNewResID, int pContactID, int pActiveUserID)
        {
            transferBillAccountTransactions(pResID, -1, -1, -1, pContactID, pNewResID, pActiveUserID);
        }
        /// <summary>
        /// Same rules as the plain transfer, limited to package charges that have no product or a
        /// non-accommodation product.
        /// </summary>
        public static void TransferAccountToContactTransactions(int pResID, int pOldAccountID, int pNewAccountID, int pOldContactID, int pNewContactID, int pActiveUserID)
        {
            transferBillAccountExtraTransactions(pResID, pOldAccountID, pNewAccountID, pOldContactID, pNewContactID, -1, pActiveUserID);
        }
        // pResID is who is paying, pNewResID is who to pay for
        private static void transferBillAccountTransactions(int pResID, int pOldAccountID, int pNewAccountID, int pOldContactID, int pNewContactID, int pNewResID, int pActiveUserID)
        {
            // The branches are tested in a fixed order: reservation transfer first, then old
            // account, then old contact. A call that sets both pOldAccountID and pOldContactID
            // acts on the account only. Each matching transaction is moved with TransferTrans or
            // cancelled on its own, so a failure part-way leaves the earlier ones already changed.
            List<SdhTransaction> m_TranArr = GetResGroupTrans(pResID, false);
            if (m_TranArr != null)
            {
                for (int x = 0; x < m_TranArr.Count; x++)
                {
                    if (m_TranArr[x].ReservationID == pResID) // only host trans updated
                    { 
                        if (pNewResID > 0) // transfer from account / contact to reservation (charge to room)
                        {
                            // Only transactions whose ContactID equals pNewContactID are moved.
                            // When that ID is zero or negative, the matching transactions are
                            // cancelled instead of transferred.
                            if (m_TranArr[x].ContactID == pNewContactID)
                            {
                                if (pNewContactID <= 0)
                                    m_TranArr[x].CancelTransaction("Account / Contact changed", pActiveUserID);
                                else
                                {
                                        TransferTrans(m_TranArr[x].TransactionID, m_TranArr[x].ContactID, m_TranArr[x].AccountID, pNewResID, pActiveUserID);
                                }
                            }
                        }
                        else if (pOldAccountID > 0) // move to contact / account or cancel
                        {
                            if (m_TranArr[x].AccountID == pOldAccountID)
                            {
                                // Commission-cash expense charges are never moved to a contact.
                                // They follow the account rule instead: they go to the new
                                // account, or are cancelled when there is none.
                                if (pNewContactID > 0 && m_TranArr[x].mExpenseTypeID != (int)Enums.ExpenseType.CommissionCash)
                                    TransferTrans(m_TranArr[x].TransactionID, pNewContactID, -1, pActiveUserID);
                                else
                                {
                                    if (pNewAccountID <= 0)
                                        m_TranArr[x].CancelTransaction("Account / Contact changed", pActiveUserID);
                                    else
                                    {
                                        TransferTrans(m_TranArr[x].TransactionID, -1, pNewAccountID, pActiveUserID);
                                    }
                                }
                            }
                        }
                        else if (pOldContactID > 0) // move to account / contact or cancel
                        {
                            if (m_TranArr[x].ContactID == pOldContactID)
                            {
                                // A new account wins over a new contact. For example, old contact
                                // 7 with new account 12 moves contact 7's charges to account 12
                                // even if a new contact is also given.
                                if (pNewAccountID > 0)
                                    TransferTrans(m_TranArr[x].TransactionID, -1, pNewAccountID, pActiveUserID);
                                else
                                {
                                    if (pNewContactID <= 0)
                                        m_TranArr[x].CancelTransaction("Account / Contact changed", pActiveUserID);
                                    else
                                        TransferTrans(m_TranArr[x].TransactionID, pNewContactID, -1, pActiveUserID);
                                }
                            }
                        }
                    }
                }
            }
        }
        // pResID is who is paying, pNewResID is who to pay for
        private static void transferBillAccountExtraTransactions(int pResID, int pOldAccountID, int pNewAccountID, int pOldContactID, int pNewContactID, int pNewResID, int pActiveUserID)
        {
            // Follows the same branch order and rules as transferBillAccountTransactions. The
            // branches apply only to transactions with no product or a non-accommodation product,
            // whose rate name is a package.
            List<SdhTransaction> m_TranArr = GetResGroupTrans(pResID, false);
            if (m_TranArr != null)
            {
                for (int x = 0; x < m_TranArr.Count; x++)
                {
					//get only non accommodation transactions
                    if (m_TranArr[x].ProductID <= 0 || SdhProducts.IsNonAccommodation(m_TranArr[x].ProductID))
                    {
                        if (SdhRateNames.IsPackage(m_TranArr[x].RateNameID))
                        {
                            if (m_TranArr[x].ReservationID == pResID) // only host trans updated
                            {
                                if (pNewResID > 0) // transfer from account / contact to reservation (charge to room)
                                {
                                    if (m_TranArr[x].ContactID == pNewContactID)
                                    {
                                        if (pNewContactID <= 0)
                                            m_TranArr[x].CancelTransaction("Account / Contact changed", pActiveUserID);
                                        else
                                        {
                                            TransferTrans(m_TranArr[x].TransactionID, m_TranArr[x].ContactID, m_TranArr[x].AccountID, pNewResID, pActiveUserID);
                                        }
                                    }
                                }
                                else if (pOldAccountID > 0) // move to contact / account or cancel
                                {
                                    if (m_TranArr[x].AccountID == pOldAccountID)
                                    {
                                        if (pNewContactID > 0 && m_TranArr[x].mExpenseTypeID != (int)Enums.ExpenseType.CommissionCash)
                                            TransferTrans(m_TranArr[x].TransactionID, pNewContactID, -1, pActiveUserID);
                                        else
                                        {
                                            if (pNewAccountID <= 0)
                                                m_TranArr[x].CancelTransaction("Account / Contact changed", pActiveUserID);
                                            else
                                            {
                                                TransferTrans(m_TranArr[x].TransactionID, -1, pNewAccountID, pActiveUserID);
                                            }
                                        }
                                    }
                                }
                                else if (pOldContactID > 0) // move to account / contact or cancel
                                {
                                    if (m_TranArr[x].ContactID == pOldContactID)
                                    {
                                        if (pNewAccountID > 0)
                                            TransferTrans(m_TranArr[x].TransactionID, -1, pNewAccountID, pActiveUserID);
                                        else
                                        {
                                            if (pNewContactID <= 0)
                                                m_TranArr[x].CancelTransaction("Account / Contact changed", pActiveUserID);
                                            else
                                                TransferTrans(m_TranArr[x].TransactionID, pNewContactID, -1, pActiveUserID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the reservation on any date. SqlDateTime.MinValue is the sentinel that the full
        /// overload reads as no date filter.
        /// </summary>
        public static bool AccomChargeExist(int pResID)
        {
            //force Datetime.MinValue
            return AccomChargeExist(pResID, SqlDateTime.MinValue.Value);
        }
        public static bool AccomChargeExist(int pResID, DateTime pEffectiveDate)
        {
            return AccomChargeExist(pResID, pEffectiveDate, false);
        }

        /// <summary>
        /// pUseOriginal also counts charges that were transferred away from this reservation, by
        /// matching TransferedFrom_ReservationID.
        /// </summary>
        public static bool AccomChargeExist(int pResID, DateTime pEffectiveDate, bool pUseOriginal)
        {
            return AccomChargeExist(pResID, pEffectiveDate, pUseOriginal, -1);
        }
        /// <summary>
        /// Returns true when at least one uncancelled accommodation or package charge matches.
        /// Results come from the reservation, plus transfers from it when pUseOriginal is set, and
        /// the optional date and contact filters. ExecuteScalar gives null when no row is found,
        /// which is turned into -1 and so gives false.
        /// </summary>
        public static bool AccomChargeExist(int pResID, DateTime pEffectiveDate, bool pUseOriginal, int pContactID)
        {
            SqlConnection Conn = Utils.newConnection();
            string m_SQL;
            object ret = -1;
            try
            {
                m_SQL = "SELECT TOP 1 SdTransactions.TransactionID FROM SdTransactions INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.Cancel_TransactionID IS NULL AND (SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString() + " OR SdlProductTypes.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Package).ToString() + ")";
                if (pUseOriginal)
                {
                    m_SQL += " AND (SdTransactions.TransferedFrom_ReservationID=" + pResID.ToString() + " OR SdTransactions.ReservationID=" + pResID.ToString() + ")";
                }
                else
                {
                    m_SQL += " AND SdTransactions.ReservationID=" + pResID.ToString();
                }
                // The date condition and its parameter are both keyed on the same sentinel test,
                // so the parameter is added exactly when the SQL refers to it.
                if (pEffectiveDate != SqlDateTime.MinValue.Value)
                    m_SQL += " AND SdTransactions.DateEffective=@DateEffective";
                if (pContactID > 0)
                    m_SQL = m_SQL + " AND SdTransactions.ContactID=" + pContactID.ToString();
                SqlCommand cmd = new SqlCommand(m_SQL, Conn);
                if (pEffectiveDate != SqlDateTime.MinValue.Value) //force Datetime.MinValue
                    cmd.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = pEffectiveDate.Date;
                Conn.Open();
                ret = cmd.ExecuteScalar();
                if (ret != null && ret != DBNull.Value && ret.GetType() == typeof(int))
                    ret = (int)ret;
                if (ret == null)
                    ret = -1;
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not check if accommodation charges exist", e1);
            }
            return ((int)ret > 0);
        }
        /// <summary>
        /// Counts uncancelled quote charges on the given date whose product type is accommodation;
        /// package types are not included here. The result is true for a count above zero.
        /// </summary>
        public static bool QuoteAccomChargeExist(int pQuoteID, DateTime pEffectiveDate)
        {
            bool ret = false;
            int retint = 0;
            SqlConnection Conn = Utils.newConnection();
            try
            {
                string m_SQL = "SELECT COUNT(*) FROM SdQuoteTransactions INNER JOIN SdlProducts ON SdQuoteTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdQuoteTransactions.DateEffective=@DateEffective AND SdQuoteTransactions.Cancel_TransactionID IS NULL AND SdQuoteTransactions.QuoteID=" + pQuoteID.ToString() + " AND SdlProductTypes.ProductTypeType=" + ((int)Enums.ProductTypeTypes.IsAccommodation).ToString();
                SqlCommand cmd = new SqlCommand(m_SQL, Conn);
                cmd.Parameters.Add("@DateEffective", System.Data.SqlDbType.DateTime).Value = pEffectiveDate.Date;
                Conn.Open();
                object Q = cmd.ExecuteScalar();
                if (Q != null && Q != DBNull.Value && Q.GetType() == typeof(int))
                    retint = (int)Q;
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not get rate name type", e1);
            }
            if (retint > 0)
                ret = true;
            return ret;
        }
        /// <summary>
        /// The three array helpers hand the work directly to SdlCache.
        /// </summary>
        public static void RefreshTranArray(ref List<SdhTransaction> pTranArr)
        {
            SdlCache.RefreshTranArray(ref pTranArr);
        }
        public static void AddTransToTranArray(List<SdhTransaction> pTrans, ref List<SdhTransaction> pTranArr)
        {
            SdlCache.AddTransToTranArray(pTrans, ref pTranArr);
        }
        public static void AddTranToTranArray(SdhTransaction pTrans, ref List<SdhTransaction> pTranArr)
        {
            SdlCache.AddTranToTranArray(pTrans, ref pTranArr);
        }

        /// <summary>
        /// Saves the amount already set on this transaction through EditTransaction. The log text
        /// shows two decimals, so an Amount of 12.5 is logged as "Amount changed to 12.50".
        /// </summary>
        public void UpdateCommissionAmount(int pActiveUserID)
        {
            EditTransaction("Amount changed to " + Amount.ToString("0.00"), pActiveUserID);
        }
        /// <summary>
        /// Returns the receipt linked to the transaction. The result is 0 when there is no receipt,
        /// the column is NULL or the value is not an int.
        /// </summary>
        public static int GetReceiptID(int pTranID)
        {
            int ret = 0;
            SqlConnection Conn = Utils.newConnection();
            try
            {
                SqlCommand Q = new SqlCommand("SELECT ReceiptID FROM SdReceipts WHERE TransactionID=" + pTranID.ToString(), Conn);
                Conn.Open();
                object ID = Q.ExecuteScalar();
                if (ID != null && ID != DBNull.Value && ID.GetType() == typeof(int))
                    ret = (int)ID;
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not get receipt ID", e1);
            }
            return ret;
        }
        /// <summary>
        /// Returns 0 when the transaction is missing, has no expense type, or the column value is
        /// not an int.
        /// </summary>
        public static int GetExpenseTypeID(int pTranID)
        {
            int ret = 0;
            SqlConnection Conn = Utils.newConnection();
            try
            {
                SqlCommand Q = new SqlCommand("SELECT ExpenseTypeID FROM SdTransactions WHERE TransactionID=" + pTranID.ToString(), Conn);
                Conn.Open();
                object ID = Q.ExecuteScalar();
                if (ID != null && ID != DBNull.Value && ID.GetType() == typeof(int))
                    ret = (int)ID;
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not get expense type ID", e1);
            }
            return ret;
        }
        /// <summary>
        /// Reads every returned row, so the last row read wins. The result is an empty string when
        /// the transaction is not found.
        /// </summary>
        public static string GetCreditCardReference(int pTranID)
        {
            string ret = "";
            string m_SQL;
            SqlDataReader R1;
            SqlConnection Conn = Utils.newConnection();
            try
            {
                m_SQL = "SELECT CreditCardReference FROM SdTransactions WHERE TransactionID=" + pTranID.ToString();
                Conn.Open();
                SqlCommand Q = new SqlCommand(m_SQL, Conn);
                R1 = Q.ExecuteReader();
                while (R1.Read())
                {
                    ret = Utils.SQLGetString(R1, 0);
                }
                R1.Close();
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not get credit card reference", e1);
            }
            return ret;
        }
        /// <summary>
        /// Returns 0 when the transaction is missing, has no product, or the value is not an int.
        /// </summary>
        public static int GetProductID(int pTranID)
        {
            int ret = 0;
            SqlConnection Conn = Utils.newConnection();
            try
            {
                SqlCommand Q = new SqlCommand("SELECT ProductID FROM SdTransactions WHERE TransactionID=" + pTranID.ToString(), Conn);
                Conn.Open();
                object ID = Q.ExecuteScalar();
                if (ID != null && ID != DBNull.Value && ID.GetType() == typeof(int))
                    ret = (int)ID;
                Conn.Close();
            }
            catch (Exception e1)
            {
                Conn.Close();
                throw new Exception("Could not get product ID", e1);
            }
            return ret;
        }

        /// <summary>
        /// True when any transaction row for the reservation carries a Cancel_TransactionID.
        /// </summary>
        public static bool ReversedExists(int pResID)
        {
            return (Utils.CountRows("SdTransactions", " WHERE ReservationID=" + Utils.SQLSetIdStr(pResID) + " AND Cancel_TransactionID IS NOT NULL") > 0);
        }

        /// <summary>
        /// For group reservations, collects the transactions of the whole group folio (second
        /// argument true). Otherwise it collects those of the reservation alone.
        /// changeTransResponsable then does the account change.
        /// </summary>
        public static bool ChangeTransResponsable(int pOldAccountID, int pNewAccountID, SdhReservation pReser, int pActiveUserID)
        {
            List<SdhTransaction> m_TranArr;
            if (pReser.GroupReservationFolio > 0)
                m_TranArr = GetResGroupTrans(pReser.GroupReservationFolio, true);
            else 
                m_TranArr = GetResGroupTrans(pReser.ReservationID, false);
            return changeTransResponsable(pOldAccountID, pNewAccountID, pReser, m_TranArr, pActiveUserID);
        }

        /// <summary>
        /// Returns false without changes when no IDs are given, the tab or user ID is not positive,
        /// or the tab is closed. Transactions tied to a non-cancelled invoice are left out by the
        /// query. The method still returns true when that leaves nothing to move.
        /// </summary>
        public static bool TransferTransToPOS(List<int> pTransactionIDs, int pPosTabID, int pActiveUserID)
        {
            try
            {
                if (pTransactionIDs == null || pTransactionIDs.Count <= 0)
                    return false;
                if (pPosTabID <= 0 || pActiveUserID <= 0)
                    return false;

                SdhPosTab m_POSTab = new SdhPosTab();
                m_POSTab.Load(pPosTabID);
                if (m_POSTab.Closed)
                    return false;
                SdhTransaction m_Tran = new SdhTransaction(Enums.TransactionTypes.Income);
                // The IDs are joined into an IN list, for example 4, 9 and 15 become "IN (4, 9,
                // 15)". The NOT IN subquery drops any of them linked to a non-cancelled invoice.
                foreach (SdhTransaction m_oldTransaction in m_Tran.LoadTransactions("WHERE SdTransactions.TransactionID IN (" + string.Join(", ", pTransactionIDs.Select(x => x.ToString()).ToArray()) + ") AND TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled=" + Utils.SQLBoolean(false) + ")"))
                {
                    // The loaded transaction is cancelled first, while it still holds its own
                    // TransactionID. The same object is then changed and saved through SaveNew for
                    // the POS tab.
                    m_oldTransaction.CancelTransaction("Transfered to POS", pActiveUserID);

                    // Clearing both IDs keeps the values of the cancelled row from being carried
                    // into the record saved by SaveNew.
                    m_oldTransaction.CancelTransactionID = -1;
                    m_oldTransaction.TransactionID = -1;

                    // Payment transactions also lose their original reservation link. Other
                    // charges keep OriginalReservationID.
                    if (m_oldTransaction.PaymentTypeID > 0)
                        m_oldTransaction.OriginalReservationID = -1;

                    // The saved copy is unlinked from contact, account and reservation, marked as
                    // already printed, and attached to the tab with the current time as its
                    // effective date.
                    m_oldTransaction.ContactID = -1;
                    m_oldTransaction.AccountID = -1;
                    m_oldTransaction.ReservationID = -1;
                    m_oldTransaction.IsPOSPrinted = true;
                    m_oldTransaction.PosTabID = pPosTabID;
                    m_oldTransaction.DateEffective = DateTime.Now;
                    m_oldTransaction.SaveNew(-1, -1, -1, m_oldTransaction.PaymentTypeID, true, pActiveUserID);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not transfer Transactions to POS.", e);
            }
            return true;
        }
    }
}
