/*
 * Turns the transactions of a reservation or quote into display lines
 * (SdhTransaction.sTransDispInfo) for documents such as invoices, quotations and pro formas: one
 * line per transaction, or rows grouped by the active venue's invoice-summary settings. A
 * constructor loads or receives the rows and the reservation, then packTransactions walks them in
 * fixed passes and appends finished lines to mTransactions. In the invoice view the passes run in
 * this order: packages, POS tabs, accommodation, non-accommodation, levies, then payments and
 * expenses. Before starting a group, each pass asks transactionExist or one of the productExist,
 * dateExist, levyExist, paymentExist and expenseExist checks whether the row or an equal group is
 * already in mTransactions, so pass order decides which line a row lands on. packDispInfo turns
 * each group into one line with totals, names and description text, and the list is optionally
 * sorted and exposed through Transactions.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Only Transactions carries DataMember, so serialising an instance carries the built lines and
    /// none of the reservation, settings or flags that produced them.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SdhTransactionLayout
    {
        #region Properties
        #region private
        /// <summary>
        /// When true, packTransactions hands the finished list to SdhTransactionLayoutSorter as its
        /// last step; when false, lines keep the order in which the passes appended them.
        /// </summary>
        private bool mDoSort;
        /// <summary>
        /// The output list, and also the record of what has been placed. packTransactions creates
        /// it anew before any pass, and every ...Exist check and transactionExist without a list
        /// scan it while it is being filled. It stays null when a constructor returns early for
        /// lack of rows.
        /// </summary>
        private List<SdhTransaction.sTransDispInfo> mTransactions;
        /// <summary>
        /// Pairs of member reservation ID and room product ID for a group folio. loadGroup fills it
        /// and getRoomName reads it when naming the room on each line. It is null outside a group,
        /// or when loadGroup read no member rows.
        /// </summary>
        private Structs.groupDetails[] mGroupDetails = null;
        /// <summary>
        /// The reservation being laid out. checkReservationID, the ...Exist checks and packDispInfo
        /// read its reservation, conference, group and rate IDs, so it has to hold a loaded
        /// reservation before packTransactions runs.
        /// </summary>
        private SdhReservation mRes;
        /// <summary>
        /// Document kind the lines are for. newLevyDisplay combines it with the venue's format
        /// settings to decide whether levy amounts are folded into the lines of the rows that
        /// raised them.
        /// </summary>
        private Enums.HTMLDocType mDocType;
        #endregion
        #region public
        /// <summary>
        /// Returns the field itself, not a copy, so a caller that edits the list edits what the
        /// instance holds. Null when a constructor found no rows.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<SdhTransaction.sTransDispInfo> Transactions
        {
            get { return mTransactions; }
            set { mTransactions = value; }
        }
        #endregion
        #endregion


        #region private
        /// <summary>
        /// Chooses the pass set in packTransactions and also changes how compareProductIDs matches
        /// products and how packDispInfo builds quantities and descriptions. Defaults to Detailed,
        /// and both constructors overwrite it once they know there are rows.
        /// </summary>
        private Enums.TransactionViewConsts mTransView = Enums.TransactionViewConsts.Detailed;
        #endregion

        #region Constructors
        /// <summary>
        /// Loads the reservation and fetches its rows, or, when pReservationID is not positive,
        /// takes the rows of quote pQuoteID; a positive reservation ID wins when both are positive.
        /// If no rows come back, the constructor returns before recording view, document type and
        /// sort flag, so Transactions stays null and mTransView keeps its Detailed default.
        /// </summary>
        public SdhTransactionLayout(Enums.TransactionViewConsts pTransView, int pReservationID, int pQuoteID, Enums.HTMLDocType pDocType, bool pDoSort = true)
        {
            // The reservation object is built whatever the ID, so the quote path also has an mRes
            // to carry the rate IDs copied from the quote below.
            mRes = new SdhReservation(pReservationID);

            // Starts as an empty list, so the emptiness check further down returns early when
            // neither ID is positive.
            List<SdhTransaction> Transactions = new List<SdhTransaction>();
            // The quote is loaded before the branch, but only the quote branch reads its values.
            SdhQuote tempQuote = new SdhQuote(pQuoteID, Enums.ShAppTypes.RES);
            
            if (pReservationID > 0)
            {
                // For a group member the group folio is passed as the ID together with true, which
                // fetches the rows of the whole group; otherwise the reservation's own ID is
                // passed with false.
                Transactions = SdhTransaction.GetResGroupTrans(mRes.GroupReservationFolio > 0 ? mRes.GroupReservationFolio : mRes.ReservationID, (mRes.GroupReservationFolio > 0));
            }
            else if (pQuoteID > 0)
            {
                // The quote's custom rate and rate name go onto the reservation object;
                // packDispInfo later names packages with mRes.CustomRateID.
                mRes.CustomRateID = tempQuote.CustomRateID;
                mRes.RateNameID = tempQuote.RateNameID;
                
                Transactions = SdhTransaction.GetQuoteTransactions(pQuoteID);
            }
            // Null and empty results are treated alike: there is nothing to lay out.
            if (Transactions == null || Transactions.Count <= 0)
            {
                return;
            }

            // These three fields are set before packTransactions because it reads them through
            // newLevyDisplay, compareProductIDs, packDispInfo and the final sort step.
            mDocType = pDocType;
            mDoSort = pDoSort;
            mTransView = pTransView;

            // Builds mTransactions. A failure there is logged and rethrown, so the constructor
            // throws too.
            packTransactions(Transactions);
        }

        /// <summary>
        /// Lays out rows the caller already holds for the given reservation, with no fetch of rows.
        /// A null or empty pTranArr returns at once, leaving Transactions null and every other
        /// field at its default.
        /// </summary>
        public SdhTransactionLayout(Enums.TransactionViewConsts pTransView, SdhReservation pRes, List<SdhTransaction> pTranArr, Enums.HTMLDocType pDocType, bool pDoSort = true)
        {
            if (pTranArr == null || pTranArr.Count <= 0)
            {
                return;
            }
            
            // Fields are recorded before packTransactions runs, for the same reason as in the
            // other constructor.
            mDocType = pDocType;
            mDoSort = pDoSort;
            // pRes is kept as given. Grouping later reads its reservation, conference and group
            // IDs, so it should be a loaded reservation.
            mRes = pRes;
            mTransView = pTransView;
            
            // mRes must already be set here, because packTransactions loads the group from
            // mRes.GroupReservationFolio before any pass.
            packTransactions(pTranArr);
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Rebuilds mTransactions from pTranArr for the current view. Groups are gathered by
        /// scanning forward from the row that starts them, so the first qualifying row of a group
        /// becomes its lead and supplies the line's name, IDs and description; rows before it are
        /// never pulled into that group. The method is public and may be called again; each call
        /// discards the previous lines. Any exception is logged and rethrown wrapped.
        /// </summary>
        public void packTransactions(List<SdhTransaction> pTranArr)
        {
            // TInfo is scratch space. Its mTransacts collects the rows of the group being formed;
            // packDispInfo then replaces TInfo through out with the finished line, which is
            // appended to mTransactions.
            SdhTransaction.sTransDispInfo TInfo = new SdhTransaction.sTransDispInfo();

            // Everything below, including the sort, runs inside the try so that any failure
            // reaches the logging catch.
            try
            {
                // Group details must be loaded before any line is built, because packDispInfo
                // looks up the room of each group member in mGroupDetails.
                if (mRes != null && mRes.GroupReservationFolio > 0)
                {
                    loadGroup(mRes.GroupReservationFolio);
                }

                // A fresh list before any pass: transactionExist and the ...Exist checks iterate
                // it, so it has to be non-null and empty at the start.
                mTransactions = new List<SdhTransaction.sTransDispInfo>();

                switch (mTransView)
                {
                    // Detailed view: one line per transaction, in input order, with no grouping
                    // and zero levy totals.
                    case Enums.TransactionViewConsts.Detailed:
                        {
                            foreach (SdhTransaction tran in pTranArr)
                            {
                                // The one-row list is made first because packDispInfo receives it
                                // as translist while TInfo itself is being replaced through out.
                                TInfo.mTransacts = new List<SdhTransaction>();
                                TInfo.mTransacts.Add(tran);

                                packDispInfo(out TInfo, tran, TInfo.mTransacts, false, 0, 0);
                                mTransactions.Add(TInfo);
                            }

                            break;
                        }
                    // Invoice view. Passes run in a fixed order, and later passes skip rows
                    // earlier ones placed, either through transactionExist or by repeating the
                    // package and POS skip tests. pLevies and pLevyTaxes collect, under
                    // newLevyDisplay, the levies raised on a group's rows and become that line's
                    // levy totals.
                    case Enums.TransactionViewConsts.Invoice:
                        {
                            // Running levy totals shared by all passes of this view; each pass
                            // zeroes them before starting a new line.
                            decimal pLevies = 0;
                            decimal pLevyTaxes = 0;

                            // First pass: from each row in turn, a package group and then a
                            // POS-tab group may be started.
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                // Packages are grouped here only when the venue summarises
                                // packages; otherwise package rows fall to the later product
                                // passes like any other row.
                                if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                {
                                    // A package row not already on a line starts a group. Rows
                                    // collected into it are found by transactionExist when the
                                    // loop reaches them later, so they do not start groups of
                                    // their own.
                                    if (SdhRateNames.IsPackage(pTranArr[i].PackageID) && !transactionExist(pTranArr[i].TransactionID))
                                    {
                                        // With the old levy display and the
                                        // exclude-levy-from-package setting, a package's levy row
                                        // starts its own line holding that levy's rows within the
                                        // package, rather than joining the package line.
                                        if (!newLevyDisplay() && SdlCache.ActiveVenue.InvoiceExclLevyFromPackage && pTranArr[i].LevyID > 0)
                                        {
                                            // New group list for this levy line.
                                            TInfo.mTransacts = new List<SdhTransaction>();

                                            // Scanning starts at the lead row itself, so the lead
                                            // normally joins its own group.
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // Group key: same package, reservation as judged by
                                                // checkReservationID, account and contact.
                                                if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    // With by-reservation summarising, rows must also
                                                    // share the original reservation ID, so rows with
                                                    // different OriginalReservationID stay on separate
                                                    // lines.
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePackagesByReservation)
                                                    {
                                                        if (pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID && pTranArr[j].LevyID == pTranArr[i].LevyID)
                                                        {
                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without by-reservation summarising, only the levy
                                                        // ID narrows the group further.
                                                        if (pTranArr[j].LevyID == pTranArr[i].LevyID)
                                                        {
                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                        }
                                                    }
                                                }
                                            }

                                            // An empty group produces no line.
                                            if (TInfo.mTransacts.Count >= 1)
                                            {
                                                // isPackage is false here, so the line is named
                                                // after the levy rather than the package.
                                                packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                mTransactions.Add(TInfo);
                                            }
                                        }
                                        else
                                        {
                                            // Levy totals restart for each package group.
                                            pLevies = 0;
                                            pLevyTaxes = 0;

                                            // New group list for the package line.
                                            TInfo.mTransacts = new List<SdhTransaction>();

                                            // The scan covers every later row; the three
                                            // summarising modes below decide which of them join.
                                            for (int j = i; j < pTranArr.Count; j++)
                                            {   
                                                // Under newLevyDisplay levy rows never join a
                                                // package group. Their amounts reach the line
                                                // through getTotalLevies on the rows that raised
                                                // them, and the levy rows are left for later passes.
                                                if (newLevyDisplay() && pTranArr[j].LevyID > 0)
                                                    continue;

                                                // By-pax grouping: a row joins when it carries no
                                                // guest counts at all, or shares a non-zero adult or
                                                // child count with the lead. Example: a lead with 2
                                                // adults takes rows with 2 adults and rows with all
                                                // counts zero, but not a row with 3 adults and no
                                                // children.
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePackagesByPax)
                                                {
                                                    if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && (pTranArr[j].Adults==0&&pTranArr[j].Child1==0&&pTranArr[j].Child2==0&&pTranArr[j].Child3==0 ||(pTranArr[j].Adults!=0&&pTranArr[j].Adults==pTranArr[i].Adults || (pTranArr[j].Child1!=0&&pTranArr[j].Child1==pTranArr[i].Child1 ||(pTranArr[j].Child2!=0&&pTranArr[j].Child2==pTranArr[i].Child2 || pTranArr[j].Child3!=0&&pTranArr[j].Child3==pTranArr[i].Child3)))))
                                                    {
                                                        if (newLevyDisplay())
                                                        {
                                                            // Under newLevyDisplay the levies raised on this row
                                                            // are added to the running totals of the package
                                                            // line.
                                                            getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                        }
                                                        else if (SdlCache.ActiveVenue.InvoiceExclLevyFromPackage && pTranArr[j].LevyID > 0)
                                                        {
                                                            // With the old display and the exclude setting, levy
                                                            // rows are kept off the package line; the levy
                                                            // branch above gives them their own.
                                                            continue;
                                                        }


                                                        TInfo.mTransacts.Add(pTranArr[j]);
                                                    }
                                                }
                                                else if (SdlCache.ActiveVenue.InvoiceSummarisePackagesByDay)
                                                {
                                                    // By-day grouping adds the effective date to the
                                                    // key, so one package line appears per day.
                                                    if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID))
                                                    {
                                                        // Date, account and contact are compared here after
                                                        // the package and reservation test.
                                                        if (pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                        {
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackagesByReservation)
                                                            {
                                                                // With by-reservation summarising, the original
                                                                // reservation ID must match as well.
                                                                if (pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID)
                                                                {
                                                                    if (newLevyDisplay())
                                                                    {
                                                                        // Levies on the row are folded in before the row is
                                                                        // added, as in the other modes.
                                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                    }
                                                                    else if (SdlCache.ActiveVenue.InvoiceExclLevyFromPackage && pTranArr[j].LevyID > 0)
                                                                    {
                                                                        // continue skips the Add below, so the levy row
                                                                        // stays off the package line.
                                                                        continue;
                                                                    }

                                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Same levy handling when original reservations are
                                                                // not compared.
                                                                if (newLevyDisplay())
                                                                {
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }
                                                                else if (SdlCache.ActiveVenue.InvoiceExclLevyFromPackage && pTranArr[j].LevyID > 0)
                                                                {
                                                                    continue;
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Default package grouping: one line per package,
                                                    // reservation, account and contact, optionally split
                                                    // by original reservation.
                                                    if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                    {
                                                        // With by-reservation summarising, rows with another
                                                        // OriginalReservationID are left for their own
                                                        // group.
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePackagesByReservation)
                                                        {
                                                            if (pTranArr[j].OriginalReservationID == pTranArr[i].OriginalReservationID)
                                                            {
                                                                // Same levy handling as in the by-pax and by-day
                                                                // modes.
                                                                if (newLevyDisplay())
                                                                {
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }
                                                                else if (SdlCache.ActiveVenue.InvoiceExclLevyFromPackage && pTranArr[j].LevyID > 0)
                                                                {
                                                                    continue;
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (newLevyDisplay())
                                                            {
                                                                getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                            }
                                                            else if (SdlCache.ActiveVenue.InvoiceExclLevyFromPackage && pTranArr[j].LevyID > 0)
                                                            {
                                                                continue;
                                                            }

                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                        }
                                                    }
                                                }
                                            }

                                            // An empty group produces no line.
                                            if (TInfo.mTransacts.Count >= 1)
                                            {
                                                // isPackage true makes packDispInfo name the line
                                                // after the package and count its quantity with
                                                // getPackageCount.
                                                packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, true, pLevies, pLevyTaxes);
                                                mTransactions.Add(TInfo);
                                            }
                                        }
                                    }
                                }

                                // Zeroed before the POS step so package levies do not carry into
                                // the tab line.
                                pLevies = 0;
                                pLevyTaxes = 0;

                                // POS-tab step: rows of one tab, reservation, account and contact
                                // become one line.
                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                {
                                    // Only rows on a POS tab that are not yet placed start a tab
                                    // group.
                                    if (pTranArr[i].PosTabID > 0 && !transactionExist(pTranArr[i].TransactionID))
                                    {
                                        // Package rows stay with the package step whenever package
                                        // summarising is on.
                                        if (!SdhRateNames.IsPackage(pTranArr[i].PackageID) || !SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                        {
                                            // New group list for the tab line.
                                            TInfo.mTransacts = new List<SdhTransaction>();

                                            for (int j = i; j < pTranArr.Count; j++)
                                            {
                                                // The same package test applies to every row
                                                // scanned, so a tab line holds no row the package
                                                // step owns.
                                                if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) || !SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                {
                                                    // Group key: same tab, reservation, account and
                                                    // contact.
                                                    if (pTranArr[j].PosTabID == pTranArr[i].PosTabID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                    {
                                                        if (newLevyDisplay())
                                                        {
                                                            // Under newLevyDisplay a tab's levy rows are left
                                                            // off the line.
                                                            if (pTranArr[j].LevyID > 0)
                                                            {
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                // Their amounts reach the tab line through the rows
                                                                // that raised them.
                                                                getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                            }
                                                        }

                                                        // Keeps a transaction listed twice in pTranArr from
                                                        // being counted twice on one line.
                                                        if (!transactionExist(pTranArr[j].TransactionID, TInfo.mTransacts))
                                                        {
                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                        }
                                                    }
                                                }
                                            }

                                            // The tab line is added whatever the size of the
                                            // group; packDispInfo falls back to the lead row for
                                            // dates when the list is empty.
                                            packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                            mTransactions.Add(TInfo);
                                        }
                                    }
                                }
                            }

                            // Zeroed before the accommodation pass.
                            pLevies = 0;
                            pLevyTaxes = 0;

                            // Accommodation pass, chosen by InvoiceSummariseAcc. Each case skips
                            // rows owned by the package and POS steps and considers rows with an
                            // accommodation product (ProductID positive and not
                            // non-accommodation); case 0 also takes rows with no product. Values
                            // other than 0 to 5 add no accommodation lines.
                            switch (SdlCache.ActiveVenue.InvoiceSummariseAcc)
                            {
                                // Case 1 groups summarisable rows by date, reservation, account,
                                // contact and unit price; rows whose product or type is listed in
                                // an invoice layout get a line each.
                                case 1:
                                    {
                                        // The outer loop visits every row; the tests below pick
                                        // the ones that may start a line.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            // Package rows are skipped while package summarising
                                            // is on, since the first pass placed them.
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            // Tab rows are skipped while POS summarising is on,
                                            // for the same reason.
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // ProductID > 0 is tested first, so IsNonAccommodation
                                            // is asked only about real products.
                                            if (pTranArr[i].ProductID > 0 && !SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                // Each new line starts its levy totals at zero.
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                // Products or product types named in an invoice
                                                // layout are not summarised.
                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    // dateExist looks for an earlier line with the same
                                                    // date, package (when summarising packages), unit
                                                    // price, account and contact; finding one means this
                                                    // row was gathered into that line.
                                                    if (!dateExist(pTranArr[i].PackageID, pTranArr[i].DateEffective, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice, true))
                                                    {
                                                        // New group list for the date line.
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        // The scan starts at the lead row and runs to the
                                                        // end of the list.
                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            // Inner skips mirror the outer ones, because the
                                                            // inner loop scans all later rows, not only those
                                                            // the outer loop accepted.
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                    continue;
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                if (pTranArr[j].PosTabID > 0)
                                                                    continue;

                                                            // The group takes rows of any product that share the
                                                            // date, reservation (any member when on a group
                                                            // folio, through the pCheckGroup flag), account,
                                                            // contact and unit price. Example: two room rows at
                                                            // 100.00 on one date for one guest, each with
                                                            // quantity 1, form one line of quantity 2; a third
                                                            // at 120.00 starts its own line.
                                                            if (pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID, true) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                            {
                                                                if (newLevyDisplay())
                                                                {
                                                                    // Under newLevyDisplay each joined row brings the
                                                                    // levies raised on it.
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }

                                                        // The lead row supplies the line's name and IDs; the
                                                        // gathered rows supply its totals.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // A row outside summarising gets its own line, with
                                                    // its own levies under newLevyDisplay.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    // Capacity 1 because the list holds only this row.
                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Cases 2 and 5 group by product, reservation, account, contact
                                // and unit price, with no date; compareProductIDs decides whether
                                // the product itself or only its type has to match.
                                case 2:
                                case 5:
                                    {
                                        // The outer loop applies the same package, POS and
                                        // accommodation filters as case 1.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            if (pTranArr[i].ProductID > 0 && !SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                // Each new line starts its levy totals at zero.
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    // productExist with a unit price: an earlier line
                                                    // with the same product or type, package,
                                                    // reservation, account, contact and rounded unit
                                                    // price means this row was already gathered.
                                                    if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                                    {
                                                        // New group list for the product line.
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        // The inner scan starts at the lead row and repeats
                                                        // the package and POS skips.
                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                    continue;
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                if (pTranArr[j].PosTabID > 0)
                                                                    continue;

                                                            // Example with case 2: two room products of one
                                                            // type, both at 100.00, for one guest share a line;
                                                            // with case 5 they get separate lines, because
                                                            // compareProductIDs then needs equal product IDs.
                                                            if (compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                            {
                                                                if (newLevyDisplay())
                                                                {
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }

                                                        // The lead row names the line; totals come from the
                                                        // whole group.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line, with their own levies under newLevyDisplay.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 4: like cases 2 and 5 but without the unit price, so rows
                                // of one product type at different prices share a line whose unit
                                // price is the averaged amount over quantity.
                                case 4:
                                    {
                                        // The outer loop applies the same package, POS and
                                        // accommodation filters as the other cases.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            if (pTranArr[i].ProductID > 0 && !SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    // productExist without an amount compares product or
                                                    // type, package, reservation, account and contact
                                                    // only.
                                                    if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID))
                                                    {
                                                        // New group list for the product-type line.
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                    continue;
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                if (pTranArr[j].PosTabID > 0)
                                                                    continue;

                                                            // The key has no unit price, so differently priced
                                                            // rows of one type join the same line.
                                                            if (compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                            {
                                                                if (newLevyDisplay())
                                                                {
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }

                                                        // The lead row names the line; totals come from the
                                                        // whole group.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line, with their own levies under newLevyDisplay.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Case 3: summarisable accommodation rows of the first such row's
                                // reservation, account and contact go onto one line. pSummarised
                                // lets this happen once per pass, so later summarisable rows do
                                // not start another line.
                                case 3:
                                    {
                                        // Declared inside the case, so the one-shot flag covers
                                        // only this pass.
                                        bool pSummarised = false;
                                        // The outer loop applies the same package, POS and
                                        // accommodation filters as the other cases.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            if (pTranArr[i].ProductID > 0 && !SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                // Rows named in an invoice layout bypass the
                                                // combined line and take the single-row branch
                                                // below.
                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    if (!pSummarised)
                                                    {
                                                        // Set before the scan, so no later row can start a
                                                        // second combined line.
                                                        pSummarised = true;
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        // The scan starts at the first summarisable row and
                                                        // covers every later row.
                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            // The inner loop re-tests accommodation, package and
                                                            // POS, because it scans every later row, not only
                                                            // those the outer loop accepted.
                                                            if (pTranArr[j].ProductID > 0 && !SdhProducts.IsNonAccommodation(pTranArr[j].ProductID))
                                                            {
                                                                if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                    if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                        continue;
                                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                    if (pTranArr[j].PosTabID > 0)
                                                                        continue;
                                                                            

                                                                // Any summarisable accommodation product joins,
                                                                // whatever its product or date, as long as
                                                                // reservation, account and contact match.
                                                                if (mayBeSummarised(pTranArr[j].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                                {
                                                                    if (newLevyDisplay())
                                                                    {
                                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                    }

                                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                                }
                                                            }
                                                        }

                                                        // The lead row names the combined line; its totals
                                                        // cover every row gathered.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line, with their own levies under newLevyDisplay.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 0: no summarising. Each remaining row that is neither
                                // payment nor expense, and has no product or an accommodation
                                // product, gets its own line; rows without a product, such as levy
                                // rows that carry none, also get lines here.
                                case 0:
                                    {
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // Payments and expenses are left to the last pass.
                                            if (pTranArr[i].PaymentTypeID <= 0 && pTranArr[i].ExpenseTypeID <= 0)
                                            {
                                                // Rows with no product pass the first test, so
                                                // IsNonAccommodation is not asked about them.
                                                if (pTranArr[i].ProductID <= 0 || !SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                                {
                                                    pLevies = 0;
                                                    pLevyTaxes = 0;

                                                    // Under newLevyDisplay even an unsummarised line
                                                    // shows the levies raised on its row.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    // Levy totals come from this row alone.
                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }

                            // Zeroed before the non-accommodation pass.
                            pLevies = 0;
                            pLevyTaxes = 0;

                            // Non-accommodation pass: mirrors the accommodation pass using
                            // InvoiceSummariseNonAcc and rows whose product is non-accommodation.
                            // Every case here needs a positive ProductID, so rows without a
                            // product get no line in this pass.
                            switch (SdlCache.ActiveVenue.InvoiceSummariseNonAcc)
                            {
                                // Case 1 groups by exact product and date. Unlike the
                                // accommodation by-date case, it tests productExist with the date
                                // rather than dateExist, so different non-accommodation products
                                // on one date stay on separate lines.
                                case 1:
                                    {
                                        // The outer loop skips package and tab rows as in the
                                        // accommodation pass.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // Only rows with a non-accommodation product may start
                                            // a line in this pass.
                                            if (pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                // Products or types named in an invoice layout are
                                                // not summarised.
                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    // The dated overload of productExist also compares
                                                    // the line's effective date.
                                                    if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].DateEffective, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                                    {
                                                        // New group list for the product-and-date line.
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        // The scan starts at the lead row and repeats the
                                                        // package and POS skips.
                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                    continue;
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                if (pTranArr[j].PosTabID > 0)
                                                                    continue;

                                                            // Exact product match here, not compareProductIDs.
                                                            if (pTranArr[j].ProductID == pTranArr[i].ProductID)
                                                            {
                                                                // Remaining key: date, reservation, account, contact
                                                                // and unit price.
                                                                if (pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                                {
                                                                    if (newLevyDisplay())
                                                                    {
                                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                    }

                                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                                }
                                                            }
                                                        }

                                                        // The lead row names the line; totals come from the
                                                        // whole group.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line with their own levies.
                                                    pLevies = 0;
                                                    pLevyTaxes = 0;

                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Cases 2 and 5: compareProductIDs reads InvoiceSummariseNonAcc
                                // for non-accommodation products, so 2 groups by product type and
                                // 5 by product, each with unit price.
                                case 2:
                                case 5:
                                    {
                                        // The outer loop skips package and tab rows as in the
                                        // accommodation pass.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            if (pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    // An earlier line for the same product or type,
                                                    // package, reservation, account, contact and rounded
                                                    // unit price covers this row.
                                                    if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                                    {
                                                        // New group list for the product line.
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                    continue;
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                if (pTranArr[j].PosTabID > 0)
                                                                    continue;

                                                            // Same key as the accommodation version, read
                                                            // against the non-accommodation setting.
                                                            if (compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                            {
                                                                if (newLevyDisplay())
                                                                {
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }

                                                        // The lead row names the line; totals come from the
                                                        // whole group.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line with their own levies.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 4: grouping by product type without the unit price.
                                case 4:
                                    {
                                        // The outer loop skips package and tab rows as in the
                                        // accommodation pass.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            if (pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    // The existence check leaves out the unit price,
                                                    // matching the grouping key below.
                                                    if (!productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID))
                                                    {
                                                        // New group list for the product-type line.
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                    continue;
                                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                if (pTranArr[j].PosTabID > 0)
                                                                    continue;

                                                            // Rows of one type at different prices share this
                                                            // line.
                                                            if (compareProductIDs(pTranArr[j].ProductID, pTranArr[i].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                            {
                                                                if (newLevyDisplay())
                                                                {
                                                                    getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                }

                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }

                                                        // The lead row names the line; totals come from the
                                                        // whole group.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line with their own levies.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Case 3: one combined line for the first summarisable
                                // non-accommodation row's reservation, account and contact,
                                // guarded by its own pSummarised flag.
                                case 3:
                                    {
                                        // This flag is separate from the one in the accommodation
                                        // pass, so each pass may form one combined line.
                                        bool pSummarised = false;
                                        // The outer loop skips package and tab rows as in the
                                        // accommodation pass.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            if (pTranArr[i].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                            {
                                                pLevies = 0;
                                                pLevyTaxes = 0;

                                                // Rows named in an invoice layout take the
                                                // single-row branch below.
                                                if (mayBeSummarised(pTranArr[i].ProductID))
                                                {
                                                    if (!pSummarised)
                                                    {
                                                        // Set before the scan, so no later row can start a
                                                        // second combined line.
                                                        pSummarised = true;
                                                        TInfo.mTransacts = new List<SdhTransaction>();

                                                        for (int j = i; j < pTranArr.Count; j++)
                                                        {
                                                            // The inner loop re-tests the product kind because
                                                            // it scans every later row.
                                                            if (pTranArr[j].ProductID > 0 && SdhProducts.IsNonAccommodation(pTranArr[j].ProductID))
                                                            {
                                                                if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                                    if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                        continue;
                                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                                    if (pTranArr[j].PosTabID > 0)
                                                                        continue;
                                                                            

                                                                // Any summarisable non-accommodation product joins
                                                                // when reservation, account and contact match.
                                                                if (mayBeSummarised(pTranArr[j].ProductID) && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                                {
                                                                    if (newLevyDisplay())
                                                                    {
                                                                        getTotalLevies(pTranArr[j].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                                    }

                                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                                }
                                                            }
                                                        }

                                                        // The lead row names the combined line; its totals
                                                        // cover every row gathered.
                                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                        mTransactions.Add(TInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    // Rows named in an invoice layout get a single-row
                                                    // line with their own levies.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 0: one line per non-accommodation product row that is
                                // neither payment nor expense.
                                case 0:
                                    {
                                        // The outer loop skips package and tab rows as in the
                                        // accommodation pass.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // ProductID > 0 is required here, so the following
                                            // test reduces to the non-accommodation check.
                                            if (pTranArr[i].PaymentTypeID <= 0 && pTranArr[i].ExpenseTypeID <= 0 && pTranArr[i].ProductID > 0)
                                            {
                                                if (pTranArr[i].ProductID <= 0 || SdhProducts.IsNonAccommodation(pTranArr[i].ProductID))
                                                {
                                                    pLevies = 0;
                                                    pLevyTaxes = 0;

                                                    // Under newLevyDisplay the unsummarised line still
                                                    // shows its row's levies.
                                                    if (newLevyDisplay())
                                                    {
                                                        getTotalLevies(pTranArr[i].TransactionID, pTranArr, ref pLevies, ref pLevyTaxes);
                                                    }

                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }

                            // Levy pass. Under newLevyDisplay each levy row not yet on a line gets
                            // a single-row line with zero levy totals; otherwise levy rows are
                            // grouped by the summarise setting of the kind of row that raised
                            // them.
                            if (newLevyDisplay())
                            {
                                for (int i = 0; i < pTranArr.Count; i++)
                                {
                                    // Levy rows already placed, for instance by accommodation case
                                    // 0, are not placed again.
                                    if (pTranArr[i].LevyID > 0 && !transactionExist(pTranArr[i].TransactionID))
                                    {
                                        TInfo.mTransacts = new List<SdhTransaction>(1);
                                        TInfo.mTransacts.Add(pTranArr[i]);

                                        // The levy amount sits in the line's own totals, so no
                                        // extra levy totals are passed.
                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                        mTransactions.Add(TInfo);
                                    }
                                }
                            }
                            else
                            {
                                // Old levy display: levy rows are grouped here.
                                for (int i = 0; i < pTranArr.Count; i++)
                                {
                                    // A levy row starts a group when levyExist finds no line with
                                    // the same levy, package, reservation, account, contact,
                                    // rounded amount, effective date and source kind, and when the
                                    // row itself is not placed yet.
                                    if (pTranArr[i].LevyID > 0 && !levyExist(pTranArr, pTranArr[i], pTranArr[i].DateEffective, true) && !transactionExist(pTranArr[i].TransactionID))
                                    {
                                        // New group list for the levy line.
                                        TInfo.mTransacts = new List<SdhTransaction>();

                                        // Whether the levy was raised on a non-accommodation row
                                        // decides which summarise setting applies, and keeps
                                        // accommodation and non-accommodation levies on separate
                                        // lines.
                                        bool levyNonAcc = levyOnNonAccom(pTranArr, pTranArr[i].LevySource_TransactionID);

                                        // The scan starts at the lead row and runs to the end of
                                        // the list.
                                        for (int j = i; j < pTranArr.Count; j++)
                                        {
                                            // Rows already on a line are skipped, and only rows
                                            // whose levy source is of the same kind join.
                                            if (!transactionExist(pTranArr[j].TransactionID) && levyNonAcc == levyOnNonAccom(pTranArr, pTranArr[j].LevySource_TransactionID))
                                            {
                                                // Package and tab rows stay with their own steps.
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                    if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                        continue;
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                    if (pTranArr[j].PosTabID > 0)
                                                        continue;

                                                // Base key: same levy, reservation, account and
                                                // contact.
                                                if (pTranArr[j].LevyID == pTranArr[i].LevyID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                {
                                                    // The summarise setting of the source kind picks the
                                                    // rule. Under case 0 no row is added, so the count
                                                    // check below drops the group and these levy rows
                                                    // get no line in this pass.
                                                    switch (levyNonAcc ? SdlCache.ActiveVenue.InvoiceSummariseNonAcc : SdlCache.ActiveVenue.InvoiceSummariseAcc)
                                                    {
                                                        //None
                                                        case 0:
                                                            break;
                                                        //By Date
                                                        case 1:
                                                            // By-date rule: same effective date and same unit
                                                            // price.
                                                            if (pTranArr[j].DateEffective.Date == pTranArr[i].DateEffective.Date && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                            {
                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                            break;
                                                        //By Product or By Product Type
                                                        case 2:
                                                        case 5:
                                                            // Same levy and unit price; the levy test repeats
                                                            // the base key.
                                                            if (pTranArr[j].LevyID == pTranArr[i].LevyID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                            {
                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                            break;
                                                        case 3:
                                                        case 4:
                                                            // Cases 3 and 4 take every matching row, giving one
                                                            // line per levy, reservation, account and contact.
                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                        }

                                        // Empty groups, such as every group under case 0, produce
                                        // no line.
                                        if (TInfo.mTransacts.Count > 0)
                                        {
                                            // The lead levy row names the line; its amount comes
                                            // from the gathered rows.
                                            packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, pLevies, pLevyTaxes);
                                            mTransactions.Add(TInfo);
                                        }
                                    }
                                }
                            }

                            // Zeroed before the payment and expense pass.
                            pLevies = 0;
                            pLevyTaxes = 0;

                            // Payment and expense pass, chosen by InvoiceSummarisePayExp. Values
                            // other than 0, 1, 2 and 4 add no lines here, and every line built
                            // here gets zero levy totals.
                            switch (SdlCache.ActiveVenue.InvoiceSummarisePayExp)
                            {
                                // Case 1: payments grouped by bank date and expenses by creation
                                // date, each also by type, reservation, account, contact and unit
                                // price.
                                case 1:
                                    {
                                        // Tab and package rows are skipped as in the other passes.
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // paymentExist with the bank date compares against
                                            // each line's mBankDate.
                                            if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID,pTranArr[i].PackageID, pTranArr[i].BankDate, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                            {
                                                // New group list for the payment line.
                                                TInfo.mTransacts = new List<SdhTransaction>();

                                                for (int j = i; j < pTranArr.Count; j++)
                                                {
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                        if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                            continue;
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                        if (pTranArr[j].PosTabID > 0)
                                                            continue;

                                                    // Same payment type first, then date and the rest of
                                                    // the key.
                                                    if (pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID )
                                                    {
                                                        // Bank dates are compared by day, ignoring the time
                                                        // of day.
                                                        if (pTranArr[j].BankDate.Date == pTranArr[i].BankDate.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                        {
                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                        }
                                                    }
                                                }

                                                // Payments carry no levies, so the totals passed are
                                                // zero.
                                                packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                                mTransactions.Add(TInfo);
                                            }

                                            // A row is checked as an expense even when the payment
                                            // test just built a line for it.
                                            if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].DateCreated, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                            {
                                                // Commission expenses with a zero amount are left
                                                // off; every other expense passes. Example: a
                                                // commission of 0.00 gets no line, one of 12.50
                                                // does.
                                                if (pTranArr[i].ExpenseTypeID != (int)Enums.ExpenseTypeConsts.Commissions || (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Commissions && pTranArr[i].Amount != 0))
                                                {
                                                    // New group list for the expense line.
                                                    TInfo.mTransacts = new List<SdhTransaction>();

                                                    for (int j = i; j < pTranArr.Count; j++)
                                                    {
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                            if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                continue;
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                            if (pTranArr[j].PosTabID > 0)
                                                                continue;

                                                        if (pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID)
                                                        {
                                                            // Expenses are grouped by creation day, matching the
                                                            // mDateCapture test inside expenseExist.
                                                            if (pTranArr[j].DateCreated.Date == pTranArr[i].DateCreated.Date && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                            {
                                                                TInfo.mTransacts.Add(pTranArr[j]);
                                                            }
                                                        }
                                                    }

                                                    // Expenses carry no levies, so the totals passed are
                                                    // zero.
                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 2: same keys as case 1 without any date.
                                case 2:
                                    {
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // The undated overload with an amount compares type,
                                            // package, reservation, account, contact and unit
                                            // price.
                                            if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                            {
                                                TInfo.mTransacts = new List<SdhTransaction>();

                                                for (int j = i; j < pTranArr.Count; j++)
                                                {
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                        if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                            continue;
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                        if (pTranArr[j].PosTabID > 0)
                                                            continue;

                                                    // Key: payment type, reservation, account, contact
                                                    // and unit price.
                                                    if (pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                    {
                                                        TInfo.mTransacts.Add(pTranArr[j]);
                                                    }
                                                }

                                                packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                                mTransactions.Add(TInfo);
                                            }

                                            // The zero-commission rule below applies here too.
                                            if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                            {
                                                if (pTranArr[i].ExpenseTypeID != (int)Enums.ExpenseTypeConsts.Commissions || (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Commissions && pTranArr[i].Amount != 0))
                                                {
                                                    TInfo.mTransacts = new List<SdhTransaction>();

                                                    for (int j = i; j < pTranArr.Count; j++)
                                                    {
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                            if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                continue;
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                            if (pTranArr[j].PosTabID > 0)
                                                                continue;

                                                        // Key: expense type, reservation, account, contact
                                                        // and unit price.
                                                        if (pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                        {
                                                            TInfo.mTransacts.Add(pTranArr[j]);
                                                        }
                                                    }

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 4: grouping by type, reservation, account and contact, with
                                // neither date nor unit price.
                                case 4:
                                    {
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // The five-argument overload leaves both date and
                                            // amount out of the comparison.
                                            if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID))
                                            {
                                                TInfo.mTransacts = new List<SdhTransaction>();

                                                for (int j = i; j < pTranArr.Count; j++)
                                                {
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                        if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                            continue;
                                                    if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                        if (pTranArr[j].PosTabID > 0)
                                                            continue;

                                                    // Payments of one type at different amounts share
                                                    // this line.
                                                    if (pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                    {
                                                        TInfo.mTransacts.Add(pTranArr[j]);

                                                    }
                                                }

                                                packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts,false, 0, 0);
                                                mTransactions.Add(TInfo);
                                            }

                                            // The existence check, like the key below, ignores
                                            // date and amount.
                                            if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID))
                                            {
                                                if (pTranArr[i].ExpenseTypeID != (int)Enums.ExpenseTypeConsts.Commissions || (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Commissions && pTranArr[i].Amount != 0))
                                                {
                                                    TInfo.mTransacts = new List<SdhTransaction>();

                                                    for (int j = i; j < pTranArr.Count; j++)
                                                    {
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                            if (SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                                                continue;
                                                        if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                            if (pTranArr[j].PosTabID > 0)
                                                                continue;

                                                        // Expenses of one type at different amounts share
                                                        // this line.
                                                        if (pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                                        {
                                                            TInfo.mTransacts.Add(pTranArr[j]);

                                                        }
                                                    }

                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                // Case 0: each remaining row with neither product nor levy gets
                                // its own line; zero-amount commissions are left out.
                                case 0:
                                    {
                                        for (int i = 0; i < pTranArr.Count; i++)
                                        {
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePackages)
                                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                                    continue;
                                            if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                if (pTranArr[i].PosTabID > 0)
                                                    continue;

                                            // Rows with a product or a levy were handled by
                                            // earlier passes.
                                            if (pTranArr[i].ProductID <= 0 && pTranArr[i].LevyID <= 0)
                                            {
                                                if (pTranArr[i].ExpenseTypeID != (int)Enums.ExpenseTypeConsts.Commissions || (pTranArr[i].ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Commissions && pTranArr[i].Amount != 0))
                                                {
                                                    TInfo.mTransacts = new List<SdhTransaction>(1);
                                                    TInfo.mTransacts.Add(pTranArr[i]);

                                                    // Single-row lines with zero levy totals.
                                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                                    mTransactions.Add(TInfo);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }
                            break;
                        }
                    // Summary view. Packages are grouped whatever InvoiceSummarisePackages says,
                    // and POS tabs when POS summarising is on; other rows are then grouped by
                    // product, levy, payment type or expense type together with unit price. None
                    // of the invoice summarise cases or newLevyDisplay apply here, and levy totals
                    // stay zero.
                    case Enums.TransactionViewConsts.Summary:
                        {
                            // First loop: package groups, or tab groups for non-package rows.
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                // A package row not yet placed starts a group of rows with the
                                // same package, reservation, account and contact.
                                if (SdhRateNames.IsPackage(pTranArr[i].PackageID) && !transactionExist(pTranArr[i].TransactionID))
                                {
                                    // New group list for the package line.
                                    TInfo.mTransacts = new List<SdhTransaction>();

                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        // All later rows of the package join, whatever their
                                        // product, date or price.
                                        if (pTranArr[j].PackageID == pTranArr[i].PackageID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                        {
                                            TInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }

                                    // isPackage true names the line after the package and counts
                                    // it with getPackageCount.
                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, true, 0, 0);
                                    mTransactions.Add(TInfo);
                                }
                                else if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans && pTranArr[i].PosTabID > 0 && !transactionExist(pTranArr[i].TransactionID) && !SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                {
                                    // Non-package tab rows not yet placed group by tab,
                                    // reservation, account and contact.
                                    TInfo.mTransacts = new List<SdhTransaction>();

                                    for (int j = i; j < pTranArr.Count; j++)
                                    {
                                        // Package rows are excluded, so a tab line never holds a
                                        // package row.
                                        if (!SdhRateNames.IsPackage(pTranArr[j].PackageID) && pTranArr[j].PosTabID == pTranArr[i].PosTabID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID)
                                        {
                                            TInfo.mTransacts.Add(pTranArr[j]);
                                        }
                                    }

                                    // Tab lines show quantity 1 under POS summarising;
                                    // packDispInfo handles that.
                                    packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                    mTransactions.Add(TInfo);
                                }
                            }

                            // Second loop over non-package rows. One row may start up to four
                            // groups, one for each of its product, levy, payment type and expense
                            // type IDs that is positive.
                            for (int i = 0; i < pTranArr.Count; i++)
                            {
                                if (!SdhRateNames.IsPackage(pTranArr[i].PackageID))
                                {
                                    // Tab rows were placed in the first loop while POS summarising
                                    // is on.
                                    if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                        if (pTranArr[i].PosTabID > 0)
                                            continue;

                                    // In this view compareProductIDs compares IDs exactly, so
                                    // productExist looks for the same product with the same
                                    // rounded unit price.
                                    if (pTranArr[i].ProductID > 0 && !productExist(pTranArr[i].ProductID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                    {
                                        // New group list for the product line.
                                        TInfo.mTransacts = new List<SdhTransaction>();

                                        for (int j = i; j < pTranArr.Count; j++)
                                        {
                                            if (!SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                            {
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                    if (pTranArr[j].PosTabID > 0)
                                                        continue;

                                                // Key: exact product, reservation, account, contact
                                                // and unit price.
                                                if (pTranArr[j].ProductID == pTranArr[i].ProductID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                        }

                                        // Zero levy totals, as everywhere in this view.
                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                        mTransactions.Add(TInfo);
                                    }

                                    // The minimum SQL date tells levyExist to ignore dates, so
                                    // levy lines group across days.
                                    if (pTranArr[i].LevyID > 0 && !levyExist(pTranArr, pTranArr[i], System.Data.SqlTypes.SqlDateTime.MinValue.Value, true))
                                    {
                                        // A row already placed, for example by the product group
                                        // just built when it also carries a product, is not placed
                                        // again.
                                        if (transactionExist(pTranArr[i].TransactionID))
                                            continue;

                                        // New group list for the levy line.
                                        TInfo.mTransacts = new List<SdhTransaction>();

                                        for (int j = i; j < pTranArr.Count; j++)
                                        {
                                            if (!SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                            {
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                    if (pTranArr[j].PosTabID > 0)
                                                        continue;

                                                // Key: levy, reservation, account, contact and unit
                                                // price.
                                                if (pTranArr[j].LevyID == pTranArr[i].LevyID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                        }

                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                        mTransactions.Add(TInfo);
                                    }

                                    // Payments group by type, reservation, account, contact and
                                    // unit price.
                                    if (pTranArr[i].PaymentTypeID > 0 && !paymentExist(pTranArr[i].PaymentTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                    {
                                        // New group list for the payment line.
                                        TInfo.mTransacts = new List<SdhTransaction>();

                                        for (int j = i; j < pTranArr.Count; j++)
                                        {
                                            if (!SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                            {
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                    if (pTranArr[j].PosTabID > 0)
                                                        continue;

                                                if (pTranArr[j].PaymentTypeID == pTranArr[i].PaymentTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                        }

                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                        mTransactions.Add(TInfo);
                                    }

                                    // Expenses group by type, reservation, account, contact and
                                    // unit price; unlike the invoice view there is no
                                    // zero-commission test here.
                                    if (pTranArr[i].ExpenseTypeID > 0 && !expenseExist(pTranArr[i].ExpenseTypeID, pTranArr[i].PackageID, pTranArr[i].ReservationID, pTranArr[i].AccountID, pTranArr[i].ContactID, pTranArr[i].UnitPrice))
                                    {
                                        // New group list for the expense line.
                                        TInfo.mTransacts = new List<SdhTransaction>();

                                        for (int j = i; j < pTranArr.Count; j++)
                                        {
                                            if (!SdhRateNames.IsPackage(pTranArr[j].PackageID))
                                            {
                                                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans)
                                                    if (pTranArr[j].PosTabID > 0)
                                                        continue;

                                                if (pTranArr[j].ExpenseTypeID == pTranArr[i].ExpenseTypeID && checkReservationID(pTranArr[j], pTranArr[i].ReservationID) && pTranArr[j].AccountID == pTranArr[i].AccountID && pTranArr[j].ContactID == pTranArr[i].ContactID && pTranArr[j].UnitPrice == pTranArr[i].UnitPrice)
                                                {
                                                    TInfo.mTransacts.Add(pTranArr[j]);
                                                }
                                            }
                                        }

                                        packDispInfo(out TInfo, pTranArr[i], TInfo.mTransacts, false, 0, 0);
                                        mTransactions.Add(TInfo);
                                    }
                                }
                            }
                            // Leaves the Summary view; sorting follows.
                            break;
                        }
                    default:
                        break;
                }

                // Sorting reorders the finished list in place through ref; with mDoSort false the
                // pass order stands.
                if (mDoSort)
                {
                    SdhTransactionLayoutSorter sorter = new SdhTransactionLayoutSorter();
                    sorter.DoSorting(ref mTransactions);
                }
            }
            catch (Exception pException)
            {
                // The failure is logged, then rethrown as a new Exception with the same message
                // and the original as InnerException, so callers still reach the original stack
                // trace.
                Utils.WriteLog(pException, Utils.LogType.ERROR);
                throw new Exception(pException.Message, pException);
            }
        }

        /// <summary>
        /// Finds the levy's source row in pTranArr by transaction ID and reports whether its
        /// product is non-accommodation. When no row has that ID, as with the -1
        /// getLevySourceTranID returns for an unknown line, the answer is false and the levy is
        /// treated as accommodation.
        /// </summary>
        private bool levyOnNonAccom(List<SdhTransaction> pTranArr, int pLevySource_TransactionID)
        {
            foreach (SdhTransaction tran in pTranArr)
            {
                if (tran.TransactionID == pLevySource_TransactionID)
                {
                    // The first matching row decides; later rows with the same ID are not looked
                    // at.
                    return SdlCache.IsNonAccommodation(tran.ProductID);
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether levies are folded into the lines of the rows that raised them. It
        /// returns true when the format setting for the document type is 4, or is 2 while
        /// WordInvoiceTemplate is 4; QuickQuote always yields true and other document types false.
        /// Example: a TaxInvoice with InvoiceFormat 2 and WordInvoiceTemplate 4 gives true; with
        /// template 3 it gives false. packTransactions and packDispInfo call it many times per run.
        /// </summary>
        private bool newLevyDisplay()
        {
            switch (mDocType)
            {
                // Deposit invoices read DepositFormat.
                case Enums.HTMLDocType.DepositInvoice:
                    if (SdlCache.ActiveVenue.DepositFormat == 4) { return true; }
                    else if (SdlCache.ActiveVenue.DepositFormat == 2 && SdlCache.ActiveVenue.WordInvoiceTemplate == 4) { return true; }
                    break;
                // Both pro forma kinds read ProformaFormat.
                case Enums.HTMLDocType.ProFormaInvoice:
                case Enums.HTMLDocType.CasualProFormaInvoice:
                    if (SdlCache.ActiveVenue.ProformaFormat == 4) { return true; }
                    else if (SdlCache.ActiveVenue.ProformaFormat == 2 && SdlCache.ActiveVenue.WordInvoiceTemplate == 4) { return true; }
                    break;
                // Quick quotes use folded levies regardless of settings.
                case Enums.HTMLDocType.QuickQuote:
                    return true;
                // Quotations read QuotationFormat.
                case Enums.HTMLDocType.Quotation:
                    if (SdlCache.ActiveVenue.QuotationFormat == 4) { return true; }
                    else if (SdlCache.ActiveVenue.QuotationFormat == 2 && SdlCache.ActiveVenue.WordInvoiceTemplate == 4) { return true; }
                    break;
                // Both tax invoice kinds read InvoiceFormat.
                case Enums.HTMLDocType.TaxInvoice:
                case Enums.HTMLDocType.CasualTaxInvoice:
                    if (SdlCache.ActiveVenue.InvoiceFormat == 4) { return true; }
                    else if (SdlCache.ActiveVenue.InvoiceFormat == 2 && SdlCache.ActiveVenue.WordInvoiceTemplate == 4) { return true; }
                    break;
                // Waitlist documents read WaitlistFormat.
                case Enums.HTMLDocType.Waitlist:
                    if (SdlCache.ActiveVenue.WaitlistFormat == 4) { return true; }
                    else if (SdlCache.ActiveVenue.WaitlistFormat == 2 && SdlCache.ActiveVenue.WordInvoiceTemplate == 4) { return true; }
                    break;
                default:
                    break;
            }

            // Any other document type, or a setting that didn't match, keeps levies on their own
            // lines.
            return false;
        }

        /// <summary>
        /// Adds to the running totals the Amount and Tax1 of every row whose
        /// LevySource_TransactionID equals pTranID. It doesn't reset them, so callers zero the
        /// totals before each new line. Example: source row 10 with levies of 15.00 (tax 1.50) and
        /// 5.00 (tax 0.50) raises the totals by 20.00 and 2.00.
        /// </summary>
        private void getTotalLevies(int pTranID, List<SdhTransaction> pTranArr, ref decimal pTotLevies, ref decimal pLevyTaxes)
        {
            // Nothing to scan: totals are left as they were.
            if (pTranArr == null || pTranArr.Count <= 0)
            {
                return;
            }

            // Every row is scanned, not only later ones, because levy rows can come before their
            // source.
            for (int i = 0; i < pTranArr.Count; i++)
            {
                if (pTranArr[i].LevySource_TransactionID == pTranID)
                {
                    pTotLevies = pTotLevies + pTranArr[i].Amount;
                    pLevyTaxes = pLevyTaxes + pTranArr[i].Tax1;
                }
            }
        }

        /// <summary>
        /// Decides whether pTran belongs with a group whose lead has reservation resID2. Every row
        /// matches when mRes has no positive reservation ID, and with pCheckGroup on a group folio.
        /// For a conference reservation a row carrying a conference ID must match mRes.ConfResID
        /// and fails otherwise without looking at resID2; other rows compare their ReservationID
        /// with resID2. Example: mRes.ConfResID 500 accepts a row with ConfResID 500 and rejects
        /// one with 600.
        /// </summary>
        private bool checkReservationID(SdhTransaction pTran, int resID2, bool pCheckGroup = false)
        {
            if (mRes.ReservationID <= 0)
                return true;
            
            // Used by the accommodation by-date case, so rows of every member of a group folio can
            // share one line per date.
            if (pCheckGroup && mRes.GroupReservationFolio > 0)
                return true;

            // On a conference reservation, rows tied to a conference are matched by conference ID.
            if (mRes.IsConference && pTran.ConfResID > 0)
            {
                if (pTran.ConfResID == mRes.ConfResID)
                    return true;
            }
            else if (pTran.ReservationID == resID2)
                return true;
            
            // Neither the conference test nor the reservation test matched.
            return false;
        }
        #region Static functions

        /// <summary>
        /// Maps the flag to the Guest or Account invoice type and delegates.
        /// </summary>
        public static List<SdhTransaction> FilterTransArray(List<SdhTransaction> pOldArray, int pReservationID, bool pIsGuest, int pContactID, int pAccountID)
        {
            if (pIsGuest)
            {
                return FilterTransArray(pOldArray, pReservationID, Enums.InvoiceType.Guest, pContactID, pAccountID);
            }
            else
            {
                return FilterTransArray(pOldArray, pReservationID, Enums.InvoiceType.Account, pContactID, pAccountID);
            }
        }

        /// <summary>
        /// Returns a new list of pOldArray's rows for pReservationID that are not invoiced yet, cut
        /// further by invoice type: guest types keep rows with no account for pContactID, account
        /// types keep rows on pAccountID. Other types, and a null input, give an empty list.
        /// IsInvoiced is asked once per row of the reservation.
        /// </summary>
        public static List<SdhTransaction> FilterTransArray(List<SdhTransaction> pOldArray, int pReservationID, Enums.InvoiceType pInvoiceType, int pContactID, int pAccountID)
        {
            List<SdhTransaction> tranArr = new List<SdhTransaction>();
            if (pOldArray != null)
            {
                for (int i = 0; i < pOldArray.Count; i++)
                {
                    // The reservation and invoiced tests come before the type test, so rows of
                    // other reservations are never looked up.
                    if (pOldArray[i].ReservationID == pReservationID && !SdhTransaction.IsInvoiced(pOldArray[i].TransactionID))
                    {
                        switch (pInvoiceType)
                        {
                            case Enums.InvoiceType.Guest:
                            case Enums.InvoiceType.Custom:
                            case Enums.InvoiceType.PFGuest:
                                {
                                    // Guest-style invoices take only unallocated rows of that
                                    // contact.
                                    if (pOldArray[i].AccountID <= 0 && pOldArray[i].ContactID == pContactID)
                                    {
                                        // Rows are added through SdhTransaction.AddTranToTranArray
                                        // rather than List.Add.
                                        SdhTransaction.AddTranToTranArray(pOldArray[i], ref tranArr);
                                    }
                                    break;
                                }
                            case Enums.InvoiceType.Account:
                            case Enums.InvoiceType.PFAccount:
                                {
                                    // Account invoices need a positive account ID equal to
                                    // pAccountID.
                                    if (pOldArray[i].AccountID > 0 && pOldArray[i].AccountID == pAccountID)
                                    {
                                        SdhTransaction.AddTranToTranArray(pOldArray[i], ref tranArr);
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            // Never null: an empty list when nothing matched.
            return tranArr;
        }

        /// <summary>
        /// Same filter as FilterTransArray, but keeps rows already on invoice pInvoiceID instead of
        /// rows not yet invoiced. Custom is not among the guest types here, so it yields an empty
        /// list.
        /// </summary>
        public static List<SdhTransaction> FilterTransArrayFoInvoice(List<SdhTransaction> pOldArray, int pReservationID, Enums.InvoiceType pInvoiceType, int pContactID, int pAccountID, int pInvoiceID)
        {
            List<SdhTransaction> tranArr = new List<SdhTransaction>();
            if (pOldArray != null)
            {
                for (int i = 0; i < pOldArray.Count; i++)
                {
                    // Rows are kept by invoice ID, so no IsInvoiced lookup is made.
                    if (pOldArray[i].ReservationID == pReservationID && pOldArray[i].InvoiceID == pInvoiceID)
                    {
                        switch (pInvoiceType)
                        {
                            case Enums.InvoiceType.Guest:
                            case Enums.InvoiceType.PFGuest:
                                {
                                    if (pOldArray[i].AccountID <= 0 && pOldArray[i].ContactID == pContactID)
                                    {
                                        SdhTransaction.AddTranToTranArray(pOldArray[i], ref tranArr);
                                    }
                                    break;
                                }
                            case Enums.InvoiceType.Account:
                            case Enums.InvoiceType.PFAccount:
                                {
                                    if (pOldArray[i].AccountID > 0 && pOldArray[i].AccountID == pAccountID)
                                    {
                                        SdhTransaction.AddTranToTranArray(pOldArray[i], ref tranArr);
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            // Never null: an empty list when nothing matched.
            return tranArr;
        }
        #endregion
        #endregion

        #region New methods
        /// <summary>
        /// With pTransacts, searches that list; without it, searches every row of every line built
        /// so far in mTransactions. The passes rely on this so no row is placed twice; the cost
        /// grows with lines times rows.
        /// </summary>
        private bool transactionExist(int tranID, List<SdhTransaction> pTransacts = null)
        {
            if (pTransacts != null)
            {
                foreach (SdhTransaction tran in pTransacts)
                {
                    if (tran.TransactionID == tranID)
                        return true;
                }
            }
            else
            {
                // mTransactions has to be non-null here, which packTransactions ensures before any
                // pass.
                foreach (SdhTransaction.sTransDispInfo transInfo in this.mTransactions)
                {
                    foreach (SdhTransaction tran in transInfo.mTransacts)
                    {
                        if (tran.TransactionID == tranID)
                            return true;
                    }
                }
            }
                
            return false;
        }

        /// <summary>
        /// Undated and without an amount: SqlDateTime.MinValue tells the core to skip the date, and
        /// false skips the unit price.
        /// </summary>
        private bool productExist(int productID, int packageID, int reservationID, int accountID, int contactID)
        {
            return productExist(productID, packageID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false);
        }

        /// <summary>
        /// Undated but with the unit price compared.
        /// </summary>
        private bool productExist(int productID, int packageID, int reservationID, int accountID, int contactID, decimal amount)
        {
            return productExist(productID, packageID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Dated, with the unit price compared.
        /// </summary>
        private bool productExist(int productID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount)
        {
            return productExist(productID, packageID, pDate, reservationID, accountID, contactID, amount, true);
        }
        
        /// <summary>
        /// Returns true when some line already built matches: product by compareProductIDs, package
        /// while package summarising is on, reservation, account, contact, and optionally rounded
        /// unit price and effective date. For conference reservations the line's reservation is
        /// compared with mRes.ConfResID in place of reservationID. The first matching line ends the
        /// search.
        /// </summary>
        private bool productExist(int productID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo TInfo in this.mTransactions)
            {
                // Lines holding a POS-tab row belong to the tab step and are not treated as
                // product lines.
                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans && hasPosTab(TInfo))
                    continue;

                // A date at or before SqlDateTime.MinValue means no date filter.
                if (pDate <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    // Conference lines carry the conference ID as their reservation, set by
                    // packDispInfo, so they are compared with mRes.ConfResID.
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    // Both sides are rounded to cents because the line's unit
                                    // price is a rounded average. Example: a line at 33.33 matches
                                    // an amount of 33.333.
                                    if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        // Reservation, account and contact must all match.
                                        if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                // Package IDs matter only while packages are summarised.
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                            return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-conference lines compare the reservation ID passed in.
                        if (inclAmount)
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    // Reservation, account and contact are tested before the
                                    // rounded price.
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Dated branch: the same tests plus the line's effective day.
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        {
                                            // Days are compared, not times.
                                            if (TInfo.mDateEffective.Date == pDate.Date)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (TInfo.mDateEffective.Date == pDate.Date)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-conference dated branch.
                        if (inclAmount)
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                        {
                                            if (TInfo.mDateEffective.Date == pDate.Date)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (compareProductIDs(TInfo.mProductID, productID))
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (TInfo.mDateEffective.Date == pDate.Date)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // No line matched.
            return false;
        }
        
        /// <summary>
        /// Used by the accommodation by-date case. It does not compare products: any line with the
        /// same date, unit price (with inclAmount), package (while summarising packages),
        /// reservation, account and contact counts, which is what keeps one line per date. The
        /// first line passing every test returns true.
        /// </summary>
        private bool dateExist(int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo TInfo in this.mTransactions)
            {
                // Tab lines are ignored while POS summarising is on.
                if (SdlCache.ActiveVenue.InvoiceSummarisePOSTrans && hasPosTab(TInfo))
                    continue;

                // Conference reservations compare lines with mRes.ConfResID.
                if (mRes.IsConference)
                {
                    if (inclAmount)
                    {
                        // Reduces to: while package summarising is on, skip lines of another
                        // package.
                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages && (!SdlCache.ActiveVenue.InvoiceSummarisePackages || TInfo.mPackageID != packageID))
                        {
                            continue;
                        }
                        else if (removeExtraDecimals(TInfo.mUnitPrice) != removeExtraDecimals(amount))
                        {
                            // Rounded unit prices must match.
                            continue;
                        }
                        else if (TInfo.mReservationID != mRes.ConfResID || TInfo.mAccountID != accountID || TInfo.mContactID != contactID)
                        {
                            // Reservation, account or contact differ.
                            continue;
                        }
                        else if (TInfo.mDateEffective.Date != pDate.Date)
                        {
                            // Only a line on the same day counts.
                            continue;
                        }
                    }
                    else
                    {
                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages && (!SdlCache.ActiveVenue.InvoiceSummarisePackages || TInfo.mPackageID != packageID))
                        {
                            continue;
                        }
                        else if (TInfo.mReservationID != mRes.ConfResID || TInfo.mAccountID != accountID || TInfo.mContactID != contactID)
                        {
                            continue;
                        }
                        else if (TInfo.mDateEffective.Date != pDate.Date)
                        {
                            continue;
                        }
                    }

                    // Reached only when every test passed for this line.
                    return true;
                }
                else
                {
                    // Non-conference reservations.
                    if (inclAmount)
                    {
                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages && (!SdlCache.ActiveVenue.InvoiceSummarisePackages || TInfo.mPackageID != packageID))
                        {
                            continue;
                        }
                        else if (removeExtraDecimals(TInfo.mUnitPrice) != removeExtraDecimals(amount))
                        {
                            // Rounded unit prices must match.
                            continue;
                        }
                        else if ((TInfo.mReservationID != reservationID && mRes.GroupReservationFolio <= 0) || TInfo.mAccountID != accountID || TInfo.mContactID != contactID)
                        {
                            // On a group folio the reservation isn't compared, matching the
                            // pCheckGroup grouping of the by-date case.
                            continue;
                        }
                        else if (TInfo.mDateEffective.Date != pDate.Date)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Without an amount, the reservation is always compared.
                        if (SdlCache.ActiveVenue.InvoiceSummarisePackages && (!SdlCache.ActiveVenue.InvoiceSummarisePackages || TInfo.mPackageID != packageID))
                        {
                            continue;
                        }
                        else if (TInfo.mReservationID != reservationID || TInfo.mAccountID != accountID || TInfo.mContactID != contactID)
                        {
                            continue;
                        }
                        else if (TInfo.mDateEffective.Date != pDate.Date)
                        {
                            continue;
                        }
                    }
                
                    // Reached only when every test passed for this line.
                    return true;
                }
            }

            // No line matched.
            return false;
        }

        /// <summary>
        /// True when a line holds a row with a non-accommodation product and a POS tab; rows with
        /// an accommodation product or no product never count.
        /// </summary>
        private bool hasPosTab(SdhTransaction.sTransDispInfo TInfo)
        {
            foreach (SdhTransaction tran in TInfo.mTransacts)
            {
                // ProductID is tested first, so the accommodation lookup is asked only about real
                // products.
                if (tran.ProductID > 0 && !SdlCache.IsAccommodation(tran.ProductID))
                {
                    if (tran.PosTabID > 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// In the invoice view, the kind of productID picks InvoiceSummariseAcc or
        /// InvoiceSummariseNonAcc; values 2 and 4 compare product types, any other value compares
        /// product IDs. Other views compare IDs. Argument order matters, since the kind comes from
        /// the first argument. Example: with setting 4, two products of one type match; with 5 they
        /// don't.
        /// </summary>
        private bool compareProductIDs(int productID, int transProductID)
        {
            if (mTransView == Enums.TransactionViewConsts.Invoice)
            {
                // The type is looked up once and reused for the kind test and the type comparison.
                int pTypeID = SdhProducts.GetProductTypeID(productID);
                if (!SdhProducts.IsTypeNonAccommodation(pTypeID))
                {   
                    // Type comparison: the second product's type is looked up only here.
                    if (SdlCache.ActiveVenue.InvoiceSummariseAcc == 4 || SdlCache.ActiveVenue.InvoiceSummariseAcc == 2)
                    {
                        if (pTypeID == SdhProducts.GetProductTypeID(transProductID))
                        {
                            return true;
                        }
                    }
                    else if (SdlCache.ActiveVenue.InvoiceSummariseAcc == 5)
                    {
                        if (productID == transProductID)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (productID == transProductID)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Same rule read from the non-accommodation setting.
                    if (SdlCache.ActiveVenue.InvoiceSummariseNonAcc == 4 || SdlCache.ActiveVenue.InvoiceSummariseNonAcc == 2)
                    {
                        if (pTypeID == SdhProducts.GetProductTypeID(transProductID))
                        {
                            return true;
                        }
                    }
                    else if (SdlCache.ActiveVenue.InvoiceSummariseNonAcc == 5)
                    {
                        if (productID == transProductID)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (productID == transProductID)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Outside the invoice view products must be identical.
                if (productID == transProductID)
                {
                    return true;
                }
            }

            // No rule matched.
            return false;
        }

        /// <summary>
        /// Like productExist for levies: same levy ID, package while summarising packages,
        /// reservation (mRes.ConfResID for conferences), account and contact. With inclAmount it
        /// also compares the line's rounded unit price with the row's Amount and the source kind
        /// through levyOnNonAccom. Dates are compared unless pDate is at or before the minimum SQL
        /// date. Example: a line of two 2.50 levies, quantity 1 each, has unit price 2.50 and
        /// matches a further 2.50 levy row.
        /// </summary>
        private bool levyExist(List<SdhTransaction> pTranArr, SdhTransaction pTran, DateTime pDate, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo TInfo in this.mTransactions)
            {
                // The minimum SQL date means levy lines group across days.
                if (pDate <= System.Data.SqlTypes.SqlDateTime.MinValue.Value) 
                {
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            // The levy ID comes first; the other tests run only on lines of the
                            // same levy.
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(pTran.Amount))
                                    {
                                        // The line's source comes from its lead transaction, found
                                        // in pTranArr through getLevySourceTranID.
                                        if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID && levyOnNonAccom(pTranArr, getLevySourceTranID(pTranArr, TInfo.mTransactionID)) == levyOnNonAccom(pTranArr, pTran.LevySource_TransactionID))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    // Without inclAmount, neither amount nor source kind is
                                    // compared.
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                        return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-conference lines compare the row's own reservation.
                        if (inclAmount)
                        {
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (TInfo.mReservationID == pTran.ReservationID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                    {
                                        // The line's unit price is set against the row's Amount,
                                        // not its UnitPrice.
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(pTran.Amount) && levyOnNonAccom(pTranArr, getLevySourceTranID(pTranArr, TInfo.mTransactionID)) == levyOnNonAccom(pTranArr, pTran.LevySource_TransactionID))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (TInfo.mReservationID == pTran.ReservationID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                        return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Dated branch: the same tests plus the effective day.
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(pTran.Amount))
                                    {
                                        if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                        {
                                            // Date and source kind are tested together as the last
                                            // step.
                                            if (TInfo.mDateEffective.Date == pDate.Date && levyOnNonAccom(pTranArr, getLevySourceTranID(pTranArr, TInfo.mTransactionID)) == levyOnNonAccom(pTranArr, pTran.LevySource_TransactionID))
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                    {
                                        // Without inclAmount only the day is added to the key.
                                        if (TInfo.mDateEffective.Date == pDate.Date)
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
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (TInfo.mReservationID == pTran.ReservationID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(pTran.Amount))
                                        {
                                            // Date and source kind are tested together as the last
                                            // step.
                                            if (TInfo.mDateEffective.Date == pDate.Date && levyOnNonAccom(pTranArr, getLevySourceTranID(pTranArr, TInfo.mTransactionID)) == levyOnNonAccom(pTranArr, pTran.LevySource_TransactionID))
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mLevyID == pTran.LevyID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == pTran.PackageID))
                                {
                                    if (TInfo.mReservationID == pTran.ReservationID && TInfo.mAccountID == pTran.AccountID && TInfo.mContactID == pTran.ContactID)
                                    {
                                        if (TInfo.mDateEffective.Date == pDate.Date)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // No line matched.
            return false;
        }

        /// <summary>
        /// Returns LevySource_TransactionID of the row with that ID in pTranArr, or -1 when no row
        /// has it.
        /// </summary>
        private int getLevySourceTranID(List<SdhTransaction> pTranArr, int pTransactionID)
        {
            foreach (SdhTransaction tran in pTranArr)
            {
                if (tran.TransactionID == pTransactionID)
                {
                    return tran.LevySource_TransactionID;
                }
            }
            // -1 finds no source in levyOnNonAccom, so it counts as accommodation.
            return -1;
        }

        /// <summary>
        /// Undated and without an amount.
        /// </summary>
        private bool paymentExist(int paymentID, int packageID, int reservationID, int accountID, int contactID)
        {
            return paymentExist(paymentID, packageID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false);
        }

        /// <summary>
        /// Undated, with the unit price compared.
        /// </summary>
        private bool paymentExist(int paymentID, int packageID, int reservationID, int accountID, int contactID, decimal amount)
        {
            return paymentExist(paymentID, packageID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Dated, with the unit price compared.
        /// </summary>
        private bool paymentExist(int paymentID,int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount)
        {
            return paymentExist(paymentID, packageID, pDate, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Returns true when some line already built has the same payment type, package while
        /// summarising packages, reservation (mRes.ConfResID for conferences), account, contact,
        /// and optionally rounded unit price and bank day. Unlike productExist, tab lines are not
        /// skipped.
        /// </summary>
        private bool paymentExist(int paymentID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo TInfo in this.mTransactions)
            {
                // A date at or before the minimum SQL date turns the bank-date test off.
                if (pDate <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        // Rounded to cents on both sides.
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        {
                                            // Payments are matched on bank day, the same field
                                            // case 1 groups by.
                                            if (TInfo.mBankDate.Date == pDate.Date)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (TInfo.mBankDate.Date == pDate.Date)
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
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                        {
                                            // Bank days must match after the price test.
                                            if (TInfo.mBankDate.Date == pDate.Date)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mPaymentTypeID == paymentID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (TInfo.mBankDate.Date == pDate.Date)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // No line matched.
            return false;
        }

        /// <summary>
        /// Undated and without an amount.
        /// </summary>
        private bool expenseExist(int expenseID, int packageID, int reservationID, int accountID, int contactID)
        {
            return expenseExist(expenseID, packageID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, reservationID, accountID, contactID, 0, false);
        }

        /// <summary>
        /// Undated, with the unit price compared.
        /// </summary>
        private bool expenseExist(int expenseID, int packageID, int reservationID, int accountID, int contactID, decimal amount)
        {
            return expenseExist(expenseID, packageID, System.Data.SqlTypes.SqlDateTime.MinValue.Value, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Dated, with the unit price compared.
        /// </summary>
        private bool expenseExist(int expenseID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount)
        {
            return expenseExist(expenseID, packageID, pDate, reservationID, accountID, contactID, amount, true);
        }

        /// <summary>
        /// Same tests as paymentExist for expense types, with the line's capture day (the row's
        /// creation date) standing in for the bank date.
        /// </summary>
        private bool expenseExist(int expenseID, int packageID, DateTime pDate, int reservationID, int accountID, int contactID, decimal amount, bool inclAmount)
        {
            foreach (SdhTransaction.sTransDispInfo TInfo in this.mTransactions)
            {
                // A date at or before the minimum SQL date turns the capture-date test off.
                if (pDate <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        // Rounded to cents on both sides.
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                            return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mRes.IsConference)
                    {
                        if (inclAmount)
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                    {
                                        if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                        {
                                            // mDateCapture holds the lead row's creation day, as
                                            // set by packDispInfo.
                                            if (TInfo.mDateCapture.Date == pDate.Date)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == mRes.ConfResID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (TInfo.mDateCapture.Date == pDate.Date)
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
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (removeExtraDecimals(TInfo.mUnitPrice) == removeExtraDecimals(amount))
                                        {
                                            // Capture days must match after the price test.
                                            if (TInfo.mDateCapture.Date == pDate.Date)
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (TInfo.mExpenseTypeID == expenseID)
                            {
                                if (!SdlCache.ActiveVenue.InvoiceSummarisePackages || (SdlCache.ActiveVenue.InvoiceSummarisePackages && TInfo.mPackageID == packageID))
                                {
                                    if (TInfo.mReservationID == reservationID && TInfo.mAccountID == accountID && TInfo.mContactID == contactID)
                                    {
                                        if (TInfo.mDateCapture.Date == pDate.Date)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // No line matched.
            return false;
        }

        /// <summary>
        /// False when an invoice layout in SdlCache names the product or its product type; such
        /// rows get one line each. Rows without a positive product ID or type, and the case of no
        /// layouts, count as summarisable.
        /// </summary>
        private bool mayBeSummarised(int productID)
        {
            // The type is looked up before the ID is checked, so the lookup also runs for rows
            // without a product.
            int pTypeID = SdhProducts.GetProductTypeID(productID);
            
            if (productID <= 0 || pTypeID <= 0)
                return true;

            // No layouts configured: nothing is held back from summarising.
            if (SdlCache.InvoiceLayout.InvoiceLayouts == null)
                return true;

            foreach (Structs.InvoiceLayoutInfo layout in SdlCache.InvoiceLayout.InvoiceLayouts)
            {
                // A layout naming the product itself keeps it apart.
                if (productID == layout.mProductID)
                {
                    return false;
                }

                // A layout naming the product's type keeps every product of that type apart.
                if (pTypeID == layout.mProductTypeID)
                {
                    return false;
                }
            }

            // No layout names the product or its type.
            return true;
        }

        /// <summary>
        /// Builds one line from the lead row trans and the group translist. IDs, names, room,
        /// allocation and description come from trans; dates from the first row of translist, or
        /// trans when the list is empty; quantity, amount and tax are sums over translist. User,
        /// invoice and receipt become "n/a" when any row in the group differs from trans. With
        /// translist null or empty, quantity, tax, amount and unit price stay 0.
        /// </summary>
        private void packDispInfo(out SdhTransaction.sTransDispInfo info, SdhTransaction trans, List<SdhTransaction> translist, bool isPackage, decimal pLevies, decimal pLevyTaxes)
        {   
            SdhProduct tempproduct = null;
            // The product is fetched once and reused for the accommodation kind, the name and the
            // description.
            if (trans.ProductID > 0)
            {
                tempproduct = SdhProducts.GetProduct(trans.ProductID);
            }

            // A fresh line every time; nothing is carried over from the caller's TInfo.
            info = new SdhTransaction.sTransDispInfo();

            // The line keeps the caller's list itself, so transactionExist later finds these rows
            // on this line.
            info.mTransacts = translist;
            info.mCategoryID = trans.CategoryID;
            // Levy totals come from the caller, as gathered through getTotalLevies.
            info.mLevies = pLevies;
            info.mLevyTaxes = pLevyTaxes;
            if (tempproduct != null && tempproduct.ProductID > 0)
            {
                // 1 for a non-accommodation product type, 0 otherwise.
                info.mIsNonAccom = (SdlCache.IsTypeNonAccommodation(tempproduct.ProductTypeID) ? 1 : 0);
            }
            else
            {
                // Lines without a product, such as levies, payments and expenses, count as
                // non-accommodation.
                info.mIsNonAccom = 1;
            }

            SdhTransaction temp;
            if (translist != null && translist.Count > 0)
            {
                // The first row of the group gives the dates, which may differ from the lead row's
                // dates.
                temp = translist[0];
                info.mDateEffective = temp.DateEffective.Date;
                info.mDateCapture = temp.DateCreated.Date;
                info.mBankDate = temp.BankDate.Date;
                // The short form follows the current culture.
                info.mBankDateShort = temp.BankDate.ToShortDateString();
                // A fixed pattern such as "05 March 2024"-style output; month names follow the
                // current culture.
                info.mBankDateLong = temp.BankDate.ToString("dd MMMM yyyy");
            }
            else
            {
                // Fallback to the lead row when the group is empty.
                info.mDateEffective = trans.DateEffective.Date;
                info.mDateCapture = trans.DateCreated.Date;
                info.mBankDate = trans.BankDate.Date;
                info.mBankDateShort = trans.BankDate.ToShortDateString();
                info.mBankDateLong = trans.BankDate.ToString("dd MMMM yyyy");
            }


            // Text forms are built from the date-only values, so no time shows.
            info.mDateEffectiveShort = info.mDateEffective.ToShortDateString();
            info.mDateEffectiveLong = info.mDateEffective.ToString("dd MMMM yyyy");
            info.mDateCaptureShort = info.mDateCapture.ToShortDateString();
            info.mDateCaptureLong = info.mDateCapture.ToString("dd MMMM yyyy");

            if (mRes.IsConfRoom)
            {
                // Conference room reservations show "n/a" for the room.
                info.mRoom = "n/a";
            }
            else
            {
                if (trans.IsCashSale)
                {
                    // Cash sales have no room.
                    info.mRoom = "";
                }
                else
                {
                    if (mRes.GroupReservationFolio > 0)
                    {
                        // Group members show the room of the row's own reservation from
                        // mGroupDetails, or an empty string when it isn't found.
                        info.mRoom = getRoomName(mGroupDetails, trans);
                    }
                    else
                    {
                        // Other reservations show their own product's name.
                        info.mRoom = SdhProducts.GetProductName(mRes.ProductID);
                    }
                }
            }
            
            if (trans.InvoiceID > 0)
            {
                info.mInvoice = trans.InvoiceID.ToString();
            }
            else
            {
                // Lines of uninvoiced rows show "Not Invoiced" unless rows disagree below.
                info.mInvoice = "Not Invoiced";
            }

            info.mOriginalReservationID = trans.OriginalReservationID;
            
            // Conference rows show the conference ID when the laid-out reservation is that
            // conference; this is the value the ...Exist checks compare with mRes.ConfResID.
            if (trans.ConfResID > 0)
            {
                if (mRes.ReservationID == trans.ConfResID)
                    info.mReservationID = trans.ConfResID;
                else
                    info.mReservationID = trans.ReservationID;
            }
            else
            {
                info.mReservationID = trans.ReservationID;
            }

            info.mAccountID = trans.AccountID;
            info.mContactID = trans.ContactID;
            info.mTransactionID = trans.TransactionID;
            if (trans.AccountID > 0)
            {
                // Rows on an account show the account name; others the contact's display name from
                // the reservation.
                info.mAllocated = SdlAccount.GetName(trans.AccountID);
            }
            else
            {
                info.mAllocated = mRes.GetContactDisplayName(trans.ContactID);
            }

            // Zeroed here and filled below only when translist has rows.
            info.mQuantity = 0;
            info.mTax = 0;
            info.mAmount = 0;
            info.mUnitPrice = 0;

            // The lead row's user; replaced by "n/a" if the group's users differ.
            info.mUser = SdlUsers.getUserFirstLastName(trans.UserID);
            // Default receipt text when no receipt applies.
            info.mReceipt = "No Receipt";
            if (trans.PaymentTypeID > 0)
            {
                // A payment shows its receipt number only when it has one.
                if (trans.ReceiptID > 0)
                {
                    info.mReceipt = trans.ReceiptID.ToString();
                }
            }
            else if (!string.IsNullOrEmpty(trans.POSReceipt))
            {
                // Non-payment rows with a POS receipt show it with a "POS - " prefix.
                info.mReceipt = "POS - " + trans.POSReceipt;
            }

            // These IDs are what the ...Exist checks compare with later rows.
            info.mProductID = trans.ProductID;
            info.mLevyID = trans.LevyID;
            info.mPaymentTypeID = trans.PaymentTypeID;
            info.mExpenseTypeID = trans.ExpenseTypeID;
            info.mPackageID = trans.PackageID;
            info.mRateNameID = trans.RateNameID;

            if (translist != null && translist.Count > 0)
            {
                // Running sums for the group.
                short qty = 0;
                decimal am = 0;
                decimal tax = 0;
                foreach (SdhTransaction tran in translist)
                {
                    // Quantity, amount and tax are summed over every row in the group, including
                    // the lead.
                    qty += tran.Quantity;
                    am += tran.Amount;
                    tax += tran.Tax1;

                    // One differing user is enough to show "n/a".
                    if (tran.UserID != trans.UserID)
                    {
                        info.mUser = "n/a";
                    }

                    // Rows from different invoices show "n/a".
                    if (trans.InvoiceID != tran.InvoiceID)
                    {
                        info.mInvoice = "n/a";
                    }

                    // Payment lines compare receipt numbers; other lines compare POS receipts.
                    if (trans.PaymentTypeID > 0)
                    {
                        if (trans.ReceiptID != tran.ReceiptID)
                        {
                            info.mReceipt = "n/a";
                        }
                    }
                    else if (trans.POSReceipt != tran.POSReceipt)
                    {
                        info.mReceipt = "n/a";
                    }
                }
                // Tax and amount are the group sums.
                info.mTax = tax;
                info.mAmount = am;
                // A summarised POS tab counts as one item, whatever its rows' quantities.
                if (mTransView != Enums.TransactionViewConsts.Detailed && SdlCache.ActiveVenue.InvoiceSummarisePOSTrans && trans.PosTabID > 0)
                {
                    info.mQuantity = 1;
                }
                else if (isPackage)
                {
                    // Package lines count with getPackageCount rather than summing quantities.
                    info.mQuantity = getPackageCount(translist);
                }
                else
                {
                    // Everything else shows the summed quantity.
                    info.mQuantity = qty;
                }
                // Unit price is the line total over the quantity, rounded to cents. Example: 3
                // nights totalling 300.00 give 100.00. Rows whose quantities cancel out, such as a
                // charge and its reversal, keep the first row's unit price, which the "...Exist"
                // checks compare with.
                info.mUnitPrice = (info.mQuantity != 0 ? removeExtraDecimals(info.mAmount / info.mQuantity) : trans.UnitPrice);
            }

            if (trans.ProductID > 0 && tempproduct != null)
            {
                // Product lines use the product's name.
                info.mName = tempproduct.Name;
            }
            else
            {
                if (trans.LevyID > 0)
                {
                    // Without a product, the first positive ID among levy, payment type and
                    // expense type names the line.
                    info.mName = SdhLevies.GetLevyName(trans.LevyID);
                }
                else
                {
                    if (trans.PaymentTypeID > 0)
                    {
                        info.mName = SdlPaymentTypes.GetPaymentTypeName(trans.PaymentTypeID);
                    }
                    else
                    {
                        if (trans.ExpenseTypeID > 0)
                        {
                            info.mName = SdlExpenseTypes.GetExpenseTypeName(trans.ExpenseTypeID);
                        }
                        else
                        {
                            // A row with none of those IDs gets an empty name.
                            info.mName = "";
                        }
                    }
                }
            }

            // POS tab lines outside the detailed view are named after the tab.
            if (mTransView != Enums.TransactionViewConsts.Detailed && SdlCache.ActiveVenue.InvoiceSummarisePOSTrans && trans.PosTabID > 0 && !isPackage)
            {
                // Example: tab "5" gives the name "Table (5)".
                info.mName = "Table (" + SdhPosTab.GetName(trans.PosTabID) + ")";
                // getPosTerminalName returns "TerminalName - " or an empty string, so the
                // description reads "Bar - Table (5)" for terminal "Bar".
                info.mDescription = getPosTerminalName(trans.POSTerminalID) + info.mName;
            }
            else
            {
                if (isPackage)
                {
                    // The package name uses mRes.CustomRateID, which the quote constructor copies
                    // from the quote.
                    info.mName = SdhRateNames.PackageName(trans.PackageID, mRes.CustomRateID);
                    info.mDescription = info.mName;
                    // By-pax package lines in the invoice view say whom the line is for; the first
                    // non-zero count wins. Example: 2 adults gives " for 2 adults"; no adults and
                    // 1 in Child1 gives " for 1 child (" plus the venue's Child1Text and ")".
                    if (SdlCache.ActiveVenue.InvoiceSummarisePackagesByPax && mTransView == Enums.TransactionViewConsts.Invoice)
                    {
                        if (trans.Adults > 0)
                            info.mDescription += " for " + (trans.Adults == 1 ? "1 adult" : trans.Adults.ToString() + " adults");
                        else if (trans.Child1 > 0)
                            info.mDescription += " for " + (trans.Child1 == 1 ? "1 child" : trans.Child1.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child1Text + ")";
                        else if (trans.Child2 > 0)
                            info.mDescription += " for " + (trans.Child2 == 1 ? "1 child" : trans.Child2.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child2Text + ")";
                        else if (trans.Child3 > 0)
                            info.mDescription += " for " + (trans.Child3 == 1 ? "1 child" : trans.Child3.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child3Text + ")";

                        // Adds the rounded unit price, for instance " @ $95" plus any decimals,
                        // since ToString is called without a format.
                        if (SdlCache.ActiveVenue.InvoiceDetailedAccConfDesc)
                            info.mDescription += " @ " + SdlCache.ActiveVenue.CurrencySymbol + info.mUnitPrice.ToString();
                    }
                    else
                    {
                        // Other package lines in the invoice view can show quantity and unit
                        // price. Example: "Dinner package 3 @ $95.00" when the unit price is
                        // 95.00.
                        if (SdlCache.ActiveVenue.InvoiceDetailedAccConfDesc && mTransView == Enums.TransactionViewConsts.Invoice)
                        {
                            info.mDescription = info.mName + " " + info.mQuantity.ToString() + " @ " + SdlCache.ActiveVenue.CurrencySymbol + info.mUnitPrice.ToString();
                        }
                    }
                }
                else
                {
                    // Non-package lines start from the lead row's comments.
                    info.mDescription = trans.Comments;
                    if (mTransView == Enums.TransactionViewConsts.Invoice)
                    {
                        // Accommodation products: a positive product type that is not
                        // non-accommodation.
                        if (tempproduct != null && tempproduct.ProductTypeID > 0 && !SdhProducts.IsTypeNonAccommodation(tempproduct.ProductTypeID))
                        {
                            // The rate name is looked up by PackageID in SdlCache.RateNames; it
                            // stays empty when no entry matches.
                            if (SdlCache.ActiveVenue.InvoiceShowRateNameAcc && trans.PackageID > 0)
                            {
                                string pRateName = "";
                                if (trans.PackageID > 0 && SdlCache.RateNames != null)
                                {
                                    for (int i = 0; i < SdlCache.RateNames.Count; i++)
                                    {
                                        if (SdlCache.RateNames[i].RateNameID == trans.PackageID)
                                        {
                                            pRateName = SdlCache.RateNames[i].Name;
                                            break;
                                        }
                                    }
                                }

                                info.mDescription = pRateName;
                            }
                            else
                            {
                                // InvoiceDisplayAcc picks the text: 1 the product description, 2
                                // the product type description, 3 the venue's accommodation text;
                                // other values keep the comments.
                                switch (SdlCache.ActiveVenue.InvoiceDisplayAcc)
                                {
                                    case 1:
                                        if (tempproduct != null)
                                        {
                                            info.mDescription = tempproduct.Description;
                                        }
                                        break;
                                    case 2:
                                        if (tempproduct != null && tempproduct.ProductTypeID > 0)
                                        {
                                            info.mDescription = SdhProductTypes.getDescription(tempproduct.ProductTypeID);
                                        }
                                        break;
                                    case 3:
                                        // With the text "Accommodation" and a conference product
                                        // type, "Venue Hire" is shown instead.
                                        if (SdlCache.ActiveVenue.InvoiceDescAcc == "Accommodation" && tempproduct != null && tempproduct.ProductTypeID > 0 && SdhProducts.IsTypeConference(tempproduct.ProductTypeID))
                                        {
                                            info.mDescription = "Venue Hire";
                                        }
                                        else
                                        {
                                            info.mDescription = SdlCache.ActiveVenue.InvoiceDescAcc;
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                // Pax and night text is added only with detailed descriptions on
                                // and InvoiceSummariseAcc other than 3.
                                if (SdlCache.ActiveVenue.InvoiceSummariseAcc != 3 && SdlCache.ActiveVenue.InvoiceDetailedAccConfDesc)
                                {
                                    setCustomText(ref info, trans);
                                }
                            }
                        }
                        else
                        {
                            // Non-accommodation lines and lines without a product may show the
                            // rate name the same way.
                            if (SdlCache.ActiveVenue.InvoiceShowRateNameNonAcc && trans.PackageID > 0)
                            {
                                string pRateName = "";
                                if (trans.PackageID > 0 && SdlCache.RateNames != null)
                                {
                                    for (int i = 0; i < SdlCache.RateNames.Count; i++)
                                    {
                                        if (SdlCache.RateNames[i].RateNameID == trans.PackageID)
                                        {
                                            pRateName = SdlCache.RateNames[i].Name;
                                            break;
                                        }
                                    }
                                }

                                info.mDescription = pRateName;
                            }
                            else
                            {
                                // Product and levy lines take their text from the settings below.
                                if ((trans.ProductID > 0 || trans.LevyID > 0))
                                {
                                    // Grouped levy lines show the levy name with the venue's
                                    // accommodation text, or its non-accommodation text when the
                                    // row that raised the levy has a non-accommodation product.
                                    if (info.mTransacts.Count > 1 && trans.LevyID > 0)
                                    {
                                        info.mDescription = info.mName + " (" + SdlCache.ActiveVenue.InvoiceDescAcc + ")";

                                        // GetProductID looks up the source transaction's product.
                                        int lastransid = SdhTransaction.GetProductID(trans.LevySource_TransactionID);
                                        if (lastransid > 0 && SdhProducts.IsNonAccommodation(lastransid))
                                        {
                                            info.mDescription = info.mName + " (" + SdlCache.ActiveVenue.InvoiceDescNonAcc + ")";
                                        }
                                    }
                                    else
                                    {
                                        // InvoiceDisplayNonAcc picks the text: 1 product
                                        // description, 2 product type description, 3 the venue's
                                        // non-accommodation text.
                                        switch (SdlCache.ActiveVenue.InvoiceDisplayNonAcc)
                                        {
                                            case 1:
                                                if (tempproduct != null)
                                                {
                                                    info.mDescription = tempproduct.Description;
                                                }
                                                break;
                                            case 2:
                                                if (tempproduct != null && tempproduct.ProductTypeID > 0)
                                                {
                                                    info.mDescription = SdhProductTypes.getDescription(tempproduct.ProductTypeID);
                                                }
                                                break;
                                            case 3:
                                                {
                                                    // Case 3 replaces both name and description, and
                                                    // only on product lines.
                                                    if (trans.ProductID > 0)
                                                    {
                                                        info.mName = SdlCache.ActiveVenue.InvoiceDescNonAcc;
                                                        info.mDescription = SdlCache.ActiveVenue.InvoiceDescNonAcc;
                                                    }
                                                    break;
                                                }
                                            default:
                                                break;
                                        }
                                    }
                                }
                                else if (trans.PaymentTypeID > 0 || trans.ExpenseTypeID > 0)
                                {
                                    // Payment and expense lines follow InvoiceDisplayPayExp.
                                    switch (SdlCache.ActiveVenue.InvoiceDisplayPayExp)
                                    {
                                        case 0:
                                            {
                                                // Case 0 shows the payment type description only on
                                                // grouped payment lines.
                                                if (trans.PaymentTypeID > 0 && info.mTransacts.Count > 1 )
                                                {
                                                    info.mDescription = SdlPaymentTypes.GetPaymentTypeDescription(trans.PaymentTypeID);
                                                }
                                                break;
                                            }
                                        case 1:
                                            {
                                                // Case 1 shows the payment or expense type
                                                // description on every such line.
                                                if (trans.PaymentTypeID > 0)
                                                {
                                                    info.mDescription = SdlPaymentTypes.GetPaymentTypeDescription(trans.PaymentTypeID);
                                                }
                                                else if (trans.ExpenseTypeID > 0)
                                                {
                                                    info.mDescription = SdlExpenseTypes.GetExpenseTypeDescription(trans.ExpenseTypeID);
                                                }
                                                break;
                                            }
                                        default:
                                            break;
                                    }
                                }
                            }


                            // Under newLevyDisplay product lines show quantity and a unit price
                            // that includes levies.
                            if (newLevyDisplay() && info.mProductID > 0)
                            {
                                // Example: quantity 2, amount 200.00 and levies 20.00 append " 2 @
                                // $110.00"; quantity 0 prints 0.00.
                                info.mDescription += " " + info.mQuantity.ToString() + " @ " + SdlCache.ActiveVenue.CurrencySymbol + (info.mQuantity != 0 ? (info.mAmount + info.mLevies) / info.mQuantity : 0).ToString("0.00");
                            }
                        }
                    }
                    else if (mTransView == Enums.TransactionViewConsts.Detailed)
                    {
                        // The detailed view appends guest counts; the first non-zero count wins.
                        if (trans.Adults > 0)
                            info.mDescription += " for " + (trans.Adults == 1 ? "1 adult" : trans.Adults.ToString() + " adults");
                        else if (trans.Child1 > 0)
                            info.mDescription += " for " + (trans.Child1 == 1 ? "1 child" : trans.Child1.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child1Text + ")";
                        else if (trans.Child2 > 0)
                            info.mDescription += " for " + (trans.Child2 == 1 ? "1 child" : trans.Child2.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child2Text + ")";
                        else if (trans.Child3 > 0)
                            info.mDescription += " for " + (trans.Child3 == 1 ? "1 child" : trans.Child3.ToString() + " children") + " (" + SdlCache.ActiveVenue.Child3Text + ")";
                    }
                }
            }
        }

        /// <summary>
        /// Rounds to cents with midpoints away from zero. Example: 2.345 gives 2.35, -2.345 gives
        /// -2.35, 2.344 gives 2.34.
        /// </summary>
        private decimal removeExtraDecimals(decimal pAmount)
        {
            return Math.Round(pAmount, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Appends pax, day or night count and price to an accommodation line's description. Adds
        /// nothing when no positive pax total was found and the -2 marker is not set.
        /// </summary>
        private void setCustomText(ref SdhTransaction.sTransDispInfo info, SdhTransaction trans)
        {
            // Days default to 1 and stay 1 for summarise settings 0 and 1.
            int lTotDays = 1;
            int lTotPax = 0;
            // Any adult row switches the wording from children to adults.
            bool isAdult = false;

            // With settings 0 and 1, pax are summed across every row. Example: three rows with 2
            // adults each give " for 6 adults for 1 night".
            if (SdlCache.ActiveVenue.InvoiceSummariseAcc == 0 || SdlCache.ActiveVenue.InvoiceSummariseAcc == 1)
            {
                foreach (SdhTransaction tran in info.mTransacts)
                {
                    if (tran.Adults != 0)
                    {
                        isAdult = true;
                        lTotPax += tran.Adults;
                    }
                    
                    lTotPax += tran.Child1;
                    lTotPax += tran.Child2;
                    lTotPax += tran.Child3;
                }
            }
            else
            {
                // Other settings count pax once per product and days per row.
                short pAdult = 0, pChild1 = 0, pChild2 = 0, pChild3 = 0;
                int pAdultDays = 0, pChild1Days = 0, pChild2Days = 0, pChild3Days = 0;
                // Products already counted; shared by all four guest categories.
                List<int> prodIDs = new List<int>();
                
                foreach (SdhTransaction tran in info.mTransacts)
                {
                    if (tran.Adults != 0)
                    {
                        isAdult = true;

                        // A product's pax are taken from the first row and category that meets it;
                        // later rows of that product only add days.
                        if (!prodIDs.Contains(tran.ProductID))
                        {
                            prodIDs.Add(tran.ProductID);
                            pAdult+= tran.Adults;
                        }

                        // Every adult row counts as a day, whether or not its pax were counted.
                        pAdultDays++;
                    }
                    if (tran.Child1 != 0)
                    {
                        if (!prodIDs.Contains(tran.ProductID))
                        {
                            prodIDs.Add(tran.ProductID);
                            pChild1 += tran.Child1;
                        }

                        pChild1Days++;
                    }
                    if (tran.Child2 != 0)
                    {
                        if (!prodIDs.Contains(tran.ProductID))
                        {
                            prodIDs.Add(tran.ProductID);
                            pChild2+= tran.Child2;
                        }

                        pChild2Days++;
                    }
                    if (tran.Child3 != 0)
                    {
                        if (!prodIDs.Contains(tran.ProductID))
                        {
                            prodIDs.Add(tran.ProductID);
                            pChild3+= tran.Child3;
                        }

                        pChild3Days++;
                    }
                }

                // Example: three rows of product 7 with 2 adults each give pAdult 2 and pAdultDays
                // 3, so the text reads " for 2 adults for 3 nights".
                if (pAdultDays > 0)
                {
                    if (pAdult > 0)
                    {
                        lTotPax+=pAdult;
                    }
                    else if (pAdult < 0)
                    {
                        // A negative adult total sets -2, which prints days and price without pax.
                        lTotPax = -2;
                    }

                    // Days are rows divided by distinct products, in integer division; later
                    // categories overwrite this value.
                    lTotDays = pAdultDays / prodIDs.Count;
                }

                if (pChild1Days > 0)
                {
                    if (pChild1 > 0)
                    {
                        lTotPax+=pChild1;
                    }

                    // Child categories follow the same rule and, when present, replace the day
                    // count set before them.
                    lTotDays = pChild1Days / prodIDs.Count;
                }
                if (pChild2Days > 0)
                {
                    if (pChild2 > 0)
                    {
                        lTotPax+=pChild2;
                    }

                    lTotDays = pChild2Days / prodIDs.Count;
                }
                if (pChild3Days > 0)
                {
                    if (pChild3 > 0)
                    {
                        lTotPax+=pChild3;
                    }

                    lTotDays = pChild3Days / prodIDs.Count;
                }
            }

            // A day count of zero or less from the divisions becomes 1.
            if (lTotDays <= 0)
                lTotDays = 1;
            
            // Text is added only with positive pax or the -2 marker.
            if (lTotPax == -2 || (lTotPax > 0))
            {
                // Conference products speak of pax and days.
                if (SdhProducts.IsConference(trans.ProductID))
                {
                    if (lTotPax > 0)
                        info.mDescription += " for " + (lTotPax <= 1 ? "1 pax" : lTotPax.ToString() + " pax");

                    info.mDescription += " for " + (lTotDays <= 1 ? "1 day" : lTotDays.ToString() + " days");
                    info.mDescription += " @ " + SdlCache.ActiveVenue.CurrencySymbol;

                    if (newLevyDisplay())
                    {
                        // Under newLevyDisplay the price includes levies per unit, as in
                        // packDispInfo.
                        info.mDescription += (info.mQuantity != 0 ? (info.mAmount + info.mLevies) / info.mQuantity : 0).ToString("0.00");
                    }
                    else
                    {
                        // Otherwise the line's rounded unit price is shown with two decimals.
                        info.mDescription += info.mUnitPrice.ToString("0.00");
                    }
                }
                else
                {
                    if (lTotPax > 0)
                    {
                        // Settings 4 and 3 say "guests"; others say adults or children.
                        if (SdlCache.ActiveVenue.InvoiceSummariseAcc == 4 || SdlCache.ActiveVenue.InvoiceSummariseAcc == 3)
                        {
                            info.mDescription += " for " + (lTotPax <= 1 ? "1 guest" : lTotPax.ToString() + " guests");
                        }
                        else if (isAdult)
                        {
                            info.mDescription += " for " + (lTotPax <= 1 ? "1 adult" : lTotPax.ToString() + " adults");
                        }
                        else
                        {
                            info.mDescription += " for " + (lTotPax <= 1 ? "1 child" : lTotPax.ToString() + " children");
                        }
                    }

                    // Non-conference products speak of nights.
                    info.mDescription += " for " + (lTotDays <= 1 ? "1 night" : lTotDays.ToString() + " nights");
                    info.mDescription += " @ " + SdlCache.ActiveVenue.CurrencySymbol;

                    if (newLevyDisplay())
                    {
                        // Levy-inclusive price per unit, two decimals.
                        info.mDescription += (info.mQuantity != 0 ? (info.mAmount + info.mLevies) / info.mQuantity : 0).ToString("0.00");
                    }
                    else
                    {
                        // Otherwise the line's unit price with two decimals.
                        info.mDescription += info.mUnitPrice.ToString("0.00");
                    }
                }  
            }
            
        }

        /// <summary>
        /// Package quantity: the summed quantity of rows with an accommodation product. When that
        /// is zero, the largest number of rows sharing one ProductID value. Example: no room rows,
        /// two breakfast rows and three dinner rows give 3.
        /// </summary>
        private short getPackageCount(List<SdhTransaction> translist)
        {
            short Qty = 0;
            if (translist != null && translist.Count > 0)
            {
                foreach (SdhTransaction tran in translist)
                {
                    // Only accommodation product rows add to the first count.
                    if (tran.ProductID > 0 && !SdhProducts.IsNonAccommodation(tran.ProductID))
                    {
                        Qty += tran.Quantity;
                    }
                }

                // Fallback when no accommodation quantity was found.
                if (Qty == 0)
                {
                    short Count = 0;
                    foreach (SdhTransaction tran in translist)
                    {
                        // Reset for each candidate row; the inner loop counts rows with its
                        // product ID, including rows whose ID is zero.
                        Count = 0; 
                        foreach (SdhTransaction ttran in translist)
                        {
                            if (tran.ProductID == ttran.ProductID)
                            {
                                Count++;
                            }
                        }

                        // Keeps the highest count seen.
                        if (Count > Qty)
                        {
                            Qty = Count;
                        }
                    }
                }
            }
            // Zero for a null or empty list.
            return Qty;
        }

        /// <summary>
        /// Returns the room product name for the member reservation that owns tran, or an empty
        /// string when the list is null or no member matches.
        /// </summary>
        private string getRoomName(Structs.groupDetails[] groupList, SdhTransaction tran)
        {
            if (groupList != null)
            {
                for (int i = 0; i < groupList.Length; i++)
                {
                    // The first member with the row's reservation ID decides.
                    if (tran.ReservationID == groupList[i].mResID)
                    {
                        return SdhProducts.GetProductName(groupList[i].mProductID);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the active reservations of group pGroupResID into mGroupDetails. Does nothing for
        /// a non-positive ID; otherwise the field is reset first, so a second call replaces rather
        /// than extends the list. Errors close the connection and are rethrown wrapped.
        /// </summary>
        private void loadGroup(int pGroupResID)
        {
            if (pGroupResID <= 0)
            {
                return;
            }

            SqlConnection MyConnection;
            SqlDataReader myReader;
            SqlCommand MyCommand;

            int iCount = 0;
            // Reset before reading; stays null when no member rows come back.
            mGroupDetails = null;

            MyConnection = Utils.newConnection();

            try
            {
                // The group ID is an int, written into the SQL text as digits.
                MyCommand = new SqlCommand("SELECT ReservationID, ProductID FROM SdReservations WHERE Group_ReservationID=" + pGroupResID.ToString() + " AND SdReservations.IsActive=" + Utils.SQLBoolean(true), MyConnection);

                MyConnection.Open();
                myReader = MyCommand.ExecuteReader();

                // One record per active member reservation.
                while (myReader.Read())
                {
                    // Fields start at -1 before the reader fills them.
                    Structs.groupDetails newRecord = initGroupDetails();
                    // Utils.SQLGetId reads the ID columns by position: 0 is ReservationID, 1 is
                    // ProductID, as in the SELECT.
                    newRecord.mResID = Utils.SQLGetId(myReader, 0);
                    newRecord.mProductID = Utils.SQLGetId(myReader, 1);

                    // Each record grows the member array by one.
                    addGroupDetailsToStruct(newRecord);
                    iCount = iCount + 1;
                }
                myReader.Close();
                MyConnection.Close();
            }
            catch (Exception e1)
            {
                // The connection is closed before the wrapped exception is thrown.
                MyConnection.Close();
                throw new Exception(e1.Message, e1);
            }
        }

        /// <summary>
        /// Returns a groupDetails with both IDs set to -1, marking them unset.
        /// </summary>
        private Structs.groupDetails initGroupDetails()
        {
            Structs.groupDetails temp;
            temp.mResID = -1;
            temp.mProductID = -1;
            return temp;
        }

        /// <summary>
        /// Appends record to mGroupDetails by building a copy one element longer; a group of n
        /// members costs about n squared over two element copies.
        /// </summary>
        private void addGroupDetailsToStruct(Structs.groupDetails record)
        {
            if (mGroupDetails == null)
            {
                // First record: a one-element array.
                mGroupDetails = new Structs.groupDetails[1];
                mGroupDetails[0] = record;
                return;
            }

            Structs.groupDetails[] newStruct;
            newStruct = new Structs.groupDetails[mGroupDetails.Length + 1];
            for (int i = 0; i < mGroupDetails.Length; i++)
            {
                newStruct[i] = mGroupDetails[i];
            }
            // The new record takes the last slot.
            newStruct[mGroupDetails.Length] = record;

            // The longer copy replaces the old array.
            mGroupDetails = newStruct;
        }

        /// <summary>
        /// Looks up a POS terminal's name by number with a parameterised query and returns it
        /// followed by " - " so it can prefix a tab name. Returns an empty string for a null or
        /// empty number, or when no row has a name.
        /// </summary>
        private string getPosTerminalName(string pPOSTerminalID)
        {
            if (string.IsNullOrEmpty(pPOSTerminalID))
            {
                return "";
            }

            string pName = "";
            SqlConnection cn = Utils.newConnection();

            try
            {
                SqlCommand cmd = new SqlCommand("SELECT TerminalName FROM SdPosTerminals WHERE TerminalNo=@TerminalNo", cn);
                cmd.Parameters.AddWithValue("@TerminalNo", pPOSTerminalID);
                cn.Open();

                SqlDataReader myReader = cmd.ExecuteReader();
                // If several rows come back, the last non-null name wins.
                while (myReader.Read())
                {
                    if (!myReader.IsDBNull(0))
                    {
                        pName = myReader.GetString(0) + " - ";
                    }
                }
                myReader.Close();
                cn.Close();
            }
            catch (Exception pException)
            {
                // The connection is closed before the wrapped exception is thrown.
                cn.Close();
                throw new Exception(pException.Message, pException);
            }
            return pName;
        }
        #endregion
    }
}
