/*
 * Turns a reservation's transaction rows into display lines for listings and invoice documents.
 * The constructor loads the group's rooms. Then initialize walks the rows in one of three views:
 * Detailed gives one line per row, Summary merges packages, POS tabs and like items, and Invoice
 * runs ordered passes driven by the venue's invoice setup. packDispInfo builds every line and
 * appends it to mTransactions. Later passes skip rows that alreadyPacked finds in an earlier line,
 * so pass order decides which line claims a row. Under the new levy display, levy rows are summed
 * into the line of the row they were charged on.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Runtime.Serialization;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Only Transactions carries DataMember, so serialising an instance sends the built lines and
    /// none of the private settings, reservation or group data. A deserialised instance holds its
    /// lines but not the fields that produced them.
    /// </summary>
    [DataContract]
    public class ConfTransactionLayout
    {
        /// <summary>
        /// Picks the branch in initialize, and packDispInfo and compareProductIDs read it again for
        /// every line, so it must stay fixed while lines are built. The constructor always
        /// overwrites the Detailed default.
        /// </summary>
        private Enums.TransactionViewConsts mTransView = Enums.TransactionViewConsts.Detailed;
        /// <summary>
        /// When true, initialize passes the finished list to SdhTransactionLayoutSorter. When
        /// false, lines keep the order in which the passes added them. For the Invoice view that
        /// order is packages, tabs, conference, accommodation, non-accommodation, levies, then
        /// payments and expenses.
        /// </summary>
        private bool mDoSort;
        /// <summary>
        /// Read only by newLevyDisplay. Together with the venue's format settings it chooses
        /// between folding levies into their source lines and listing them on their own.
        /// </summary>
        private Enums.HTMLDocType mDocType;
        /// <summary>
        /// The reservation the lines are built for. Its ReservationID and ConfResID drive
        /// checkReservationID and the Exist checks, and packDispInfo reads it for room text,
        /// contact names and the custom rate ID used for package names. The constructor reads its
        /// ConfResID first, so it has to be a real reservation.
        /// </summary>
        private SdhReservation mConference;
        /// <summary>
        /// Pairs of reservation ID and product ID for the active rows under the conference
        /// reservation. loadGroup fills it and getRoomName reads it. It stays null when the
        /// conference ID is not positive or the query returns no rows.
        /// </summary>
        private Structs.groupDetails[] mGroupDetails;

        /// <summary>
        /// Built lines, in the order the passes add them. It is assigned only inside initialize,
        /// after the empty-input return, so for a null or empty transaction list Transactions stays
        /// null. alreadyPacked and every Exist method scan it, so it is also the record of which
        /// rows are already used.
        /// </summary>
        private List<SdhTransaction.sTransDispInfo> mTransactions;
        /// <summary>
        /// Hands out the list itself, not a copy, so a caller that edits it changes this instance's
        /// lines. The setter swaps in another list.
        /// </summary>
        [DataMember]
        public List<SdhTransaction.sTransDispInfo> Transactions { get { return mTransactions; } set { mTransactions = value; } }
        /// <summary>
        /// Levy rows that getTotalLevies has already folded into a source line. alreadyPacked
        /// checks it only under the new levy display, so those levy rows are not picked up again by
        /// later grouping passes. It is created once in the constructor and never cleared, so a
        /// second call to initialize still treats levies gathered by the first call as used.
        /// </summary>
        private List<SdhTransaction> mPackedLeviesNewDisplay;

        /// <summary>
        /// Order matters. loadGroup must fill mGroupDetails before initialize, because packDispInfo
        /// reads it for room names. The levy list must exist before initialize, because
        /// getTotalLevies and alreadyPacked touch it. Only initialize sits inside the try, so a
        /// failure in loadGroup reaches the caller without being logged here. Sorting is on unless
        /// pDoSort is passed as false.
        /// </summary>
        public ConfTransactionLayout(Enums.TransactionViewConsts pTransView, SdhReservation pConference, List<SdhTransaction> pTranArr, Enums.HTMLDocType pDocType, bool pDoSort = true)
        {
            mTransView = pTransView;
            mConference = pConference;
            mDocType = pDocType;
            mDoSort = pDoSort;
            loadGroup(pConference.ConfResID);

            mPackedLeviesNewDisplay = new List<SdhTransaction>();

            try
            {
                initialize(pTranArr);
            }
            catch (Exception ex)
            {
                // Failures while building lines are written to the log and then thrown again, so
                // the caller still receives the exception object.
                Utils.WriteLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Public, so it can rebuild the lines for another list. Every grouping below reads rows by
        /// index, and each inner loop starts at the leading row and only looks forward, so a row's
        /// position decides which row leads its group. The rows themselves are changed in place
        /// where IDs are missing.
        /// </summary>
        public void initialize(List<SdhTransaction> pTranArr)
        {
            // A null or empty list builds nothing and runs no sort. Transactions then keeps its
            // earlier value, which is null right after construction.
            if (pTranArr == null || pTranArr.Count <= 0)
                return;

            // Rows with ID -1 or 0 get unique temporary negative IDs -2, -3, -4 and so on.
            // alreadyPacked throws on -1, and without distinct IDs every such row would look
            // packed once one of them was. Example: IDs 5, 0, -1, 0 become 5, -2, -3, -4. The new
            // IDs are written back into the caller's objects.
            int lTempTranID = -2;
            for (int i = 0; i < pTranArr.Count; i++)
            {
                if (pTranArr[i].TransactionID == -1 || pTranArr[i].TransactionID == 0)
                {
                    pTranArr[i].TransactionID = lTempTranID;
                    lTempTranID--;
                }
            }

            // A new list on every call. Rows placed by an earlier call no longer count as packed,
            // while levies folded by an earlier call still do through mPackedLeviesNewDisplay.
            mTransactions = new List<SdhTransaction.sTransDispInfo>();
            // sTransDispInfo is a value type: it is declared elsewhere without assignment and its
            // fields are then set directly, so each Add below stores a copy. The group list is put
            // into mTransacts first and then passed to packDispInfo. The argument is read before
            // the out write, so the rebuilt struct keeps that same list.
            SdhTransaction.sTransDispInfo lTransDispInfo = new SdhTransaction.sTransDispInfo();
            switch (mTransView)
            {
                // Runs two loops. The first builds package lines and, when the venue summarises
                // POS transactions, one line per POS tab. The second picks up every other row by
                // product, levy, payment type or expense type. That second loop keeps package and
                // tab rows out with its own filter, not with alreadyPacked, which it never calls.
                case Enums.TransactionViewConsts.Summary:
                    for (int i = 0; i < pTranArr.Count; i++)
                    {
                        // A package row not yet in a line leads a group: itself and every later
                        // row with the same package, reservation check, account and contact,
                        // whatever the product. The line is flagged as a package, so its quantity
                        // comes from getPackageCount and its name from the package.
                        if (SdhRateNames.IsPackage(pTranArr[i].PackageID) && !alreadyPacked(pTranArr[i].TransactionID))
                        {
                            // Each group needs a new list, because the struct copy stored by the
                            // previous Add still refers to the old list. Reusing it would add this
                            // group's rows to the earlier line too.
                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                            for (int j = i; j < pTranArr.Count; j++)
                            {
                                if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                {
                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                }
                            }
                            // The true flag makes packDispInfo take the quantity from
                            // getPackageCount and name the line after the package.
                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, true, 0, 0);
                            mTransactions.Add(lTransDispInfo);
                        }
                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans && pTranArr[i].PosTabID > 0 && !alreadyPacked(pTranArr[i].TransactionID) && !SdhRateNames.IsPackage(pTranArr[i].PackageID))
                        {
                            // A POS-tab row leads a tab line unless it is a payment and another
                            // unpacked non-payment row, with a different ID, sits on the same tab.
                            // When such a row remains, the tab line therefore starts from a charge
                            // row rather than from a payment. The group takes the leader and the
                            // later non-package rows on that tab for the same reservation check,
                            // account and contact.
                            if (pTranArr[i].PaymentTypeID <= 0 || !pTranArr.Exists(T => T.PosTabID == pTranArr[i].PosTabID && T.PaymentTypeID <= 0 && T.TransactionID != pTranArr[i].TransactionID && !alreadyPacked(T.TransactionID)))
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                for (int j = i; j < pTranArr.Count; j++)
                                {
                                    if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) && pTranArr[j].PosTabID == pTranArr[i].PosTabID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                    {
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                    }
                                }
                                // Not flagged as a package. Outside the Detailed view,
                                // packDispInfo gives a tab line quantity 1 and names it after the
                                // table.
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(lTransDispInfo);
                            }
                        }
                    }

                    // Now for others not done yet!
                    for (int i = 0; i < pTranArr.Count; i++)
                    {
                        // Each remaining row that is not in a package and not on a summarised tab
                        // may lead up to four lines, one for each of product, levy, payment type
                        // and expense type it carries. Each block below checks only its own kind
                        // of ID.
                        if (!SdhRateNames.IsPackage(pTranArr[i].PackageID) && (!SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans || pTranArr[i].PosTabID <= 0)) // Packages and summarised POS tab transactions are already done.
                        {
                            // productExist compares against lines already built, with the unit
                            // price but without a date. A line with the same product, package
                            // rule, reservation, account, contact and rounded unit price means an
                            // earlier leader already gathered this row. Example: three rows of one
                            // product at 50.00 go into one line led by the first. At the second
                            // row, productExist finds that line (150.00 over 3 is 50.00) and
                            // nothing new is added.
                            if (pTranArr[i].ProductID > 0 && !productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                for (int j = i; j < pTranArr.Count; j++)
                                {
                                    // Members must pass the same package and tab filter as the
                                    // leader and share its product, reservation check, account,
                                    // contact and unit price, on any date.
                                    if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) && (!SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans || pTranArr[j].PosTabID <= 0) && pTranArr[j].ProductID == pTranArr[i].ProductID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                    {
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                    }
                                }
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(lTransDispInfo);
                            }
                            // Levy rows follow the same pattern through levyExist, which matches
                            // on the line's levy ID and rounded unit price but not on product.
                            if (pTranArr[i].LevyID > 0 && !levyExist(pTranArr[i].LevyID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                for (int j = i; j < pTranArr.Count; j++)
                                {
                                    if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) && (!SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans || pTranArr[j].PosTabID <= 0) && pTranArr[j].LevyID == pTranArr[i].LevyID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                    {
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                    }
                                }
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(lTransDispInfo);
                            }
                            // Payment rows are grouped by payment type and unit price.
                            // paymentExist only finds a match when the reservation is a
                            // conference, so for other reservations every payment row starts a
                            // line of itself and the later matching rows.
                            if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                for (int j = i; j < pTranArr.Count; j++)
                                {
                                    if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) && (!SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans || pTranArr[j].PosTabID <= 0) && pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                    {
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                    }
                                }
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(lTransDispInfo);
                            }
                            // Expense rows work the same way through expenseExist, which also
                            // matches only for a conference reservation.
                            if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                for (int j = i; j < pTranArr.Count; j++)
                                {
                                    if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) && (!SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans || pTranArr[j].PosTabID <= 0) && pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                    {
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                    }
                                }
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(lTransDispInfo);
                            }
                        }
                    }
                    break;

                // Detailed, and any view value not named in this switch, gives one line per row in
                // input order, with no merging and no levy totals.
                case Enums.TransactionViewConsts.Detailed:
                default:
                    foreach (SdhTransaction T in pTranArr)
                    {
                        lTransDispInfo.mTransacts = new List<SdhTransaction>();
                        lTransDispInfo.mTransacts.Add(T);
                        packDispInfo(out lTransDispInfo, T, lTransDispInfo.mTransacts, false, 0, 0);
                        mTransactions.Add(lTransDispInfo);
                    }
                    break;

                // The passes run in a fixed order: packages, POS tabs, conference products,
                // accommodation products, non-accommodation products, levies, then payments and
                // expenses. Each later pass skips rows that alreadyPacked finds in an earlier
                // line, so moving a pass changes which line gets a row.
                case Enums.TransactionViewConsts.Invoice:
                    // When both conference and accommodation packages are summarised and both
                    // package summarise-by settings equal 0, one combined pass handles all
                    // packages and the two separate passes are skipped. Otherwise each enabled
                    // side runs its own pass. The conference pass runs first, so a package whose
                    // original reservation has both kinds of product lands in a conference package
                    // line.
                    if (!summarseToSinglePackages(pTranArr))
                    {
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages)
                        {
                            summarseConfPackages(pTranArr);
                        }
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages)
                        {
                            summarseAccommPackages(pTranArr);
                        }
                    }
                    // These carry the new-display levy sums for the line being built. The product
                    // passes reset them for every leading row, so one line's levies never reach
                    // the next.
                    decimal lLevies = 0m;
                    decimal lLevyTaxes = 0m;
                    for (int i = 0; i < pTranArr.Count; i++)
                    {
                        // With POS summarising on, each unpacked POS-tab row leads a line of
                        // itself and the later unpacked rows on the same tab and reservation
                        // check, of any kind and for any account or contact. It runs before the
                        // product passes, so tab rows are claimed here first.
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans && pTranArr[i].PosTabID > 0 && !alreadyPacked(pTranArr[i].TransactionID))
                        {
                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                            for (int j = i; j < pTranArr.Count; j++)
                            {
                                if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].PosTabID == pTranArr[i].PosTabID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID))
                                {
                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                }
                            }
                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                            mTransactions.Add(lTransDispInfo);
                        }
                    }
                    lLevies = 0;
                    lLevyTaxes = 0;
                    // For conferences...
                    switch (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy)
                    {
                        // Detailed merges unpacked conference rows that share product, effective
                        // day, reservation check, account, contact and unit price. Products that
                        // mayBeSummarised rejects get one line per row instead.
                        case (int)Enums.InvoiceSummariseConsts.Detailed:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                // Only unpacked rows with a conference product lead here. Rows
                                // claimed by the package and tab passes are already packed.
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsConference(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;
                                    // mayBeSummarised is false for products, or product types,
                                    // that the cached invoice layouts list. Those rows skip
                                    // grouping and take the single-row branch below.
                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        // The dated productExist also matches an existing line on
                                        // effective day. The leader itself is unpacked, so a match
                                        // here means another line already covers the same product,
                                        // day, price and parties.
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].DateEffective, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // Packed rows are skipped, so a row never sits in
                                                // two lines even when it would match several
                                                // leaders.
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].ProductID == pTranArr[i].ProductID && pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    // Under the new levy display, each member's levy
                                                    // rows are summed into the line and recorded as
                                                    // packed, so later grouping passes skip them.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            // The group's levy totals travel with the line and
                                            // feed the new-display price in its description.
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        // A row that may not be summarised becomes its own line,
                                        // still carrying its own levies under the new display.
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Both settings group without a date, and the unit price must still match.
                        // compareProductIDs decides whether members must share the product or only
                        // its type: DescriptionOnly matches on type, CustomText on product.
                        case (int)Enums.InvoiceSummariseConsts.DescriptionOnly:
                        case (int)Enums.InvoiceSummariseConsts.CustomText:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsConference(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;
                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        // The undated check with unit price gives one line per
                                        // product, or per type, and price across all dates.
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // compareProductIDs receives the candidate first, so
                                                // the candidate's product type chooses which
                                                // category setting applies.
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Total drops the unit price from both the match and the grouping. All
                        // conference rows of one product type for the same reservation check,
                        // account and contact share a single line, whatever their price or date.
                        case (int)Enums.InvoiceSummariseConsts.Total:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsConference(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;
                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        // This productExist overload ignores both amount and date,
                                        // matching the grouping below.
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // With no price test, a price change during the
                                                // booking stays on one line, and the unit price
                                                // shown becomes the average. Example: two rows of
                                                // 100.00 and one of 130.00 give 330.00 over 3, shown
                                                // as 110.00.
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // All summarisable conference rows of the first leader's reservation
                        // check, account and contact go into one line, regardless of product, date
                        // or price. lShownConPack stops a second such line from being built, so
                        // summarisable rows that did not match that leader are not gathered by
                        // this pass. Rows that mayBeSummarised rejects still get single lines.
                        case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                            bool lShownConPack = false;
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsConference(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;
                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        if (!lShownConPack)
                                        {
                                            lShownConPack = true;
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // Any unpacked summarisable conference row of the
                                                // leader's reservation check, account and contact
                                                // joins, whatever its product, date or price.
                                                if (pTranArr[j].ProductID > 0 && SdhProducts.IsConference(pTranArr[j].ProductID) && !alreadyPacked(pTranArr[j].TransactionID) && mayBeSummarised(pTranArr[j].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Every unpacked row that is neither a payment nor an expense, and has
                        // either no product or a conference product, gets its own line.
                        case (int)Enums.InvoiceSummariseConsts.NoSummary:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                // Rows without a product also pass this filter. When conferences
                                // use NoSummary they are listed here, and the accommodation and
                                // non-accommodation passes then find them packed.
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].PaymentTypeID <= 0 && pTranArr[i].ExpenseTypeID <= 0 && (pTranArr[i].ProductID <= 0 || SdhProducts.IsConference(pTranArr[i].ProductID)))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;
                                    if (newLevyDisplay())
                                    {
                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                    }
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                    lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                    }

                    // for accommodation...
                    lLevies = 0;
                    // The accommodation pass applies the same grouping modes as the conference
                    // pass, keyed on AccomSummariseBy, to rows whose product is accommodation.
                    lLevyTaxes = 0;
                    switch (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy)
                    {
                        case (int)Enums.InvoiceSummariseConsts.Detailed:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                // Only unpacked accommodation rows lead here.
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        // The dated productExist for accommodation. When this
                                        // reservation has a conference ID and the row's original
                                        // reservation holds a conference product, the existing
                                        // line must carry the conference ID instead of the row's
                                        // reservation.
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].DateEffective, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // Room rows merge only within one day and one price.
                                                // A room at 800.00 booked for three nights gives
                                                // three lines, one per night, each merging the
                                                // matching rows for that night.
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].ProductID == pTranArr[i].ProductID && pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Rows are gathered across dates. With DescriptionOnly, two room products
                        // of one type and price share a line; with CustomText, only the same
                        // product does.
                        case (int)Enums.InvoiceSummariseConsts.DescriptionOnly:
                        case (int)Enums.InvoiceSummariseConsts.CustomText:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        // The undated check with unit price gives one line per
                                        // product, or per type, and price across the whole stay.
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Total groups by product type only, for the same reservation check,
                        // account and contact. Unit price and date are ignored.
                        case (int)Enums.InvoiceSummariseConsts.Total:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // One line for every summarisable accommodation row of the leader's
                        // reservation check, account and contact. lShownAccomPack allows only one
                        // such line.
                        case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                            bool lShownAccomPack = false;
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        if (!lShownAccomPack)
                                        {
                                            lShownAccomPack = true;
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // Joins any summarisable accommodation row of the
                                                // leader's reservation check, account and contact,
                                                // whatever its product, night or price.
                                                if (pTranArr[j].ProductID > 0 && SdhProducts.IsAccommodation(pTranArr[j].ProductID) && !alreadyPacked(pTranArr[j].TransactionID) && mayBeSummarised(pTranArr[j].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Each qualifying row is listed alone. Rows with no product also qualify,
                        // but the conference pass runs first and may already have claimed them.
                        case (int)Enums.InvoiceSummariseConsts.NoSummary:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].PaymentTypeID <= 0 && pTranArr[i].ExpenseTypeID <= 0 && (pTranArr[i].ProductID <= 0 || SdhProducts.IsAccommodation(pTranArr[i].ProductID)))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (newLevyDisplay())
                                    {
                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                    }
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                    lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                    }

                    // for Non accommodation...
                    lLevies = 0;
                    // The non-accommodation pass is keyed on NonAccomSummariseBy and handles rows
                    // that SdhProducts.IsNonAccommodation accepts.
                    lLevyTaxes = 0;
                    switch (SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomSummariseBy)
                    {
                        case (int)Enums.InvoiceSummariseConsts.Detailed:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                // Only unpacked rows with a non-accommodation product lead here.
                                // When tabs are summarised, tab rows were claimed earlier.
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        // A dated check with unit price, as in the conference and
                                        // accommodation Detailed passes.
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].DateEffective, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].ProductID == pTranArr[i].ProductID && pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        lLevies = 0;
                                        lLevyTaxes = 0;
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // DescriptionOnly merges products of one type at one price, and CustomText
                        // merges only one product at one price, both across dates.
                        case (int)Enums.InvoiceSummariseConsts.DescriptionOnly:
                        case (int)Enums.InvoiceSummariseConsts.CustomText:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Total groups non-accommodation rows by product type alone for each
                        // reservation check, account and contact, so differing prices are averaged
                        // into one unit price.
                        case (int)Enums.InvoiceSummariseConsts.Total:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute))
                                        {
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                if (!alreadyPacked(pTranArr[j].TransactionID) && compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        lLevies = 0;
                                        lLevyTaxes = 0;
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // One line for all summarisable non-accommodation rows of the leader's
                        // reservation check, account and contact, limited to one line by
                        // lShownNonAccomPack.
                        case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                            bool lShownNonAccomPack = false;
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (mayBeSummarised(pTranArr[i].ProductID))
                                    {
                                        if (!lShownNonAccomPack)
                                        {
                                            lShownNonAccomPack = true;
                                            lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                if (pTranArr[j].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[j].ProductID) && !alreadyPacked(pTranArr[j].TransactionID) && mayBeSummarised(pTranArr[j].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                                    }
                                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                            mTransactions.Add(lTransDispInfo);
                                        }
                                    }
                                    else
                                    {
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                        lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                        packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                        mTransactions.Add(lTransDispInfo);
                                    }
                                }
                            }
                            break;
                        // Unlike the other two NoSummary passes, this one requires a product.
                        // Under the new levy display it also leaves out rows with a levy ID,
                        // leaving levy rows to the levy pass below.
                        case (int)Enums.InvoiceSummariseConsts.NoSummary:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].PaymentTypeID <= 0 && pTranArr[i].ExpenseTypeID <= 0 && pTranArr[i].ProductID > 0 && (pTranArr[i].LevyID <= 0 || !newLevyDisplay()) && (pTranArr[i].ProductID <= 0 || SdhProducts.IsNonAccommodation(pTranArr[i].ProductID)))
                                {
                                    lLevies = 0;
                                    lLevyTaxes = 0;

                                    if (newLevyDisplay())
                                    {
                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                    }
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                    lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                    }

                    // New levy display: every row with a levy ID gets a one-row line with zero
                    // levy totals. This happens whether or not getTotalLevies folded that row into
                    // a source line, because neither alreadyPacked nor mPackedLeviesNewDisplay is
                    // consulted here.
                    if (newLevyDisplay())
                    {
                        for (int i = 0; i < pTranArr.Count; i++)
                        {
                            if (pTranArr[i].LevyID > 0)
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(lTransDispInfo);
                            }
                        }
                    }
                    else
                    {
                        // Old display: each unpacked levy row that levyExist does not match leads
                        // a group. The group holds later unpacked rows with the same levy, the
                        // same source category according to levyOn, and the same reservation
                        // check, account and contact.
                        for (int i = 0; i < pTranArr.Count; i++)
                        {
                            // levyExist with the leader's date and amount, together with
                            // alreadyPacked, stops a levy row that an earlier line already shows
                            // from leading again.
                            if (pTranArr[i].LevyID > 0 && !levyExist(pTranArr[i].LevyID, pTranArr[i].PackageID, pTranArr[i].DateEffective, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute) && !alreadyPacked(pTranArr[i].TransactionID))
                            {
                                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                // The category of the product the leading levy was charged on.
                                // levyOn answers IsConference when the source transaction is not
                                // in this list, so levies whose source is missing group with
                                // conference-sourced ones.
                                Enums.ProductTypeTypes LevySourceTranProduct = levyOn(pTranArr, pTranArr[i].LevySource_TransactionID);
                                for (int j = i; j < pTranArr.Count; j++)
                                {
                                    // Candidates need the same levy, the same source category, and
                                    // the same reservation check, account and contact. The setting
                                    // switch below narrows them further.
                                    if (!alreadyPacked(pTranArr[j].TransactionID) && LevySourceTranProduct == levyOn(pTranArr, pTranArr[j].LevySource_TransactionID) && pTranArr[j].LevyID == pTranArr[i].LevyID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                    {
                                        // The member filter follows the summarise-by setting of
                                        // that category. Any category outside the three named ones
                                        // is treated as SummariseByPackage, which accepts every
                                        // candidate.
                                        int LevySummariseBy = -1;

                                        switch (LevySourceTranProduct)
                                        {
                                            case Enums.ProductTypeTypes.IsConference:
                                                LevySummariseBy = SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy;
                                                break;
                                            case Enums.ProductTypeTypes.IsAccommodation:
                                                LevySummariseBy = SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy;
                                                break;
                                            case Enums.ProductTypeTypes.NonAccommodation:
                                                LevySummariseBy = SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomSummariseBy;
                                                break;
                                            default:
                                                LevySummariseBy = (int)Enums.InvoiceSummariseConsts.SummariseByPackage;
                                                break;
                                        }

                                        switch (LevySummariseBy)
                                        {
                                            // NoSummary and unknown settings add no members, not
                                            // even the leader. The list stays empty, and
                                            // packDispInfo builds the line from the leader alone
                                            // with zero quantity, amount and tax.
                                            case (int)Enums.InvoiceSummariseConsts.NoSummary:
                                                continue;
                                            // Detailed keeps only members on the leader's
                                            // effective day at the leader's unit price.
                                            case (int)Enums.InvoiceSummariseConsts.Detailed:
                                                if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date || pTranArr[j].UnitPrice != pTranArr[i].UnitPrice)
                                                    continue;
                                                break;
                                            // These settings keep members at the leader's unit
                                            // price, across all dates.
                                            case (int)Enums.InvoiceSummariseConsts.DescriptionOnly:
                                            case (int)Enums.InvoiceSummariseConsts.CustomText:
                                                if (pTranArr[j].LevyID != pTranArr[i].LevyID || pTranArr[j].UnitPrice != pTranArr[i].UnitPrice)
                                                    continue;
                                                break;
                                            // These settings take every candidate that passed the
                                            // outer test.
                                            case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                                            case (int)Enums.InvoiceSummariseConsts.Total:
                                                break;
                                            default:
                                                continue;
                                        }
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                    }
                                }
                                // lLevies and lLevyTaxes are zero here. They were last reset in
                                // the non-accommodation pass, and getTotalLevies only runs under
                                // the new display.
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                mTransactions.Add(lTransDispInfo);
                            }
                        }
                    }
                    // for payments & expenses...
                    switch (SdlCache.ActiveVenue.ConfInvoiceSetup.PayExpSummariseBy)
                    {
                        // Detailed groups payments by type, bank day and unit price, and expenses
                        // by type, creation day and unit price. Both require the same reservation
                        // check, account and contact.
                        case (int)Enums.InvoiceSummariseConsts.Detailed:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (alreadyPacked(pTranArr[i].TransactionID))
                                    continue;
                                // The dated paymentExist compares against the bank day of existing
                                // lines. It can only match for a conference reservation, so
                                // elsewhere the alreadyPacked checks alone stop a row from being
                                // listed twice.
                                if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].BankDate, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                {
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && pTranArr[j].BankDate.Date == pTranArr[i].BankDate.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                                if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].DateCreated, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                {
                                    // Zero-amount discount expenses are left off the invoice. The
                                    // continue also ends this row's iteration.
                                    if (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseType.DiscountExpense && pTranArr[i].Amount == 0)
                                        continue;
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        // Expenses match on creation day because expenseExist
                                        // compares the line's capture date, which packDispInfo
                                        // takes from DateCreated.
                                        if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && pTranArr[j].DateCreated.Date == pTranArr[i].DateCreated.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                        // DescriptionOnly drops the date from both the match and the grouping.
                        // CustomText and SummariseByPackage have no case here, so under those
                        // settings this pass adds no payment or expense lines.
                        case (int)Enums.InvoiceSummariseConsts.DescriptionOnly:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (alreadyPacked(pTranArr[i].TransactionID))
                                    continue;
                                // An undated payment check with unit price, matching the grouping
                                // below.
                                if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                {
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                                if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                {
                                    if (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseType.DiscountExpense && pTranArr[i].Amount == 0)
                                        continue;
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                        // Total ignores date and unit price, giving one line per payment or
                        // expense type for each reservation check, account and contact.
                        case (int)Enums.InvoiceSummariseConsts.Total:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (alreadyPacked(pTranArr[i].TransactionID))
                                    continue;
                                if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID))
                                {
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                                if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID))
                                {
                                    if (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseType.DiscountExpense && pTranArr[i].Amount == 0)
                                        continue;
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        if (!alreadyPacked(pTranArr[j].TransactionID) && pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                        // Every remaining unpacked row with neither product nor levy gets its own
                        // line, except zero-amount discount expenses. This covers payments,
                        // expenses and any other row the earlier passes left.
                        case (int)Enums.InvoiceSummariseConsts.NoSummary:
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!alreadyPacked(pTranArr[i].TransactionID) && pTranArr[i].ProductID <= 0 && pTranArr[i].LevyID <= 0)
                                {
                                    if (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseType.DiscountExpense && pTranArr[i].Amount == 0)
                                        continue;
                                    lTransDispInfo.mTransacts = new List<SdhTransaction>(1);
                                    lTransDispInfo.mTransacts.Add(pTranArr[i]);
                                    packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(lTransDispInfo);
                                }
                            }
                            break;
                    }
                    break;
            }

            // Sorting runs after every pass, so the passes can rely on insertion order while they
            // build. DoSorting gets the field by reference, so it can reorder the list or put a
            // new one in its place.
            if(mDoSort)
            {
                SdhTransactionLayoutSorter lSorter = new SdhTransactionLayoutSorter();
                lSorter.DoSorting(ref mTransactions);
            }
        }

        /// <summary>
        /// The combined package pass. It runs when both sides summarise packages and both package
        /// summarise-by settings equal 0, and then returns true so initialize skips the separate
        /// conference and accommodation passes. Otherwise it returns false and changes nothing.
        /// Every package row, whatever its original reservation, is grouped by package, reservation
        /// check, account and contact.
        /// </summary>
        private bool summarseToSinglePackages(List<SdhTransaction> pTranArr)
        {
            if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages &&
                        SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy == 0 && SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesSummariseBy == 0)
            {
                // These totals are declared once for the whole loop and reset for each package.
                // Each package line gets only the levies gathered for that line.
                decimal lLevies = 0;
                decimal lLevyTaxes = 0;
                SdhTransaction.sTransDispInfo lTransDispInfo;
                for (int i = 0; i < pTranArr.Count; i++)
                {
                    // A new list is made before the skip test, so a skipped row leaves the struct
                    // holding an empty list that is never added.
                    lTransDispInfo.mTransacts = new List<SdhTransaction>();
                    lLevies = 0;
                    lLevyTaxes = 0;
                    // Under the new display, levy rows never lead a package line. Their amounts
                    // are summed into the line of their source row instead.
                    if (newLevyDisplay() && pTranArr[i].LevyID > 0)
                    {
                        continue;
                    }
                    else if (SdhRateNames.IsPackage(pTranArr[i].PackageID) && !alreadyPacked(pTranArr[i].TransactionID))
                    {
                        // With the old display and ConfPackagesExclLevy on, a levy row leads a
                        // separate line of the same levy within the same package, reservation
                        // check, account and contact, and that line is not flagged as a package.
                        // The conference exclusion setting decides this for every package handled
                        // here.
                        if (!newLevyDisplay() && SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[i].LevyID > 0)
                        {
                            for (int j = i; j < pTranArr.Count; j++)
                            {
                                if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].LevyID == pTranArr[i].LevyID)
                                {
                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                }
                            }
                            // The list can be empty when checkReservationID rejects the leader
                            // itself; then no line is added.
                            if (lTransDispInfo.mTransacts.Count >= 1)
                            {
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                                mTransactions.Add(lTransDispInfo);
                            }
                        }
                        else
                        {
                            for (int j = i; j < pTranArr.Count; j++)
                            {
                                // Levy rows are skipped here under the new display, and their
                                // amounts arrive through getTotalLevies on the member they were
                                // charged on. Under the old display with exclusion on, they are
                                // left for their own levy lines.
                                if (newLevyDisplay() && pTranArr[j].LevyID > 0)
                                    continue;
                                if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                {
                                    if (newLevyDisplay())
                                    {
                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                    }
                                    else if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[j].LevyID > 0)
                                        continue;
                                    lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                }
                            }
                            if (lTransDispInfo.mTransacts.Count >= 1)
                            {
                                // Flagged as a package, so packDispInfo uses getPackageCount for
                                // the quantity and the package name for the line.
                                packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, true, lLevies, lLevyTaxes);
                                mTransactions.Add(lTransDispInfo);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The package pass for packages whose original reservation includes a conference product.
        /// Grouping follows ConfPackagesSummariseBy: any value not named below groups the whole
        /// package, PeriodOnly also needs the same effective day, Detailed needs the same day and
        /// unit price, and SummariseByPackage needs the same original reservation. Levies are
        /// handled as in the combined pass: folded in under the new display, or split into their
        /// own lines when ConfPackagesExclLevy is on.
        /// </summary>
        private void summarseConfPackages(List<SdhTransaction> pTranArr)
        {
            if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages)
                return;

            // The parameter is replaced by the filtered list, so the loops and getTotalLevies
            // below only see package rows from conference reservations; the caller's list is
            // unchanged. A levy row outside that filtered list is not found by getTotalLevies
            // here.
            pTranArr = getPackageTransactions(pTranArr, true);
            decimal lLevies = 0m;
            decimal lLevyTaxes = 0m;
            SdhTransaction.sTransDispInfo lTransDispInfo;
            for (int i = 0; i < pTranArr.Count; i++)
            {
                // A fresh list and zeroed levy totals for each potential leader. Rows that do not
                // lead leave them unused.
                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                lLevies = 0m;
                lLevyTaxes = 0m;
                if (newLevyDisplay() && pTranArr[i].LevyID > 0)
                {
                    continue;
                }
                else if (SdhRateNames.IsPackage(pTranArr[i].PackageID) && !alreadyPacked(pTranArr[i].TransactionID))
                {
                    // Old display with levies excluded: a levy row leads a line of the same levy
                    // within its package, filtered by the same summarise-by rules as the package
                    // lines.
                    if (!newLevyDisplay() && SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[i].LevyID > 0)
                    {
                        for (int j = i; j < pTranArr.Count; j++)
                        {
                            if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                            {
                                // A continue inside this switch moves on to the next candidate and
                                // skips the current one.
                                switch (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy)
                                {
                                    default:
                                        if (pTranArr[j].LevyID != pTranArr[i].LevyID)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.PeriodOnly:
                                        if (pTranArr[j].LevyID != pTranArr[i].LevyID)
                                            continue;
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.Detailed:
                                        if (pTranArr[j].LevyID != pTranArr[i].LevyID)
                                            continue;
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date || pTranArr[j].UnitPrice != pTranArr[i].UnitPrice)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                                        // SummariseByPackage keeps a levy line to one original
                                        // reservation, so the same package booked under two
                                        // original reservations gives two lines.
                                        if (pTranArr[j].LevyID == pTranArr[i].LevyID && pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                        break;
                                }
                            }
                        }
                        // Empty when checkReservationID rejects the leader, in which case no line
                        // is added.
                        if (lTransDispInfo.mTransacts.Count >= 1)
                        {
                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                            mTransactions.Add(lTransDispInfo);
                        }
                    }
                    else
                    {
                        // Package line: non-levy members gathered by the package summarise-by
                        // setting, with levies summed in under the new display.
                        for (int j = i; j < pTranArr.Count; j++)
                        {
                            if (newLevyDisplay() && pTranArr[j].LevyID > 0)
                                continue;
                            if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                            {
                                switch (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy)
                                {
                                    default:
                                        // The default groups the whole package for the leader's
                                        // reservation check, account and contact, on any date and
                                        // at any price.
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[j].LevyID > 0)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    // PeriodOnly keeps one line per package per effective day.
                                    case (int)Enums.InvoiceSummariseConsts.PeriodOnly:
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date)
                                            continue;
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[j].LevyID > 0)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    // Detailed also needs the leader's unit price, so a price
                                    // change within one day splits the line.
                                    case (int)Enums.InvoiceSummariseConsts.Detailed:
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date || pTranArr[j].UnitPrice != pTranArr[i].UnitPrice)
                                            continue;
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[j].LevyID > 0)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                                        // Only members from the leader's original reservation
                                        // join. The others lead their own line when the outer loop
                                        // reaches them.
                                        if (pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID)
                                        {
                                            if (newLevyDisplay())
                                            {
                                                getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                            }
                                            else if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfPackagesExclLevy && pTranArr[j].LevyID > 0)
                                                continue;
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                        break;
                                }
                            }
                        }
                        // A package line that, under the new display, carries the summed levies of
                        // all its members.
                        if (lTransDispInfo.mTransacts.Count >= 1)
                        {
                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, true, lLevies, lLevyTaxes);
                            mTransactions.Add(lTransDispInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The accommodation counterpart of the conference package pass. It uses the Accom package
        /// settings and handles packages whose original reservation includes an accommodation
        /// product. It runs after the conference pass, so alreadyPacked skips packages that pass
        /// already claimed.
        /// </summary>
        private void summarseAccommPackages(List<SdhTransaction> pTranArr)
        {
            if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages)
                return;

            // Filtered as in the conference pass, so getTotalLevies is limited to the filtered
            // list here as well.
            pTranArr = getPackageTransactions(pTranArr, false);
            decimal lLevies = 0m;
            decimal lLevyTaxes = 0m;
            SdhTransaction.sTransDispInfo lTransDispInfo;
            for (int i = 0; i < pTranArr.Count; i++)
            {
                lTransDispInfo.mTransacts = new List<SdhTransaction>();
                lLevies = 0m;
                lLevyTaxes = 0m;
                if (newLevyDisplay() && pTranArr[i].LevyID > 0)
                {
                    continue;
                }
                else if (SdhRateNames.IsPackage(pTranArr[i].PackageID) && !alreadyPacked(pTranArr[i].TransactionID))
                {
                    // The same levy-line rule as the conference pass, keyed on
                    // AccomPackagesExclLevy.
                    if (!newLevyDisplay() && SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesExclLevy && pTranArr[i].LevyID > 0)
                    {
                        for (int j = i; j < pTranArr.Count; j++)
                        {
                            if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                            {
                                switch (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesSummariseBy)
                                {
                                    default:
                                        if (pTranArr[j].LevyID != pTranArr[i].LevyID)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.PeriodOnly:
                                        if (pTranArr[j].LevyID != pTranArr[i].LevyID)
                                            continue;
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.Detailed:
                                        if (pTranArr[j].LevyID != pTranArr[i].LevyID)
                                            continue;
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date || pTranArr[j].UnitPrice != pTranArr[i].UnitPrice)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                                        if (pTranArr[j].LevyID == pTranArr[i].LevyID && pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID)
                                        {
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                        break;
                                }
                            }
                        }
                        if (lTransDispInfo.mTransacts.Count >= 1)
                        {
                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, false, lLevies, lLevyTaxes);
                            mTransactions.Add(lTransDispInfo);
                        }
                    }
                    else
                    {
                        for (int j = i; j < pTranArr.Count; j++)
                        {
                            if (newLevyDisplay() && pTranArr[j].LevyID > 0)
                                continue;
                            if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                            {
                                // The same per-setting filters as the conference package lines,
                                // using AccomPackagesExclLevy to exclude levies under the old
                                // display.
                                switch (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesSummariseBy)
                                {
                                    default:
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesExclLevy && pTranArr[j].LevyID > 0)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.PeriodOnly:
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date)
                                            continue;
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesExclLevy && pTranArr[j].LevyID > 0)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.Detailed:
                                        if (pTranArr[j].DateEffective.Date != pTranArr[i].DateEffective.Date || pTranArr[j].UnitPrice != pTranArr[i].UnitPrice)
                                            continue;
                                        if (newLevyDisplay())
                                        {
                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                        }
                                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesExclLevy && pTranArr[j].LevyID > 0)
                                            continue;
                                        lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        break;
                                    case (int)Enums.InvoiceSummariseConsts.SummariseByPackage:
                                        if (pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID)
                                        {
                                            if (newLevyDisplay())
                                            {
                                                getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref lLevies, ref lLevyTaxes);
                                            }
                                            else if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomPackagesExclLevy && pTranArr[j].LevyID > 0)
                                                continue;
                                            lTransDispInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                        break;
                                }
                            }
                        }
                        // The accommodation package line, skipped when the group is empty.
                        if (lTransDispInfo.mTransacts.Count >= 1)
                        {
                            packDispInfo(out lTransDispInfo, pTranArr[i], lTransDispInfo.mTransacts, true, lLevies, lLevyTaxes);
                            mTransactions.Add(lTransDispInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps package rows that have a positive original reservation whose products include at
        /// least one conference product (pForConference true) or accommodation product (false). The
        /// break adds a row at most once, even when several products qualify. Rows keep their input
        /// order.
        /// </summary>
        private List<SdhTransaction> getPackageTransactions(List<SdhTransaction> pTranArr, bool pForConference)
        {
            List<SdhTransaction> lReturnList = new List<SdhTransaction>();
            List<int> lOriginalRes = null;
            for (int i = 0; i < pTranArr.Count; i++)
            {
                if (pTranArr[i].PackageID > 0 && SdhRateNames.IsPackage(pTranArr[i].PackageID) && pTranArr[i].OriginalReservationID > 0)
                {
                    // The products of the original reservation, read with the row's quote flag. A
                    // null or empty answer drops the row.
                    lOriginalRes = SdhReservation.GetProductID(pTranArr[i].OriginalReservationID, pTranArr[i].IsQoute);
                    if (!SdlCache.ListIsNullOrEmpty(lOriginalRes))
                    {
                        for (int j = 0; j < lOriginalRes.Count; j++)
                        {
                            if (pForConference && SdhProducts.IsConference(lOriginalRes[j]))
                            {
                                lReturnList.Add(pTranArr[i]);
                                break;
                            }
                            else if (!pForConference && SdhProducts.IsAccommodation(lOriginalRes[j]))
                            {
                                lReturnList.Add(pTranArr[i]);
                                break;
                            }
                        }
                    }
                }
            }
            return lReturnList;
        }

        /// <summary>
        /// Builds one display line from a leading transaction and its group. Identity fields,
        /// names, room, invoice and reservation come from the leader. Dates come from the group's
        /// first row, or from the leader when the group is empty. Quantity, amount and tax are
        /// summed over the group, and user, invoice and receipt turn to n/a when members disagree
        /// with the leader. The levy totals passed in are stored as given and used only in
        /// descriptions.
        /// </summary>
        private void packDispInfo(out SdhTransaction.sTransDispInfo pTranDispInfo, SdhTransaction pTransaction, List<SdhTransaction> pTransacts, bool pIsPackage, decimal pLevies, decimal pLevyTaxes)
        {
            SdhProduct lProd = null;
            // lProd stays null for rows without a product. The name and description code below
            // only reads it when ProductID is positive.
            if (pTransaction.ProductID > 0)
                lProd = SdhProducts.GetProduct(pTransaction.ProductID);
            // Starts from a fresh struct, so nothing from the caller's previous line survives
            // except the list passed in.
            pTranDispInfo = new SdhTransaction.sTransDispInfo();
            pTranDispInfo.mTransacts = pTransacts;
            pTranDispInfo.mLevies = pLevies;
            pTranDispInfo.mLevyTaxes = pLevyTaxes;
            pTranDispInfo.mCategoryID = pTransaction.CategoryID;
            pTranDispInfo.mTransactionID = pTransaction.TransactionID;
            pTranDispInfo.mProductID = pTransaction.ProductID;
            pTranDispInfo.mLevyID = pTransaction.LevyID;
            pTranDispInfo.mPaymentTypeID = pTransaction.PaymentTypeID;
            pTranDispInfo.mExpenseTypeID = pTransaction.ExpenseTypeID;
            pTranDispInfo.mPackageID = pTransaction.PackageID;
            pTranDispInfo.mRateNameID = pTransaction.RateNameID;
            // 1 when there is no product or the product's type is non-accommodation, 0 for other
            // products. A row with no product, such as a payment, therefore counts as
            // non-accommodation.
            pTranDispInfo.mIsNonAccom = lProd != null && lProd.ProductID > 0 ? (SdlCache.IsTypeNonAccommodation(lProd.ProductTypeID) ? 1 : 0) : 1;

            if (pTransacts != null && pTransacts.Count > 0)
            {
                // Dates come from the first member. In the grouping loops that is the leader,
                // because inner loops start at the leader's index, unless the leader was itself
                // filtered out.
                pTranDispInfo.mDateEffective = pTransacts[0].DateEffective.Date;
                pTranDispInfo.mDateCapture = pTransacts[0].DateCreated.Date;
                pTranDispInfo.mBankDate = pTransacts[0].BankDate.Date;
                // Short forms follow the current culture's short date pattern. Long forms use a
                // two-digit day, the culture's full month name and a four-digit year.
                pTranDispInfo.mBankDateShort = pTransacts[0].BankDate.ToShortDateString();
                pTranDispInfo.mBankDateLong = pTransacts[0].BankDate.ToString("dd MMMM yyyy");
            }
            else
            {
                pTranDispInfo.mDateEffective = pTransaction.DateEffective.Date;
                pTranDispInfo.mDateCapture = pTransaction.DateCreated.Date;
                pTranDispInfo.mBankDate = pTransaction.BankDate.Date;
                pTranDispInfo.mBankDateShort = pTransaction.BankDate.ToShortDateString();
                pTranDispInfo.mBankDateLong = pTransaction.BankDate.ToString("dd MMMM yyyy");
            }
            // Formatted from the values stored just above, so these strings follow the same
            // member-based choice.
            pTranDispInfo.mDateEffectiveShort = pTranDispInfo.mDateEffective.ToShortDateString();
            pTranDispInfo.mDateEffectiveLong = pTranDispInfo.mDateEffective.ToString("dd MMMM yyyy");
            pTranDispInfo.mDateCaptureShort = pTranDispInfo.mDateCapture.ToShortDateString();
            pTranDispInfo.mDateCaptureLong = pTranDispInfo.mDateCapture.ToString("dd MMMM yyyy");

            // Room text is n/a for a conference room and blank for a cash sale. When the
            // reservation has a conference ID it is the group member's product name, and otherwise
            // the reservation's own product name. getRoomName returns blank when the transaction's
            // original reservation is not in the group list.
            if (mConference.IsConfRoom)
            {
                pTranDispInfo.mRoom = "n/a";
            }
            else if (pTransaction.IsCashSale)
            {
                pTranDispInfo.mRoom = "";
            }
            else if (mConference.ConfResID > 0)
            {
                pTranDispInfo.mRoom = getRoomName(mGroupDetails, pTransaction);
            }
            else
            {
                pTranDispInfo.mRoom = SdhProducts.GetProductName(mConference.ProductID);
            }

            // The leader's invoice number, or Not Invoiced. The member loop below replaces it with
            // n/a when any member has a different invoice ID.
            if (pTransaction.InvoiceID > 0)
            {
                pTranDispInfo.mInvoice = pTransaction.InvoiceID.ToString();
            }
            else
                pTranDispInfo.mInvoice = "Not Invoiced";

            pTranDispInfo.mOriginalReservationID = pTransaction.OriginalReservationID;
            // A row booked against this conference's reservation ID is shown with that ID, and
            // other rows keep their own reservation ID. The Exist methods compare new leaders
            // against this stored value.
            if (pTransaction.ConfResID > 0 && mConference.ReservationID == pTransaction.ConfResID)
            {
                pTranDispInfo.mReservationID = pTransaction.ConfResID;
            }
            else
                pTranDispInfo.mReservationID = pTransaction.ReservationID;
            pTranDispInfo.mAccountID = pTransaction.AccountID;
            pTranDispInfo.mContactID = pTransaction.ContactID;
            // Rows allocated to an account show the account name. Others show the contact's
            // display name from the reservation.
            if (pTransaction.AccountID > 0)
            {
                pTranDispInfo.mAllocated = SdlAccount.GetName(pTransaction.AccountID);
            }
            else
            {
                pTranDispInfo.mAllocated = mConference.GetContactDisplayName(pTransaction.ContactID);
            }
            // The leader's user, replaced by n/a below when any member was entered by a different
            // user.
            pTranDispInfo.mUser = SdlUsers.getUserFirstLastName(pTransaction.UserID);

            // Payment rows show their receipt ID when it is positive. Other rows show the POS
            // receipt with a POS prefix when there is one. Otherwise the text stays No Receipt.
            pTranDispInfo.mReceipt = "No Receipt";
            if (pTransaction.PaymentTypeID > 0)
            {
                if (pTransaction.ReceiptID > 0)
                {
                    pTranDispInfo.mReceipt = pTransaction.ReceiptID.ToString();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(pTransaction.POSReceipt))
                {
                    pTranDispInfo.mReceipt = "POS - " + pTransaction.POSReceipt;
                }
            }
            // Totals start at zero, so a line with an empty group shows zero quantity, tax, amount
            // and unit price.
            pTranDispInfo.mQuantity = 0;
            pTranDispInfo.mTax = 0;
            pTranDispInfo.mAmount = 0;
            pTranDispInfo.mUnitPrice = 0;
            if (pTransacts != null && pTransacts.Count > 0)
            {
                short lQuantity = 0;
                decimal lAmount = 0.0M;
                decimal lTax = 0.0M;                
                // Every member is summed. Mixed users, invoices or receipts across members turn
                // the shared text to n/a, since no single value fits them all.
                foreach (SdhTransaction lTrans in pTransacts)
                {
                    lQuantity += lTrans.Quantity;
                    lAmount += lTrans.Amount;
                    lTax += lTrans.Tax1;

                    if (lTrans.UserID != pTransaction.UserID)
                    {
                        pTranDispInfo.mUser = "n/a";
                    }

                    if (pTransaction.InvoiceID != lTrans.InvoiceID)
                    {
                        pTranDispInfo.mInvoice = "n/a";
                    }

                    // Payment lines compare receipt IDs and other lines compare POS receipt
                    // strings. Any difference turns the receipt to n/a.
                    if (pTransaction.PaymentTypeID > 0)
                    {
                        if (pTransaction.ReceiptID != lTrans.ReceiptID)
                        {
                            pTranDispInfo.mReceipt = "n/a";
                        }
                    }
                    else
                        if (pTransaction.POSReceipt != lTrans.POSReceipt)
                           pTranDispInfo.mReceipt = "n/a";
                }
                // Tax and amount are the member sums. The quantity is chosen below and need not be
                // the sum.
                pTranDispInfo.mTax = lTax;
                pTranDispInfo.mAmount = lAmount;

                // Outside the Detailed view, a summarised POS tab counts as a single item. Package
                // lines use getPackageCount, and everything else uses the summed quantity.
                // Example: a package of two accommodation rows of quantity 3 plus one
                // non-accommodation row gives 6.
                if (mTransView != Enums.TransactionViewConsts.Detailed && SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans && pTransaction.PosTabID > 0)
                {
                    pTranDispInfo.mQuantity = 1;
                }
                else if (pIsPackage)
                    pTranDispInfo.mQuantity = getPackageCount(pTransacts);
                else
                    pTranDispInfo.mQuantity = lQuantity;
                // The unit price is the total amount divided by the shown quantity, rounded to 2
                // places with midpoint values rounded away from zero. Example: 100.00 over 3 gives
                // 33.33. Rows whose quantities cancel out, such as a charge and its reversal, keep
                // the first row's unit price, which the "...Exist" checks compare with.
                pTranDispInfo.mUnitPrice = (pTranDispInfo.mQuantity != 0 ? removeExtraDecimals(pTranDispInfo.mAmount / pTranDispInfo.mQuantity) : pTransaction.UnitPrice);
            }
            // The name comes from the first kind of ID the leader carries, checked in the order
            // product, levy, payment type, expense type.
            if (pTransaction.ProductID > 0)
                pTranDispInfo.mName = lProd.Name;
            else if (pTransaction.LevyID > 0)
                pTranDispInfo.mName = SdhLevies.GetLevyName(pTransaction.LevyID);
            else if (pTransaction.PaymentTypeID > 0)
                pTranDispInfo.mName = SdlPaymentTypes.GetPaymentTypeName(pTransaction.PaymentTypeID);
            else if (pTransaction.ExpenseTypeID > 0)
                pTranDispInfo.mName = SdlExpenseTypes.GetExpenseTypeName(pTransaction.ExpenseTypeID);
            else
                pTranDispInfo.mName = "";

            // Outside Detailed, POS tab lines are named after the tab. The description is prefixed
            // with the terminal name from getPosTerminalName, which already ends in a separator.
            if (mTransView != Enums.TransactionViewConsts.Detailed && SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans && pTransaction.PosTabID > 0 && !pIsPackage)
            {
                pTranDispInfo.mName = "Table (" + SdhPosTab.GetName(pTransaction.PosTabID) + ")";
                pTranDispInfo.mDescription = getPosTerminalName(pTransaction.POSTerminalID) + pTranDispInfo.mName;
            }
            else if (pIsPackage)
            {
                // Package lines use the package name, read with the reservation's custom rate ID.
                // On invoices the description may add quantity and unit price: ConfDetailedDesc
                // applies when the package came from a conference original reservation, and
                // AccomDetailedDesc otherwise. Example: quantity 4 and unit price 250.00 give the
                // package name, then 4 @, the currency symbol and 250.00.
                pTranDispInfo.mName = SdhRateNames.PackageName(pTransaction.PackageID, mConference.CustomRateID);
                pTranDispInfo.mDescription = pTranDispInfo.mName;
                if (tranOriginallyFromConf(pTransaction))
                {
                    if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfDetailedDesc && mTransView == Enums.TransactionViewConsts.Invoice)
                        pTranDispInfo.mDescription = pTranDispInfo.mName + " " + pTranDispInfo.mQuantity.ToString() + " @ " + SdlCache.ActiveVenue.CurrencySymbol + pTranDispInfo.mUnitPrice.ToString();
                }
                else
                {
                    if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomDetailedDesc && mTransView == Enums.TransactionViewConsts.Invoice)
                        pTranDispInfo.mDescription = pTranDispInfo.mName + " " + pTranDispInfo.mQuantity.ToString() + " @ " + SdlCache.ActiveVenue.CurrencySymbol + pTranDispInfo.mUnitPrice.ToString();
                }
            }
            else
            {
                // Other lines start from the leader's comments.
                pTranDispInfo.mDescription = pTransaction.Comments;
                if (mTransView == Enums.TransactionViewConsts.Invoice)
                {
                    // Conference and accommodation products take this branch. Non-accommodation
                    // products, levies, payments and expenses take the else branch.
                    if (pTransaction.ProductID > 0 && SdhProducts.IsTypeNonAccommodation(lProd.ProductTypeID) == false)
                    {
                        if (SdhProducts.IsTypeConference(lProd.ProductTypeID))
                        {
                            // A packaged conference row can show the rate name, found by matching
                            // the package ID against the cached rate names, in place of the
                            // configured line text.
                            if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfShowRateNameIfPackage && pTransaction.PackageID > 0)
                            {
                                pTranDispInfo.mDescription = getRateName(pTransaction);
                            }
                            else
                            {
                                // Otherwise the conference display setting decides the text, and
                                // guest and day details may be appended.
                                displayInvoiceLineAs(ref pTranDispInfo, lProd, pTransaction, SdlCache.ActiveVenue.ConfInvoiceSetup.ConfDisplayInvoiceLineAs);
                                // Guest and day text is not appended when conference rows are
                                // summarised by package.
                                if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy != (int)Enums.InvoiceSummariseConsts.SummariseByPackage && SdlCache.ActiveVenue.ConfInvoiceSetup.ConfDetailedDesc)
                                {
                                    setCustomText(ref pTranDispInfo, pTransaction);
                                }
                            }
                        }
                        else
                        {
                            // Accommodation rows follow the same steps with the accommodation
                            // settings.
                            if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomShowRateNameIfPackage && pTransaction.PackageID > 0)
                            {
                                pTranDispInfo.mDescription = getRateName(pTransaction);
                            }
                            else
                            {
                                displayInvoiceLineAs(ref pTranDispInfo, lProd, pTransaction, SdlCache.ActiveVenue.ConfInvoiceSetup.AccomDisplayInvoiceLineAs);
                                if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy != (int)Enums.InvoiceSummariseConsts.SummariseByPackage && SdlCache.ActiveVenue.ConfInvoiceSetup.AccomDetailedDesc)
                                {
                                    setCustomText(ref pTranDispInfo, pTransaction);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The rate name wins when configured. Otherwise product and levy lines use
                        // the non-accommodation text setting, and payment and expense lines use
                        // the payment and expense setting.
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomShowRateNameIfPackage && pTransaction.PackageID > 0)
                        {
                            pTranDispInfo.mDescription = getRateName(pTransaction);
                        }
                        else if (pTransaction.ProductID > 0 || pTransaction.LevyID > 0)
                        {
                            displayInvoiceLineAs(ref pTranDispInfo, lProd, pTransaction, SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomDisplayInvoiceLineAs);
                        }
                        else if (pTransaction.PaymentTypeID > 0 || pTransaction.ExpenseTypeID > 0)
                        {
                            displayInvoiceLineAs(ref pTranDispInfo, lProd, pTransaction, SdlCache.ActiveVenue.ConfInvoiceSetup.PayExpDisplayInvoiceLineAs);
                        }
                        // Under the new display, product lines show the quantity and the price
                        // including folded levies. Example: an amount of 300.00 plus levies of
                        // 30.00 over quantity 3 appends 3 @, the currency symbol and 110.00. A
                        // zero quantity shows 0.00.
                        if (newLevyDisplay() && pTranDispInfo.mProductID > 0)
                        {
                            pTranDispInfo.mDescription += " " + pTranDispInfo.mQuantity.ToString() + " @ " + SdlCache.ActiveVenue.CurrencySymbol + (pTranDispInfo.mQuantity != 0 ? (pTranDispInfo.mAmount + pTranDispInfo.mLevies) / pTranDispInfo.mQuantity : 0).ToString("0.00");
                        }
                    }
                }
                else if (mTransView == Enums.TransactionViewConsts.Detailed)
                {
                    // The Detailed view adds a head count from the first non-zero of adults and
                    // the three child groups, with the venue's label for that child group. Only
                    // one group is named.
                    if (pTransaction.Adults > 0)
                        pTranDispInfo.mDescription += " for " + (pTransaction.Adults == 1 ? "1 adult" : pTransaction.Adults.ToString() + " adults");
                    else if (pTransaction.Child1 > 0)
                        pTranDispInfo.mDescription += " for " + (pTransaction.Child1 == 1 ? "1 child" : pTransaction.Child1.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child1Text + ")";
                    else if (pTransaction.Child2 > 0)
                        pTranDispInfo.mDescription += " for " + (pTransaction.Child2 == 1 ? "1 child" : pTransaction.Child2.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child2Text + ")";
                    else if (pTransaction.Child3 > 0)
                        pTranDispInfo.mDescription += " for " + (pTransaction.Child3 == 1 ? "1 child" : pTransaction.Child3.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child3Text + ")";
                }
            }
        }

        /// <summary>
        /// Sets a line's invoice description from a display-mode setting. A levy line with several
        /// rows instead gets the levy name plus the custom description of its source product's
        /// category, then returns early; if that source has no product, the comments stay. Other
        /// lines switch on the mode: Detailed uses the payment, expense or product description,
        /// ProdType the product type description, PayType the payment description, and CustomText
        /// the category's custom text. Any other mode keeps the comments.
        /// </summary>
        private void displayInvoiceLineAs(ref SdhTransaction.sTransDispInfo pTranDispInfo, SdhProduct pTranProd, SdhTransaction pTransaction, int pDisplayInvoiceLineAs)
        {
            pTranDispInfo.mDescription = pTransaction.Comments;
            if (pTranDispInfo.mTransacts.Count > 1 && pTransaction.LevyID > 0)
            {
                int lProdID = SdhTransaction.GetProductID(pTransaction.LevySource_TransactionID);
                if (lProdID > 0)
                {
                    if (SdhProducts.IsNonAccommodation(lProdID))
                        pTranDispInfo.mDescription = pTranDispInfo.mName + " (" + SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomCustomDescription + ")";
                    else if (SdhProducts.IsConference(lProdID))
                        pTranDispInfo.mDescription = pTranDispInfo.mName + " (" + SdlCache.ActiveVenue.ConfInvoiceSetup.ConfCustomDescription + ")";
                    else
                        pTranDispInfo.mDescription = pTranDispInfo.mName + " (" + SdlCache.ActiveVenue.ConfInvoiceSetup.AccomCustomDescription + ")";
                }
                return;
            }

            switch (pDisplayInvoiceLineAs)
            {
                case (int)Enums.InvoiceLineTextConsts.Detailed:
                    if (pTransaction.PaymentTypeID > 0)
                        pTranDispInfo.mDescription = SdlPaymentTypes.GetPaymentTypeDescription(pTransaction.PaymentTypeID);
                    else if (pTransaction.ExpenseTypeID > 0)
                        pTranDispInfo.mDescription = SdlExpenseTypes.GetExpenseTypeDescription(pTransaction.ExpenseTypeID);
                    else if (pTransaction.ProductID > 0)
                        pTranDispInfo.mDescription = pTranProd.Description;
                    break;
                case (int)Enums.InvoiceLineTextConsts.ProdType:
                    if (pTransaction.ProductID > 0)
                        pTranDispInfo.mDescription = SdhProductTypes.getDescription(pTranProd.ProductTypeID);
                    break;
                // PayType changes only grouped payment lines; a single payment keeps its comments.
                case (int)Enums.InvoiceLineTextConsts.PayType:
                    if (pTransaction.PaymentTypeID > 0 && pTranDispInfo.mTransacts.Count > 1)
                        pTranDispInfo.mDescription = SdlPaymentTypes.GetPaymentTypeDescription(pTransaction.PaymentTypeID);
                    break;
                case (int)Enums.InvoiceLineTextConsts.CustomText:
                    if (pTransaction.ProductID > 0)
                    {
                        // For non-accommodation products, CustomText also replaces the line name,
                        // so name and description show the same text.
                        if (SdhProducts.IsTypeNonAccommodation(pTranProd.ProductTypeID))
                            pTranDispInfo.mName = pTranDispInfo.mDescription = SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomCustomDescription;
                        else if (SdhProducts.IsTypeConference(pTranProd.ProductTypeID))
                            pTranDispInfo.mDescription = SdlCache.ActiveVenue.ConfInvoiceSetup.ConfCustomDescription;
                        else
                            pTranDispInfo.mDescription = SdlCache.ActiveVenue.ConfInvoiceSetup.AccomCustomDescription;
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends guest count, duration and price to an invoice description. When the category is
        /// summarised by NoSummary or Detailed, guests are summed over all members and the duration
        /// stays one. Otherwise guests are counted once per distinct product. The duration is then
        /// the number of members with a guest type divided by the number of distinct products,
        /// using integer division, and the last non-empty guest type decides it.
        /// </summary>
        private void setCustomText(ref SdhTransaction.sTransDispInfo pTranDispInfo, SdhTransaction trans)
        {
            int lNights = 1;
            int lGuests = 0;
            bool lAdultsCount = false;

            bool withDats = false;
            // The product's category picks the summarise-by setting. Anything that is not a
            // conference product uses the accommodation setting.
            if (SdhProducts.IsConference(trans.ProductID))
                withDats = SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.NoSummary || SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.Detailed;
            else
                withDats = SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.NoSummary || SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.Detailed;

            if (withDats)
            {
                // Every member adds its adult and child counts, so four nightly rows of 2 adults
                // each give 8 adults.
                foreach (SdhTransaction lTrans in pTranDispInfo.mTransacts)
                {
                    if (lTrans.Adults != 0)
                    {
                        lAdultsCount = true;
                        lGuests += lTrans.Adults;
                    }
                    lGuests += lTrans.Child1;
                    lGuests += lTrans.Child2;
                    lGuests += lTrans.Child3;
                }
            }
            else
            {
                // A guest type's days are added only the first time a product ID is seen. prodIDs
                // is shared across guest types, so a product already counted for adults does not
                // add its child counts.
                short lAdultDays = 0, lChild1Days = 0, lChild2Days = 0, lChild3Days = 0;
                int lAdultProdCount = 0, lChild1ProdCount = 0, lChild2ProdCount = 0, lChild3ProdCount = 0;

                List<int> prodIDs = new List<int>();
                foreach (SdhTransaction lTrans in pTranDispInfo.mTransacts)
                {
                    if (lTrans.Adults != 0)
                    {
                        lAdultsCount = true;
                        if (!prodIDs.Contains(lTrans.ProductID))
                        {
                            prodIDs.Add(lTrans.ProductID);
                            lAdultDays += lTrans.Adults;
                        }
                        lAdultProdCount += 1;
                    }
                    if (lTrans.Child1 != 0)
                    {
                        if (!prodIDs.Contains(lTrans.ProductID))
                        {
                            prodIDs.Add(lTrans.ProductID);
                            lChild1Days += lTrans.Child1;
                        }
                        lChild1ProdCount += 1;
                    }
                    if (lTrans.Child2 != 0)
                    {
                        if (!prodIDs.Contains(lTrans.ProductID))
                        {
                            prodIDs.Add(lTrans.ProductID);
                            lChild2Days += lTrans.Child2;
                        }
                        lChild2ProdCount += 1;
                    }
                    if (lTrans.Child3 != 0)
                    {
                        if (!prodIDs.Contains(lTrans.ProductID))
                        {
                            prodIDs.Add(lTrans.ProductID);
                            lChild3Days += lTrans.Child3;
                        }
                        lChild3ProdCount += 1;
                    }
                }

                // Example: three nightly rows of one room product with 2 adults each give one
                // entry in prodIDs, adult days 2 and an adult product count of 3, so 2 guests for
                // 3/1 = 3 nights. A negative adult total sets lGuests to -2, the marker the final
                // check accepts for printing duration and price without a guest count.
                if (lAdultProdCount > 0)
                {
                    if (lAdultDays > 0)
                        lGuests += lAdultDays;
                    else if (lAdultDays < 0)
                        lGuests = -2;
                    lNights = (lAdultProdCount / prodIDs.Count);
                }
                if (lChild1ProdCount > 0)
                {
                    if (lChild1Days > 0)
                        lGuests += lChild1Days;
                    // Each later guest type with members overwrites the duration, so the last
                    // non-empty type decides it.
                    lNights = (lChild1ProdCount / prodIDs.Count);
                }
                if (lChild2ProdCount > 0)
                {
                    if (lChild2Days > 0)
                        lGuests += lChild2Days;
                    lNights = (lChild2ProdCount / prodIDs.Count);
                }
                if (lChild3ProdCount > 0)
                {
                    if (lChild3Days > 0)
                        lGuests += lChild3Days;
                    lNights = (lChild3ProdCount / prodIDs.Count);
                }
            }

            // Integer division gives 0 when there are more distinct products than member rows of a
            // type. Example: one adult row of product A plus child rows of B and C give 1/3 = 0,
            // which is shown as one.
            if (lNights <= 0)
                lNights = 1;

            // Nothing is appended when no guests were counted and the -2 marker is absent.
            if (lGuests == -2 || lGuests > 0)
            {
                if (SdhProducts.IsConference(trans.ProductID))
                {
                    if (lGuests > 0)
                    {
                        // Total and SummariseByPackage use neutral words: pax for conferences,
                        // guests for rooms. Other modes say adults when any adult was counted, and
                        // children otherwise.
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.Total || SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.SummariseByPackage)
                            pTranDispInfo.mDescription += " for " + (lGuests <= 1 ? "1 pax" : lGuests.ToString() + " pax");
                        else if (lAdultsCount)
                            pTranDispInfo.mDescription += " for " + (lGuests <= 1 ? "1 adult" : lGuests.ToString() + " adults");
                        else
                            pTranDispInfo.mDescription += " for " + (lGuests <= 1 ? "1 child" : lGuests.ToString() + " children");
                    }
                    // Conference lines count days and accommodation lines count nights.
                    pTranDispInfo.mDescription += " for " + (lNights <= 1 ? "1 day" : lNights.ToString() + " days");
                }
                else
                {
                    if (lGuests > 0)
                    {
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.Total || SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.SummariseByPackage)
                            pTranDispInfo.mDescription += " for " + (lGuests <= 1 ? "1 guest" : lGuests.ToString() + " guests");
                        else if (lAdultsCount)
                            pTranDispInfo.mDescription += " for " + (lGuests <= 1 ? "1 adult" : lGuests.ToString() + " adults");
                        else
                            pTranDispInfo.mDescription += " for " + (lGuests <= 1 ? "1 child" : lGuests.ToString() + " children");
                    }
                    pTranDispInfo.mDescription += " for " + (lNights <= 1 ? "1 night" : lNights.ToString() + " nights");
                }
                pTranDispInfo.mDescription += " @ " + SdlCache.ActiveVenue.CurrencySymbol;
                // Under the new display the price is the line's amount plus folded levies per
                // unit; otherwise it is the stored unit price. Both use two decimals.
                if (newLevyDisplay())
                {
                    pTranDispInfo.mDescription += (pTranDispInfo.mQuantity != 0 ? (pTranDispInfo.mAmount + pTranDispInfo.mLevies) / pTranDispInfo.mQuantity : 0).ToString("0.00");
                }
                else
                {
                    pTranDispInfo.mDescription += pTranDispInfo.mUnitPrice.ToString("0.00");
                }
            }
        }

        /// <summary>
        /// The quantity shown for a package line. It is the summed quantity of members whose
        /// product is not non-accommodation. When that sum is zero, it is the largest number of
        /// members sharing one product ID; example: members with products A, A and B, none counted
        /// in the first loop, give 2. A null or empty list gives 0.
        /// </summary>
        private short getPackageCount(List<SdhTransaction> pTransacts)
        {
            short lRetVal = 0;
            if (pTransacts != null && pTransacts.Count > 0)
            {
                foreach (SdhTransaction lTran in pTransacts)
                {
                    if (lTran.ProductID > 0 && !SdhProducts.IsNonAccommodation(lTran.ProductID))
                    {
                        lRetVal += lTran.Quantity;
                    }
                }
                if (lRetVal == 0)
                {
                    short lTemp = 0;
                    foreach (SdhTransaction lTran1 in pTransacts)
                    {
                        lTemp = 0;
                        foreach (SdhTransaction lTran2 in pTransacts)
                        {
                            if (lTran1.ProductID == lTran2.ProductID)
                                lTemp += 1;
                        }
                        if (lTemp > lRetVal)
                            lRetVal = lTemp;
                    }
                }
            }
            return lRetVal;
        }

        /// <summary>
        /// Rounds to two places with halves away from zero: 2.345 becomes 2.35 and -2.345 becomes
        /// -2.35. The Exist methods round both sides with it, so a computed unit price of 33.3333
        /// still matches 33.33.
        /// </summary>
        private decimal removeExtraDecimals(decimal pAmount)
        {
            return decimal.Round(pAmount, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Returns the name of the cached rate name whose ID equals the transaction's package ID,
        /// taking the first match. Returns empty when there is no package, no cache or no match.
        /// </summary>
        private string getRateName(SdhTransaction pTransaction)
        {
            string lReturnVal = string.Empty;
            if (pTransaction.PackageID > 0 && SdlCache.RateNames != null)
            {
                for (int i = 0; i < SdlCache.RateNames.Count; i++)
                {
                    if (SdlCache.RateNames[i].RateNameID == pTransaction.PackageID)
                    {
                        lReturnVal = SdlCache.RateNames[i].Name;
                        break;
                    }
                }
            }
            return lReturnVal;
        }

        /// <summary>
        /// Reads the active reservations under the given conference reservation that have a
        /// product, and appends each one to mGroupDetails as a reservation and product pair. An ID
        /// of 0 or less does nothing and leaves mGroupDetails at its earlier value. On failure the
        /// connection is closed and the error is thrown again, wrapped with the same message.
        /// </summary>
        private void loadGroup(int pConfResID)
        {
            if (pConfResID <= 0)
                return;

            SqlConnection sqlConn;
            SqlDataReader lReader = null;
            int lPos = 0;
            mGroupDetails = null;
            sqlConn = Utils.newConnection();
            try
            {
                // The conference ID is passed as a parameter. The active flag is written into the
                // text through Utils.SQLBoolean.
                SqlCommand sqlComm = new SqlCommand("SELECT ReservationID, ProductID FROM SdReservations WHERE Conf_ReservationID=@ConfResID AND ProductID IS NOT NULL AND IsActive=" + Utils.SQLBoolean(true), sqlConn);
                sqlComm.Parameters.AddWithValue("@ConfResID", pConfResID);
                sqlConn.Open();
                lReader = sqlComm.ExecuteReader();
                while (lReader.Read())
                {
                    Structs.groupDetails record = new Structs.groupDetails();
                    record.mResID = -1;
                    record.mProductID = -1;
                    record.mResID = Utils.SQLGetId(lReader, 0);
                    record.mProductID = Utils.SQLGetId(lReader, 1);
                    // Records are appended in read order, so getRoomName takes the first listed
                    // entry when a reservation appears twice.
                    addGroupDetailsToStruct(record);
                    lPos++;
                }
                // On success the reader is closed before the connection. On failure only the
                // connection is closed before the exception is wrapped.
                lReader.Close();
                sqlConn.Close();
            }
            catch (Exception e)
            {
                sqlConn.Close();
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Grows the array by one for each record by copying into a new array, so loading n rows
        /// copies about n²/2 entries. The order follows the query's row order.
        /// </summary>
        private void addGroupDetailsToStruct(Structs.groupDetails record)
        {
            if (mGroupDetails == null)
            {
                mGroupDetails = new Structs.groupDetails[1];
                mGroupDetails[0] = record;
            }
            else
            {
                Structs.groupDetails[] groupDetails = new Structs.groupDetails[mGroupDetails.Length + 1];
                for (int i = 0; i < mGroupDetails.Length; i++)
                {
                    groupDetails[i] = mGroupDetails[i];
                }
                groupDetails[mGroupDetails.Length] = record;
                mGroupDetails = groupDetails;
            }
        }

        /// <summary>
        /// Returns the product name of the first group entry whose reservation ID equals the
        /// transaction's original reservation ID. Returns empty when nothing matches or the list is
        /// null.
        /// </summary>
        private string getRoomName(Structs.groupDetails[] groupList, SdhTransaction tran)
        {
            if (groupList != null)
            {
                for (int i = 0; i < groupList.Length; i++)
                {
                    if (tran.OriginalReservationID == groupList[i].mResID)
                    {
                        return SdhProducts.GetProductName(groupList[i].mProductID);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Decides whether a row belongs with a group leader. With no reservation on this instance,
        /// every row passes. For a conference reservation, a row that has a conference ID must
        /// carry this conference's ID; otherwise the row's reservation ID must equal the leader's.
        /// Example: on a conference with ConfResID 40, a row with ConfResID 40 passes whatever its
        /// own ReservationID, and one with ConfResID 41 fails.
        /// </summary>
        private bool checkReservationID(SdhTransaction pTran, int resID2)
        {
            if (mConference.ReservationID <= 0)
                return true;

            if (mConference.IsConference && pTran.ConfResID > 0) // pconference can be confresid, reservationid (if room id) or 0 if non conf
            {
                if (pTran.ConfResID == mConference.ConfResID)
                {
                    return true;
                }
            }
            else
                if (pTran.ReservationID == resID2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the terminal name for a POS terminal number and returns it with a trailing dash
        /// separator, ready to prefix a description. Returns empty for a null or empty number, no
        /// match, or a null name. With several matching rows, the last non-null one wins.
        /// </summary>
        private string getPosTerminalName(string pPOSTerminalID)
        {
            if (string.IsNullOrEmpty(pPOSTerminalID))
                return "";

            string lTermName = "";
            SqlConnection sqlConn = Utils.newConnection();

            try
            {
                SqlCommand sqlComm = new SqlCommand("SELECT TerminalName FROM SdPosTerminals WHERE TerminalNo=@TerminalNo", sqlConn);
                sqlComm.Parameters.AddWithValue("@TerminalNo", pPOSTerminalID);
                sqlConn.Open();
                SqlDataReader lReader = sqlComm.ExecuteReader();
                while (lReader.Read())
                {
                    if (!lReader.IsDBNull(0))
                        lTermName = lReader.GetString(0) + " - ";
                }
                lReader.Close();
                sqlConn.Close();
            }
            catch (Exception e)
            {
                sqlConn.Close();
                throw new Exception(e.Message, e);
            }
            return lTermName;
        }

        /// <summary>
        /// True when any member has a product that is not accommodation and sits on a POS tab.
        /// productExist uses it to ignore tab lines when tabs are summarised, so a tab line never
        /// counts as an existing product line.
        /// </summary>
        private bool hasPosTab(SdhTransaction.sTransDispInfo TInfo)
        {
            foreach (SdhTransaction lTrans in TInfo.mTransacts)
            {
                if (lTrans.ProductID > 0 && !SdlCache.IsAccommodation(lTrans.ProductID) && lTrans.PosTabID > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the row with the given ID in the list and returns its product's type category
        /// through the product type cache. When no row has that ID, the answer is IsConference.
        /// </summary>
        private Enums.ProductTypeTypes levyOn(List<SdhTransaction> pTranArr, int pLevySource_TransactionID)
        {
            foreach (SdhTransaction lTran in pTranArr)
            {
                if (lTran.TransactionID == pLevySource_TransactionID)
                    return SdhProductTypes.getProductType(SdlCache.getProductTypeID(lTran.ProductID)).ProductTypeType;
            }
            return Enums.ProductTypeTypes.IsConference;
        }

        /// <summary>
        /// Decides whether levies are folded into the line of the row they were charged on. Quick
        /// quotes always use folding. Deposit invoices, pro formas, quotations, tax invoices and
        /// waitlists use it when their own format setting is HTML, or when it is NewTemplates and
        /// the venue's Word template equals the constant tested below. Any other document type
        /// returns false. It reads the venue cache on every call, so a setting change during
        /// initialize would mix the two levy styles.
        /// </summary>
        private bool newLevyDisplay()
        {
            switch (mDocType)
            {
                case Enums.HTMLDocType.DepositInvoice:
                    if (SdlCache.ActiveVenue.DepositFormat == (int)Enums.InvoiceFormat.HTML)
                        return true;
                    else if (SdlCache.ActiveVenue.DepositFormat == (int)Enums.InvoiceFormat.NewTemplates)
                    {
                        if (SdlCache.ActiveVenue.WordInvoiceTemplate == (int)Enums.WordInvoiceTemplateConstants.HotelBoutiqueSysarel)
                        {
                            return true;
                        }
                    }
                    break;

                case Enums.HTMLDocType.ProFormaInvoice:
                case Enums.HTMLDocType.CasualProFormaInvoice:
                    if (SdlCache.ActiveVenue.ProformaFormat == (int)Enums.InvoiceFormat.HTML)
                        return true;
                    else if (SdlCache.ActiveVenue.ProformaFormat == (int)Enums.InvoiceFormat.NewTemplates)
                    {
                        if (SdlCache.ActiveVenue.WordInvoiceTemplate == (int)Enums.WordInvoiceTemplateConstants.HotelBoutiqueSysarel)
                        {
                            return true;
                        }
                    }
                    break;

                // Quick quotes use the new display whatever the venue's format settings are.
                case Enums.HTMLDocType.QuickQuote:
                    return true;

                case Enums.HTMLDocType.Quotation:
                    if (SdlCache.ActiveVenue.QuotationFormat == (int)Enums.InvoiceFormat.HTML)
                        return true;
                    else if (SdlCache.ActiveVenue.QuotationFormat == (int)Enums.InvoiceFormat.NewTemplates)
                    {
                        if (SdlCache.ActiveVenue.WordInvoiceTemplate == (int)Enums.WordInvoiceTemplateConstants.HotelBoutiqueSysarel)
                        {
                            return true;
                        }
                    }
                    break;

                case Enums.HTMLDocType.TaxInvoice:
                case Enums.HTMLDocType.CasualTaxInvoice:
                    if (SdlCache.ActiveVenue.InvoiceFormat == (int)Enums.InvoiceFormat.HTML)
                        return true;
                    else if (SdlCache.ActiveVenue.InvoiceFormat == (int)Enums.InvoiceFormat.NewTemplates)
                    {
                        if (SdlCache.ActiveVenue.WordInvoiceTemplate == (int)Enums.WordInvoiceTemplateConstants.HotelBoutiqueSysarel)
                        {
                            return true;
                        }
                    }
                    break;
                case Enums.HTMLDocType.Waitlist:
                    if (SdlCache.ActiveVenue.WaitlistFormat == (int)Enums.InvoiceFormat.HTML)
                        return true;
                    else if (SdlCache.ActiveVenue.WaitlistFormat == (int)Enums.InvoiceFormat.NewTemplates)
                    {
                        if (SdlCache.ActiveVenue.WordInvoiceTemplate == (int)Enums.WordInvoiceTemplateConstants.HotelBoutiqueSysarel)
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Adds the Amount and Tax1 of every row whose levy source is the given transaction to the
        /// caller's running totals, and records each such row in mPackedLeviesNewDisplay. The
        /// totals are added to, never cleared, so callers reset them before each line. Example:
        /// levies of 10.00 with tax 1.50 and 5.00 with tax 0.75 on one row add 15.00 and 2.25.
        /// </summary>
        private void getTotalLevies(int pTranID, List<SdhTransaction> pTranArr, ref decimal pTotLevies, ref decimal pLevyTaxes)
        {
            if (pTranArr == null || pTranArr.Count <= 0)
                return;

            for (int i = 0; i < pTranArr.Count; i++)
            {
                if (pTranArr[i].LevySource_TransactionID == pTranID)
                {
                    mPackedLeviesNewDisplay.Add(pTranArr[i]);
                    pTotLevies = pTotLevies + pTranArr[i].Amount;
                    pLevyTaxes = pLevyTaxes + pTranArr[i].Tax1;
                }
            }
        }

        /// <summary>
        /// False when the cached invoice layouts name this product or its product type, which keeps
        /// such products on single-row lines. True for no product, an unknown type, no layouts or
        /// no match.
        /// </summary>
        private bool mayBeSummarised(int productID) 
        { 
            int lProductTypeID = SdhProducts.GetProductTypeID(productID);
            if (productID <= 0 || lProductTypeID <= 0)
                return true;
            if (SdlCache.InvoiceLayout.InvoiceLayouts == null) return true;
            foreach (Structs.InvoiceLayoutInfo lInv in SdlCache.InvoiceLayout.InvoiceLayouts)
            {
                if (productID == lInv.mProductID) return false;
                if (lProductTypeID == lInv.mProductTypeID) return false;
            }
            return true;
        }

        /// <summary>
        /// Shortcut that reads the row's original reservation and quote flag.
        /// </summary>
        private bool tranOriginallyFromConf(SdhTransaction pTran)
        {
            return tranOriginallyFromConf(pTran.OriginalReservationID, pTran.IsQoute);
        }

        /// <summary>
        /// True when the original reservation's product list holds at least one conference product.
        /// False when there is no original reservation or the list is null or empty.
        /// </summary>
        private bool tranOriginallyFromConf(int pOriginalReservationID, bool pIsQoute)
        {
            bool lIsConf = false;
            if (pOriginalReservationID > 0)
            {
                List<int> lOriginalRes = SdhReservation.GetProductID(pOriginalReservationID, pIsQoute);
                if (!SdlCache.ListIsNullOrEmpty(lOriginalRes))
                {
                    for (int i = 0; i < lOriginalRes.Count; i++)
                    {
                        if (SdhProducts.IsConference(lOriginalRes[i]))
                        {
                            lIsConf = true;
                            break;
                        }
                    }
                }
            }
            return lIsConf;
        }

        /// <summary>
        /// Tells whether a transaction ID is already used by a built line. -1 is refused with an
        /// exception, which is why initialize renumbers missing IDs first. The method scans every
        /// member of every line, so each call costs time in proportion to the rows placed so far.
        /// </summary>
        private bool alreadyPacked(int pTransactionID)
        {
            if (pTransactionID == -1)
                throw new Exception("Transaction has no TransactionID, Parameter Invalid.");
            // Folded levy rows are not in any line's member list, so under the new display this
            // separate list is what marks them as used.
            if (newLevyDisplay())
            {
                foreach (SdhTransaction lPackedLevies in mPackedLeviesNewDisplay)
                {
                    if (lPackedLevies.TransactionID == pTransactionID)
                    {
                        return true;
                    }
                }
            }
            foreach (SdhTransaction.sTransDispInfo lTransDispInfo in mTransactions)
            {
                foreach (SdhTransaction lTran in lTransDispInfo.mTransacts)
                {
                    if (lTran.TransactionID == pTransactionID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// No date and no amount: matches on product, package, reservation, account and contact
        /// only.
        /// </summary>
        private bool productExist(int productID, int packageID, int reservationID, int accountID, int contactID, int pOriginalReservationID, bool pIsQuote)
        {
            return productExist(productID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false, pOriginalReservationID, pIsQuote);
        }

        /// <summary>
        /// Amount but no date.
        /// </summary>
        private bool productExist(int productID, int packageID, int reservationID, int accountID, int contactID, decimal amount, int pOriginalReservationID, bool pIsQuote)
        {
            return productExist(productID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true, pOriginalReservationID, pIsQuote);
        }

        /// <summary>
        /// Date and amount.
        /// </summary>
        private bool productExist(int productID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, int pOriginalReservationID, bool pIsQuote)
        {
            return productExist(productID, packageID, pDate, reservationID, accountID, contactID, amount, true, pOriginalReservationID, pIsQuote);
        }

        /// <summary>
        /// Reports whether a built line already covers this product key. SqlDateTime.MinValue in
        /// pDate means no date test; any later date requires the line's effective day to match.
        /// When this reservation has a conference ID and the original reservation holds a
        /// conference product, the line must carry that conference ID and the conference package
        /// setting applies; otherwise it must carry reservationID and the accommodation setting
        /// applies. Products match through compareProductIDs, and with inclAmount the unit prices
        /// must agree after rounding.
        /// </summary>
        private bool productExist(int productID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount, int pOriginalReservationID, bool pIsQuote)
        {
            bool lIsConference = tranOriginallyFromConf(pOriginalReservationID, pIsQuote);
            foreach (SdhTransaction.sTransDispInfo lTransDispInfo in mTransactions)
            {
                // With POS summarising on, tab lines are ignored, so a product sold on a tab does
                // not count as already shown.
                if (SdlCache.ActiveVenue.ConfInvoiceSetup.SummarisePOSTrans && hasPosTab(lTransDispInfo))
                    continue;
                if (pDate <= SqlDateTime.MinValue.Value)
                {
                    // Conference path: the line must carry this conference's ID, whatever
                    // reservationID was passed.
                    if (mConference.ConfResID > 0 && lIsConference)
                    {
                        if (inclAmount)
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other rows: the line must carry the given reservationID, and the
                        // accommodation package setting decides whether packages must match.
                        if (inclAmount)
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Dated path: the same tests as above, plus the line's effective day equal to
                    // pDate's day.
                    if (mConference.ConfResID > 0 && lIsConference)
                    {
                        if (inclAmount)
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (inclAmount)
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(lTransDispInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The product match used by grouping and by productExist. In the Invoice view, the first
        /// argument's type picks the category setting: Total and DescriptionOnly match on product
        /// type, and every other setting matches on product ID. Example: two different products of
        /// one type match under Total but not under CustomText.
        /// </summary>
        private bool compareProductIDs(int productID, int transProductID)
        {
            if (mTransView == Enums.TransactionViewConsts.Invoice)
            {
                int productTypeID = SdhProducts.GetProductTypeID(productID);
                // Any type that is not non-accommodation takes this branch. Within it, any type
                // that is not a conference type uses the accommodation setting.
                if (!SdhProducts.IsTypeNonAccommodation(productTypeID))
                {
                    if (SdhProducts.IsTypeConference(productTypeID))
                    {
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.Total || SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.DescriptionOnly)
                        {
                            if (productTypeID == SdhProducts.GetProductTypeID(transProductID)) // Product Type
                            {
                                return true;
                            }
                        }
                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummariseBy == (int)Enums.InvoiceSummariseConsts.CustomText)
                        {
                            if (productID == transProductID) // Product
                            {
                                return true;
                            }
                        }
                        else // package & no summary
                        {
                            if (productID == transProductID) // Product 
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.Total || SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.DescriptionOnly)
                        {
                            if (productTypeID == SdhProducts.GetProductTypeID(transProductID)) // Product Type
                            {
                                return true;
                            }
                        }
                        else if (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummariseBy == (int)Enums.InvoiceSummariseConsts.CustomText)
                        {
                            if (productID == transProductID) // Product
                            {
                                return true;
                            }
                        }
                        else // package & no summary
                        {
                            if (productID == transProductID) // Product 
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomSummariseBy == (int)Enums.InvoiceSummariseConsts.Total || SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomSummariseBy == (int)Enums.InvoiceSummariseConsts.DescriptionOnly)
                    {
                        if (productTypeID == SdhProducts.GetProductTypeID(transProductID)) // Product Type
                        {
                            return true;
                        }
                    }
                    else if (SdlCache.ActiveVenue.ConfInvoiceSetup.NonAccomSummariseBy == (int)Enums.InvoiceSummariseConsts.CustomText)
                    {
                        if (productID == transProductID) // Product
                        {
                            return true;
                        }
                    }
                    else // package & no summary
                    {
                        if (productID == transProductID) // Product
                        {
                            return true;
                        }
                    }
                }
            }
            else if (productID == transProductID) // Product
            {
                // Outside the Invoice view, products match only by ID.
                return true;
            }
            return false;
        }

        /// <summary>
        /// These overloads mirror productExist: no date and no amount, amount only, or date and
        /// amount.
        /// </summary>
        private bool levyExist(int levyID, int packageID, int reservationID, int accountID, int contactID, int pOriginalReservationID, bool pIsQuote)
        {
            return levyExist(levyID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false, pOriginalReservationID, pIsQuote);
        }

        private bool levyExist(int levyID, int packageID, int reservationID, int accountID, int contactID, decimal amount, int pOriginalReservationID, bool pIsQuote)
        {
            return levyExist(levyID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true, pOriginalReservationID, pIsQuote);
        }

        private bool levyExist(int levyID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, int pOriginalReservationID, bool pIsQuote)
        {
            return levyExist(levyID, packageID, pDate, reservationID, accountID, contactID, amount, true, pOriginalReservationID, pIsQuote);
        }

        /// <summary>
        /// Like productExist, but keyed on the line's levy ID. The conference path is chosen from
        /// the original reservation alone, without requiring a conference ID on this reservation,
        /// and tab lines are not skipped.
        /// </summary>
        private bool levyExist(int levyID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount, int pOriginalReservationID, bool pIsQuote)
        {
            bool lIsConference = tranOriginallyFromConf(pOriginalReservationID, pIsQuote);
            foreach (SdhTransaction.sTransDispInfo lTransDispInfo in mTransactions)
            {
                if (pDate <= SqlDateTime.MinValue.Value)
                {
                    if (lIsConference)
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (lIsConference)
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mLevyID == levyID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.AccomSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == reservationID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        if (lTransDispInfo.mDateEffective.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// These overloads fill in no date, no amount, or both, as with productExist.
        /// </summary>
        private bool paymentExist(int paymentID, int packageID, int reservationID, int accountID, int contactID)
        {
            return paymentExist(paymentID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false);
        }

        private bool paymentExist(int paymentID, int packageID, int reservationID, int accountID, int contactID, decimal amount)
        {
            return paymentExist(paymentID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true);
        }

        private bool paymentExist(int paymentID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount)
        {
            return paymentExist(paymentID, packageID, pDate, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Reports whether a built line covers this payment key. The line needs the same payment
        /// type, the same package when conference packages are summarised, this conference's ID,
        /// and the same account and contact. Optionally the rounded unit price must match, and with
        /// a date the bank day too. Only a conference reservation can match; for any other
        /// reservation the method returns false, so grouping there relies on alreadyPacked alone.
        /// </summary>
        private bool paymentExist(int paymentID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo lTransDispInfo in mTransactions)
            {
                if (pDate <= SqlDateTime.MinValue.Value)
                {
                    if (mConference.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mConference.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (lTransDispInfo.mBankDate.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        if (lTransDispInfo.mBankDate.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private bool expenseExist(int expenseID, int packageID, int reservationID, int accountID, int contactID)
        {
            return expenseExist(expenseID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false);
        }

        private bool expenseExist(int expenseID, int packageID, int reservationID, int accountID, int contactID, decimal amount)
        {
            return expenseExist(expenseID, packageID, SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true);
        }

        private bool expenseExist(int expenseID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount)
        {
            return expenseExist(expenseID, packageID, pDate, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Same as paymentExist but on expense type. With a date it compares the line's capture
        /// day.
        /// </summary>
        private bool expenseExist(int expenseID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo lTransDispInfo in mTransactions)
            {
                if (pDate <= SqlDateTime.MinValue.Value)
                {
                    if (mConference.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mConference.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (lTransDispInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID && removeExtraDecimals(lTransDispInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        // The line's capture day, which packDispInfo took from the
                                        // first member's DateCreated.
                                        if (lTransDispInfo.mDateCapture.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (lTransDispInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages ||
                                    (SdlCache.ActiveVenue.ConfInvoiceSetup.ConfSummarisePackages && lTransDispInfo.mPackageID == packageID))
                                {
                                    if (lTransDispInfo.mReservationID == mConference.ConfResID && lTransDispInfo.mAccountID == accountID && lTransDispInfo.mContactID == contactID)
                                    {
                                        if (lTransDispInfo.mDateCapture.Date == pDate.Date)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
