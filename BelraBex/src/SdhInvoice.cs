/*
 * Holds one SdInvoices row together with the transactions linked to it through
 * SxInvoiceTransaction rows, and offers static queries and actions over invoices, their links and
 * their allocations. An instance is filled by Initialise or Load and collects transactions through
 * the AddTransaction(s) methods. SaveInvoice then checks those transactions and inserts or updates
 * the invoice row. For a new invoice only, it also writes one link row per accepted transaction
 * and may start a background fiscal (ESD) print. Link rows with IsAllocated false are read back as
 * the invoice's own lines, and rows with IsAllocated true are read back as allocations;
 * IsCancelled on a link drops it from most queries. Voiding, crediting and allocation-reversal
 * steps run as separate commands, so a failure partway leaves earlier steps committed; only
 * MoveInvoice wraps its updates in a database transaction.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System;
using System.Data;
using System.IO;
using System.Diagnostics;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Instance state mirrors one invoice row. ID fields use -1, as set by Initialise, or any value
    /// at or below zero to mean no link, and the methods test for a positive value before using an
    /// ID. Static members work only from their arguments, SdlCache and the database.
    /// </summary>
    public class SdhInvoice
    {
        /// <summary>
        /// Filled only by GetInvoiceList with the active venue's non-cancelled invoices; it is
        /// separate from this invoice's own transactions and stays null until that method runs.
        /// </summary>
        private List<Structs.InvoiceList> mInvoiceList;
        /// <summary>
        /// Zero or below means the row has not been inserted: SaveInvoice then takes a new ID from
        /// the SdInvoices sequence and inserts, while a positive value makes it update that row.
        /// Load sets it to 0 before reading, so it stays 0 when no row matches.
        /// </summary>
        private int mInvoiceID;
        private int mReservationID;
        private int mContactID;
        private int mAccountID;
        private int mConfResID;
        private int mUserID;
        private int mVenueID;
        private string mComments;
        /// <summary>
        /// Defaults to the current time. For a new reservation invoice, SaveInvoice replaces it
        /// with a date clamped against the reservation's departure date and today.
        /// </summary>
        private DateTime mIssueDate;
        private DateTime mDateCreated;
        private bool mIsCancelled;
        /// <summary>
        /// Has no property. Load reads it, using the current time when the column is NULL, and
        /// SaveInvoice and UpdateInvoice write it back.
        /// </summary>
        private DateTime mCancelDate;
        private string mCancelReason;
        private int mCancelByUserID;
        private bool mUseGroupPax;
        private bool mESDPrinted;

        /// <summary>
        /// Invoice lines held in memory. It is null until loaded or added to, and SaveInvoice
        /// refuses a null or empty list. After a new invoice is saved, saveSXTableInfo replaces it
        /// with only the transactions whose link row was inserted.
        /// </summary>
        private List<SdhTransaction> mTransactions;
        /// <summary>
        /// Loaded by getCreditNotes only after getTransactions succeeds; it stays null rather than
        /// empty when the invoice has no credit notes.
        /// </summary>
        private List<SdhCreditNote> mCreditNotes;

        private List<int> mTransIDs;

        #region Properties

        public bool UseGroupPax
        {
            get { return mUseGroupPax; }
            set { mUseGroupPax = value; }
        }

        public bool ESDPrinted
        {
            get { return mESDPrinted; }
            set { mESDPrinted = value; }
        }

        public List<int> TransIDs
        {
            get { return mTransIDs; }
            set { mTransIDs = value; }
        }

        /// <summary>
        /// Exposes the list filled by GetInvoiceList; reading it before that call returns null.
        /// </summary>
        public List<Structs.InvoiceList> Invoices
        {
            get { return mInvoiceList; }
            set { mInvoiceList = value; }
        }

        public int InvoiceID 
	    {
            get { return mInvoiceID; }
            set { mInvoiceID = value; }
        }

        public int ReservationID
	    {
            get { return mReservationID; }
            set { mReservationID = value; }
        }

        public int ContactID
	    {
            get { return mContactID; }
            set { mContactID = value; }
        }

        public int AccountID
	    {
            get { return mAccountID; }
            set { mAccountID = value; }
        }

        public int ConfResID
	    {
            get { return mConfResID; }
            set { mConfResID = value; }
        }

        public int UserID
	    {
            get { return mUserID; }
            set { mUserID = value; }
        }

        public int VenueID
	    {
            get { return mVenueID; }
            set { mVenueID = value; }
        }

        public string Comments
	    {
            get { return mComments; }
            set { mComments = value; }
        }

        public DateTime IssueDate
	    {
            get { return mIssueDate; }
            set { mIssueDate = value; }
        }

        public DateTime DateCreated
	    {
            get { return mDateCreated; }
            set { mDateCreated = value; }
        }

        public bool IsCancelled
	    {
            get { return mIsCancelled; }
            set { mIsCancelled = value; }
        }

        /// <summary>
        /// Setting replaces the list reference. AddTransactions later appends to that same list
        /// object, so a list passed in here is changed by later adds.
        /// </summary>
        public List<SdhTransaction> Transactions
	    {
            get { return mTransactions; }
            set { mTransactions = value; }
        }

        public List<SdhCreditNote> CreditNotes
	    {
            get { return mCreditNotes; }
            set { mCreditNotes = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Starts an unsaved invoice through Initialise, so an active venue must already be set in
        /// SdlCache.
        /// </summary>
        public SdhInvoice()
        {
            Initialise();
        }

        /// <summary>
        /// A positive ID goes to Load, which does not call Initialise first. If no row matches, the
        /// non-ID fields keep their CLR defaults (0, null, DateTime.MinValue) instead of the -1
        /// defaults; a zero or negative ID gives a blank invoice.
        /// </summary>
        public SdhInvoice(int pInvoiceID)
        {
            if (pInvoiceID > 0)
                Load(pInvoiceID);
            else
                Initialise();
        }

        #endregion

        #region Initialise
        /// <summary>
        /// Resets the invoice to the unsaved state, with every ID at -1 and all dates at the
        /// current time. mTransactions becomes null, so SaveInvoice rejects the invoice until
        /// transactions are added. mCreditNotes, mInvoiceList and mTransIDs keep whatever they
        /// already held.
        /// </summary>
        public void Initialise()
        {
            mInvoiceID = -1;
            mReservationID = -1;
            mContactID = -1;
            mAccountID = -1;
            mConfResID = -1;
            mUserID = -1;
            // Reads SdlCache.ActiveVenue, so a venue must be active whenever a blank invoice is
            // created.
            mVenueID = SdlCache.ActiveVenue.VenueID;
            mComments = "";
            mIssueDate = DateTime.Now;
            mDateCreated = DateTime.Now;
            mIsCancelled = false;
            mCancelDate = DateTime.Now;
            mCancelReason = "";
            mCancelByUserID = -1;
            mTransactions = null;
            mUseGroupPax = true;
            ESDPrinted = false;
        }
        #endregion

        #region Load

        /// <summary>
        /// Reads one SdInvoices row into this instance, then its transactions and credit notes.
        /// Returns false for a non-positive ID or when no row matches. Any database error closes
        /// the connection and is rethrown wrapped. Credit notes are loaded only when
        /// getTransactions returns true, which it does for every mInvoiceID other than 0.
        /// </summary>
        public bool Load(int pInvID)
        {
            bool blnResult = false;
            SqlDataReader SQLReader;
            var conn = Utils.newConnection();
            if (pInvID <= 0)
                return false;

            // Cleared before the query so that a missing row leaves 0 here. getTransactions below
            // treats 0 as no invoice and sets mTransactions to null.
            mInvoiceID = 0;

            try
            {
                // get the data
                string SQLString =
                      "SELECT TOP 1 InvoiceID,ReservationID,ContactID,AccountID,Conf_ReservationID,UserID,VenueID," +
                            "Comments,IssueDate,DateCreated,IsCancelled,CancelDate,CancelReason,Cancel_UserID,UseGroupPax,ESD_Printed " +
                      "FROM SdInvoices " +
                      "WHERE InvoiceID=" + pInvID.ToString();

                conn.Open();

                SqlCommand objCommand = new SqlCommand(SQLString, conn);
                SQLReader = objCommand.ExecuteReader();

                if (SQLReader.Read())
                {
                    blnResult = true;

                    // Columns are read by ordinal, so this order must match the SELECT list above;
                    // LoadInvoice1 relies on the same order.
                    mInvoiceID = Utils.SQLGetId(SQLReader, 0);                    
                    mReservationID = Utils.SQLGetId(SQLReader, 1);
                    mContactID = Utils.SQLGetId(SQLReader, 2);
                    mAccountID = Utils.SQLGetId(SQLReader, 3);
                    mConfResID = Utils.SQLGetId(SQLReader, 4);
                    mUserID = Utils.SQLGetId(SQLReader, 5);
                    mVenueID = Utils.SQLGetId(SQLReader, 6);
                    mComments = SQLReader.IsDBNull(7) ? "" : SQLReader.GetString(7).Trim();
                    // IssueDate, DateCreated, IsCancelled, UseGroupPax and ESD_Printed are read
                    // without a NULL test, so a NULL in any of them throws and surfaces as the
                    // wrapped load exception.
                    mIssueDate = SQLReader.GetDateTime(8);
                    mDateCreated = SQLReader.GetDateTime(9);
                    mIsCancelled = SQLReader.GetBoolean(10);
                    // A NULL cancel date becomes the current time, the same default that
                    // Initialise uses.
                    mCancelDate = SQLReader.IsDBNull(11) ? DateTime.Now : SQLReader.GetDateTime(11);
                    mCancelReason = Utils.SQLGetString(SQLReader, 12);
                    mCancelByUserID = Utils.SQLGetId(SQLReader, 13);
                    mUseGroupPax = SQLReader.GetBoolean(14);
                    mESDPrinted = SQLReader.GetBoolean(15);
                }
                // The reader and connection are closed before the transaction and credit-note
                // loads run.
                SQLReader.Close();
                conn.Close();

                if (getTransactions(mInvoiceID))
                    getCreditNotes(mInvoiceID);
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load the invoices", ex);
            }

            return blnResult;
        }

        /// <summary>
        /// Reads the same columns as Load into a fresh SdhInvoice and returns it. Of this
        /// instance's header fields, only mInvoiceID changes, and it is set to 0. The transaction
        /// and credit-note loads run on this instance, so they fill this object's own lists; the
        /// returned invoice then gets that same list object as its Transactions and no credit
        /// notes. When no row matches, the returned invoice keeps its Initialise defaults with
        /// InvoiceID -1.
        /// </summary>
        public SdhInvoice LoadInvoice1(int pInvID)
        {
            SdhInvoice pinvoice = new SdhInvoice();
            SqlDataReader SQLReader;
            var conn = Utils.newConnection();

            mInvoiceID = 0;

            try
            {
                // get the data
                string SQLString =
                      "SELECT TOP 1 InvoiceID,ReservationID,ContactID,AccountID,Conf_ReservationID,UserID,VenueID," +
                            "Comments,IssueDate,DateCreated,IsCancelled,CancelDate,CancelReason,Cancel_UserID,UseGroupPax,ESD_Printed " +
                      "FROM SdInvoices " +
                      "WHERE InvoiceID=" + pInvID.ToString();

                conn.Open();

                SqlCommand objCommand = new SqlCommand(SQLString, conn);
                SQLReader = objCommand.ExecuteReader();

                if (SQLReader.Read())
                {
                    pinvoice.InvoiceID = Utils.SQLGetId(SQLReader, 0);
                    pinvoice.ReservationID = Utils.SQLGetId(SQLReader, 1);
                    pinvoice.ContactID = Utils.SQLGetId(SQLReader, 2);
                    pinvoice.AccountID = Utils.SQLGetId(SQLReader, 3);
                    pinvoice.ConfResID = Utils.SQLGetId(SQLReader, 4);
                    pinvoice.UserID = Utils.SQLGetId(SQLReader, 5);
                    pinvoice.VenueID = Utils.SQLGetId(SQLReader, 6);
                    pinvoice.Comments = SQLReader.IsDBNull(7) ? "" : SQLReader.GetString(7).Trim();
                    pinvoice.IssueDate = SQLReader.GetDateTime(8);
                    pinvoice.DateCreated = SQLReader.GetDateTime(9);
                    pinvoice.IsCancelled = SQLReader.GetBoolean(10);
                    pinvoice.mCancelDate = SQLReader.IsDBNull(11) ? DateTime.Now : SQLReader.GetDateTime(11);
                    pinvoice.mCancelReason = Utils.SQLGetString(SQLReader, 12);
                    pinvoice.mCancelByUserID = Utils.SQLGetId(SQLReader, 13);
                    pinvoice.UseGroupPax = SQLReader.GetBoolean(14);
                    pinvoice.ESDPrinted = SQLReader.GetBoolean(15);
                }
                SQLReader.Close();
                conn.Close();

                // getTransactions and getCreditNotes write this instance's mTransactions and
                // mCreditNotes, not those of pinvoice.
                if (getTransactions(pinvoice.InvoiceID))
                    getCreditNotes(pinvoice.InvoiceID);
                pinvoice.Transactions = Transactions;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load the invoices", ex);
            }

            return pinvoice;
        }
        #endregion

        #region SaveInvoice
        /// <summary>
        /// Uses the invoice's current issue date as the requested date, which the clamping in the
        /// main overload may still change for a new reservation invoice.
        /// </summary>
        public bool SaveInvoice(int pActiveUserID, out string pMessage)
        {
            return SaveInvoice(pActiveUserID, mIssueDate, out pMessage);
        }

        /// <summary>
        /// Checks the held transactions, then inserts the SdInvoices row when mInvoiceID is 0 or
        /// below and updates it otherwise. A failed check returns false with a user message in
        /// pMessage and changes nothing; database errors are rethrown wrapped. Only a new invoice
        /// logs activity, may start the ESD print thread and gets its link rows written. An update
        /// rewrites the header row only, so changing mTransactions on a saved invoice leaves its
        /// links as they were.
        /// </summary>
        public bool SaveInvoice(int pActiveUserID, DateTime pInsertDate, out string pMessage)
        {
            bool blnResult = false;
            int originalInvoiceID;
            string strSQL;
            var conn = Utils.newConnection();
            pMessage = "";

            // A reservation invoice must name a contact or an account to bill. Invoices without a
            // reservation skip this check.
            if (mReservationID > 0 && mContactID <= 0 && mAccountID <= 0)
            {
                pMessage = "No account exist!";
                return false;
            }

            if (mTransactions == null)
            {
                pMessage = "No transactions exist!";
                return false;
            }

            if (mTransactions.Count == 0)
            {
                pMessage = "No transactions exist!";
                return false;
            }

            // The list is known to be non-empty here, so All is true only when every transaction
            // is a payment. Two cash payments fail this check, while one payment plus one room
            // charge passes.
            if (mTransactions.All(T => T.PaymentTypeID > 0))
            {
                pMessage = "Payments (Receipts) may not be invoiced on their own. At least one sale or expense transaction must be present !";
                return false;
            }

            // A single credit-note sale or write-off rejects the whole save. saveSXTableInfo also
            // skips both types, so neither can become an invoice line through this class.
            foreach (SdhTransaction lTrans in mTransactions)
            {
                if (lTrans.ExpenseTypeID > 0)
                {
                    if (lTrans.ExpenseTypeID == (int)Enums.ExpenseType.CreditNoteSales)
                    {
                        pMessage = "Credit Note Sales may not be invoiced !";
                        return false;
                    }
                    if (lTrans.ExpenseTypeID == (int)Enums.ExpenseType.WriteOffs)
                    {
                        pMessage = "Write off may not be invoiced.\n\nPlease allocate the write off to an invoice !";
                        return false;
                    }
                }
            }

           
            // The saving user replaces any loaded UserID on both the insert and the update path.
            mUserID = pActiveUserID;           

            try
            {
                // Kept so the post-save steps can tell a fresh insert from an update after
                // mInvoiceID has been assigned below.
                originalInvoiceID = mInvoiceID;

                if (mInvoiceID <= 0)
                {
                    // For a reservation invoice, the requested date is clamped in three steps:
                    // first to no later than departure, then to no earlier than today, and finally
                    // to the departure date whenever departure is after the current moment. The
                    // net result is the later of today and the departure date, at midnight,
                    // whatever was requested. For example, with departure three days ahead any
                    // request gives the departure date; with departure two days ago, or today, any
                    // request gives today.
                    if (mReservationID > 0)
                    {
                        var reservationDepartureDate = SdhReservation.GetDepartureDate(mReservationID);
                        if (pInsertDate.Date > reservationDepartureDate.Date)
                        {
                            pInsertDate = reservationDepartureDate.Date;
                        }
                        if (pInsertDate.Date < DateTime.Today.Date)
                        {
                            pInsertDate = DateTime.Today.Date;
                        }
                        if (reservationDepartureDate.Date > DateTime.Now)
                        {
                            pInsertDate = reservationDepartureDate.Date;
                        }
                    }
                    // setup the new record
                    mIssueDate = pInsertDate;
                    // DateCreated is stamped only for new invoices; the update path writes back
                    // whatever value the instance holds. The next line draws the ID from the
                    // SdInvoices sequence, and that ID is supplied explicitly in the INSERT so the
                    // link rows and activity entries can use it.
                    mDateCreated = DateTime.Now;
                    // get the next id
                    mInvoiceID = SdlSequence.GetNextValue("SdInvoices");

                    // prepare the query
                    strSQL = "INSERT INTO SdInvoices (InvoiceID,ReservationID,ContactID,AccountID,Conf_ReservationID,UserID,"+
                        "VenueID,Comments,IssueDate,DateCreated,IsCancelled,CancelDate,CancelReason,Cancel_UserID,UseGroupPax,ESD_Printed) VALUES ("+
                        Utils.SQLSetIdStr(mInvoiceID) + "," +
                        Utils.SQLSetIdStr(mReservationID) + "," +
                        Utils.SQLSetIdStr(mContactID) + "," +
                        Utils.SQLSetIdStr(mAccountID) + "," +
                        Utils.SQLSetIdStr(mConfResID) + "," +
                        Utils.SQLSetIdStr(mUserID) + "," +
                        Utils.SQLSetIdStr(mVenueID) + "," +
                        Utils.SQLString(mComments, true) + ",@IssueDate,@DateCreated," +
                        Utils.SQLBoolean(mIsCancelled) + ",@CancelDate," +
                        Utils.SQLString(mCancelReason, true) + "," +
                        Utils.SQLSetIdStr(mCancelByUserID) + "," +
                        Utils.SQLBoolean(mUseGroupPax) + "," +
                        Utils.SQLBoolean(mESDPrinted) + ")";
                }
                else
                {
                    // The update rewrites every column, DateCreated included, from the fields as
                    // they stand. An instance whose fields were not first loaded from the row will
                    // therefore overwrite the stored values.
                    strSQL =
                        "UPDATE SdInvoices SET " +
                            "InvoiceID=" + Utils.SQLSetIdStr(mInvoiceID) + "," +
                            "ReservationID=" + Utils.SQLSetIdStr(mReservationID) + "," +
                            "ContactID=" + Utils.SQLSetIdStr(mContactID) + "," +
                            "AccountID=" + Utils.SQLSetIdStr(mAccountID) + "," +
                            "Conf_ReservationID=" + Utils.SQLSetIdStr(mConfResID) + "," +
                            "UserID=" + Utils.SQLSetIdStr(mUserID) + "," +
                            "VenueID=" + Utils.SQLSetIdStr(mVenueID) + "," +
                            "Comments=" + Utils.SQLString(mComments,true) + "," +
                            "IssueDate=@IssueDate," +
                            "DateCreated=@DateCreated," +
                            "IsCancelled=" + Utils.SQLBoolean(mIsCancelled) + "," +
                            "CancelDate=@CancelDate," +
                            "CancelReason=" + Utils.SQLString(mCancelReason, true) + "," +
                            "Cancel_UserID=" + Utils.SQLSetIdStr(mCancelByUserID) + "," +
                            "UseGroupPax=" + Utils.SQLBoolean(mUseGroupPax) + "," +
                            "ESD_Printed=" + Utils.SQLBoolean(mESDPrinted) +
                        " WHERE InvoiceID=" + mInvoiceID.ToString();
                }
                conn.Open();
                SqlCommand objCommand = new SqlCommand(strSQL, conn);
                // Only the three dates are sent as typed parameters. Both statement shapes use the
                // same three parameter names, so one set of parameters serves either branch.
                objCommand.Parameters.Add("@IssueDate", SqlDbType.DateTime).Value = mIssueDate;
                objCommand.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = mDateCreated;
                objCommand.Parameters.Add("@CancelDate", SqlDbType.DateTime).Value = mCancelDate;

                // run the query
                blnResult = (objCommand.ExecuteNonQuery() > 0);
                // The connection is closed before the activity log, the ESD thread and
                // saveSXTableInfo run, since each of them opens its own.
                conn.Close();
                // if it worked then save data in the other table
                if (blnResult && originalInvoiceID <= 0)
                {

                    #region log the user u invoice an item

                    // The creation is logged against the invoice and, when there is a conference
                    // booking, also against the conference reservation.
                    SdlActivityLog.AddActivity("User created invoice #" + this.InvoiceID.ToString(),
                        Enums.ActivityCategory.Invoice, this.mInvoiceID, pActiveUserID);

                    if (this.mConfResID > 0)
                        SdlActivityLog.AddActivity("User created invoice #" + this.InvoiceID.ToString(),
                    Enums.ActivityCategory.Conference, this.mConfResID, pActiveUserID);

                    #endregion

                    // With ESD active, PrintToESD runs on a new background thread at below-normal
                    // priority, so SaveInvoice returns without waiting and never sees its errors,
                    // which PrintToESD logs itself. That thread reads mTransactions and writes
                    // mESDPrinted on this same object, and it is started before saveSXTableInfo
                    // runs below.
                    if (SdlCache.ActiveVenue.ESDActive)
                    {
                        Thread lThread = new Thread(() =>
                        {
                            Thread.CurrentThread.IsBackground = true;
                            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                            PrintToESD(-1, pActiveUserID);
                        });

                        lThread.Start();
                    }
                }

                // Link rows are inserted for the held transactions only when the invoice is new.
                if (blnResult && originalInvoiceID <= 0)
                    // save the related data
                    saveSXTableInfo();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error saving invoices", ex);
            }

            return blnResult;
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// Returns 1 when the invoice row exists and its export ID column is NULL or any value
        /// other than 0. Returns 0 when that column holds 0 or the ID is unknown.
        /// </summary>
        public static int GetInvoiceExported(int pInvID)
        {         
            return Utils.CountRows("SdInvoices",
                          "WHERE InvoiceID = " + pInvID.ToString() + " AND (Pastel_ExportID IS NULL OR (Pastel_ExportID IS NOT NULL AND Pastel_ExportID <> 0))");
        }

        /// <summary>
        /// Number of non-cancelled invoices on the reservation; 0 means none of the reservation is
        /// invoiced.
        /// </summary>
        public static int GetResOnInvoice(int pReservationID)
        {            
            return Utils.CountRows("SdInvoices",
                           " WHERE IsCancelled=" + Utils.SQLBoolean(false) +
                           " AND ReservationID=" + pReservationID.ToString());
        }
 

        #region Print to ESD

        /// <summary>
        /// Builds a fixed-width, 40-column text receipt for this invoice, passes it to doFiscalESD,
        /// then writes an activity entry. A positive pCreditNoteTransID only flips the sign of the
        /// printed amounts and is not used in any other way. Errors raised while building the text
        /// are written to the log and are not thrown.
        /// </summary>
        public void PrintToESD(int pCreditNoteTransID, int pActiveUserID)
        {
            try
            {
                string lPrintText = "";

                decimal lInvAmt = 0.0M;
                decimal lTotalInvAmt = 0.0M, lTotalVatAmt = 0.0M, lEstimatedTipAmt = 0.0M, lTotalPaidAmt = 0.0M;
                decimal lChangeAmt = 0.0M;
                string lStr = "";
                #region Sorting

                // lPostedTrans starts as the same list object as mTransactions and is later
                // pointed at a reordered copy, so mTransactions itself keeps its order.
                List<SdhTransaction> lPostedTrans = mTransactions;

                #region header
                var drVenue = SdlCache.ActiveVenue;

                lPrintText = lPrintText + SdhPosTab.CenterText(drVenue.Name,false);
                lStr = SdhPosTab.CenterText("Reg# : " + drVenue.CompanyRegNumber,true);
                lPrintText += lStr;
                lStr = SdhPosTab.CenterText(SdlCache.GetTaxInfo(SdlCache.GetDefaultTaxID()).mName + "# : " + drVenue.VATRegNo,true);
                lPrintText += lStr;

                // A missing phone or fax number still prints its label with an empty value, so the
                // header always has the same lines.
                if (drVenue.TelBusiness != null)
                {
                    lStr = SdhPosTab.CenterText("Tel : " + drVenue.TelBusiness,true);
                    lPrintText += lStr;
                }
                else
                {
                    lStr = SdhPosTab.CenterText("Tel : ",true);
                    lPrintText += lStr;
                }

                if (drVenue.TelFax != null)
                {
                    lStr = SdhPosTab.CenterText("Fax : " + drVenue.TelFax,true);
                    lPrintText += lStr;
                }
                else
                {
                    lStr = SdhPosTab.CenterText("Fax : ",true);
                    lPrintText += lStr;
                }

                lStr = SdhPosTab.CenterText("Email : " + drVenue.EmailManager,true);
                lPrintText += lStr;
                lStr = SdhPosTab.CenterText("Website : " + drVenue.WebSite,true);
                lPrintText += lStr;

                // The printed date is the moment of printing, not IssueDate.
                lPrintText = lPrintText + "\nDate : " + DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss");
                #endregion

                // An unsaved invoice takes the first positive InvoiceID found on its transactions.
                // If none has one, the slip is headed Pro-Forma Invoice instead of carrying a
                // number.
                int tempInvID = mInvoiceID;
                if (tempInvID <= 0)
                {
                    foreach (SdhTransaction lTrans in lPostedTrans)
                    {
                        if (lTrans.InvoiceID > 0)
                        {
                            tempInvID = lTrans.InvoiceID;
                            break;
                        }
                    }
                }

                lPrintText = lPrintText + "\n\n";

                if (tempInvID > 0)
                {
                    lPrintText = lPrintText + SdhPosTab.CenterText(drVenue.InvoiceHeader,false);
                    lStr = SdhPosTab.CenterText("Invoice# : " + tempInvID.ToString(),true);
                    lPrintText += lStr;
                }
                else
                {
                    lPrintText = lPrintText + SdhPosTab.CenterText("Pro-Forma Invoice",false);
                }

                DateTime lLastSettledDate = DateTime.MinValue;
                if (tempInvID > 0)
                {
                    var lInvDataTable = SdlCache.GetDataTable(SdlCache.GetDataSet("SELECT Closed_UserID, Closed_Date FROM SdPosTabs WHERE PosTabID = " + lPostedTrans[0].PosTabID));

                    if (lInvDataTable.Rows != null && lInvDataTable.Rows.Count > 0 && lInvDataTable.Rows[0] != null && !string.IsNullOrEmpty(lInvDataTable.Rows[0][0].ToString()))
                    {
                        var lSettledByPosUserID = Convert.ToInt32(lInvDataTable.Rows[0][0]);
                    }

                    if (lInvDataTable.Rows != null && lInvDataTable.Rows.Count > 0 && lInvDataTable.Rows[0] != null && !string.IsNullOrEmpty(lInvDataTable.Rows[0][1].ToString()))
                    {
                        DateTime.TryParse(lInvDataTable.Rows[0][1].ToString(), out lLastSettledDate);
                    }
                }

                #region columns

                // The header widths match the detail lines. QTY takes 3 characters, the ITEM block
                // 17 (a space plus 16), and UNIT and TOTAL 10 each, making 40. The rule below is a
                // newline followed by 40 dashes, because PadRight(41) counts the newline.
                lPrintText = lPrintText + "\n\nQTY";

                lPrintText = lPrintText + " ITEM".PadRight(17, ' ');

                lPrintText = lPrintText + " UNIT".PadLeft(10, ' ');

                lPrintText = lPrintText + " TOTAL".PadLeft(10, ' ');

                lPrintText = lPrintText + "\n".PadRight(41, '-');
                #endregion

                // adjust transactions to be printed (details first, then summarised taxes, then expenses, then estimated tips, then payments)
                List<int> tranIds = new List<int>();
                List<SdhTransaction> newTranList = new List<SdhTransaction>();

                //CashChange
                for (int i = 0; i < lPostedTrans.Count; i++)
                {
                    // Cash change is summed from the payments before reordering. It is later
                    // subtracted from the Payments line and printed on its own Change line.
                    if (lPostedTrans[i].PaymentTypeID > 0 && lPostedTrans[i].CashChangeAmount > 0)
                        lChangeAmt += lPostedTrans[i].CashChangeAmount;
                }

                //Calculation for tax
                List<SdhTransaction> summarisedTax = new List<SdhTransaction>();
                // SummariseLevyTrans fills summarisedTax with combined levy lines built from the
                // posted transactions. No pass below selects a transaction by its LevyID, so those
                // summarised lines are where levies appear on the slip.
                SdhPosTab.SummariseLevyTrans(lPostedTrans, ref summarisedTax);
                bool levyOrdered = true;

                // Five passes over the same list build the print order named in the comment above.
                // On its first iteration, pass 1 adds all the summarised tax lines and clears
                // levyOrdered; it then breaks out at the next item, so taxes are added only once.
                // With an empty posted list no pass runs its body and no tax lines appear. A
                // transaction that matches none of the five tests is left off the slip.
                for (int k = 0; k < 5; k++)
                {
                    foreach (SdhTransaction lt in lPostedTrans)
                    {
                        if (levyOrdered == false && k == 1)
                            break;

                        switch (k)
                        {
                            // details (products)
                            case 0:
                                // GratuityDebit products are held back here so that they print in
                                // pass 3, after the expenses.
                                if ((lt.ProductID > 0 && lt.ProductID != (int)Enums.ProductConsts.GratuityDebit) || lt.PackageID > 0)
                                {
                                    newTranList.Add(lt);
                                }
                                break;

                            // Taxes (summarised)
                            case 1:
                                if (levyOrdered == true)
                                {
                                    foreach (SdhTransaction at in summarisedTax)
                                    {
                                        newTranList.Add(at);
                                    }
                                    levyOrdered = false;
                                }
                                break;

                            // expenses
                            case 2:
                                if (lt.ExpenseTypeID > 0)
                                {
                                    newTranList.Add(lt);
                                }
                                break;

                            // estimated tip
                            case 3:
                                if (lt.ProductID == (int)Enums.ProductConsts.GratuityDebit)
                                {
                                    newTranList.Add(lt);
                                }
                                break;

                            // payments
                            case 4:
                                if (lt.PaymentTypeID > 0)
                                {
                                    newTranList.Add(lt);
                                }
                                break;
                        }
                    }
                }

                // From here on only the reordered copy is printed.
                lPostedTrans = newTranList;

                // Lines are merged by key. Every item with the same positive ProductID,
                // ExpenseTypeID, PaymentTypeID or LevyID as this one, and the same UnitPrice, is
                // summed into one printed line. All of their TransactionIDs go into tranIds, so
                // later items in the same group are skipped. For example, three coffees at 25.00
                // with quantity 1 each print once as quantity 3 with a total of 75.00.
                foreach (SdhTransaction lPost in lPostedTrans)
                {
                    if (!tranIds.Contains(lPost.TransactionID))
                    {
                        #region qty

                        int lQty = 0;

                        decimal lAmt = 0.0M;
                        decimal lVat = 0.0M;

                        string lComments = "";

                        {
                            foreach (SdhTransaction lOrderItem in lPostedTrans)
                            {
                                {
                                    if ((lOrderItem.ProductID > 0 && lPost.ProductID == lOrderItem.ProductID && lPost.UnitPrice == lOrderItem.UnitPrice) ||
                                        (lOrderItem.ExpenseTypeID > 0 && lPost.ExpenseTypeID == lOrderItem.ExpenseTypeID && lPost.UnitPrice == lOrderItem.UnitPrice) ||
                                        (lOrderItem.PaymentTypeID > 0 && lPost.PaymentTypeID == lOrderItem.PaymentTypeID && lPost.UnitPrice == lOrderItem.UnitPrice) ||
                                        (lOrderItem.LevyID > 0 && lPost.LevyID == lOrderItem.LevyID && lPost.UnitPrice == lOrderItem.UnitPrice))
                                    {
                                        lQty = lQty + lOrderItem.Quantity;
                                        lAmt = lAmt + lOrderItem.Amount;
                                        lVat = lVat + lOrderItem.Tax1;

                                        tranIds.Add(lOrderItem.TransactionID);
                                    }
                                }
                            }

                            // The quantity is fitted to three characters: longer values keep only
                            // their first three digits, so 1234 prints as 123, and shorter ones
                            // are padded on the right.
                            if (lQty.ToString().Trim().Length > 3)
                                lPrintText = lPrintText + "\n" + lQty.ToString().Trim().Substring(0, 3);
                            else
                                lPrintText = lPrintText + "\n" + lQty.ToString().Trim().PadRight(3, ' ');

                            lPrintText = lPrintText + " ";
                        }

                        // The overall discount line is renamed to its expense type's name. This
                        // writes to the transaction object itself, so the new Comments value is
                        // also visible through mTransactions after printing.
                        if (lPost.ExpenseTypeID == (int)Enums.ExpenseTypes.OverallDiscount)
                        {
                            lPost.Comments = SdlExpenseTypes.GetExpenseTypeName((int)Enums.ExpenseTypes.OverallDiscount);
                        }

                        #endregion

                        lComments = lPost.Comments.Trim();
                        // Descriptions starting with * lose everything from their last ( onwards,
                        // so *Breakfast (2) becomes *Breakfast with a trailing space. The result
                        // is then cut or padded to 16 characters.
                        if (lComments.StartsWith("*"))
                        {
                            if (lComments.Contains('('))
                            {
                                lComments = lComments.Substring(0, lComments.LastIndexOf('('));
                            }
                        }

                        if (lComments.Length > 16)
                            lPrintText = lPrintText + lComments.Substring(0, 16);
                        else
                            lPrintText = lPrintText + lComments.PadRight(16, ' ');
                        
                        lPrintText = lPrintText + " ";
                        
                        // The unit price and the line total each take 9 right-aligned characters
                        // after a space, which completes the 40-character line: 3 + 1 + 16 + 1 + 9
                        // + 1 + 9.
                        lPrintText = lPrintText + ((pCreditNoteTransID > 0 ? -lPost.UnitPrice : lPost.UnitPrice).ToString("0.00")).PadLeft(9, ' ');

                        lPrintText = lPrintText + " ";

                        lPrintText = lPrintText + ((pCreditNoteTransID > 0 ? -lAmt : lAmt).ToString("0.00")).PadLeft(9, ' ');
                        
                        // Charges total: products, levies, packages and lines with none of the
                        // four type IDs. Expenses and payments are kept out of it.
                        if (lPost.ProductID > 0 || lPost.LevyID > 0 || lPost.PackageID > 0)
                        {
                            lInvAmt = lInvAmt + lAmt;
                        }
                        else if (lPost.ProductID <= 0 && lPost.LevyID <= 0 && lPost.ExpenseTypeID <= 0 && lPost.PaymentTypeID <= 0)
                        {
                            lInvAmt = lInvAmt + lAmt;
                        }

                        // lTotalInvAmt adds every printed line with its stored sign, payments and
                        // expenses included, and becomes the Total (incl.) figure. lTotalVatAmt
                        // sums Tax1 over the merged items.
                        lTotalInvAmt = lTotalInvAmt + lAmt;

                        lTotalVatAmt = lTotalVatAmt + lVat;

                        // Payments, and expenses other than the POS tip expense, count as paid.
                        // Tip lines (the GratuityDebit product or the PosTipAccountsOnly expense)
                        // go to the gratuity total instead.
                        if (lPost.PaymentTypeID > 0 || (lPost.ExpenseTypeID > 0 && lPost.ProductID != (int)Enums.ProductConsts.GratuityDebit && lPost.ExpenseTypeID != (int)Enums.ExpenseTypes.PosTipAccountsOnly))
                        {
                            lTotalPaidAmt = lTotalPaidAmt + lAmt;
                        }

                        if (lPost.ProductID == (int)Enums.ProductConsts.GratuityDebit || lPost.ExpenseTypeID == (int)Enums.ExpenseTypes.PosTipAccountsOnly)
                        {
                            lEstimatedTipAmt = lEstimatedTipAmt + lAmt;
                        }
                    }
                }
                // Each label is padded so that its amount ends at column 40; for example, Charges
                // is 7 characters plus 24 spaces plus a 9-wide amount. With pCreditNoteTransID
                // positive every summary amount is negated except VAT, which prints as summed.
                lPrintText = lPrintText + "\nCharges" + "".PadRight(24) + ((pCreditNoteTransID > 0 ? -lInvAmt : lInvAmt).ToString("0.00")).PadLeft(9);
                lPrintText = lPrintText + "\nVAT" + "".PadRight(28) + (lTotalVatAmt.ToString("0.00")).PadLeft(9);

                lPrintText = lPrintText + "\nGratuity" + "".PadRight(23) + ((pCreditNoteTransID > 0 ? -lEstimatedTipAmt : lEstimatedTipAmt).ToString("0.00")).PadLeft(9);
                // Printed payments are reduced by the cash change, so 200.00 paid with 15.00
                // change prints as 185.00.
                lPrintText = lPrintText + "\nPayments" + "".PadRight(23) + ((pCreditNoteTransID > 0 ? -(lTotalPaidAmt - lChangeAmt) : (lTotalPaidAmt - lChangeAmt)).ToString("0.00")).PadLeft(9);

                // The Change line appears only when some payment recorded change.
                if (lChangeAmt > 0.0M)
                {
                    lPrintText = lPrintText + "\nChange" + "".PadRight(25) + ((pCreditNoteTransID > 0 ? -lChangeAmt : lChangeAmt).ToString("0.00")).PadLeft(9);
                }

                // The venue currency symbol is placed inside the number format, so 1234.5 with the
                // symbol R prints as R1234.50. When foreign currency is active, a second total
                // line in the alternate currency follows.
                lPrintText = lPrintText + "\nTotal (incl.)" + "".PadRight(18) + ((pCreditNoteTransID > 0 ? -lTotalInvAmt : lTotalInvAmt).ToString(SdlCache.ActiveVenue.CurrencySymbol + "0.00")).PadLeft(9);
                if (SdlCache.ActiveVenue.ActivateForeignCurrency)
                    lPrintText = lPrintText + "\nTotal (incl.)" + "".PadRight(18) + (SdhPosTab.GetAltCurr(pCreditNoteTransID > 0 ? -lTotalInvAmt : lTotalInvAmt)).PadLeft(9);

                // doFiscalESD catches and logs its own errors and does not throw, so the activity
                // entry below is written in either case.
                doFiscalESD(lPrintText);
                // The description names the reservation when there is one. Otherwise it names the
                // account, if the account ID is found in SdlCache.Accounts. With neither, it
                // carries only the invoice number and total.
                var lDesc = "Invoice #" + InvoiceID;
                lDesc = lDesc + " (" + lTotalInvAmt.ToString(SdlCache.ActiveVenue.CurrencySymbol + "0.00") + ")";
                if (mReservationID > 0)
                {
                    lDesc = lDesc + ", for reservation " + "#" + mReservationID + ",";
                }
                else
                {
                    if (AccountID > 0 && SdlCache.Accounts != null && SdlCache.Accounts.Count > 0)
                    {
                        foreach (var acct in SdlCache.Accounts)
                        {
                            if (acct.mAccountID == AccountID)
                            {
                                lDesc = lDesc + ", for account " + acct.mName + ",";
                                break;
                            }
                        }
                    }
                }

                lDesc += " exported successfully";

                SdlActivityLog.AddActivity(lDesc, Enums.ActivityCategory.Invoice, InvoiceID, pActiveUserID);
                #endregion
            }
            catch (System.Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Fatal);
            }

            try
            {
                Thread.CurrentThread.Abort();
            }
            catch (ThreadAbortException)
            {
            }
            catch (System.Exception acx)
            {
                Utils.WriteLog(acx, Utils.LogType.Fatal);
            }
        }

        /// <summary>
        /// Writes the receipt text to inv.txt in a Fiscal folder under the application base
        /// directory, one file line per newline-separated piece. It then starts the program named
        /// by pathfile from that folder, with the file path and out.txt as arguments. The process
        /// handle is released at once, without waiting for the program or reading its output.
        /// mESDPrinted is then set and saved through UpdateInvoice, which does nothing for an
        /// unsaved invoice. Any failure is logged, not thrown.
        /// </summary>
        private void doFiscalESD(string pStrText)
        {

            // The base directory usually ends with a separator already, so the path may hold a
            // doubled backslash, which Windows path handling accepts.
            string lPathFolder = AppDomain.CurrentDomain.BaseDirectory + "\\Fiscal\\";
            string lFileName = lPathFolder + "inv.txt";

            string pathfile = "txtcomlinekennew.exe";

            try
            {
                // The folder is created if needed, but the program must already be in it. Without
                // the program an exception is thrown and logged, and no file is written.
                if (!Directory.Exists(lPathFolder))
                {
                    Directory.CreateDirectory(lPathFolder);
                }

                if (!File.Exists(lPathFolder + pathfile))
                {
                    throw new Exception(lPathFolder + pathfile + " does not exist!");
                }

                if (!Directory.Exists(lPathFolder + "abc"))
                {
                    Directory.CreateDirectory(lPathFolder + "abc");
                }

                // Any earlier inv.txt is deleted first, so the program always reads only the new
                // text.
                if (File.Exists(lFileName))
                {
                    File.Delete(lFileName);
                }

                var lStreamWrite = new StreamWriter(lFileName);
                // Splitting on \n leaves any \r in place, and WriteLine adds the platform line
                // ending to each piece.
                foreach (var line in pStrText.Split('\n'))
                {
                    lStreamWrite.WriteLine(line);
                }
                lStreamWrite.Close();

                const string myProc = "txtcomlinekennew.exe";
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.FileName = lPathFolder + myProc;
                pInfo.Arguments = lFileName + " out.txt";
                pInfo.WorkingDirectory = lPathFolder;
                pInfo.CreateNoWindow = true;
                pInfo.UseShellExecute = false;
                // Process.Close only frees this object's handle; the started program keeps running
                // on its own.
                Process proc = Process.Start(pInfo);
                proc.Close();

                // Reaching this line means the program was started, not that it finished printing.
                mESDPrinted = true;
                UpdateInvoice();
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Fatal);
            }
        }
        #endregion

        /// <summary>
        /// Returns 1 when the invoice row exists with a non-NULL export ID, 0 included, and 0
        /// otherwise. GetInvoiceExported counts the NULL case instead, so the two are not
        /// interchangeable.
        /// </summary>
        public static int GetInvoiceExportedCount(int pInvID)
        {
            return Utils.CountRows("SdInvoices",
                          "WHERE Pastel_ExportID IS NOT NULL AND InvoiceID=" + pInvID.ToString());
        }

        /// <summary>
        /// Totals the non-cancelled write-offs on an invoice, one entry per tax percentage, in the
        /// order each percentage is first read. An invoice without write-offs gives an empty list.
        /// The reader and connection are closed only on the success path.
        /// </summary>
        public static List<Structs.WriteOff> GetPrevWriteOffAmountStruct(int pInvID)
        {
            var conn = Utils.newConnection();
            List<Structs.WriteOff> mTaxExists = new List<Structs.WriteOff>();
            

            SqlCommand objCommand = new SqlCommand("SELECT Amount,Tax1Perc FROM SdTransactions WHERE WriteOff_InvoiceID=" + pInvID.ToString() + " AND Cancel_TransactionID IS NULL", conn);

            conn.Open();

            SqlDataReader SQLReader;

            SQLReader = objCommand.ExecuteReader();

            while (SQLReader.Read())
            {
                bool lTaxExists = false;

                decimal lAmount = Convert.ToDecimal(Utils.SQLGetDecimal(SQLReader, 0));

                //Check if tax perc exists. if exists add amount, else create new struct
                double lTax1Perc = Convert.ToDouble(Utils.SQLGetDouble(SQLReader[1]));
                // Amounts are grouped by exact Tax1Perc equality. Rows (100, 15), (50, 15) and
                // (20, 0) give two entries: 150 at 15 and 20 at 0.
                if (mTaxExists != null && mTaxExists.Count > 0)
                {
                    for (int i = 0; i < mTaxExists.Count; i++)
                    {
                        if (mTaxExists[i].TaxPerc != lTax1Perc)
                            continue;

                        lTaxExists = true;
                        // The entry is copied out, changed and stored back, which keeps the change
                        // when the list holds a value type.
                        Structs.WriteOff lWriteOff = mTaxExists[i];
                        lWriteOff.Amount += lAmount;
                        mTaxExists[i] = lWriteOff;
                        break;
                    }
                }

                if (!lTaxExists)
                {
                    Structs.WriteOff lWriteOff = new Structs.WriteOff();
                    lWriteOff.Amount = lAmount;
                    lWriteOff.TaxPerc = lTax1Perc;
                    mTaxExists.Add(lWriteOff);
                }
            }
            SQLReader.Close();
            conn.Close();

            return mTaxExists;
        }

        /// <summary>
        /// Returns the sum of Amount over the write-off transactions that name this invoice in
        /// WriteOff_InvoiceID and are not cancelled, as a double. Errors close the connection and
        /// are rethrown wrapped.
        /// </summary>
        public static double GetPrevWriteOffAmount(int pInvID)
        {
            var conn = Utils.newConnection();
            SqlDataReader SQLReader;
            double lAmt = 0;

            try
            {
                SqlCommand objCommand = new SqlCommand("SELECT SUM(Amount) FROM SdTransactions WHERE WriteOff_InvoiceID=" + pInvID.ToString() + " AND Cancel_TransactionID IS NULL", conn);
                conn.Open();

                SQLReader = objCommand.ExecuteReader();

                if (SQLReader.Read())
                {
                    lAmt = Utils.SQLGetDouble(SQLReader[0]);
                }

                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get invoice ID", ex);
            }

            return lAmt;
        }


        //Payments Display 
        public static int GetPaymentAllocatedCount(int pTransactionID, int pInvID)
        {
            // Counts allocated, non-cancelled link rows between the transaction and the invoice
            // that already carry an export ID. A count above 0 means UpdateInvoicePayment will not
            // change that row, since it only updates rows whose export ID is NULL.
            return Utils.CountRows("SxInvoiceTransaction",
                         "WHERE Pastel_ExportID IS NOT NULL AND TransactionID = " + pTransactionID.ToString() + " AND InvoiceID = " + pInvID.ToString() + " AND IsCancelled = " + Utils.SQLBoolean(false) + " AND IsAllocated = " + Utils.SQLBoolean(true));
        }

        /// <summary>
        /// Moves the DateCreated of the matching allocation link to pNewInvDate, but only for rows
        /// without an export ID. Returns true when at least one row changed. Unlike most methods
        /// here, a database error is neither caught nor wrapped.
        /// </summary>
        public static bool UpdateInvoicePayment(int pTransactionID, int pInvID, DateTime pNewInvDate)
        {
            // prepare the query
            string strSQL =
                "UPDATE SxInvoiceTransaction SET DateCreated =@Date WHERE Pastel_ExportID IS NULL AND TransactionID = " + pTransactionID.ToString() + " AND InvoiceID = " + pInvID.ToString() + " AND IsCancelled = " + Utils.SQLBoolean(false) + " AND IsAllocated = " + Utils.SQLBoolean(true);
            // add parameters
            List<Structs.DBParam> lParams = new List<Structs.DBParam>();
            lParams.Add(new Structs.DBParam { Name = "@Date", DBType = SqlDbType.DateTime, Value = pNewInvDate });

                //execute the query
                var conn = Utils.newConnection();
                conn.Open();
                SqlCommand objCommand = new SqlCommand(strSQL, conn);

                // A CommandTimeout of 0 lets the command run without a time limit.
                objCommand.CommandTimeout = 0;

                foreach (Structs.DBParam p in lParams)
                {
                    objCommand.Parameters.Add(p.Name, p.DBType).Value = p.Value;
                }

                int result = objCommand.ExecuteNonQuery();
                conn.Close();

                if (result <= 0)
                    return false;

                return true;
            
        }


        /// <summary>
        /// Creates one invoice per debtor account from that debtor's transactions that have no
        /// invoice and no expense type. Debtors without an account, without transactions, or whose
        /// candidates are all linked already are skipped. The first SaveInvoice failure returns
        /// false at once, and invoices saved for earlier debtors remain. Returns true otherwise,
        /// including when the ageing list is null.
        /// </summary>
        public static bool InvoiceAllDebtors(int pActiveUserID)
        {
            List<Structs.DebtorAgeing> lDebtLst = new List<Structs.DebtorAgeing>();
            lDebtLst = SdhDebtor.GetDebtorAgeingDebtors();

            if (lDebtLst != null)
            {
                // loop through the debtors
                foreach (Structs.DebtorAgeing lDebt in lDebtLst)
                {
                    if (lDebt.accountID > 0)
                    {
                        #region debtor details

                        // Each debtor's transactions are loaded as of the current moment.
                        SdhDebtor lDebtor = new SdhDebtor(lDebt.accountID, DateTime.Now);

                        SdhInvoice lInvoice = new SdhInvoice();
                        List<int> TranIDs = new List<int>();

                        if (lDebtor.DebtorTransactions != null)
                        {
                            // add the transaction IDs to the list
                            for (int i = 0; i < lDebtor.DebtorTransactions.Count; i++)
                            {
                                Structs.DebtorTrans lTran = lDebtor.DebtorTransactions[i];

                                // The header fields are assigned on every qualifying transaction,
                                // with the same values each time. They are set only when at least
                                // one transaction qualifies, which is also the only case that
                                // reaches SaveInvoice.
                                if (lTran.mInvoiceID <= 0 && lTran.mExpenseTypeID <= 0)
                                {
                                    TranIDs.Add(lTran.mTransactionID);

                                    // set some invoice values
                                    lInvoice.AccountID = lDebt.accountID;
                                    // A debtor invoice carries no reservation, so SaveInvoice
                                    // skips the contact-or-account check and the date clamping.
                                    lInvoice.ReservationID = -1;
                                    lInvoice.ContactID = lDebt.contactID > 0 ? lDebt.contactID : -1;
                                    lInvoice.VenueID = SdlCache.ActiveVenue.VenueID;
                                    lInvoice.Comments = lDebt.debtorName;
                                }
                                
                            }

                            // load and make the transactions the ones
                            if (TranIDs.Count > 0)
                            {
                                // AddTransactions(List<int>) queries the IDs again and drops any
                                // already on a non-cancelled link, so the invoice may end up with
                                // fewer transactions than were collected, or with none.
                                lInvoice.AddTransactions(TranIDs);
                            }

                            // With nothing left to invoice, the debtor is skipped rather than
                            // passed to SaveInvoice, which would reject an empty list and end the
                            // whole run.
                            if (lInvoice.Transactions != null && lInvoice.Transactions.Count > 0)
                            {
                                lInvoice.IssueDate = System.DateTime.Now;
                            }
                            else
                                continue;

                            string pMessage = "";
                            // save the invoice
                            if (!lInvoice.SaveInvoice(pActiveUserID, out pMessage))
                            {
                                // Stops the run; the reason in pMessage is not passed back to the
                                // caller.
                                return false;
                            }

                            #region log the user u invoice an item

                            SdlActivityLog.AddActivity("User invoiced debtor: " + lDebt.debtorName.ToString(),
                                Enums.ActivityCategory.Invoice, lInvoice.InvoiceID, pActiveUserID);
                            #endregion
                        }
                        #endregion
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes this instance's header fields to an existing row. InvoiceID, Conf_ReservationID,
        /// UserID, VenueID and DateCreated are left as stored, and no link rows are touched.
        /// Returns false for an unsaved invoice or when no row matched; database errors are
        /// rethrown wrapped.
        /// </summary>
        public bool UpdateInvoice()
        {
            bool blnResult = false;
            string strSQL;
            var conn = Utils.newConnection();

            try
            {
                if (mInvoiceID > 0)
                {
                    // prepare the query
                    strSQL =
                        "UPDATE SdInvoices SET " +                        
                            "ReservationID=" + Utils.SQLSetIdStr(mReservationID) + "," +
                            "ContactID=" + Utils.SQLSetIdStr(mContactID) + "," +
                            "AccountID=" + Utils.SQLSetIdStr(mAccountID) + "," +
                            "Comments=" + Utils.SQLString(mComments, true) + "," +
                            "IssueDate=@IssueDate," +
                            "IsCancelled=" + Utils.SQLBoolean(mIsCancelled) + "," +
                            "CancelDate=@CancelDate," +
                            "CancelReason=" + Utils.SQLString(mCancelReason, true) + "," +
                            "Cancel_UserID=" + Utils.SQLSetIdStr(mCancelByUserID) + "," +
                            "UseGroupPax=" + Utils.SQLBoolean(mUseGroupPax) + "," +
                            "ESD_Printed=" + Utils.SQLBoolean(mESDPrinted) +
                        " WHERE InvoiceID=" + mInvoiceID.ToString();

                    // execute the query
                    conn.Open();
                    SqlCommand objCommand = new SqlCommand(strSQL, conn);
                    objCommand.Parameters.Add("@IssueDate", SqlDbType.DateTime).Value = mIssueDate;
                    objCommand.Parameters.Add("@CancelDate", SqlDbType.DateTime).Value = mCancelDate;

                    // run the query
                    blnResult = (objCommand.ExecuteNonQuery() > 0);
                    conn.Close();
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error saving invoices", ex);
            }

            return blnResult;
        }

        /// <summary>
        /// Points every link row of the old transaction, allocated or not and cancelled or not, at
        /// the new transaction, and stamps DateCreated with the current time. Both IDs must be
        /// positive; otherwise nothing runs and false is returned. True means at least one row
        /// changed.
        /// </summary>
        public static bool ChangeInvoiceTransaction(int pOldTranID, int pNewTranID)
        {
            bool blnResult = false;
            var conn = Utils.newConnection();

            try
            {
                if (pOldTranID > 0 && pNewTranID > 0)
                {                
                    string SQLString = "UPDATE SxInvoiceTransaction SET TransactionID=" + Utils.SQLSetIdStr(pNewTranID) + ",DateCreated=@DateCreated WHERE TransactionID=" + pOldTranID.ToString();

                    // execute the query
                    conn.Open();
                    SqlCommand objCommand = new SqlCommand(SQLString, conn);
                    objCommand.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = DateTime.Now;

                    // run the query
                    blnResult = (objCommand.ExecuteNonQuery() > 0);
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error saving invoice transaction", ex);
            }

            return blnResult;
        }
        // Get Transactions this Invoices

        private bool getTransactions(int pInvID)
        {
            // Replaces mTransactions with the invoice's own lines: transactions linked with
            // IsAllocated false, whatever the link's IsCancelled flag. They are sorted by
            // reservation, then account, then product, levy, payment and expense IDs in descending
            // order, then effective date. An ID of exactly 0 sets the list to null and returns
            // false. Any other ID, negative ones included, runs the query and returns true, with
            // an empty list when nothing matches.
            if (pInvID == 0)
            {
                mTransactions = null;
                return false;
            }

            try
            {
                mTransactions = new List<SdhTransaction>();

                string lQry =
                 " WHERE SdTransactions.TransactionID IN (SELECT TransactionID FROM SxInvoiceTransaction WHERE InvoiceID=" + pInvID.ToString() + " AND IsAllocated=" + Utils.SQLBoolean(false) + ")";
                var lTra = new SdhTransaction(Enums.TransactionTypes.Income);

                string lSortOrder =
                    "ORDER BY SdTransactions.ReservationID," +
                    "SdTransactions.AccountID," +
                    "SdTransactions.ProductID DESC,"+
                    "SdTransactions.LevyID DESC,"+
                    "SdTransactions.PaymentTypeID DESC,"+
                    "SdTransactions.ExpenseTypeID DESC,"+
                    "SdTransactions.DateEffective";

                mTransactions = lTra.LoadTransactions(lQry, lSortOrder, 0);
                if (mTransactions == null || mTransactions.Count <= 0)
                    mTransactions = new List<SdhTransaction>();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the invoice transactions", ex);
            }

            // mTransactions cannot be null at this point, so the method returns true whenever the
            // load did not throw.
            if (mTransactions != null)
                return true;
            else
                return false;
        }

        // Get CreditNotes this Invoices

        private bool getCreditNotes(int pInvID)
        {
            // Loads the credit notes whose InvoiceID matches. An ID of 0, or an empty result,
            // stores null and returns false, so callers must test mCreditNotes for null rather
            // than for a count of zero.
            if (pInvID == 0)
            {
                mCreditNotes = null;
                return false;
            }

            try
            {
                mCreditNotes = new List<SdhCreditNote>();

                var lHolder = new SdhCreditNote();

                mCreditNotes = lHolder.loadCreditNotes("WHERE InvoiceID=" + pInvID.ToString());
                if (mCreditNotes.Count <= 0)
                    mCreditNotes = null;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the invoice credit notes", ex);
            }

            if (mCreditNotes != null)
                return true;
            else
                return false;
        }

        //Add Transaction
        public bool AddTransaction(int pTranID)
        {
            // check if its already on an invoice
            if (isOnInvoice(pTranID))
                return false;

            // get the transaction
            var lTran = new SdhTransaction(Enums.TransactionTypes.Income);
            // The transaction is loaded and appended only if SdhTransaction.IsAnyOnInvoice
            // reported it on no invoice; otherwise the method has already returned false with the
            // list unchanged.
            lTran.Load(pTranID);

            // add the transaction
            return AddTransaction(lTran);
        }

        /// <summary>
        /// Loads the given transactions that are on no non-cancelled link and appends them.
        /// pTranIDs must hold at least one ID, because an empty list produces an empty IN () clause
        /// that SQL Server rejects. IDs already linked are dropped without notice, and the method
        /// still returns true.
        /// </summary>
        public bool AddTransactions(List<int> pTranIDs)
        {
            // check if any are already on an invoice
            var lTran = new SdhTransaction(Enums.TransactionTypes.Income);

            string strWhere = "WHERE SdTransactions.TransactionID IN (" + string.Join(", ", pTranIDs.Select(x => x.ToString()).ToArray()) + ") AND TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled=" + Utils.SQLBoolean(false) + ")";

            // load the transactions
            var pTranList = lTran.LoadTransactions(strWhere, 0);

            // add the transactions
            return AddTransactions(pTranList);
        }

        /// <summary>
        /// Applies the same filter as AddTransactions(List&lt;int&gt;) but returns the loaded list
        /// without changing any invoice. The IDs are formatted into {0} and the false literal into
        /// {1}.
        /// </summary>
        public static List<SdhTransaction> GetTransactionList(List<int> pTranIDs)
        {
            // check if any are already on an invoice

            var lTran = new SdhTransaction(Enums.TransactionTypes.Income);
            const string strWhere =
                "WHERE SdTransactions.TransactionID IN ({0}) AND TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled={1})";

            // load and return the transactions
            return
                lTran.LoadTransactions(
                    string.Format(strWhere, string.Join(", ", pTranIDs.Select(x => x.ToString()).ToArray()),
                                  Utils.SQLBoolean(false)), 0);
        }

        public bool AddTransaction(SdhTransaction pTran)
        {
            return AddTransactions(new List<SdhTransaction> { pTran });
        }

        /// <summary>
        /// Appends to the existing list object when there is one, so anything else holding the
        /// Transactions list sees the additions. Duplicates are not checked, and the result is
        /// always true.
        /// </summary>
        public bool AddTransactions(List<SdhTransaction> pTrans)
        {
            List<SdhTransaction> lTrans = null;

            // check the object
            if (mTransactions == null)
                lTrans = new List<SdhTransaction>();
            else
            {
                lTrans = this.mTransactions;
            }

            // add the passed transactions
            lTrans.AddRange(pTrans);

            // store the transactions
            mTransactions = lTrans;

            return true;
        }

        private bool isOnInvoice(int pTranID)
        {
            return isAnyOnInvoice(new List<int> { pTranID });
        }

        private bool isAnyOnInvoice(List<int> pTranIDs)
        {
            return SdhTransaction.IsAnyOnInvoice(pTranIDs);
        }

        /// <summary>
        /// Returns true only when no SdTransactions row matches the ID together with the extra
        /// condition from SdhTransaction.CheckTransactionQuery; a matching row makes it false.
        /// </summary>
        public static bool IsValidTransaction(int pTranID)
        {
            return !Utils.RowsExist("SdTransactions", "TransactionID", " WHERE TransactionID=" + pTranID.ToString() + SdhTransaction.CheckTransactionQuery());
        }

        // Save the SX table info
        private void saveSXTableInfo()
        {
            // Writes one SxInvoiceTransaction row, marked not allocated and not cancelled, for
            // each held transaction that passes the filters, then keeps only those transactions in
            // mTransactions. Each row gets its own ID from the SxInvoiceTransaction sequence. The
            // inserts run one by one on one open connection, without a database transaction, so
            // rows written before a failure stay and the error is rethrown wrapped with the
            // invoice ID.
            int lID;
            SqlCommand objCommand;
            var conn = Utils.newConnection();

            if (mTransactions == null)
                return;

            try
            {
                // open the connection
                conn.Open();

                // IsConferenceReservation is consulted only when the invoice has a positive
                // reservation ID.
                bool linkedToRes = ReservationID > 0 && SdhReservation.IsConferenceReservation(ReservationID);

                // loop through the transactions
                var newTranList = new List<SdhTransaction>();
                foreach (SdhTransaction Tran in mTransactions)
                {
                    // A transaction without an ID cannot be linked. The exception stops the loop,
                    // and rows already inserted for earlier transactions are kept.
                    if (Tran.TransactionID <= 0)
                        throw new Exception("Error updating Invoice Link : TransactionID was -1 for invoice ID " + this.mInvoiceID.ToString());

                    // Credit-note sales and write-offs are skipped here as well as being rejected
                    // by SaveInvoice.
                    if (Tran.ExpenseTypeID != (int)Enums.ExpenseType.CreditNoteSales && Tran.ExpenseTypeID != (int)Enums.ExpenseType.WriteOffs)
                    {
                        #region Get transactions for this invoice

                        // For example, an invoice for contact 5 with no account skips a
                        // transaction for contact 7 that is neither a commission nor on a
                        // conference reservation, but links the same transaction when it is for
                        // contact 5. A non-positive mContactID or mAccountID switches that check
                        // off. A conference reservation or a commission expense bypasses only the
                        // contact check, never the account check on the next line.
                        bool canAdd =
                            linkedToRes ||
                            (Tran.ExpenseTypeID > 0 && Tran.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Commissions) ||
                            ((mContactID <= 0 || Tran.ContactID == mContactID));

                        canAdd = canAdd && (mAccountID <= 0 || Tran.AccountID == mAccountID || Tran.AccountID == mAccountID);

                        if (canAdd)
                        {
                            lID = SdlSequence.GetNextValue("SxInvoiceTransaction");

                            // prepare the query
                            objCommand = new SqlCommand("INSERT INTO SxInvoiceTransaction (LinkID,InvoiceID,TransactionID,Amount,IsPayment,IsAllocated,IsCancelled,DateCreated) VALUES (@LinkID,@InvoiceID,@TransactionID,@Amount,@IsPayment,@IsAllocated,@IsCancelled,@DateCreated)", conn);

                            // add the parameters
                            objCommand.Parameters.Add("@LinkID", SqlDbType.Int).Value = lID;
                            // Every row links to the ID that SaveInvoice has just inserted.
                            objCommand.Parameters.Add("@InvoiceID", SqlDbType.Int).Value = mInvoiceID;
                            objCommand.Parameters.Add("@TransactionID", SqlDbType.Int).Value = Tran.TransactionID;
                            objCommand.Parameters.Add("@Amount", SqlDbType.Decimal).Value = Tran.Amount;

                            // IsPayment is set from the first matching rule: products, levies and packages
                            // are charges, payments and expenses are payments, and open balances
                            // are charges. If none matches, no @IsPayment parameter is added, and
                            // SQL Server rejects the command for the missing parameter.
                            if (Tran.ProductID > 0 || Tran.LevyID > 0 || Tran.PackageID > 0)
                                objCommand.Parameters.Add("@IsPayment", SqlDbType.Bit).Value = false;
                            else if (Tran.PaymentTypeID > 0 || Tran.ExpenseTypeID > 0)
                                objCommand.Parameters.Add("@IsPayment", SqlDbType.Bit).Value = true;
                            else if (Tran.IsOpenBalance)
                                objCommand.Parameters.Add("@IsPayment", SqlDbType.Bit).Value = false;

                            // IsAllocated false marks the row as an invoice line; getTransactions
                            // reads back exactly these rows.
                            objCommand.Parameters.Add("@IsAllocated", SqlDbType.Bit).Value = false;
                            objCommand.Parameters.Add("@IsCancelled", SqlDbType.Bit).Value = false;
                            objCommand.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = DateTime.Now;

                            // execute the query
                            if (objCommand.ExecuteNonQuery() == 1)
                                newTranList.Add(Tran);
                        }

                        #endregion
                    }
                }

                // Only transactions whose insert reported one row were collected, so mTransactions
                // now matches the link rows written for this invoice.
                mTransactions = newTranList;

                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error updating Invoice Link" + this.mInvoiceID.ToString(), ex);
            }
        }

        // Add Commission transaction to Invoice
        private void addCommissionTranToInvoice(int invID, SdhTransaction trans)
        {
            // Links one transaction to invID as a payment line, with IsPayment true and
            // IsAllocated false. Nothing happens when this instance has no account or no held
            // transactions, although the row is written from invID and trans rather than from this
            // instance's fields. Errors are rethrown wrapped with invID.
            if (this.AccountID <= 0)
                return;
            int lID;
            var conn = Utils.newConnection();

            if (this.mTransactions == null)
                return;

            try
            {
                // open the connection
                conn.Open();

                // get the id
                lID = SdlSequence.GetNextValue("SxInvoiceTransaction");

                string SQLString = "INSERT INTO SxInvoiceTransaction (LinkID,InvoiceID,TransactionID,Amount,IsPayment,IsAllocated,IsCancelled,DateCreated) VALUES (@LinkID,@InvoiceID,@TransactionID,@Amount,@IsPayment,@IsAllocated,@IsCancelled,@DateCreated)";

                // prepare the query
                SqlCommand objCommand = new SqlCommand(SQLString, conn);

                // add the parameters
                objCommand.Parameters.Add("@LinkID", SqlDbType.Int).Value = lID;
                objCommand.Parameters.Add("@InvoiceID", SqlDbType.Int).Value = invID;
                objCommand.Parameters.Add("@TransactionID", SqlDbType.Int).Value = trans.TransactionID;
                objCommand.Parameters.Add("@Amount", SqlDbType.Decimal).Value = trans.Amount;
                objCommand.Parameters.Add("@IsPayment", SqlDbType.Bit).Value = true;
                objCommand.Parameters.Add("@IsAllocated", SqlDbType.Bit).Value = false;
                objCommand.Parameters.Add("@IsCancelled", SqlDbType.Bit).Value = false;
                objCommand.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = DateTime.Now;

                // execute the query
                objCommand.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error updating Invoice Link" + invID.ToString(), ex);
            }
        }

        /// <summary>
        /// Sums Amount and Tax1 over the transactions on the invoice's non-cancelled links,
        /// allocated ones included. In credit-note mode, payments are left out, as are credit-note
        /// sales, write-offs and the other listed expense type codes. For example, a 1000.00 charge
        /// with 150.00 tax plus one payment gives 1000.00 and 150.00 in credit-note mode, while
        /// plain mode also adds the payment's stored amount and tax.
        /// </summary>
        public static Structs.InvoiceAmount GetInvoiceAmountStruct(int pInvID, bool pIsCreditNote)
        {
            Structs.InvoiceAmount lAmountStruct = new Structs.InvoiceAmount();
            var conn = Utils.newConnection();
            try
            {
                string strSQL = "SELECT SdTransactions.Amount,SdTransactions.Tax1 FROM SdTransactions (NOLOCK) INNER JOIN SxInvoiceTransaction (NOLOCK) ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE SxInvoiceTransaction.InvoiceID=" + pInvID.ToString() + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false);

                if (pIsCreditNote)
                {
                    strSQL = strSQL +
                        " AND SdTransactions.PaymentTypeID IS NULL AND (SdTransactions.ExpenseTypeID IS NULL OR (SdTransactions.ExpenseTypeID<>" + 
                        (int)Enums.ExpenseType.CreditNoteSales + " AND SdTransactions.ExpenseTypeID<>" + 
                        (int)Enums.ExpenseType.WriteOffs + " AND SdTransactions.ExpenseTypeID<>" + 
                        "17" + " AND SdTransactions.ExpenseTypeID<>" + 
                        "18" + " AND SdTransactions.ExpenseTypeID<>" + 
                        "19" + " AND SdTransactions.ExpenseTypeID<>" + 
                        "6" + "))";
                }

                // get the data
                SqlCommand objCommand = new SqlCommand(strSQL, conn);
                conn.Open();
                SqlDataReader SQLReader;
                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    // GetDecimal throws on a NULL Amount or Tax1, and that error surfaces as the
                    // wrapped exception below.
                    lAmountStruct.Amount += SQLReader.GetDecimal(0);

                    lAmountStruct.TaxAmount += SQLReader.GetDecimal(1);
                }

                SQLReader.Close();
                conn.Close();

                return lAmountStruct;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get Invoice Amount", ex);
            }
        }

        // Get Invoice Amount
        public static decimal GetInvoiceAmount(int pInvID, bool pIsCreditNote, out decimal pTaxAmount)
        {
            // Runs the same query with the same filters as GetInvoiceAmountStruct, returning the
            // amount and passing the tax total out through pTaxAmount, which is 0 when no row
            // matches.
            string strSQL;

            SqlDataReader SQLReader;
            var conn = Utils.newConnection();
            decimal lAmount = 0.0M;
            pTaxAmount = 0.0M;
            try
            {
                strSQL = "SELECT SdTransactions.Amount,SdTransactions.Tax1 FROM SdTransactions (NOLOCK) INNER JOIN SxInvoiceTransaction (NOLOCK) ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE SxInvoiceTransaction.InvoiceID=" + pInvID.ToString() + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false);

                if (pIsCreditNote)
                {
                    strSQL = strSQL +
                        " AND SdTransactions.PaymentTypeID IS NULL AND (SdTransactions.ExpenseTypeID IS NULL OR (SdTransactions.ExpenseTypeID<>" +
                        ((int)Enums.ExpenseType.CreditNoteSales).ToString() + " AND SdTransactions.ExpenseTypeID<>" +
                        ((int)Enums.ExpenseType.WriteOffs).ToString() + " AND SdTransactions.ExpenseTypeID<>" +
                        "17" + " AND SdTransactions.ExpenseTypeID<>" +
                        "18" + " AND SdTransactions.ExpenseTypeID<>" +
                        "19" + " AND SdTransactions.ExpenseTypeID<>" +
                        "6" + "))";
                }

                // get the data
                SqlCommand objCommand = new SqlCommand(strSQL, conn);
                conn.Open();
                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    lAmount += SQLReader.GetDecimal(0);

                    pTaxAmount += SQLReader.GetDecimal(1);
                }

                SQLReader.Close();
                conn.Close();

                return lAmount;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get Invoice Amount", ex);
            }
        }

        public static bool IsAllTransactionsInvoiced(int pResID)
        {
            // Checks the whole reservation, with no account or contact filter.
            return IsAllTransactionsInvoiced(pResID, -1, -1);
        }

        public static bool IsAllTransactionsInvoiced(int pResID, int pAccID, int pContactID)
        {
            var result = false;

            // A non-positive reservation ID returns false without querying.
            if (pResID <= 0 )
                return false;

            // Counts the reservation's non-cancelled transactions, optionally narrowed by account
            // and contact, that are on no non-cancelled link; transactions with the two listed
            // expense type codes are not counted. The result is true when that count is zero. For
            // example, a reservation with one charge on a live invoice and one unlinked charge
            // returns false; non-positive pAccID or pContactID drop that filter.
            string lQuery = " WHERE SdTransactions.ReservationID=" + pResID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL";

            if (pAccID > 0)
            {
                lQuery = lQuery + " AND SdTransactions.AccountID=" + pAccID.ToString();
            }

            if (pContactID > 0)
            {
                lQuery = lQuery + " AND SdTransactions.ContactID=" + pContactID.ToString();
            }

            lQuery = lQuery + " AND (ExpenseTypeID IS NULL OR (ExpenseTypeID IS NOT NULL AND ((ExpenseTypeID<>" + "2" + ") AND (ExpenseTypeID<>" + "6" + "))))";

            lQuery = lQuery + " AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")";

            if (Utils.CountRows("SdTransactions", lQuery) <= 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public static bool IsAllConfTransactionsInvoiced(int pConfResID)
        {
            var result = false;

            if (pConfResID <= 0)
                return false;

            // Applies the same test as IsAllTransactionsInvoiced, keyed on the conference
            // reservation instead, with no account or contact narrowing.
            string lQuery = " WHERE SdTransactions.Conf_ReservationID=" + pConfResID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL";

            lQuery = lQuery + " AND (ExpenseTypeID IS NULL OR (ExpenseTypeID IS NOT NULL AND ((ExpenseTypeID<>" + "2" + ") AND (ExpenseTypeID<>" + "6" + "))))";

            lQuery = lQuery + " AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")";

            if (Utils.CountRows("SdTransactions", lQuery) <= 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public static bool ProFormaInvoices(int pResID)
        {
            // Returns true when the active venue has any pro-forma invoice for the reservation;
            // cancelled invoices are included because IsCancelled is not filtered.
            string lQry = "WHERE ReservationID=" + pResID.ToString() + " AND IsProforma=" + Utils.SQLBoolean(true) + " AND VenueID="+ SdlCache.ActiveVenue.VenueID;
            return (Utils.CountRows("SdInvoices", lQry) > 0);
        }
        // Get list of invoices
        public void GetInvoiceList()
        {
            // Replaces mInvoiceList with the ID, issue date and comments of every non-cancelled
            // invoice at the active venue, in the order the database returns them. The new empty
            // list is assigned before the query, so after a failure it is empty and the error is
            // rethrown.
            string strWhere;
            SqlDataReader SQLReader;
            var conn = Utils.newConnection();

            strWhere = " WHERE VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND IsCancelled=" + Utils.SQLBoolean(false);

            mInvoiceList = new List<Structs.InvoiceList>();

            try
            {
                // get the data
                string SQLString = "SELECT InvoiceID,IssueDate,Comments FROM SdInvoices" + strWhere;

                conn.Open();

                SqlCommand objCommand = new SqlCommand(SQLString, conn);
                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    Structs.InvoiceList lItem = new Structs.InvoiceList();
                    lItem.mInvoiceID = Utils.SQLGetId(SQLReader, 0);
                    lItem.mDate = SQLReader.GetDateTime(1);
                    lItem.mDescription = SQLReader.IsDBNull(2) ? "" : SQLReader.GetString(2);

                    mInvoiceList.Add(lItem);
                }
                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception(ex.Message, ex);
            }
        }

        // Get Invoice Payments

        public static decimal GetInvoicePayments(int pInvoiceID)
        {
            // connect to the database
            var conn = Utils.newConnection();
            // Sums the link Amounts flagged IsPayment whose transaction has a payment type and is
            // not cancelled. The link's own IsCancelled and IsAllocated flags are not filtered,
            // and NULL amounts count as zero.
            SqlDataReader SQLReader;
            decimal lPaymentTot = 0.0M;

            try
            {
                // get the data
                string SQLString = "SELECT SxInvoiceTransaction.Amount FROM SxInvoiceTransaction INNER JOIN SdTransactions ON SxInvoiceTransaction.TransactionID=SdTransactions.TransactionID WHERE InvoiceID=" + pInvoiceID.ToString()
                                   + " AND IsPayment=" + Utils.SQLBoolean(true) + " AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL";

                conn.Open();

                SqlCommand objCommand = new SqlCommand(SQLString, conn);
                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    lPaymentTot += SQLReader.IsDBNull(0) ? 0.0M : SQLReader.GetDecimal(0);
                }

                // tidy up
                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception(ex.Message, ex);
            }

            return lPaymentTot;
        }

        // Void Invoice and Related transactions
        public bool VoidInvoice(int invoiceID, string reason, int pActiveUserID, bool pCancelPosTrans = true)
        {
            // Cancels invoiceID in order: it marks the SdInvoices row cancelled with reason, time
            // and user, then cancels all its link rows, optionally cancels the held transactions,
            // and finally reverses its write-offs. If the first update changes no row, nothing
            // else runs and false is returned. The result is true only when some link row was
            // cancelled, so an invoice row without links returns false even though it was
            // cancelled.
            bool blnResult = false;
            var conn = Utils.newConnection();

            try
            {
                // prepare the query
                SqlCommand objCommand = new SqlCommand("UPDATE SdInvoices SET IsCancelled=" + Utils.SQLBoolean(true) + ",CancelDate=@CancelDate,CancelReason=" + Utils.SQLString(reason, true) + ",Cancel_UserID=" + Utils.SQLSetIdStr(pActiveUserID) + " WHERE InvoiceID=" + invoiceID.ToString(), conn);
                objCommand.Parameters.Add("@CancelDate", SqlDbType.DateTime).Value = DateTime.Now;

                conn.Open();
                // Update SdInvoice table
                if (objCommand.ExecuteNonQuery() > 0)
                {
                    // Update SxInvoiceTransaction table
                    blnResult = ((new SqlCommand("UPDATE SxInvoiceTransaction SET IsCancelled=" + Utils.SQLBoolean(true) + " WHERE InvoiceID=" + invoiceID.ToString(), conn).ExecuteNonQuery() > 0) ? true : false);

                    // This step reads this instance's mReservationID, mAccountID and
                    // mTransactions, not the invoiceID argument. It acts only when this object
                    // holds that invoice and the invoice has neither a reservation nor an account.
                    if (pCancelPosTrans && this.mReservationID <= 0 && this.mAccountID <= 0)
                    {
                        if (this.mTransactions != null)
                        {
                            for (int l = 0; l < this.mTransactions.Count; l++)
                            {
                                this.mTransactions[l].CancelTransaction(reason, pActiveUserID, true);
                            }
                        }
                    }

                    // Write-offs are reversed whenever the invoice row was updated, whatever the
                    // link update returned.
                    reverseInvoiceWriteOffs(invoiceID, pActiveUserID);
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel Invoice", ex);
            }

            return blnResult;
        }

        /// <summary>
        /// Cancels every non-cancelled write-off transaction that names the invoice, recording
        /// pActiveUserID and the reason Cancel Invoice. Each one is loaded and cancelled while the
        /// reader is still open; a transaction that fails to load is skipped. Errors are rethrown
        /// wrapped.
        /// </summary>
        private void reverseInvoiceWriteOffs(int pInvoiceID, int pActiveUserID)
        {
            var conn = Utils.newConnection();
            try
            {
                SqlCommand objCommand = new SqlCommand("SELECT TransactionID FROM SdTransactions WHERE ExpenseTypeID = " + ((int)Enums.ExpenseType.WriteOffs).ToString() + " AND Cancel_TransactionID IS NULL AND WriteOff_InvoiceID =" + pInvoiceID.ToString(), conn);
                conn.Open();

                SqlDataReader SQLReader = objCommand.ExecuteReader();
                SdhTransaction lTrans;

                while (SQLReader.Read())
                {
                    lTrans = new SdhTransaction();

                    if (lTrans.Load(Utils.SQLGetId(SQLReader, 0)))
                        lTrans.CancelTransaction("Cancel Invoice", pActiveUserID);
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not reverse write offs on invoice", ex);
            }
        }
     
        /// <summary>
        /// Returns -1 when no commission is deducted for the account and rate name. Otherwise
        /// returns the ID of an invoice on the reservation that has a non-cancelled link to a
        /// non-cancelled transaction with one of the three listed expense type codes, or -1 when
        /// there is none. TOP 1 without ORDER BY leaves the choice among several invoices to the
        /// database.
        /// </summary>
        public static int CommissionInvoiced(int pOtherAccID, int pRateNameID, int pReservationID)
        {
            int lRes = -1;

            if (!SdhAccountRates.GetCommDeducted(pOtherAccID, pRateNameID))
                return lRes;

            SqlDataReader SQLReader;
            var conn = Utils.newConnection();

            try
            {
                // get the data
                string SQLString =
                      "  SELECT top 1 SdInvoices.InvoiceID " +
                      "FROM SdInvoices INNER JOIN SxInvoiceTransaction ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID " +
                      "WHERE SxInvoiceTransaction.TransactionID in (select TransactionID from SdTransactions" +
                                " where Cancel_TransactionID is null AND " +
                                "(ExpenseTypeID=" + "21" +
                                " OR ExpenseTypeID=" + "2" +
                                " OR ExpenseTypeID=" + "6" + "))" +
                            " AND SxInvoiceTransaction.InvoiceID in (select InvoiceID from SdInvoices where ReservationID=" +
                            pReservationID.ToString() + ") AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false);

                conn.Open();

                SqlCommand objCommand = new SqlCommand(SQLString, conn);
                SQLReader = objCommand.ExecuteReader();

                if (SQLReader.Read())
                {
                    lRes = Utils.SQLGetId(SQLReader, 0);
                }

                // tidy up
                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not check Invoice", ex);
            }

            return lRes;
        }
               
        /// <summary>
        /// Detaches an invoice and its linked transactions from their reservation inside one
        /// database transaction. The invoice loses ReservationID and Conf_ReservationID, then every
        /// transaction on a non-cancelled link loses ReservationID and
        /// TransferedFrom_ReservationID. Both updates must change rows or both are rolled back, so
        /// an invoice whose links are all cancelled stays unchanged and false is returned. The
        /// activity entry is written only after the commit.
        /// </summary>
        public static bool MoveInvoice(int invoiceID, int pActiveUserID)
        {
            bool lRes = false;
            var conn = Utils.newConnection();
            SqlTransaction lSqlTran = null;

            try
            {
                string lSql = "UPDATE SdInvoices SET ReservationID=" + Utils.SQLSetIdStr(-1) + ",Conf_ReservationID=" + Utils.SQLSetIdStr(-1) + " WHERE InvoiceID=" + invoiceID.ToString();

                conn.Open();

                lSqlTran = conn.BeginTransaction();

                // prepare the query
                SqlCommand objCommand = new SqlCommand(lSql, conn);
                objCommand.Transaction = lSqlTran;

                if (objCommand.ExecuteNonQuery() > 0)
                {
                    objCommand = new SqlCommand("UPDATE SdTransactions SET ReservationID=NULL, TransferedFrom_ReservationID=NULL WHERE SdTransactions.TransactionID IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.InvoiceID=" + invoiceID.ToString() + " AND SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")", conn);
                    objCommand.Transaction = lSqlTran;

                    lRes = (objCommand.ExecuteNonQuery() > 0 ? true : false);
                }

                if (lRes)
                {
                    if (lSqlTran != null)
                        lSqlTran.Commit();

                    SdlActivityLog.AddActivity("User moved invoice to debtors", Enums.ActivityCategory.Invoice, invoiceID, pActiveUserID);
                }
                else
                {
                    if (lSqlTran != null)
                        lSqlTran.Rollback();
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                if (lSqlTran != null)
                    lSqlTran.Rollback();

                conn.Close();
                throw new Exception("Could not move Invoice", ex);
            }

            return lRes;
        }

        public void CancelResInvoices(int resID, int pActiveUserID)
        {
            // Uses the default reason Invoice Cancelled.
            this.CancelResInvoices(resID, "Invoice Cancelled", pActiveUserID);
        }

        /// <summary>
        /// Voids each non-cancelled invoice of the reservation that passes
        /// allowedToCancelResInvoice, calling VoidInvoice on this instance. Invoices refused by the
        /// checks are skipped without notice, and the caller is not told which ones were voided.
        /// The first error stops the loop and is rethrown wrapped.
        /// </summary>
        public void CancelResInvoices(int resID, string pCancelReason, int pActiveUserID)
        {
            SqlDataReader SQLReader;
            var conn = Utils.newConnection();

            try
            {
                string SQLString = "SELECT InvoiceID FROM SdInvoices WHERE IsCancelled=" + Utils.SQLBoolean(false) + " AND ReservationID=" + resID.ToString();
                conn.Open();
                SqlCommand objCommand = new SqlCommand(SQLString, conn);
                SQLReader = objCommand.ExecuteReader();

                int lInvID;

                while (SQLReader.Read())
                {
                    lInvID = Utils.SQLGetId(SQLReader, 0);

                    if (allowedToCancelResInvoice(lInvID, resID, pActiveUserID))
                        this.VoidInvoice(lInvID, pCancelReason, pActiveUserID);
                }

                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel Invoice", ex);
            }
        }

        /// <summary>
        /// Every check must pass, and the first one that fails returns false. The user must hold
        /// the CancelInvoice right, ESD must be off and the venue must allow invoice cancelling.
        /// The reservation status ID must be at most 2, and the invoice must load as not cancelled.
        /// It must have no live credit-note transactions, no allocation whose transaction has a
        /// MonthEndID (AllowCancel), and no export ID.
        /// </summary>
        private bool allowedToCancelResInvoice(int pInvoiceID, int pResID, int pActiveUserID)
        {
            if (!SdhUserSecurity.UserMayExecute(pActiveUserID, (int)Enums.Functions.CancelInvoice))
                return false;

            // if using ESD
            if (SdlCache.ActiveVenue.ESDActive)
                return false;

            // if not using ESD check if allowed to cancel
            if (!SdlCache.ActiveVenue.AllowInvoiceCancel)
                return false;

            if (SdhReservation.GetReservationStatusID(pResID) > 2)
                return false;

            // Check if the Invoice was not cancelled already
            var lInv = new SdhInvoice(pInvoiceID);
            if (lInv.IsCancelled)
                return false;

            // check if there are transactions on the invoice that has been credited
            if (Utils.CountRows("SdTransactions", "WHERE Cancel_TransactionID IS NULL AND CreditNote_InvoiceID = " + lInv.InvoiceID.ToString()) > 0)
                return false;

            // check if invoice has any allocations
            if (!AllowCancel(lInv.InvoiceID))
                return false;

            // check if invoice has been exported
            if (Utils.CountRows("SdInvoices",
                          "WHERE Pastel_ExportID IS NOT NULL AND InvoiceID=" + lInv.InvoiceID.ToString()) > 0)
                return false;

            // if so cancelling is allowed
            return true;
        }

        public void cancelAccountInvoices(int pResID, int pAccountID, int pContactID, int pActiveUserID)
        {
            // Uses the default reason Invoice Cancelled.
            this.cancelAccountInvoices(pResID, pAccountID, pContactID, "Invoice Cancelled", pActiveUserID);            
        }

        /// <summary>
        /// Voids every non-cancelled invoice of the reservation, narrowed by account when
        /// pAccountID is positive, otherwise by contact when pContactID is positive, otherwise
        /// taking all of them. Unlike CancelResInvoices, no permission, ESD, export or allocation
        /// checks run before voiding.
        /// </summary>
        public void cancelAccountInvoices(int pResID, int pAccountID, int pContactID, string pCancelReason, int pActiveUserID)
        {
            string lQry;
            SqlDataReader SQLReader;
            var conn = Utils.newConnection();
            try
            {
                lQry = "SELECT InvoiceID FROM SdInvoices WHERE IsCancelled=" + Utils.SQLBoolean(false) + " AND ReservationID=" + pResID.ToString();

                if (pAccountID > 0)
                    lQry = lQry + " AND AccountID=" + pAccountID.ToString();
                else if (pContactID > 0)
                    lQry = lQry + " AND ContactID=" + pContactID.ToString();

                conn.Open();
                SqlCommand objCommand = new SqlCommand(lQry, conn);
                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    this.VoidInvoice(Utils.SQLGetId(SQLReader, 0), pCancelReason, pActiveUserID, true);
                }

                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel Invoice", ex);
            }
        }

        /// <summary>
        /// Returns the InvoiceID of a non-cancelled link for the transaction, or -1 when there is
        /// none. ExecuteScalar takes the first row, so with several live links the database chooses
        /// which one; the direct cast requires an int column.
        /// </summary>
        public static int GetTranInvoiceID(int tranID)
        {
            var conn = Utils.newConnection();

            object lVal;
            int invID = -1;

            try
            {
                SqlCommand objCommand = new SqlCommand("SELECT InvoiceID FROM SxInvoiceTransaction WHERE TransactionID=" + tranID.ToString() + " AND IsCancelled=" + Utils.SQLBoolean(false), conn);
                conn.Open();
                lVal = objCommand.ExecuteScalar();
                if (lVal != (Convert.DBNull) && lVal != null)
                    invID = (int) lVal;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel Invoice", ex);
            }

            return invID;
        }


        /// <summary>
        /// Sums Amount over every link row of the invoice, whatever its cancelled or allocated
        /// flags. Returns 0 when there are none, because SUM then yields DBNull.
        /// </summary>
        public static decimal InvoiceTotal(int invoiceID)
        {
            var conn = Utils.newConnection();
            object lVal;
            decimal lTotal = 0;

            try
            {
                SqlCommand objCommand = new SqlCommand("SELECT SUM(Amount) FROM SxInvoiceTransaction WHERE InvoiceID=" + invoiceID.ToString(), conn);
                conn.Open();
                lVal = objCommand.ExecuteScalar();
                if (lVal != (Convert.DBNull) && lVal != null)
                    lTotal = Convert.ToDecimal(lVal);
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not cancel Invoice", ex);
            }

            return lTotal;
        }
               
        public static int CountGuestInvoicesOnReservation(int pResID)
        {
            return countInvoicesOnReservation(pResID, false);
        }


        public static int CountAccountInvoicesOnReservation(int pResID)
        {
            return countInvoicesOnReservation(pResID, true);
        }


        /// <summary>
        /// Counts the reservation's non-cancelled invoices. Account invoices are those with an
        /// AccountID and guest invoices those with a ContactID, so an invoice carrying both is
        /// counted by both.
        /// </summary>
        private static int countInvoicesOnReservation(int pResID, bool pOnAccount)
        {
            string lQry = string.Empty;
            if (pOnAccount)
                lQry =  " WHERE IsCancelled=" + Utils.SQLBoolean(false) +
                        " AND ReservationID=" + pResID.ToString() +
                        " AND AccountID IS NOT NULL";
            else
                lQry = " WHERE IsCancelled=" + Utils.SQLBoolean(false) +
                        " AND ReservationID=" + pResID.ToString() + " AND ContactID IS NOT NULL";

            return Utils.CountRows("SdInvoices", lQry);
        }

        /// <summary>
        /// Returns the ID of a non-cancelled invoice for the conference reservation, or -1. When
        /// there are several, only the first row read is used.
        /// </summary>
        public static int GetInvoiceIDOnConference(int pConfResID)
        {
            int res = -1;
            var conn = Utils.newConnection();
            SqlDataReader reader;
            try
            {
                SqlCommand objCommand = new SqlCommand("SELECT InvoiceID FROM SdInvoices WHERE IsCancelled=" + Utils.SQLBoolean(false) + " AND Conf_ReservationID=" + pConfResID.ToString(), conn);
                conn.Open();

                reader = objCommand.ExecuteReader();

                if (reader.Read())
                    res = Utils.SQLGetId(reader, 0);

                reader.Close();
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get invoice ID", ex);
            }

            return res; 
        }

        /// <summary>
        /// Account mode picks an invoice that has an AccountID and guest mode one that has none.
        /// The guest test is on AccountID IS NULL, not on ContactID as in
        /// countInvoicesOnReservation.
        /// </summary>
        public static int GetInvoiceIDOnReservation(int pResID, bool pOnAccount)
        {
            int res = -1;
            var conn = Utils.newConnection();
            SqlDataReader reader;
            string lQry;

            try
            {
                lQry = "SELECT InvoiceID FROM SdInvoices";

                if (pOnAccount)
                    lQry = lQry + " WHERE IsCancelled=" + Utils.SQLBoolean(false) + " AND ReservationID=" + pResID.ToString() + " AND AccountID IS NOT NULL";
                else
                    lQry = lQry + " WHERE IsCancelled=" + Utils.SQLBoolean(false) + " AND ReservationID=" + pResID.ToString() + " AND AccountID IS NULL";

                SqlCommand objCommand = new SqlCommand(lQry, conn);
                conn.Open();

                reader = objCommand.ExecuteReader();

                if (reader.Read())
                    res = Utils.SQLGetId(reader, 0);
                
                reader.Close();
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get invoice ID", ex);
            }

            return res;
        }

        public static bool IsResTransInvoiced(int pReservationID, int pGroupReservationFolio, int pConfResID)
        {
            // Passing MinValue for both dates turns the date-window test off.
            return IsResTransInvoiced(pReservationID, pGroupReservationFolio, pConfResID, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Tells whether any invoiced transaction belongs to the reservation, optionally within a
        /// stay window.
        /// </summary>
        public static bool IsResTransInvoiced(int pReservationID, int pGroupReservationFolio, int pConfResID, DateTime pDateArrival, DateTime pDateDeparture)
        {
            List<SdhTransaction> lTransList = null;

            var lTran = new SdhTransaction(Enums.TransactionTypes.Income);

            // A conference booking and a plain reservation both call GetResGroupTrans with the
            // reservation ID and false; a positive group folio calls it with the folio and true.
            if(pConfResID > 0)
                lTransList = SdhTransaction.GetResGroupTrans(pReservationID, false);
            else if(pGroupReservationFolio > 0)
                lTransList = SdhTransaction.GetResGroupTrans(pGroupReservationFolio, true);
            else
                lTransList = SdhTransaction.GetResGroupTrans(pReservationID, false);
            
            if (lTransList != null)
            {
                for (int i = 0; i < lTransList.Count; i++)
                {
                    // A transaction counts when it is on pReservationID, or when it is an
                    // accommodation product whose OriginalReservationID is pReservationID.
                    if (lTransList[i].ReservationID == pReservationID || (!SdhProducts.IsNonAccommodation(lTransList[i].ProductID) && lTransList[i].OriginalReservationID == pReservationID))
                    {
                        if (SdhTransaction.IsInvoiced(lTransList[i].TransactionID))
                        {
                            // The first counted transaction that is invoiced returns true when
                            // either date is MinValue. Otherwise its effective date must fall in
                            // [arrival, departure): with arrival on day 1 and departure on day 4,
                            // an invoiced charge on day 3 returns true, while one on day 4 is
                            // passed over.
                            if(pDateArrival == DateTime.MinValue || pDateDeparture == DateTime.MinValue)
                                return true;

                            if(pDateArrival <= lTransList[i].DateEffective && pDateDeparture > lTransList[i].DateEffective)
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a credit-note-sales expense transaction that reverses the invoice's creditable
        /// charges, then allocates it back to the invoice. Exceptions are rethrown with the inner
        /// message appended.
        /// </summary>
        public static Structs.ResponseStruct CreateCreditNoteOnInvoice(int pInvID, int pActiveUserID)
        {
            Structs.ResponseStruct lResponse; 
            SdhInvoice lInvoice;
            SdhTransaction lCreditNote;

            try
            {
                lResponse = new Structs.ResponseStruct();
                lResponse.ID = pInvID;
                lResponse.Result = true;
                lResponse.MessageText = string.Empty;
                lResponse.CaptionText = string.Empty;

                lInvoice = new SdhInvoice(pInvID);
                lCreditNote = new SdhTransaction(Enums.TransactionTypes.Expense);
                decimal amount = 0.0M, taxAmount = 0.0M;
                // The amount and tax come from GetInvoiceAmount in credit-note mode and are
                // negated below, so 1150.00 with 150.00 tax becomes -1150.00 with -150.00.
                amount = SdhInvoice.GetInvoiceAmount(lInvoice.InvoiceID, true, out taxAmount);

                lCreditNote.VenueID = lInvoice.VenueID;
                lCreditNote.ExpenseTypeID = (int)Enums.ExpenseType.CreditNoteSales;
                lCreditNote.Comments = "Credit Note (" + lInvoice.InvoiceID + ")";
                lCreditNote.Amount = amount * -1;
                lCreditNote.Tax1 = taxAmount * -1;
                lCreditNote.UserID = pActiveUserID;
                lCreditNote.AccountID = lInvoice.AccountID;
                lCreditNote.DateEffective = lCreditNote.DateCreated = DateTime.Now;
                lCreditNote.CreditNote_InvoiceID = lInvoice.InvoiceID;
                lCreditNote.ReservationID = lInvoice.ReservationID;

                // An account invoice bills the account. Otherwise the conference reservation and
                // contact are copied too; the reservation is copied in both cases.
                if (lCreditNote.AccountID <= 0)
                {
                    lCreditNote.ConfResID = lInvoice.ConfResID;
                    lCreditNote.ContactID = lInvoice.ContactID;
                }

                if (!SdhTransaction.SaveReservationTransaction(ref lCreditNote, pActiveUserID))
                {
                    lResponse.MessageText = "Error generating the Credit Note !";
                    lResponse.Result = false;
                    return lResponse;
                }

                // The credit note is already saved at this point, so a failed allocation returns
                // Result false with the new transaction left in place.
                if (!SdhAccReceivable.SavePaymentAllocation(lCreditNote.TransactionID, lInvoice.InvoiceID, lCreditNote.Amount, DateTime.Now))
                {
                    lResponse.Result = false;
                    lResponse.MessageText = "Could not allocate payment !";
                    return lResponse;
                }

                lResponse.Result = true;
                lResponse.MessageText = "The Credit Note was successfully processed !";
                lResponse.CaptionText = "Success";

                if (lResponse.Result)
                    SdlActivityLog.AddActivity("User generated Write Off", Enums.ActivityCategory.Invoice, lInvoice.InvoiceID, pActiveUserID);

                return lResponse;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not generate Credit Note\n" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Cancels all allocated links of the invoice except those of write-off and
        /// credit-note-sales transactions. It refuses first if any live allocation has a positive
        /// export ID.
        /// </summary>
        public static Structs.ResponseStruct RemoveAllocationOnInvoice(int pInvoiceID)
        {
            Structs.ResponseStruct lResponse;
            try
            {
                lResponse = new Structs.ResponseStruct();
                lResponse.ID = pInvoiceID;
                lResponse.Result = true;
                lResponse.MessageText = string.Empty;
                lResponse.CaptionText = string.Empty;

                if (Utils.CountRows("SxInvoiceTransaction", " WHERE InvoiceID=" + pInvoiceID.ToString() + " AND IsCancelled=" + Utils.SQLBoolean(false) + " AND IsAllocated=" + Utils.SQLBoolean(true) + " AND Pastel_ExportID > 0") > 0)
                {
                    lResponse.MessageText = "The allocations for these invoices have already been closed for export and cannot be removed";
                    lResponse.Result = false;
                    return lResponse;
                }

                // The UPDATE is followed by SELECT @@ROWCOUNT in the same batch, so the first cell
                // of the returned table is the number of links cancelled.
                DataTable lDts = SdlCache.GetDataTable(SdlCache.GetDataSet("UPDATE SxInvoiceTransaction SET IsCancelled=" + Utils.SQLBoolean(true) + " WHERE InvoiceID=" + pInvoiceID.ToString() + " AND IsAllocated=" + Utils.SQLBoolean(true) + " AND TransactionID IN (SELECT TransactionID FROM SdTransactions WHERE ExpenseTypeID IS NULL OR ExpenseTypeID NOT IN (" + ((int)Enums.ExpenseType.WriteOffs).ToString() + "," + ((int)Enums.ExpenseType.CreditNoteSales).ToString() + ")) SELECT @@ROWCOUNT"));
                // Result is true only when at least one link was cancelled; zero cancelled links
                // returns false with a message saying so.
                if (lDts != null && lDts.Rows != null && lDts.Rows.Count > 0 && lDts.Rows[0] != null && lDts.Rows[0].ItemArray != null && lDts.Rows[0].ItemArray.Length > 0 && Convert.ToInt32(lDts.Rows[0].ItemArray[0]) > 0)
                {
                    lResponse.MessageText = "All allocations have been removed from invoice #" + pInvoiceID.ToString() + ".";
                    lResponse.Result = true;
                }
                else
                {
                    lResponse.MessageText = "No allocations have been removed from invoice #" + pInvoiceID.ToString() + ".";
                    lResponse.Result = false;
                    return lResponse;
                }
                return lResponse;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not generate Credit Note\n" + ex.Message, ex);
            }
        }

        #region Invoice Details
        /// <summary>
        /// Builds display rows for an invoice. With pCheckShowAllocations it lists the invoice's
        /// live allocations, each loaded again as a transaction and dated from the link's
        /// DateCreated; otherwise it lists the held transactions, dated from DateEffective. The
        /// list is empty whenever pInvoice.Transactions is null, even in allocation mode. Each row
        /// is flagged payment if it has a payment type, else expense if it has an expense type,
        /// else charge.
        /// </summary>
        public static List<Structs.AllocInvoiceTransDetail> LoadTransInvoicesView(SdhInvoice pInvoice, bool pCheckShowAllocations)
        {
            List<Structs.AllocInvoiceTransDetail> lResponse = new List<Structs.AllocInvoiceTransDetail>();

            try
            {
                if (pInvoice.Transactions != null)
                {
                    if (pCheckShowAllocations)
                    {
                        foreach (var data in getAllocations(pInvoice.InvoiceID))
                        {

                            SdhTransaction lTrans = new SdhTransaction();
                            lTrans.Load(data.TransactionID);

                            Structs.AllocInvoiceTransDetail lAllocTrans = new Structs.AllocInvoiceTransDetail();
                            lAllocTrans.DateCreated = Convert.ToDateTime(data.DateCreated).ToString("dd MMMM yy");
                            lAllocTrans.Description = lTrans.Comments;
                            lAllocTrans.ReservationID = lTrans.ReservationID.ToString();
                            lAllocTrans.TransactionID = lTrans.TransactionID;
                            lAllocTrans.accountID = lTrans.AccountID > 0 ? SdlAccount.GetName(lTrans.AccountID) : "Guest";
                            lAllocTrans.Amount = data.Amount;
                            lAllocTrans.InvoiceID = lTrans.InvoiceID;
                            if (lTrans.PaymentTypeID > 0)
                                lAllocTrans.Payment = true;
                            else if (lTrans.ExpenseTypeID > 0)
                                lAllocTrans.Expense = true;
                            else
                                lAllocTrans.Charge = true;
                            lResponse.Add(lAllocTrans);
                        }
                    }
                    else
                    {
                        foreach (var data in pInvoice.Transactions)
                        {
                            Structs.AllocInvoiceTransDetail lAllocTrans = new Structs.AllocInvoiceTransDetail();
                            lAllocTrans.DateCreated = Convert.ToDateTime(data.DateEffective).ToString("dd MMMM yy");
                            lAllocTrans.Description = data.Comments;
                            lAllocTrans.ReservationID = data.ReservationID.ToString();
                            lAllocTrans.TransactionID = data.TransactionID;
                            lAllocTrans.accountID = data.AccountID > 0 ? SdlAccount.GetName(data.AccountID) : "Guest";
                            lAllocTrans.Amount = data.Amount;
                            lAllocTrans.InvoiceID = data.InvoiceID;
                            if (data.PaymentTypeID > 0)
                                lAllocTrans.Payment = true;
                            else if (data.ExpenseTypeID > 0)
                                lAllocTrans.Expense = true;
                            else
                                lAllocTrans.Charge = true;

                            lResponse.Add(lAllocTrans);
                        }
                    }

                }
                return lResponse;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Reads the invoice's live allocated links, with each transaction's comments (empty when
        /// NULL) and expense type taken from subqueries. The connection is closed in finally on
        /// both paths, and errors are rethrown with the message appended.
        /// </summary>
        public static List<Structs.AllocDetail> getAllocations(int pinvoiceID)
        {
            List<Structs.AllocDetail> lResponse = new List<Structs.AllocDetail>();
            var conn = Utils.newConnection();
            SqlDataReader SQLReader;

            try
            {
                string lSQL = "SELECT TransactionID, Amount, DateCreated, (SELECT ISNULL(Comments,'') FROM SdTransactions (NOLOCK) WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID), (SELECT ExpenseTypeID FROM SdTransactions (NOLOCK) WHERE SdTransactions.TransactionID = SxInvoiceTransaction.TransactionID) FROM SxInvoiceTransaction with(NoLock) where InvoiceID =" +
                              pinvoiceID.ToString() +
                              " AND IsCancelled=" + Utils.SQLBoolean(false) +
                              " AND IsAllocated =" + Utils.SQLBoolean(true);

                conn.Open();
                SqlCommand objCommand = new SqlCommand(lSQL, conn);

                //execute reader
                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    Structs.AllocDetail lItem = new Structs.AllocDetail
                        {
                            TransactionID = Utils.SQLGetId(SQLReader, 0),
                            Amount = Utils.SQLGetDecimal(SQLReader, 1),
                            DateCreated = Utils.SQLGetDateTime(SQLReader, 2),
                            Description =  Utils.SQLGetString(SQLReader, 3),
                            ExpenseTypeID = Utils.SQLGetId(SQLReader, 4)
                        };

                    lResponse.Add(lItem);
                }

                SQLReader.Close();
                return lResponse;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not find Allocations" + ex.Message, ex);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Changes the allocation date of one transaction on one invoice to pData.Date, unless that
        /// allocation already has an export ID; in that case nothing is updated and Result is false
        /// with a message. The loop runs over a one-item list holding pData.Invoice, so at most one
        /// UPDATE is built, and the invoice ID always comes from pData.Invoice.
        /// </summary>
        public static Structs.ResponseStruct InvoiceTransViewDateChange(Structs.UpdateInvoiceTransactionDate pData)
        {
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct() { ID = pData.Invoice.TransactionID, Result = true, MessageText = string.Empty, CaptionText = string.Empty };
            var conn = Utils.newConnection();

            try
            {
                List<Structs.AllocInvoiceTransDetail> lInvTrans = new List<Structs.AllocInvoiceTransDetail>();
                Structs.AllocInvoiceTransDetail lInv = new Structs.AllocInvoiceTransDetail();

                lInv = pData.Invoice;

                bool lInvTransCheck = false;
                string lSQLUpdate = "";
                lInvTrans.Add(lInv);

                for (int i = 0; i < lInvTrans.Count; i++)
                {
                    lInv = lInvTrans[i];
                    if (Utils.CountRows("SxInvoiceTransaction", "WHERE Pastel_ExportID IS NOT NULL AND TransactionID = " + lInv.TransactionID.ToString() + " AND InvoiceID = " + pData.Invoice.InvoiceID.ToString() + " AND IsCancelled = " + Utils.SQLBoolean(false) + " AND IsAllocated = " + Utils.SQLBoolean(true)) > 0)
                    {
                        lInvTransCheck = true;
                    }
                    else
                    {
                        lSQLUpdate = lSQLUpdate + " UPDATE SxInvoiceTransaction SET DateCreated=@Date WHERE Pastel_ExportID IS NULL AND TransactionID = " + lInv.TransactionID.ToString() + " AND InvoiceID = " + pData.Invoice.InvoiceID.ToString() + " AND IsCancelled = " + Utils.SQLBoolean(false) + " AND IsAllocated = " + Utils.SQLBoolean(true);   
                    }
                }

                conn.Open();
                // An empty statement means the only allocation was exported, so no command is
                // sent.
                if (!string.IsNullOrEmpty(lSQLUpdate))
                {
                    SqlCommand objCommand = new SqlCommand(lSQLUpdate, conn);
                    objCommand.Parameters.Add("@Date", SqlDbType.DateTime).Value = pData.Date;
                    objCommand.ExecuteNonQuery();
                }

                if (lInvTransCheck)
                {
                    lInvTransCheck = true;
                    lResponse.Result = false;
                    lResponse.MessageText = "One or more dates may not be altered. The invoice has already been exported to your accounting system.";
                }
                else
                {
                    lResponse.Result = true;
                }

                conn.Close();
                return lResponse;
            }
            catch (Exception ex)
            {
                throw new Exception("Transaction  date could not be changed" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reverses the invoice's live allocations one by one, after refusing at the start if any
        /// has a positive export ID. Write-offs, credit notes and transactions already in a
        /// finalised month end are not reversed but collected as messages. All others are reversed,
        /// and for a reservation invoice its balances are updated. Reversals are not rolled back:
        /// with three allocations, one a write-off, the other two are reversed and Result is still
        /// false with the write-off named.
        /// </summary>
        public static Structs.ResponseStruct RemoveAllocationViewInvoiceTrans(SdhInvoice pInvoice)
        {
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct() { ID = pInvoice.InvoiceID, Result = true, MessageText = string.Empty, CaptionText = string.Empty };
            if (Utils.CountRows("SxInvoiceTransaction", " WHERE InvoiceID=" + pInvoice.InvoiceID.ToString() + " AND IsCancelled=" + Utils.SQLBoolean(false) + " AND IsAllocated=" + Utils.SQLBoolean(true) + " AND Pastel_ExportID > 0") > 0)
            {
                lResponse.MessageText = "One or more dates may not be altered. The invoice has already been exported to your accounting system.";
                lResponse.Result = false;
                return lResponse;
            }
            List<Structs.AllocDetail> lList = new List<Structs.AllocDetail>();
            foreach (var data in getAllocations(pInvoice.InvoiceID))
            {
                SdhTransaction lTrans = new SdhTransaction();
                lTrans.Load(data.TransactionID);
                Structs.AllocDetail lAllocTrans = new Structs.AllocDetail
                                                      {
                                                          Description = lTrans.Comments,
                                                          TransactionID = lTrans.TransactionID,
                                                          ExpenseTypeID = lTrans.ExpenseTypeID,
                                                          Amount = data.Amount
                                                      };

                lList.Add(lAllocTrans);
            }

            // The per-transaction month-end query runs only when some month end has a GL date, so
            // sites with no finalised month end skip it.
            bool hasMonthEndRun = Utils.CountRows("SdlMonthEnds", " WHERE GLDateCreated IS NOT NULL") > 0;
            Structs.AllocDetail tran;
            List<string> lReset = new List<string>();
            for (int i = 0; i < lList.Count; i++)
            {
                tran = lList[i];
                if (tran.ExpenseTypeID == (int)Enums.ExpenseTypes.WriteOffs)
                {
                    lReset.Add(tran.Description + " is a write-off");
                }
                else if (tran.ExpenseTypeID == (int)Enums.ExpenseTypes.CreditNoteSales)
                {
                    lReset.Add(tran.Description + " is a credit note");
                }
                else if (hasMonthEndRun && Utils.CountRows("SdTransactions", " WHERE MonthEndID IS NOT NULL AND TransactionID=" + tran.TransactionID.ToString()) > 0)
                {
                    lReset.Add(tran.Description + " has been recorded on your month end finalized figures");
                }
                else
                {
                    // The first failing reversal returns at once, leaving earlier reversals in
                    // place and skipping later ones and the blocked-item message.
                    if (ReversePaymentAllocation(tran.TransactionID, pInvoice.InvoiceID))
                    {
                        if (pInvoice.ReservationID > 0)
                            SdhTransaction.UpdateBalances(pInvoice.ReservationID);
                    }
                    else
                    {
                        lResponse.MessageText = "Could not correct allocation";
                        lResponse.Result = false;
                        return lResponse;
                    }
                }
            }
            if (lReset != null && lReset.Count > 0)
            {
                var lMM = "";
                for (int i = 0; i < lReset.Count; i++)
                {
                    if (i > 0)
                        lMM = lMM + "\n";
                    lMM = lMM + lReset[i];
                    // The message lists blocked items one per line and stops after the 21st (index
                    // 20), adding an ellipsis.
                    if (i >= 20)
                    {
                        lMM = lMM + "\n...";
                        break;
                    }
                }
                
                lMM = lMM + "\n\nand can not be reversed.";

                lResponse.MessageText = lMM;
                lResponse.Result = false;
                return lResponse;
            }
            lResponse.MessageText = "Allocations have been removed from invoice #" + pInvoice.InvoiceID.ToString() + " .";
            lResponse.Result = true;
            return lResponse;
        }

        /// <summary>
        /// Returns false as soon as one live allocation's transaction has a positive MonthEndID.
        /// Returns true when there is none, including for an invoice without allocations.
        /// </summary>
        public static bool AllowCancel(int pInvoiceID)
        {
            bool result = true;
            var conn = Utils.newConnection();
            SqlDataReader SQLReader;
            try
            {

                SqlCommand objCommand = new SqlCommand("SELECT (SELECT trans.MonthEndID FROM SdTransactions as trans WHERE trans.TransactionID=sx.TransactionID) FROM SxInvoiceTransaction as sx WHERE sx.IsCancelled=" + Utils.SQLBoolean(false) + " AND sx.IsAllocated=" + Utils.SQLBoolean(true) + " AND sx.InvoiceID=" + pInvoiceID.ToString(), conn);
                conn.Open();

                SQLReader = objCommand.ExecuteReader();

                while (SQLReader.Read())
                {
                    if (Utils.SQLGetId(SQLReader, 0) > 0)
                    {
                        result = false;
                        break;
                    }
                }
                SQLReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not check allocation !", ex);
            }

            return result;
        }

        /// <summary>
        /// Cancels the transaction's link rows: only the one for pInvoiceID when it is positive,
        /// otherwise every link of the transaction on any invoice. If any row changed and the
        /// transaction is a credit-note sale, that transaction is also cancelled under the venue's
        /// interface user. Returns false for a non-positive ID or when no link changed.
        /// </summary>
        public static bool ReversePaymentAllocation(int pTransactionID, int pInvoiceID = -1)
        {
            bool lResult = false;
            var conn = Utils.newConnection();

            if (pTransactionID <= 0)
                return lResult;

            try
            {
                string lSql = "UPDATE SxInvoiceTransaction SET IsCancelled=" + Utils.SQLBoolean(true) +
                              " WHERE TransactionID=" + pTransactionID.ToString() +
                              (pInvoiceID > 0 ? " AND InvoiceID=" + pInvoiceID.ToString() : "");
                // prepare the query
                SqlCommand objCommand = new SqlCommand(lSql, conn);

                conn.Open();
                // Update SxInvoiceTransaction table
                lResult = (objCommand.ExecuteNonQuery() > 0 ? true : false);
                conn.Close();

                if (lResult)
                {
                    if (Utils.CountRows("SdTransactions", "WHERE ExpenseTypeID = " + 
                        ((int)Enums.ExpenseType.CreditNoteSales).ToString() + " AND TransactionID=" + 
                        pTransactionID.ToString()) > 0)
                    {
                        SdhTransaction lCreditNoteTrans = new SdhTransaction();
                        lCreditNoteTrans.Load(pTransactionID);

                        lCreditNoteTrans.CancelTransaction("Allocation Reversed", SdlCache.ActiveVenue.InterfaceUserID);
                    }
                }
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not correct allocation", ex);
            }

            return lResult;
        }

        /// <summary>
        /// Returns false when any accounting export closed after pDate, and true otherwise. With an
        /// export closed yesterday, a date two days back is refused while today's date at midnight
        /// is accepted. Errors are logged and rethrown wrapped.
        /// </summary>
        public static bool IsValidInvoiceDate(DateTime pDate)
        {
            try
            {
                if (Utils.CountRows("SdlAccountingExports", pDate, "WHERE DateClosed > @Date", "@Date") > 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Fatal);
                throw new Exception("Could not validate invoice date", ex);
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as one non-cancelled invoice of the conference or of the
        /// reservation has an issue date before pArrivalDate or after pDepartDate. Returns false
        /// when all lie within the range or there are none. For a stay from day 1 to day 5, an
        /// invoice issued on day 7 gives true. The comparisons include the time of day.
        /// </summary>
        public static bool GetInvoiceBetweenDates(int pConfResID, int pReservationID, DateTime pArrivalDate,  DateTime pDepartDate)
        {
            string lQry = string.Empty;
            DateTime lDateTimeID;
            bool result = false;
           
            try
            {
                lQry = "SELECT SdInvoices.IssueDate FROM SdInvoices (NOLOCK) WHERE (SdInvoices.Conf_ReservationID=" + pConfResID.ToString() + " OR SdInvoices.ReservationID = " + pReservationID.ToString() + ") AND SdInvoices.IsCancelled = " + Utils.SQLBoolean(false);

                using (SqlConnection conn = Utils.newConnection())
                {
                    using (var lCmd = new SqlCommand(lQry, conn))
                    {
                        conn.Open();
                        using (var lDrs = lCmd.ExecuteReader())
                        {
                            if (lDrs != null && lDrs.HasRows)
                            {
                                while (lDrs.Read())
                                {
                                    lDateTimeID = Utils.SQLGetDateTime(lDrs, 0);

                                    if (pArrivalDate > lDateTimeID || pDepartDate < lDateTimeID)
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get invoices between dates", ex);
            }
        }

        /// <summary>
        /// Lists invoices for a group reservation, an account or a single reservation, tested in
        /// that order through pIsGroup and then pIsAccount. Each row is built from the invoice's
        /// non-allocated links, grouped per invoice. Allocations and balance come from
        /// SdhDebtor.LoadInvoiceDetailsForGuestOrAcc. Cancelled invoices appear only when
        /// pShowCancel is true.
        /// </summary>
        public static List<Structs.InvoiceViewStruct> LoadInvoicesView(int pID, bool pIsAccount, bool pIsGroup, bool pShowCancel)
        {
           List<Structs.InvoiceViewStruct> lInvolist = new List<Structs.InvoiceViewStruct>();
               
            string strSQLs;
            
            // Scalar subquery giving the invoice's own ID when a live credit-note transaction
            // points at it. It is read as column 10 below, and only whether it is positive is
            // used.
            string COSSQL = ",(SELECT SdTransactions.CreditNote_InvoiceID FROM SdTransactions (nolock) WHERE SdTransactions.CreditNote_InvoiceID = SdInvoices.InvoiceID AND Cancel_TransactionID IS NULL) AS CreditNoteInvoiceID";

                // Create the SQL string
                strSQLs = "SELECT SdInvoices.InvoiceID,SdInvoices.ReservationID,(SELECT ISNULL(FirstName,'') + '' + ISNULL(LastName,'') FROM SdContacts (NOLOCK) WHERE SdContacts.ContactID = SdInvoices.ContactID),(SELECT Name FROM SdAccounts (NOLOCK) WHERE SdAccounts.AccountID = SdInvoices.AccountID),IssueDate,SdInvoices.Comments,SdInvoices.UserID,SdInvoices.IsCancelled";
                
                // Group and account modes sum the link amounts. Reservation mode instead sums the
                // amounts of non-cancelled transactions on non-allocated links, so cancelled
                // transactions drop out only in that mode.
                if (pIsGroup)
                {
                    strSQLs = strSQLs + ",SUM(SxInvoiceTransaction.Amount),(SELECT SUM(Amount) FROM SdTransactions (nolock) WHERE WriteOff_InvoiceID=SdInvoices.InvoiceID AND Cancel_TransactionID IS NULL)" + COSSQL + " FROM SdInvoices (nolock) INNER JOIN SxInvoiceTransaction ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID INNER JOIN SdReservations ON SdInvoices.ReservationID=SdReservations.ReservationID WHERE SdReservations.Group_ReservationID=" + pID.ToString() + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false);
                }
                else if (pIsAccount)
                {
                    strSQLs = strSQLs + ",SUM(SxInvoiceTransaction.Amount),(SELECT SUM(Amount) FROM SdTransactions (nolock) WHERE WriteOff_InvoiceID=SdInvoices.InvoiceID AND Cancel_TransactionID IS NULL)" + COSSQL + " FROM SdInvoices (nolock) INNER JOIN SxInvoiceTransaction ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID WHERE AccountID=" + pID.ToString() + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false);
                }
                else
                {
                    // count transactions that are not yet allocated
                    strSQLs = strSQLs + ",(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (nolock) WHERE SdTransactions.TransactionID IN (SELECT TransactionID FROM SxInvoiceTransaction WHERE InvoiceID=SdInvoices.InvoiceID AND IsAllocated=" + Utils.SQLBoolean(false) + ") AND SdTransactions.Cancel_TransactionID IS NULL),(SELECT SUM(Amount) FROM SdTransactions (nolock) WHERE WriteOff_InvoiceID=SdInvoices.InvoiceID AND Cancel_TransactionID IS NULL)" + COSSQL + " FROM SdInvoices (nolock) INNER JOIN SxInvoiceTransaction ON SdInvoices.InvoiceID=SxInvoiceTransaction.InvoiceID WHERE SdInvoices.ReservationID=" + pID.ToString() + " AND SxInvoiceTransaction.IsAllocated=" + Utils.SQLBoolean(false);
                }

                // Column 7 still carries IsCancelled when cancelled invoices are shown, so the
                // caller can tell them apart.
                if (!pShowCancel)
                {
                    strSQLs = strSQLs + " AND SdInvoices.IsCancelled=" + Utils.SQLBoolean(false);
                }

                // GROUP BY lists every column that is not aggregated, including ContactID and
                // AccountID, which the name subqueries use.
                strSQLs = strSQLs + " GROUP BY SdInvoices.InvoiceID,SdInvoices.ReservationID,SdInvoices.ContactID,SdInvoices.AccountID,IssueDate,SdInvoices.Comments,SdInvoices.UserID,SdInvoices.IsCancelled";

                try
                {
                    int lInvID = -1, lResID = -1;
                    decimal lTotal = 0, lPayment=0;
                    List<Structs.InvoiceDetailsStruct> lInvoices = new List<Structs.InvoiceDetailsStruct>();

                    using (SqlConnection conn = Utils.newConnection())
                    {
                        using (SqlCommand objCommand = new SqlCommand(strSQLs, conn))
                        {
                            conn.Open();
                            using (SqlDataReader SQLReader = objCommand.ExecuteReader())
                            {
                                if (SQLReader != null && SQLReader.HasRows)
                                {

                                    while (SQLReader.Read())
                                    {
                                        Structs.InvoiceViewStruct lInvoice = new Structs.InvoiceViewStruct();

                                        lInvID = Utils.SQLGetId(SQLReader, 0);
                                        lResID = Utils.SQLGetId(SQLReader, 1);
                                        string guestName = Utils.SQLGetString(SQLReader, 2);
                                        string accName = Utils.SQLGetString(SQLReader, 3);

                                        lInvoice.InvoiceID = lInvID;
                                        lInvoice.IssueDate = Utils.SQLGetDateTime(SQLReader, 4).ToString("dd MMMM yy");
                                        lInvoice.Comments = Utils.SQLGetString(SQLReader, 5);

                                        if (!string.IsNullOrEmpty(accName))
                                        {
                                            lInvoice.InvoiceTo = accName;
                                        }
                                        else
                                        {
                                            lInvoice.InvoiceTo = guestName;
                                        }

                                        lInvoice.IsCancelled = Utils.SQLGetBoolean(SQLReader, 7);

                                        lInvoice.Amount = Utils.SQLGetDecimal(SQLReader, 8);

                                        lInvoice.WriteOff = Utils.SQLGetDecimal(SQLReader, 9);

                                        // An invoice with a live credit note shows a credit equal
                                        // to minus its amount; any other invoice shows 0.
                                        if (Utils.SQLGetId(SQLReader, 10) > 0)
                                        {
                                            lInvoice.CreditNote = lInvoice.Amount * -1;
                                        }
                                        else
                                        {
                                            lInvoice.CreditNote = 0.0M;
                                        }

                                        // Details are reloaded for every row. lPayment and lTotal
                                        // start at zero for each row, so an invoice with no
                                        // matching detail shows none.
                                        lPayment = 0;
                                        lTotal = 0;
                                        // The first argument is -1 in account mode, the row's
                                        // reservation in group mode and pID in reservation mode.
                                        // The entry matching this invoice then supplies payments,
                                        // expenses and total.
                                        SdhDebtor.LoadInvoiceDetailsForGuestOrAcc((pIsAccount ? -1 : pIsGroup ? lResID : pID), -1, pIsAccount, ref lInvoices, true, false);

                                        foreach (Structs.InvoiceDetailsStruct inv in lInvoices)
                                        {
                                            
                                            if (inv.InvoiceID == lInvID)
                                            {
                                                // Payments are multiplied by -1 and expenses are
                                                // added as their absolute value. With Total 1000,
                                                // Payments -400, Expenses -50 and no write-off,
                                                // allocations are 450 and the balance 550. A
                                                // negative Total adds the allocations instead of
                                                // subtracting them.
                                                lPayment = (inv.Payments * -1) + (inv.Expenses < 0 ? inv.Expenses * -1 : inv.Expenses);

                                                lTotal = inv.Total < 0 ? inv.Total + lPayment + lInvoice.WriteOff : inv.Total - lPayment + lInvoice.WriteOff;
                                            }
                                        }
                                        lInvoice.Allocations = lPayment;
                                        lInvoice.Balance = lTotal;

                                        lInvolist.Add(lInvoice);
                                    }
                                }

                            }
                        }
                    }



                    return lInvolist;

                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex);
                }
           
        }

        /// <summary>
        /// Runs four queries in one batch and reads one value from each result set. lIsWriteOff
        /// receives the invoice's IsCancelled flag, lIsCreditNote is true when the write-off sum is
        /// above 0, and lHasTransactions when live credit-note transactions exist. lNotExported
        /// receives a 0 or 1 count of the invoice being non-cancelled with a NULL or non-zero
        /// export ID. NULL values default the first and last flags to true and the middle two to
        /// false.
        /// </summary>
        public static bool MayCreditNoteInvoice(int pInvoiceID, int pActiveUserID)
        {
            string lSQL = string.Empty;
            bool lIsWriteOff = false;
            bool lIsCreditNote = false;
            bool lHasTransactions = false;
            bool lNotExported = false;
            DataSet lDset = new DataSet();

            if (pInvoiceID <= 0)
                return false;

            try
            {
                using (SqlConnection conn = Utils.newConnection())
                {
                    lSQL = "SELECT IsCancelled FROM SdInvoices(NOLOCK) WHERE InvoiceID=@InvoiceID;";
                    lSQL += "SELECT SUM(Amount) FROM SdTransactions(NOLOCK) WHERE WriteOff_InvoiceID=@InvoiceID AND Cancel_TransactionID IS NULL;";
                    lSQL += "SELECT COUNT(TransactionID) FROM SdTransactions WITH (NOLOCK) WHERE Cancel_TransactionID IS NULL AND CreditNote_InvoiceID=@InvoiceID;";
                    lSQL += "SELECT COUNT(InvoiceID) FROM SdInvoices WITH (NOLOCK) WHERE IsCancelled=0 AND InvoiceID=@InvoiceID AND (Pastel_ExportID IS NULL OR (Pastel_ExportID IS NOT NULL AND Pastel_ExportID <> 0));";
                    using (SqlCommand lCmd = new SqlCommand(lSQL, conn))
                    {
                        // One typed parameter serves all four statements, since they share the
                        // name @InvoiceID.
                        lCmd.Parameters.Add("@InvoiceID", SqlDbType.Int).Value = pInvoiceID;
                        conn.Open();
                        using (var lDpt = new SqlDataAdapter(lCmd))
                        {
                            lDpt.Fill(lDset);
                        }
                    }

                    if (lDset != null && lDset.Tables != null && lDset.Tables.Count > 0)
                    {
                        DataRow lDrw = lDset.Tables[0].Rows[0];
                        lIsWriteOff = (lDrw[0] != null && lDrw[0] != DBNull.Value ? Convert.ToBoolean(lDrw[0]) : true);

                        lDrw = lDset.Tables[1].Rows[0];
                        lIsCreditNote = (lDrw[0] != null && lDrw[0] != DBNull.Value ? Convert.ToDecimal(lDrw[0]) > 0 : false);

                        lDrw = lDset.Tables[2].Rows[0];
                        lHasTransactions = (lDrw[0] != null && lDrw[0] != DBNull.Value ? Convert.ToInt32(lDrw[0]) > 0 : false);

                        lDrw = lDset.Tables[3].Rows[0];
                        lNotExported = (lDrw[0] != null && lDrw[0] != DBNull.Value ? Convert.ToBoolean(lDrw[0]) : true);
                    }
                }

                // True requires the credit-note right plus a non-cancelled invoice, no write-off
                // total, no credit-note transactions, and a count of 1 from the last query.
                return SdhUserSecurity.UserMayExecute(pActiveUserID, (int)Enums.Functions.PositionMayCreditNoteInvoice) && !lIsWriteOff && !lIsCreditNote && !lHasTransactions && lNotExported;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get invoices between dates", ex);
            }
        }


        #endregion Invoice Details

        #endregion
    }
}
