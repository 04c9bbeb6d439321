/*
 * Keeps a local property database and a remote web reservation service in step in both directions.
 * doInterface starts a background thread running doCRSSync, which downloads reservations, uploads
 * pending local ones, pulls rates and then, if the venue asks for it, moves temp-storage bookings.
 * Downloads arrive as binary-serialized DownloadInfo items: each is mapped into a local
 * reservation by assignValues(false), gets its contacts resolved, is saved, and then has its
 * transactions rebuilt by saveTransactions before the remote row is marked as updated. Uploads
 * work the other way, through assignValues(true), a contact copy, serialization and
 * UploadReservationInfo. The passes share the memStream and binFormatter fields, the two busy
 * flags, the static events, and the SdlCache lookup lists, which are reloaded whenever new lookup
 * records are created.
 */
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;
using LANREVO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using SdlAccount = JalvaVel.LordaliaWCF.SdlAccount;
using SdlContact = JalvaVel.LordaliaWCF.SdlContact;
using SdlDB = JalvaVel.SdlDB;
using SdhRateName = JalvaVel.LordaliaWCF.SdhRateName;
using SdlUser = JalvaVel.LordaliaWCF.SdlUser;

namespace ShCRSInterface
{
    public partial class ShCRSInterface
    {
        /// <summary>
        /// Signature for calendar redraw requests. The boolean return value is ignored here, and
        /// the only call in this code passes products=false and bookings=true after a downloaded
        /// reservation's transactions have been handled.
        /// </summary>
        public delegate bool delReservationsCalendarRedraw(bool products, bool bookings);
        /// <summary>
        /// Static, so every subscriber hears redraw requests from any instance. It is raised on the
        /// sync worker thread, so handlers run on that thread and not on the one that called
        /// doInterface.
        /// </summary>
        public static event delReservationsCalendarRedraw evReservationsCalendarRedraw;

        /// <summary>
        /// Signature of the callback that receives the status text built by writeLog.
        /// </summary>
        public delegate void delShowTextMessage(string message);
        /// <summary>
        /// Static event fed by writeLog. It carries either the plain message or, when an exception
        /// is given, only the exception's Message. It is raised on the worker thread.
        /// </summary>
        public static event delShowTextMessage evShowTextMessage;

        /// <summary>
        /// Guards doInterface so that only one sync thread is started while a pass is still in
        /// progress. doInterface sets it and doCRSSync clears it, both after a normal pass and in
        /// its catch block.
        /// </summary>
        private bool mCRSIsBusy = false;
        /// <summary>
        /// Stops downloadRates from being entered again while it is already running. It is set just
        /// before downloadRates is called and cleared just after it returns.
        /// </summary>
        private bool mRatesBusy = false;
        
        /// <summary>
        /// Working stream for one reservation's serialized bytes. Each upload and download item
        /// replaces it with a new MemoryStream, so it holds nothing between items.
        /// </summary>
        private MemoryStream memStream;
        /// <summary>
        /// A new formatter is created for each item. On download it also gets a ServiceDataBinder
        /// attached, while upload uses a plain formatter.
        /// </summary>
        private BinaryFormatter binFormatter;
        
        /// <summary>
        /// Leaves both busy flags false and the serialization fields null. No other setup happens
        /// until doInterface is called.
        /// </summary>
        public ShCRSInterface()
        {
        }

        /// <summary>
        /// Entry point for one sync pass. It returns at once, and the work runs on a new background
        /// thread. When a pass is still running or SdlDB.PMS2WEB is null, the call does nothing and
        /// reports nothing, so calling it on a timer while busy does no harm.
        /// </summary>
        public void doInterface()
        {
            if (this.mCRSIsBusy == false)
            {
                if (SdlDB.PMS2WEB != null)
                {
                    // The flag is raised before the thread starts, so a second doInterface call
                    // made before the worker actually begins still sees the pass as busy.
                    this.mCRSIsBusy = true;
                    Thread t = new Thread(new ThreadStart(doCRSSync));
                    t.Priority = ThreadPriority.Normal;
                    // A background thread does not keep the process alive, so the application can
                    // close even while a pass is in progress.
                    t.IsBackground = true;
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Thread body for one pass: download, then upload, then rates, then temp-storage moves, in
        /// that order, all against the same active venue. Each helper catches and logs its own
        /// exceptions, so one failing step does not stop the steps after it.
        /// </summary>
        private void doCRSSync()
        {
            try
            {
                // When SdlCache reports this node as a SymDS slave, the pass ends here and none of
                // the sync steps run.
                if (SdlCache.IsSymDSSlave()) return;
                // Without internet access only a failure message is logged and every sync step is
                // skipped for this pass.
                if (SdlDB.IsConnectedToInternet())
                {
                    this.writeLog("Polling Webserver", null);

                    // The venue is read once and passed to every step, so all of them work with
                    // the same venue settings for the whole pass.
                    SdlVenueInfo activeVenue = SdlDB.DBServer.GetActiveVenue();
                    this.downloadReservationsNew(activeVenue);
                    this.uploadReservations(activeVenue);

                    // A rates download that is still running from an earlier pass is not started
                    // again. The other steps still run.
                    if (this.mRatesBusy == false)
                    {
                        this.mRatesBusy = true;
                        this.downloadRates(activeVenue);
                        this.mRatesBusy = false;
                    }
                    
                    // Runs on every connected pass. Whether it does any work depends on the
                    // venue's AutoMoveTempBookings setting.
                    this.doAutoMoveTempStorageBookings(activeVenue);
                    
                }
                else
                {
                    this.writeLog("Internet Connection Failed", null);
                }
                
                // Clearing the flag lets the next doInterface call start a new thread.
                this.mCRSIsBusy = false;
            }
            catch (Exception ex)
            {
                // Clearing the flag here as well means an exception that escapes the steps still
                // leaves doInterface able to start the next pass.
                this.mCRSIsBusy = false;
                this.writeLog("", ex);
            }
        }
        
        /// <summary>
        /// Asks the database layer to move temp-storage bookings when the venue has
        /// AutoMoveTempBookings turned on, acting as the active user. Exceptions are logged and
        /// swallowed, so the pass still ends normally.
        /// </summary>
        private void doAutoMoveTempStorageBookings(SdlVenueInfo pActiveVenue)
        {
            try
            {
                if (pActiveVenue.AutoMoveTempBookings == true)
                {
                    this.writeLog("Checking TempStorage", null);
                    SdlDB.DBServer.DoAutoMoveTempBookings(SdlCache.ActiveUserID);
                }
            }
            catch (Exception ex)
            {
                this.writeLog("", ex);
            }
        }
        
        /// <summary>
        /// Sends a status line to the UI event and to the database log. An empty message with no
        /// exception is dropped. When an exception is given, the UI sees only ex.Message, while
        /// SdlDB.WriteLog receives both the message and the exception under the interface log type.
        /// </summary>
        private void writeLog(string pMessage, Exception pException)
        {
            // Callers log exceptions as writeLog("", ex), so this check lets those calls through
            // and drops only calls that carry nothing at all.
            if (string.IsNullOrEmpty(pMessage) && pException == null) return;
            if (evShowTextMessage != null)
            {
                if (pException == null)
                {
                    evShowTextMessage.Invoke(pMessage);
                }
                else
                {
                    evShowTextMessage.Invoke(pException.Message);
                }
            }
            // The database log is written whether or not anyone is subscribed to the UI event.
            SdlDB.WriteLog(pMessage, pException, SdlDB.LogType.Inteface);
        }
        
        /// <summary>
        /// Pushes each locally pending reservation to the web service. The ids come from
        /// GetSRSReservations. Each reservation is loaded, converted by assignValues(true), given a
        /// copy of its contacts, serialized and uploaded. When the upload succeeds, the returned
        /// remote id is stored and the reservation's pending availability entry is removed.
        /// </summary>
        private  void uploadReservations(SdlVenueInfo pActiveVenue)
        {
            // Filled by UploadReservationInfo through ref with the remote id, then stored with
            // SetSRSID. It is declared outside the loop, so each upload overwrites it.
            int iLastID = 0;

            try
            {
                this.writeLog("Uploading Reservations", null);

                SdlReservation CRSRes;
                SdhReservation PMSRes;

                // A null or empty list means there is nothing to upload, and the method only
                // writes its opening log line.
                List<int> reservations = SdlDB.DBServer.GetSRSReservations();
                if (reservations != null && reservations.Count > 0)
                {
                    foreach (int iRes in reservations)
                    {
                        PMSRes = SdlDB.DBServer.LoadReservation1(iRes);

                        // Reservations with no positive id, or with no contacts, are skipped
                        // without a log entry. They are not sent or marked, so they come back in
                        // any later GetSRSReservations result that still lists them.
                        if (PMSRes.ReservationID > 0 && PMSRes.Contacts != null && PMSRes.Contacts.ToList().Count > 0)
                        {
                            this.writeLog("Uploading Reservation - (" + PMSRes.ReservationID.ToString() + " - " + PMSRes.CRSFolio.ToString() + ")", null);

                            CRSRes = new LANREVO.SdlReservation();
                            // The boolean result is not checked. If assignValues fails part way,
                            // the fields it had already copied are still uploaded. The -1 website
                            // rate only matters in the download direction.
                            this.assignValues(true, CRSRes, PMSRes, pActiveVenue, -1);

                            // Contacts are rebuilt below from PMSRes, so anything assignValues may
                            // have left in this field is cleared first.
                            CRSRes.Contacts = null;
                            for (int i = 0; i < PMSRes.Contacts.Count; i++)
                            {
                                // On the first pass through the loop this allocates an array sized
                                // to the number of local contacts. Later passes reuse it, so index
                                // i always lines up with PMSRes.Contacts[i].
                                if (CRSRes.Contacts == null || CRSRes.Contacts.Length == 0)
                                {

                                    CRSRes.Contacts = new LANREVO.SdlContact[PMSRes.Contacts.Count];
                                }

                                CRSRes.Contacts[i] = new LANREVO.SdlContact();

                                // An unknown anniversary or birth date is sent as
                                // SqlDateTime.MinValue. The download path compares against that
                                // same value to set anniversaryKnown and birthDateKnown again.
                                if (PMSRes.Contacts[i].anniversaryKnown) CRSRes.Contacts[i].AnniversaryDate = PMSRes.Contacts[i].anniversary;
                                else CRSRes.Contacts[i].AnniversaryDate = SqlDateTime.MinValue.Value;

                                if (PMSRes.Contacts[i].birthDateKnown) CRSRes.Contacts[i].BirthDate = PMSRes.Contacts[i].Birthdate;
                                else CRSRes.Contacts[i].BirthDate = SqlDateTime.MinValue.Value;

                                CRSRes.Contacts[i].CarReg = PMSRes.Contacts[i].CarRegistration1;
                                CRSRes.Contacts[i].Cell = PMSRes.Contacts[i].TelNumberCell;
                                CRSRes.Contacts[i].CompanyID = PMSRes.Contacts[i].accountID;
                                CRSRes.Contacts[i].ContactID = PMSRes.Contacts[i].ContactID;
                                CRSRes.Contacts[i].Email = PMSRes.Contacts[i].EmailAddress;
                                CRSRes.Contacts[i].FirstName = PMSRes.Contacts[i].Firstname;
                                CRSRes.Contacts[i].LastName = PMSRes.Contacts[i].Lastname;
                                CRSRes.Contacts[i].SpecialRequirements = PMSRes.Contacts[i].Comment;
                                CRSRes.Contacts[i].TellHome = PMSRes.Contacts[i].TelNumberHome;
                                CRSRes.Contacts[i].TellWork = PMSRes.Contacts[i].TelNumberWork;

                                // Title and relationship type are sent as names looked up from
                                // their IDs. The download path turns titles back into IDs by
                                // matching names without regard to case.
                                CRSRes.Contacts[i].Title = SdlCache.Search(PMSRes.Contacts[i].TitleID, SdlCache.LuLookupTitles.list);
                                CRSRes.Contacts[i].Position = SdlCache.Search(PMSRes.Contacts[i].relationshipTypeID, SdlCache.LuLookupRelationshipTypes.list);

                                CRSRes.Contacts[i].CCardCVVCode = PMSRes.Contacts[i].CCardCVVCode;
                                CRSRes.Contacts[i].CCardExpMonth = PMSRes.Contacts[i].CCardExpMonth;
                                CRSRes.Contacts[i].CCardExpYear = PMSRes.Contacts[i].CCardExpYear;
                                CRSRes.Contacts[i].CCardHolderName = PMSRes.Contacts[i].CCardHolderName;
                                CRSRes.Contacts[i].CCardNumber = PMSRes.Contacts[i].CCardNumber;

                                // Card type IDs 0 to 5 are written out as text, with 5 giving an
                                // empty string. Any other ID leaves CCardType at whatever a new
                                // SdlContact starts with. The download side only maps the four
                                // named types back to IDs.
                                if (PMSRes.Contacts[i].CCardTypeID == 0) CRSRes.Contacts[i].CCardType = "Unknown";
                                if (PMSRes.Contacts[i].CCardTypeID == 1) CRSRes.Contacts[i].CCardType = "MASTERCARD";
                                if (PMSRes.Contacts[i].CCardTypeID == 2) CRSRes.Contacts[i].CCardType = "VISA";
                                if (PMSRes.Contacts[i].CCardTypeID == 3) CRSRes.Contacts[i].CCardType = "AMERICAN EXPRESS";
                                if (PMSRes.Contacts[i].CCardTypeID == 4) CRSRes.Contacts[i].CCardType = "DINERS";
                                if (PMSRes.Contacts[i].CCardTypeID == 5) CRSRes.Contacts[i].CCardType = "";

                                // The postal address, not any other address, is what gets sent.
                                // The download path writes these same fields back into the postal
                                // address.
                                CRSRes.Contacts[i].Address = PMSRes.Contacts[i].AddressPostalAddress;
                                CRSRes.Contacts[i].AddressCity = PMSRes.Contacts[i].AddressPostalCity;
                                CRSRes.Contacts[i].AddressCode = PMSRes.Contacts[i].AddressPostalCode;
                                // The country ID is turned into its name through
                                // SdlCache.CountryGet. Nationality below uses the same lookup, and
                                // the download side matches both names back to country IDs.
                                CRSRes.Contacts[i].AddressCountry = SdlCache.CountryGet(PMSRes.Contacts[i].AddressPostalCntryID).Name;

                                // The contact user-text IDs are sent as display names, which the
                                // download path looks up, or creates, by name.
                                CRSRes.Contacts[i].UserText1 = SdlCache.GetContactText1Name(PMSRes.Contacts[i].ContactText1ID);
                                CRSRes.Contacts[i].UserText2 = SdlCache.GetContactText2Name(PMSRes.Contacts[i].ContactText2ID);

                                CRSRes.Contacts[i].Nationality = SdlCache.CountryGet(PMSRes.Contacts[i].CountryID).Name;

                                CRSRes.Contacts[i].IsBlackListed = PMSRes.Contacts[i].RedFlag;
                                CRSRes.Contacts[i].VenueID = PMSRes.Contacts[i].VenueID;
                                CRSRes.Contacts[i].IsCRSContact = PMSRes.Contacts[i].IsCRSContact;
                            }

                            // The invoiced state is worked out at upload time from the
                            // reservation's transactions, not copied from a stored field.
                            CRSRes.IsInvoiced = SdlDB.DBServer.IsReservationTransactionInvoiced(PMSRes);

                            // Serialize 
                            this.memStream = new MemoryStream();
                            // The reservation object is written into memory with BinaryFormatter.
                            // The resulting byte array is what the web call receives.
                            this.binFormatter = new BinaryFormatter();
                            this.binFormatter.Serialize(this.memStream, CRSRes);
                            this.memStream.Close();
                            // ToArray still works after Close on a MemoryStream, so the serialized
                            // bytes are read here after the stream has been closed.
                            byte[] firstArray = this.memStream.ToArray();

                            // Only a true result records the remote id and removes the pending
                            // availability entry. On false nothing is logged or stored for this
                            // reservation.
                            if (SdlDB.PMS2WEB.UploadReservationInfo(firstArray, ref iLastID))
                            {
                                // Links the local reservation to the remote row id returned by the
                                // upload. This must happen before RemoveSRSAvailability, which
                                // runs for the same reservation next.
                                SdlDB.DBServer.SetSRSID(PMSRes.ReservationID, iLastID);
                                SdlDB.DBServer.RemoveSRSAvailability(PMSRes.ReservationID);
                                // The size suffix comes from getDataUsed. For example, 3500 bytes
                                // are logged as " - 3KB".
                                this.writeLog("Uploaded Reservation" + this.getDataUsed(firstArray.Length), null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here ends the whole upload loop, so reservations after the one that
                // failed wait for a later pass.
                this.writeLog("", ex);
            }
        }

        /// <summary>
        /// Uses whole kilobytes with integer division. For example, 1023 bytes give " - 0KB" and
        /// 2047 bytes give " - 1KB".
        /// </summary>
        private string getDataUsed(int pArrayLength)
        {
            return " - " + (pArrayLength / 1024).ToString() + "KB";
        }

        /// <summary>
        /// Finds the local ReservationID for a remote folio within one venue and returns -1 when no
        /// row matches. Database errors are rethrown wrapped in a new exception, so the caller's
        /// own catch decides what happens next.
        /// </summary>
        private int getReservationID(int pCRSFolio, int pVenueID)
        {
            int result = -1;
            try
            {
                // Both values are ints, so the SQL text holds only their digits.
                string sql = "SELECT ReservationID FROM SdReservations WHERE CRSFolio=" + pCRSFolio.ToString() + " AND VenueID=" + pVenueID.ToString();
                DataTable dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(sql));
                if (dt.Rows.Count > 0)
                {
                    // Only the first matching row counts. Its first column is converted through
                    // SdlDB.SQLGetId.
                    result = SdlDB.SQLGetId(dt.Rows[0].ItemArray[0]);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SdlReservation : Error in Reservations table, could not load Reservation details...", ex);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the local transactions of a downloaded reservation from the remote ones. It
        /// returns true both when it saved everything and when it chose to skip on purpose (past
        /// arrival, invoiced, nothing received). It returns false when a product, product type or
        /// transaction could not be saved or an exception was caught, and the caller then leaves
        /// the remote row unmarked.
        /// </summary>
        private bool saveTransactions(SdhReservation pRes, SdlReservation pCRSRes, SdhReservation UnChangedRes, SdlTransaction[] pTrans)
        {
            try
            {
                // One transaction object is loaded here and then reinitialised for every night, so
                // values left from the previous night do not carry over.
                SdhTransaction Tran = SdlDB.DBServer.LoadTransaction(TransactionTypes.Account);

                // UnChangedRes is the reservation as it was before assignValues changed it. It is
                // null for a brand-new reservation, which skips the reassignment and past-arrival
                // checks.
                if (UnChangedRes != null)
                {
                    // When the main guest changed, transactions that are not cancelled and still
                    // carry the old ContactID are moved to the new contact. This happens before
                    // any of the skip checks, so it runs even when the rest of the rebuild is
                    // skipped.
                    if (UnChangedRes.ContactID > 0 && UnChangedRes.ContactID != pRes.ContactID)
                    {
                        string sql = "UPDATE SdTransactions SET ContactID=" + SdlDB.SQLSetIdStr(pRes.ContactID) + " WHERE ReservationID=" + pRes.ReservationID.ToString() + " AND ContactID=" + UnChangedRes.ContactID.ToString() + " AND Cancel_TransactionID IS NULL";
                        SdlDB.DBServer.SetDataSet1(sql);
                    }

                    // The same reassignment for the paying agent account: transactions that are
                    // not cancelled move from the old AgentID to the new one.
                    if (UnChangedRes.AgentID > 0 && UnChangedRes.AgentID != pRes.AgentID)
                    {
                        string sql = "UPDATE SdTransactions SET AccountID=" + SdlDB.SQLSetIdStr(pRes.AgentID) + " WHERE ReservationID=" + pRes.ReservationID.ToString() + " AND AccountID=" + UnChangedRes.AgentID.ToString() + " AND Cancel_TransactionID IS NULL";
                        SdlDB.DBServer.SetDataSet1(sql);
                    }
                }

                // An existing reservation that did not come from the venue's own website and whose
                // arrival date is already in the past keeps its transactions unchanged. A new
                // reservation, or one from the own website, goes on with the rebuild.
                if (UnChangedRes != null && pCRSRes.FromOwnWebsite == false)
                {
                    if (pRes.DateArrival.Date < DateTime.Today.Date)
                    {
                        this.writeLog("Arrival date is in the past, transactions will be skipped", null);
                        return true;
                    }
                }

                // Once any transaction on the reservation is invoiced, nothing is deleted or
                // recreated.
                if (SdlDB.DBServer.IsReservationTransactionInvoiced(pRes))
                {
                    this.writeLog("Reservation transactions invoiced, transactions will be skipped", null);
                    return true;
                }
                
                // Transactions created earlier through the interface are deleted before pTrans is
                // checked. So a null or empty array still removes the old lines and leaves the
                // reservation without them.
                SdlDB.DBServer.DeleteCRSTransactions(pRes.ReservationID, pRes.UserID);
                if (pTrans == null)
                {
                    this.writeLog("No transactions received, transactions will be skipped", null);
                    return true;
                }
                else if (pTrans.Length == 0)
                {
                    return true;
                }

                // CHECK RATENAME PACKAGE FOR DYNAMIC RATE
                bool isPackage = false;
                // The package lookup for rate 1 runs only on its first use in this call. Later
                // transactions on rate 1 reuse the isPackage result that was stored.
                bool dynamicRateChecked = false;
                foreach (SdlTransaction crsTran in pTrans)
                {
                    bool isRatePackage = false;
                    // RateNameID 1 is the value assignValues gives a reservation when it creates a
                    // custom rate for it. The package check then uses the reservation's rate and
                    // custom rate, not the transaction's.
                    if (crsTran.RateNameID == 1) // This is a dynamic rate
                    {
                        // If the reservation itself is no longer on rate 1, a transaction still
                        // tagged with 1 is treated as not being a package.
                        if (pRes.RateNameID == 1) // Is this still the case?
                        {
                            if (!dynamicRateChecked)
                            {
                                isRatePackage = isPackage = SdlDB.DBServer.IsPackage1(pRes.RateNameID, pRes.CustomRateID);
                                dynamicRateChecked = true;
                            }
                            else
                            {
                                isRatePackage = isPackage;
                            }
                        }
                    }
                    else
                    {
                        // Any other rate is checked as a package through the cache, one
                        // transaction at a time.
                        isRatePackage = SdlCache.GetRateIsPackage(crsTran.RateNameID);
                    }

                    int newProductID = crsTran.ProductID;
                    // An extra product, meaning one that is not accommodation, is matched or
                    // created locally by type name and by product name and description. Its new
                    // local ID replaces the remote ProductID. Any failure returns false so the
                    // whole reservation is tried again later.
                    if (crsTran.IsProduct && crsTran.IsAccommodation == false)
                    {
                        // A type name of "?" is stored as "Unknown".
                        if (crsTran.ExtraProductTypeName == "?") crsTran.ExtraProductTypeName = "Unknown";
                        int tgid = SdlCache.CreateProductTypeID(crsTran.ExtraProductTypeName);
                        if (tgid <= 0)
                        {
                            this.writeLog("Could not save product type (" + crsTran.ExtraProductTypeName + "), will try again later", null);
                            return false;
                        }
                        newProductID = SdlCache.CreateProductID(crsTran.ExtraProductName, crsTran.ExtraProductDescription, tgid);
                        if (newProductID <= 0)
                        {
                            this.writeLog("Could not save product (" + crsTran.ExtraProductName + " - " + crsTran.ExtraProductDescription + "), will try again later", null);
                            return false;
                        }
                    }

                    // One local transaction is written per night. A transaction with Nights of 0
                    // or less creates no lines. With Nights 3 and DateEffective on day D, lines
                    // are dated D, D+1 and D+2.
                    for (int iNights = 0; iNights < crsTran.Nights; iNights++)
                    {
                        // A positive ExpenseTypeID makes this an expense transaction. Anything
                        // else is an account transaction.
                        if (crsTran.ExpenseTypeID > 0) SdlDB.DBServer.InitialiseTransaction(ref Tran, TransactionTypes.Expense);
                        else SdlDB.DBServer.InitialiseTransaction(ref Tran, TransactionTypes.Account);

                        Tran.CRS_DateCreated = crsTran.DateCreated;
                        Tran.CRS_TransactionID = crsTran.TransactionID;

                        Tran.ProductID = newProductID;
                        // Sets ExpenseTypeID from the remote value, mapping it or creating a local
                        // expense type when needed.
                        this.synchExpense(ref Tran, crsTran);
                        Tran.PaymentTypeID = crsTran.PaymentTypeID;
                        Tran.CreditCardReference = crsTran.CreditCardReference;
                        Tran.OriginalReservationID = pRes.ReservationID;

                        // A line whose row reservation differs from its original row reservation
                        // is posted to the group folio, provided the reservation has one.
                        if (crsTran.Row_ReservationID != crsTran.Original_Row_ReservationID && pRes.GroupReservationFolio > 0) Tran.ReservationID = pRes.GroupReservationFolio;
                        else Tran.ReservationID = pRes.ReservationID;

                        // Lines on account are charged to the agent when there is one, otherwise
                        // to the booked-by account. Lines not on account carry AccountID -1.
                        if (crsTran.OnAccount)
                        {
                            if (pRes.AgentID > 0) Tran.AccountID = pRes.AgentID;
                            else Tran.AccountID = pRes.OtherAccID;
                        }
                        else Tran.AccountID = -1;

                        Tran.UserID = pRes.UserID;
                        Tran.Comments = crsTran.Comments;
                        // Each night's line is moved on by its night index from the remote
                        // effective date.
                        Tran.DateEffective = crsTran.DateEffective.AddDays(iNights);

                        Tran.Adults = crsTran.Adults;
                        Tran.Child1 = crsTran.Child1;
                        Tran.Child2 = crsTran.Child2;
                        Tran.Child3 = crsTran.Child3;

                        Tran.UnitPrice = crsTran.UnitPrice;

                        if (crsTran.IsAccommodation)
                        {
                            // Accommodation amounts are spread evenly over the nights. With Amount
                            // 900, LevyTotal 90 and Nights 3, LevyRule 2 gives (900-90)/3 = 270
                            // per night, and any other rule gives 900/3 = 300.
                            if (crsTran.LevyRule == 2) Tran.Amount = (crsTran.Amount - crsTran.LevyTotal) / crsTran.Nights;
                            else Tran.Amount = crsTran.Amount / crsTran.Nights;
                            // For accommodation the quantity is the total guest count. For
                            // example, 2 adults and 1 Child1 give 3.
                            Tran.Quantity = (short)(crsTran.Adults + crsTran.Child1 + crsTran.Child2 + crsTran.Child3);
                        }
                        else
                        {
                            // For non-accommodation lines only LevyRule 2 divides by Nights.
                            // Otherwise the full Amount is written on each night, so Amount 50
                            // with Nights 2 creates two lines of 50.
                            if (crsTran.LevyRule == 2) Tran.Amount = (crsTran.Amount - crsTran.LevyTotal) / crsTran.Nights;
                            else Tran.Amount = crsTran.Amount;
                            Tran.Quantity = crsTran.Quantity;
                        }

                        // Under LevyRule 1 the amount already includes levies, so it is copied
                        // into AmountInclLevies as well.
                        if (crsTran.LevyRule == 1) Tran.AmountInclLevies = Tran.Amount;

                        // Rate and package are cleared first and filled in only for charge lines.
                        // Payment and expense lines keep -1 in both.
                        Tran.RateNameID = -1;
                        Tran.PackageID = -1;
                        if (crsTran.PaymentTypeID <= 0 && crsTran.ExpenseTypeID <= 0)
                        {
                            // Exactly one of the two gets the reservation's RateNameID: the
                            // package field when the rate is a package, the rate field when it is
                            // not.
                            Tran.RateNameID = !isRatePackage ? pRes.RateNameID : -1;
                            Tran.PackageID = isRatePackage ? pRes.RateNameID : -1;
                        }

                        if (crsTran.PaymentTypeID > 0)
                        {
                            // Only payment lines take the remote bank date.
                            Tran.BankDate = crsTran.BankDate;
                        }
                        
                        // For own-website bookings the tax is worked out locally from the
                        // product's tax rate, treating the amount as tax-inclusive. With an amount
                        // of 115 at 15 percent, 115 / 115 * 15 = 15. A zero amount gives zero tax.
                        if (pCRSRes.FromOwnWebsite)
                        {
                            // New person, we calculte our own tax for now...
                            Tran.Tax1ID = SdlDB.DBServer.GetProductTaxID(Tran.ProductID);
                            TaxInfo ti = SdlCache.GetTaxInfo(Tran.Tax1ID);
                            Tran.Tax1 = Tran.Amount == 0 ? 0 : Tran.Amount / (100 + (decimal)ti.mPercentage) * (decimal)ti.mPercentage;
                            Tran.Tax1Perc = ti.mPercentage;
                        }
                        else
                        {
                            Tran.Tax1ID = SdlDB.DBServer.GetProductTaxID(Tran.ProductID);
                            // For other sources the remote tax is used. For accommodation it is
                            // split per night like the amount, so tax 45 over 3 nights gives 15 on
                            // each line.
                            if (crsTran.IsAccommodation) Tran.Tax1 = crsTran.Tax / crsTran.Nights;
                            else Tran.Tax1 = crsTran.Tax;
                        }

                        // Saves with the charge-master check on, so the line may be moved to the
                        // group folio. A failed save stops the loop and returns false. Nights
                        // already saved stay saved until the next attempt deletes them again.
                        if (this.saveTran(pRes, Tran, crsTran.IsAccommodation) == false)
                        {
                            this.writeLog("Could not save transaction, will try again later", null);
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                this.writeLog("", ex);
                // Any exception makes the reservation count as not saved, so the caller leaves the
                // remote row unmarked.
                return false;
            }
        }

        /// <summary>
        /// Puts the local expense type on a transaction. Remote IDs from 1 to 999 are used as they
        /// are, except that 1 and 7 are swapped. IDs of 1000 and above are matched by the
        /// transaction's Comments against expense type descriptions, and a new expense type is
        /// created when none matches. Zero or negative IDs leave the transaction as it is.
        /// </summary>
        private void synchExpense(ref SdhTransaction pTran, SdlTransaction pCRS_T)
        {
            if (pCRS_T.ExpenseTypeID <= 0) return;
            if (pCRS_T.ExpenseTypeID < 1000)
            {
                if (pCRS_T.ExpenseTypeID == 1) pTran.ExpenseTypeID = 7;
                else if (pCRS_T.ExpenseTypeID == 7) pTran.ExpenseTypeID = 1;
                else pTran.ExpenseTypeID = pCRS_T.ExpenseTypeID;
                return;
            }

            // Set only by a description match, so a new expense type is created only when the
            // cache has no entry with the same text.
            bool exists = false;
            if (SdlCache.ExpenseTypes != null)
            {
                foreach (SdlExpenseType et in SdlCache.ExpenseTypes)
                {
                    // Both sides are trimmed and compared without regard to case, so " Laundry "
                    // and "laundry" count as the same type.
                    if (et.Description.Trim().Equals(pCRS_T.Comments.Trim(), StringComparison.OrdinalIgnoreCase) == true)
                    {
                        exists = true;
                        pTran.ExpenseTypeID = et.ExpenseTypeID;
                        break;
                    }
                }
            }

            // If no match was found and LoadExpenseType returns null, ExpenseTypeID is left as
            // InitialiseTransaction set it.
            if (exists == false)
            {
                SdlExpenseType et = SdlDB.DBServer.LoadExpenseType();
                if (et != null)
                {
                    et.IsActive = true;
                    et.Name = pCRS_T.Comments;
                    et.Description = pCRS_T.Comments;
                    // The new type is taxable when the remote line has non-zero tax, and a credit
                    // when the amount is negative. Its tax rate is found by getTaxByPerc from the
                    // remote percentage.
                    et.IsTaxable = pCRS_T.Tax != 0;
                    et.TaxID = this.getTaxByPerc(pCRS_T.TaxPerc);
                    et.IsCredit = pCRS_T.Amount < 0;
                    et.ShowAsRefund = false;

                    if (SdlDB.DBServer.SaveExpenseType(ref et) == true)
                    {
                        pTran.ExpenseTypeID = et.ExpenseTypeID;
                        // The cache is reloaded right after the save, so later transactions in the
                        // same download find this type by description and do not create a second
                        // one.
                        SdlCache.ExpenseTypes = SdlDB.DBServer.LoadAllExpenseTypes();
                        SdlDB.DBServer.AddActivity("Created new expense type named " + et.Name + " during synch from ShLite", ActivityCategory.Admin, -1, SdlCache.ActiveVenueInterfaceUserID);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ID of the first active, named tax whose percentage is exactly equal to the
        /// given double. If nothing matches, or the tax cache is null, the default tax ID is
        /// returned.
        /// </summary>
        private int getTaxByPerc(double pTaxPerc)
        {
            if (SdlCache.Taxes != null)
            {
                foreach (TaxInfo ti in SdlCache.Taxes)
                {
                    if (ti.mIsActive && ti.mName != null)
                    {
                        if (ti.mPercentage.Equals(pTaxPerc)) return ti.mTaxID;
                    }
                }
            }
            return SdlCache.GetDefaultTaxID();
        }

        /// <summary>
        /// Shortcut that always asks for the charge-master check. The boolean result of the
        /// three-argument version is not passed back.
        /// </summary>
        private void saveTran(SdhReservation pRes, SdhTransaction pTran)
        {
            this.saveTran(pRes, pTran, true);
        }

        /// <summary>
        /// Saves one transaction through SaveCRSInterface and returns its result. When pCheckMaster
        /// is set and the reservation charges to a master group folio, the transaction is moved to
        /// that folio first.
        /// </summary>
        private bool saveTran(SdhReservation pRes, SdhTransaction pTran, bool pCheckMaster)
        {
            // For example, with ChargeMaster true, GroupReservationFolio 500 and a transaction on
            // folio 501, the transaction is moved to 500 before the save.
            if (pCheckMaster && pRes.ChargeMaster && pRes.GroupReservationFolio > 0 && pTran.ReservationID != pRes.GroupReservationFolio) pTran.ReservationID = pRes.GroupReservationFolio;
            return SdlDB.DBServer.SaveCRSInterface(ref pTran, pRes.ReservationID);
        }

        /// <summary>
        /// Returns a two-element array for a reservation: index 0 holds the first transaction that
        /// is not cancelled with CRSPaymentNo 1, and index 1 the one with CRSPaymentNo 2. A slot
        /// with no match stays as a fresh blank account transaction. Query errors are wrapped and
        /// rethrown.
        /// </summary>
        private SdhTransaction[] getCRSPayments(SdhReservation pRes)
        {
            int aID;
            string sql;

            //CRSPaymentNo, CRSCommission
            SdhTransaction[] Tran = new SdhTransaction[2];
            Tran[0] = SdlDB.DBServer.LoadTransaction(TransactionTypes.Account);
            Tran[1] = SdlDB.DBServer.LoadTransaction(TransactionTypes.Account);

            try
            {
                aID = -1;
                sql = "SELECT TOP 1 TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND CRSPaymentNo=1 AND ReservationID=" + pRes.ReservationID.ToString();
                DataTable dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(sql));
                if (dt.Rows.Count > 0)
                {
                    aID = SdlDB.SQLGetId(dt.Rows[0].ItemArray[0]);
                    if (aID > 0)
                    {
                        // If the id was found but loading it fails, the slot is reset to a blank
                        // account transaction and not left half-filled.
                        if (SdlDB.DBServer.LoadTransaction1(ref Tran[0], aID) == false)
                        {
                            SdlDB.DBServer.InitialiseTransaction(ref Tran[0], TransactionTypes.Account);
                        }
                    }
                }

                aID = -1;
                sql = "SELECT TOP 1 TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND CRSPaymentNo=2 AND ReservationID=" + pRes.ReservationID.ToString();
                dt = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(sql));
                if (dt.Rows.Count > 0)
                {
                    aID = SdlDB.SQLGetId(dt.Rows[0].ItemArray[0]);
                    if (aID > 0 && SdlDB.DBServer.LoadTransaction1(ref Tran[1], aID) == false)
                    {
                        SdlDB.DBServer.InitialiseTransaction(ref Tran[1], TransactionTypes.Account);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load payments", ex);
            }
            return Tran;
        }

        /// <summary>
        /// Hands the swap of the responsible account on a reservation's transactions to the
        /// database layer, acting as the active user, and returns its result.
        /// </summary>
        private bool changeTransResp(int oldAccountID, int newAccountID, SdhReservation pRes)
        {
            return SdlDB.DBServer.ChangeTransactionResposible(oldAccountID, newAccountID, pRes, SdlCache.ActiveUserID);
        }

        /// <summary>
        /// Copies reservation fields in one direction. With pIsUpload true, values flow from the
        /// local PMSRes into the remote CRSRes and IDs become names. With false, values flow into
        /// PMSRes, and names are turned back into local IDs, creating referrals, market categories,
        /// text lookups, users, accounts and contacts that are missing. Returns false when an
        /// exception is caught or a custom rate cannot be saved, and in that case PMSRes may
        /// already be partly changed.
        /// </summary>
        private bool assignValues(bool pIsUpload, SdlReservation CRSRes, SdhReservation PMSRes, SdlVenueInfo pActiveVenue, int pWebsiteRate)
        {
            // These flags record which lookup lists gained a new entry, so their caches are
            // reloaded once at the end and not after every insert.
            bool addedReferal = false;
            bool addedCat = false;
            bool addedResT3 = false;
            
            try
            {
                if (pIsUpload)
                {
                    // SetCRSRateDetails takes the reservation by ref and returns one entry per
                    // rate detail. Each entry is copied as an after-tax amount with its effective
                    // date.
                    List<RateInfo> rateDetails = SdlDB.DBServer.SetCRSRateDetails(ref PMSRes);
                    if (rateDetails != null && rateDetails.Count > 0)
                    {
                        for (int i = 0; i < rateDetails.Count; i++)
                        {
                            LANREVO.rateInfo ri = new LANREVO.rateInfo();
                            RateInfo from = rateDetails[i];
                            ri.AmountAfterTax = from.AmountAfterTax;
                            from = rateDetails[i];
                            ri.EffectiveDate = from.EffectiveDate;

                            // Entries are appended to CRSRes.RateDetails, so that list has to be
                            // non-null on the object the upload passes in.
                            CRSRes.RateDetails.Add(ri);
                        }
                    }
                }

                // The reservation reason goes out as its description, and on download the market
                // code text is turned back into a reason ID. An empty code gives -1.
                if (pIsUpload) CRSRes.BookingComMarketCode = this.getResReasonDescription(PMSRes.ResReasonID);
                else PMSRes.ResReasonID = this.getResReasonID(CRSRes.BookingComMarketCode);

                if (pIsUpload) CRSRes.AccommodationTotal = PMSRes.AccommodationTotal;
                else PMSRes.AccommodationTotal = CRSRes.AccommodationTotal;

                if (pIsUpload) CRSRes.NoChargeChild1 = PMSRes.NoChargeChild1;
                else PMSRes.NoChargeChild1 = CRSRes.NoChargeChild1;

                if (pIsUpload) CRSRes.NoChargeChild2 = PMSRes.NoChargeChild2;
                else PMSRes.NoChargeChild2 = CRSRes.NoChargeChild2;

                if (pIsUpload) CRSRes.NoChargeChild3 = PMSRes.NoChargeChild3;
                else PMSRes.NoChargeChild3 = CRSRes.NoChargeChild3;

                if (pIsUpload) CRSRes.NoChargeExtraAdult = PMSRes.NoChargeExtraAdult;
                else PMSRes.NoChargeExtraAdult = CRSRes.NoChargeExtraAdult;

                if (pIsUpload) CRSRes.NoChargeSharingAdult = PMSRes.NoChargeSharingAdult;
                else PMSRes.NoChargeSharingAdult = CRSRes.NoChargeSharingAdult;

                if (pIsUpload) CRSRes.NoChargeSingleAdult = PMSRes.NoChargeSingleAdult;
                else PMSRes.NoChargeSingleAdult = CRSRes.NoChargeSingleAdult;

                if (pIsUpload) CRSRes.NoChargeUnitPrice = PMSRes.NoChargeUnitPrice;
                else PMSRes.NoChargeUnitPrice = CRSRes.NoChargeUnitPrice;

                if (pIsUpload) CRSRes.PricePerDayChild1 = PMSRes.PricePerDayChild1;
                else PMSRes.PricePerDayChild1 = CRSRes.PricePerDayChild1;

                if (pIsUpload) CRSRes.PricePerDayChild2 = PMSRes.PricePerDayChild2;
                else PMSRes.PricePerDayChild2 = CRSRes.PricePerDayChild2;

                if (pIsUpload) CRSRes.PricePerDayChild3 = PMSRes.PricePerDayChild3;
                else PMSRes.PricePerDayChild3 = CRSRes.PricePerDayChild3;

                if (pIsUpload) CRSRes.PricePerDayExtraAdult = PMSRes.PricePerDayExtraAdult;
                else PMSRes.PricePerDayExtraAdult = CRSRes.PricePerDayExtraAdult;

                if (pIsUpload) CRSRes.PricePerDaySingle = PMSRes.PricePerDaySingle;
                else PMSRes.PricePerDaySingle = CRSRes.PricePerDaySingle;

                if (pIsUpload) CRSRes.PricePerDayUnit = PMSRes.PricePerDayUnit;
                else PMSRes.PricePerDayUnit = CRSRes.PricePerDayUnit;

                if (pIsUpload) CRSRes.PricePerDaySharing = PMSRes.PricePerDaySharing;
                else PMSRes.PricePerDaySharing = CRSRes.PricePerDaySharing;

                // Same two-way copy, written with the condition negated: download fills PMSRes,
                // upload fills CRSRes.
                if (!pIsUpload) PMSRes.FromOwnWebsite = CRSRes.FromOwnWebsite;
                else CRSRes.FromOwnWebsite = PMSRes.FromOwnWebsite;

                if (!pIsUpload) PMSRes.OnlineCommissionPerc = CRSRes.CommissionPerc;
                else CRSRes.CommissionPerc = PMSRes.OnlineCommissionPerc;

                if (!pIsUpload) PMSRes.OnlineCommissionAmount = CRSRes.CommissionAmount;
                else CRSRes.CommissionAmount = PMSRes.OnlineCommissionAmount;

                if (!pIsUpload) PMSRes.OnlineCommissionDeducted = CRSRes.CommissionDeducted;
                else CRSRes.CommissionDeducted = PMSRes.OnlineCommissionDeducted;

                // The local DepositAmount travels under the remote name DepositDue.
                if (!pIsUpload) PMSRes.DepositAmount = CRSRes.DepositDue;
                else CRSRes.DepositDue = PMSRes.DepositAmount;

                if (!pIsUpload) PMSRes.HasVirtualCardPayment = CRSRes.HasVirtualCardPayment;
                else CRSRes.HasVirtualCardPayment = PMSRes.HasVirtualCardPayment;

                if (!pIsUpload) PMSRes.OnlineDepositTotal = CRSRes.DepositTotal;
                else CRSRes.DepositTotal = PMSRes.OnlineDepositTotal;

                if (pIsUpload) CRSRes.Adults = PMSRes.Adults;
                else PMSRes.Adults = CRSRes.Adults;

                if (pIsUpload) CRSRes.Child1 = PMSRes.Child1;
                else PMSRes.Child1 = CRSRes.Child1;

                if (pIsUpload) CRSRes.Child2 = PMSRes.Child2;
                else PMSRes.Child2 = CRSRes.Child2;

                if (pIsUpload) CRSRes.Child3 = PMSRes.Child3;
                else PMSRes.Child3 = CRSRes.Child3;

                if (pIsUpload) CRSRes.DateArrival = PMSRes.DateArrival;
                else PMSRes.DateArrival = CRSRes.DateArrival;

                if (pIsUpload) CRSRes.DateDeparture = PMSRes.DateDeparture;
                else PMSRes.DateDeparture = CRSRes.DateDeparture;

                // Arrival and departure times travel as TimeArive and TimeDepart on the remote
                // side.
                if (pIsUpload) CRSRes.TimeArive = PMSRes.ETA;
                else PMSRes.ETA = CRSRes.TimeArive;

                if (pIsUpload) CRSRes.TimeDepart = PMSRes.ETD;
                else PMSRes.ETD = CRSRes.TimeDepart;

                if (pIsUpload) CRSRes.Voucher = PMSRes.Voucher;
                else PMSRes.Voucher = CRSRes.Voucher;

                // The text fields are cross-mapped: remote ReservationText2 matches local
                // UserText1, and remote ReservationText1 matches local UserText3 below. The round
                // trip keeps values where they belong.
                if (pIsUpload) CRSRes.ReservationText2 = PMSRes.UserText1;
                else PMSRes.UserText1 = CRSRes.ReservationText2;

                if (pIsUpload) CRSRes.ReservationText3 = SdlCache.GetReservationText3Name(PMSRes.ReservationText3ID);
                else
                {
                    // On download the ID is reset first, so an empty remote value leaves the
                    // reservation with no ReservationText3 and not with its old one.
                    PMSRes.ReservationText3ID = -1;
                    if (string.IsNullOrEmpty(CRSRes.ReservationText3) == false)
                    {
                        if (SdlCache.ReservationText3s != null)
                        {
                            foreach (SdlReservationTextThree rs in SdlCache.ReservationText3s)
                            {
                                // Names are compared in upper case and trimmed, so "vip " matches
                                // "VIP".
                                if (rs.Name.ToUpper().Trim() == CRSRes.ReservationText3.ToUpper().Trim())
                                {
                                    PMSRes.ReservationText3ID = rs.ReservationText3ID;
                                    break;
                                }
                            }
                        }

                        // No match in the cache means a new active entry is saved and its new ID
                        // used. The cache reload is left to the end through addedResT3.
                        if (PMSRes.ReservationText3ID < 0 && CRSRes.ReservationText3.Trim() != "")
                        {
                            SdlReservationTextThree rs = SdlDB.DBServer.LoadReservationText3();
                            rs.ReservationText3ID = -1;
                            rs.IsActive = true;
                            rs.Name = CRSRes.ReservationText3;
                            SdlDB.DBServer.SaveReservationText3(ref rs);
                            addedResT3 = true;

                            PMSRes.ReservationText3ID = rs.ReservationText3ID;
                        }
                    }
                }

                if (pIsUpload) CRSRes.ReservationText1 = PMSRes.UserText3;
                else PMSRes.UserText3 = CRSRes.ReservationText1;

                if (pIsUpload) CRSRes.ReservationText4 = SdlCache.GetMarketCategoryName(PMSRes.MarketCatID);
                else
                {
                    // Market category follows the same reset, match and create pattern as
                    // ReservationText3, carried in remote ReservationText4.
                    PMSRes.MarketCatID = -1;
                    if (string.IsNullOrEmpty(CRSRes.ReservationText4) == false)
                    {
                        if (SdlCache.MarketCategories != null)
                        {
                            foreach (SdlMarketCategory mk in SdlCache.MarketCategories)
                            {
                                if (mk.Name.ToUpper().Trim() == CRSRes.ReservationText4.ToUpper().Trim())
                                {
                                    PMSRes.MarketCatID = mk.MarketCategoryID;
                                    break;
                                }
                            }
                        }

                        if (PMSRes.MarketCatID < 0 && CRSRes.ReservationText4.Trim() != "")
                        {
                            SdlMarketCategory mk = SdlDB.DBServer.LoadMarketCategory();
                            mk.MarketCategoryID = -1;
                            mk.IsActive = true;
                            mk.Name = CRSRes.ReservationText4;
                            SdlDB.DBServer.SaveMarketCategory(ref mk);
                            addedCat = true;

                            PMSRes.MarketCatID = mk.MarketCategoryID;
                        }
                    }
                }

                // On download this can overwrite the ReservationID that was loaded with the remote
                // one. downloadReservationsNew fills the remote value beforehand when it can
                // resolve it.
                if (pIsUpload) CRSRes.ReservationID = PMSRes.ReservationID;
                else PMSRes.ReservationID = CRSRes.ReservationID;

                if (pIsUpload) CRSRes.GroupFolio = PMSRes.GroupReservationFolio;
                else PMSRes.GroupReservationFolio = CRSRes.GroupFolio;

                if (pIsUpload) CRSRes.FromVenueID = PMSRes.FromVenueID;
                else PMSRes.FromVenueID = CRSRes.FromVenueID;

                if (pIsUpload) CRSRes.GroupName = PMSRes.GroupName;
                else PMSRes.GroupName = CRSRes.GroupName;

                if (pIsUpload) CRSRes.ProductID = PMSRes.ProductID;
                else PMSRes.ProductID = CRSRes.ProductID;

                // Upload only: the product type is worked out from the product, and download has
                // no matching field to fill.
                if (pIsUpload) CRSRes.ProductTypeID = SdlCache.GetProductTypeID(PMSRes.ProductID);

                if (pIsUpload) CRSRes.CRS_MustBeCanceled = PMSRes.CRS_MustCancelBooking;
                else PMSRes.CRS_MustCancelBooking = CRSRes.CRS_MustBeCanceled;

                if (pIsUpload) CRSRes.CreatedBy = SdlCache.DisplayName(PMSRes.UserID);
                else PMSRes.CreatedBy = CRSRes.CreatedBy;

                if (pIsUpload) CRSRes.CancelReason = PMSRes.CancelReason;
                else PMSRes.CancelReason = CRSRes.CancelReason;

                if (pIsUpload) CRSRes.CancelAmendedDate = PMSRes.CancelDate;
                else PMSRes.CancelDate = CRSRes.CancelAmendedDate;

                if (!pIsUpload)
                {
                    // Download only: a non-blank cancel user name is looked up with
                    // CRSUserExist(name, "CRS"). When it is missing, an inactive user with that
                    // last name is created. A blank name gives -1.
                    int cancel_user = -1;
                    if (CRSRes.CancelUser != null && CRSRes.CancelUser.Trim() != "")
                    {
                        cancel_user = SdlDB.DBServer.CRSUserExist(CRSRes.CancelUser, "CRS");
                        if (cancel_user <= 0)
                        {
                            SdlUser su = SdlDB.DBServer.LoadUser(-1);
                            su.Lastname = CRSRes.CancelUser;
                            su.LoginName = "CRS User";
                            su.LoginPassword = "CRS";
                            su.IsActive = false;
                            SdlDB.DBServer.SaveUser(ref su);
                            cancel_user = su.UserID;
                        }
                    }

                    PMSRes.CancelByUserID = cancel_user;
                }
                else
                {
                    // On upload, a null name from the cache is sent as an empty string.
                    string name = SdlCache.GetUserFirstLastName(PMSRes.CancelByUserID);
                    CRSRes.CancelUser = name == null ? "" : name;
                }

                if (!pIsUpload)
                {
                    // Defaults to the venue's interface user, so a download with a blank CreatedBy
                    // is still owned by some user.
                    int userID = pActiveVenue.InterfaceUserID;
                    if (CRSRes.CreatedBy != null && CRSRes.CreatedBy.Trim() != "")
                    {
                        // A named creator is matched or created as an inactive "CRS User", the
                        // same way as the cancel user above.
                        userID = SdlDB.DBServer.CRSUserExist(CRSRes.CreatedBy, "CRS");
                        if (userID <= 0)
                        {
                            SdlUser su = SdlDB.DBServer.LoadUser(-1);
                            su.Lastname = CRSRes.CreatedBy;
                            su.LoginName = "CRS User";
                            su.LoginPassword = "CRS";
                            su.IsActive = false;
                            SdlDB.DBServer.SaveUser(ref su);
                            userID = su.UserID;
                        }
                    }

                    PMSRes.UserID = userID;
                }

                if (pIsUpload) CRSRes.IsTempStorage = PMSRes.IsTempStorage;
                else PMSRes.IsTempStorage = CRSRes.IsTempStorage;

                if (pIsUpload) CRSRes.NoShow = PMSRes.NoShow;
                else PMSRes.NoShow = CRSRes.NoShow;

                if (pIsUpload) CRSRes.ChargeMasterRoom = PMSRes.ChargeMaster;
                else PMSRes.ChargeMaster = CRSRes.ChargeMasterRoom;

                if (pIsUpload) CRSRes.Remarks = PMSRes.Remarks;
                else PMSRes.Remarks = CRSRes.Remarks;

                // A reservation that came from another venue gets a remarks line naming that
                // venue, unless the remarks already contain the prefix, so running the sync again
                // does not repeat it.
                if (!pIsUpload && CRSRes.FromVenueID > 0)
                {
                    if (string.IsNullOrEmpty(PMSRes.Remarks) || PMSRes.Remarks.Contains("reservation created by venue - ") == false)
                    {
                        int[] venIDs = new int[1];
                        venIDs[0] = CRSRes.FromVenueID;
                        string[] venNames = null;
                        if (SdlDB.PMS2WEB.GetVenueNamesFromSHD(venIDs, ref venNames))
                        {
                            if (venNames != null && venNames.Length > 0)
                            {
                                for (int i = 0; i < venNames.Length; i++)
                                {
                                    // Only the part after the first comma is used as the name. An
                                    // entry shaped "id,Name" yields "Name", and an entry with no
                                    // comma is ignored.
                                    string[] nameSplit = venNames[i].Split(',');
                                    if (nameSplit != null && nameSplit.Length > 1)
                                    {
                                        string originalRes = PMSRes.Remarks;
                                        // The venue line is put in front of the existing remarks,
                                        // separated by a line break. Empty remarks become just the
                                        // venue line.
                                        PMSRes.Remarks = "reservation created by venue - " + nameSplit[1] + (!string.IsNullOrEmpty(originalRes) ? "\r\n" + originalRes : string.Empty);
                                    }
                                }
                            }
                        }
                    }
                }

                if (pIsUpload) CRSRes.ReservationStatusID = PMSRes.ReservationStatusID;
                else PMSRes.ReservationStatusID = CRSRes.ReservationStatusID;

                if (pIsUpload) CRSRes.VenueID = PMSRes.VenueID;
                else PMSRes.VenueID = CRSRes.VenueID;

                if (pIsUpload) CRSRes.WebResNumber = PMSRes.WebResNumber;
                else PMSRes.WebResNumber = CRSRes.WebResNumber;

                if (pIsUpload) CRSRes.NoMove = PMSRes.NoMove;
                else PMSRes.NoMove = CRSRes.NoMove;


                // Referral goes out as a name. On download it is matched by name or created,
                // following the same pattern as the lookups above.
                if (pIsUpload) CRSRes.Referral = SdlCache.GetReferalName(PMSRes.ReferalID);
                else
                {
                    PMSRes.ReferalID = -1;
                    if (string.IsNullOrEmpty(CRSRes.Referral) == false)
                    {
                        if (SdlCache.Referals != null)
                        {
                            foreach (SdlReferal r in SdlCache.Referals)
                            {
                                if (r.Name.ToUpper().Trim() == CRSRes.Referral.ToUpper().Trim())
                                {
                                    PMSRes.ReferalID = r.ReferalID;
                                    break;
                                }
                            }
                        }

                        if (PMSRes.ReferalID < 0 && CRSRes.Referral.Trim() != "")
                        {
                            SdlReferal r = SdlDB.DBServer.LoadReferal();
                            r.ReferalID = -1;
                            r.IsActive = true;
                            r.Name = CRSRes.Referral;
                            SdlDB.DBServer.SaveReferal(ref r);
                            addedReferal = true;

                            PMSRes.ReferalID = r.ReferalID;
                        }
                    }
                    // With no referral resolved, the reservation falls back to referral ID 5.
                    if (PMSRes.ReferalID <= 0) PMSRes.ReferalID = 5;
                }

                // Uploads the international ground handler's account name. Download matches it
                // only against active accounts of type 10.
                if (pIsUpload)
                {
                    CRSRes.InternationalGroundHandler = SdlDB.DBServer.GetAccountName(PMSRes.IntTourOperatorID);
                }
                else
                {
                    int igh = -1;
                    string ighName = CRSRes.InternationalGroundHandler;
                    if (string.IsNullOrEmpty(ighName) == false)
                    {
                        // Reads SdlCache.Accounts, which downloadReservationsNew reloads at the
                        // start of each pass, so accounts created during the pass are only visible
                        // because of the reloads after each creation.
                        foreach (AccountsStruct a in SdlCache.Accounts)
                        {
                            if (a.mIsActive && a.mAccountTypeID == 10 && a.mName.ToUpper().Trim() == ighName.ToUpper().Trim())
                            {
                                igh = a.mAccountID;
                                break;
                            }
                        }

                        // An unmatched handler name is saved as a new type 10 account, and the
                        // cache is reloaded so the next reservation finds it.
                        if (igh <= 0)
                        {
                            SdlAccount newAccount = SdlDB.DBServer.LoadAccount(-1);
                            newAccount.name = ighName.Trim();
                            newAccount.CompanyName = ighName.Trim();
                            newAccount.accountTypeID = 10;
                            SdlDB.DBServer.SaveAccount(ref newAccount, SdlCache.ActiveVenueInterfaceUserID);
                            igh = newAccount.accountID;
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                    }

                    PMSRes.IntTourOperatorID = igh;
                }

                if (pIsUpload) CRSRes.ChannelID = PMSRes.ChannelID;
                else PMSRes.ChannelID = CRSRes.ChannelID;

                if (pIsUpload) CRSRes.PMSContactID = PMSRes.ContactID;
                if (pIsUpload) CRSRes.Row_ReservationID = PMSRes.CRSFolio;
                else PMSRes.CRSFolio = CRSRes.Row_ReservationID;

                if (pIsUpload) CRSRes.IsActive = PMSRes.IsActive;
                else PMSRes.IsActive = CRSRes.IsActive;

                if (pIsUpload)
                {
                    CRSRes.CreatedOn = PMSRes.DateCreated;
                }

                if (pIsUpload) CRSRes.WebUpdated = true;

                if (pIsUpload)
                {
                    if (CRSRes.GroupFolio <= 0)
                    {
                        CRSRes.CRS_GroupID = -1;
                        CRSRes.CRS_GlobalGroupID = -1;
                    }
                    else
                    {
                        CRSRes.CRS_GroupID = PMSRes.CRS_GroupID;
                    }
                }
                else PMSRes.CRS_GroupID = CRSRes.CRS_GroupID;

                // Holds the account already updated from the booked-by details, so the pay-by
                // block below does not update the same account a second time.
                int updatedBookedByAccountID = -1;

                if (pIsUpload) CRSRes.BookedByName = SdlDB.DBServer.GetAccountName(PMSRes.OtherAccID);
                else
                {
                    int aID = -1;
                    // A blank name or "<GUEST>" leaves the booked-by account at -1.
                    // CRSRes.BookedByName must not be null, because it is trimmed without a check.
                    string bbN = CRSRes.BookedByName.Trim();
                    if (bbN.ToUpper().Trim() != "" && bbN.ToUpper().Trim() != "<GUEST>")
                    {
                        foreach (AccountsStruct a in SdlCache.Accounts)
                        {
                            // Matches the first active account by name, case-insensitively and
                            // trimmed, whatever its account type.
                            if (a.mIsActive && a.mName.ToUpper().Trim() == bbN.ToUpper().Trim())
                            {
                                aID = a.mAccountID;
                                // If the remote side sent account details with the same company
                                // name, the local account is updated from them, field by field.
                                if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                                {
                                    foreach (LANREVO.SdlAccount.AccountInfo account in CRSRes.AccountInfos)
                                    {
                                        if(account.CompanyName.ToUpper().Trim() == bbN.ToUpper().Trim())
                                        {
                                            SdlAccount accountInfo = SdlDB.DBServer.LoadAccount(a.mAccountID);
                                            // Only non-empty strings and positive numbers
                                            // overwrite local values, so blank remote fields never
                                            // erase local data.
                                            if(!string.IsNullOrEmpty (account.CompanyName)) {
                                                accountInfo.name = account.CompanyName;
                                                accountInfo.CompanyName = account.CompanyName;
                                            }

                                            if (!string.IsNullOrEmpty(account.TaxNumber))
                                            {
                                                accountInfo.VATRegNumber = account.TaxNumber;
                                            }

                                            if (!string.IsNullOrEmpty(account.CellNo))
                                            {
                                                accountInfo.cellNo = account.CellNo;
                                            }

                                            if (!string.IsNullOrEmpty(account.TelNo))
                                            {
                                                accountInfo.telNo = account.TelNo;
                                            }

                                            if (!string.IsNullOrEmpty(account.FaxNo))
                                            {
                                                accountInfo.faxNo = account.FaxNo;
                                            }

                                            if (!string.IsNullOrEmpty(account.EmailAddress))
                                            {
                                                accountInfo.emailAddress = account.EmailAddress;
                                            }

                                            if (account.DepositPercentage > 0)
                                            {
                                                accountInfo.DepositPercentage = account.DepositPercentage;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressAddress))
                                            {
                                                accountInfo.AddressPostalAddress = account.AddressAddress;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressCity))
                                            {
                                                accountInfo.AddressPostalCity = account.AddressCity;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressCode))
                                            {
                                                accountInfo.AddressPostalCode = account.AddressCode;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressProv))
                                            {
                                                accountInfo.AddressPostalProv = account.AddressProv;
                                            }

                                            if (account.AddressCntryID > 0)
                                            {
                                                accountInfo.AddressPostalCntryID = account.AddressCntryID;
                                            }

                                            if (!string.IsNullOrEmpty(account.EresCompanyNum))
                                            {
                                                accountInfo.companyRegNumber = account.EresCompanyNum;
                                            }

                                            // The id is recorded only after a successful save. The
                                            // cache is reloaded either way.
                                            if (SdlDB.DBServer.SaveAccount(ref accountInfo, SdlCache.ActiveVenueInterfaceUserID) == true)
                                            {
                                                updatedBookedByAccountID = a.mAccountID;
                                            }

                                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                                            break;
                                        }
                                    }
                                }

                                break;
                            }
                        }

                        // With no active account of that name, a new one is created. The details
                        // are copied only from an AccountInfo whose CompanyName equals the trimmed
                        // name exactly, case included.
                        if (aID <= 0)
                        {
                            SdlAccount newAccount = SdlDB.DBServer.LoadAccount(-1);
                            if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                            {
                                foreach (LANREVO.SdlAccount.AccountInfo account in CRSRes.AccountInfos)
                                {
                                    if (account.CompanyName == bbN)
                                    {
                                        newAccount.name = account.CompanyName;
                                        newAccount.CompanyName = account.CompanyName;
                                        newAccount.cellNo = account.CellNo;
                                        newAccount.telNo = account.TelNo;
                                        newAccount.faxNo = account.FaxNo;
                                        newAccount.emailAddress = account.EmailAddress;
                                        newAccount.DepositPercentage = account.DepositPercentage;
                                        newAccount.AddressPostalAddress = account.AddressAddress;
                                        newAccount.AddressPostalCity = account.AddressCity;
                                        newAccount.AddressPostalCode = account.AddressCode;
                                        newAccount.AddressPostalProv = account.AddressProv;
                                        newAccount.AddressPostalCntryID = account.AddressCntryID;
                                        newAccount.companyRegNumber = account.EresCompanyNum;
                                        newAccount.accountTypeID = 3;
                                        break;
                                    }
                                }
                            }

                            // When no details matched, the new account is named after the
                            // booked-by text, so it is never saved without a name.
                            if(string.IsNullOrEmpty(newAccount.name) || string.IsNullOrEmpty(newAccount.CompanyName))
                            {
                                newAccount.name = bbN;
                                newAccount.CompanyName = bbN;
                                // New booked-by and pay-by accounts are created with account type
                                // 3.
                                newAccount.accountTypeID = 3;
                            }

                            SdlDB.DBServer.SaveAccount(ref newAccount, SdlCache.ActiveVenueInterfaceUserID);
                            aID = newAccount.accountID;
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                    }

                    PMSRes.OtherAccID = aID;
                }

                if (pIsUpload)
                {
                    CRSRes.RateName = SdlCache.GetRateName(PMSRes.RateNameID);
                    CRSRes.RateNameID = PMSRes.RateNameID;
                }
                else
                {
                    // A remote rate ID is taken only if the rate names cache contains it.
                    // Otherwise RateNameID keeps the value loaded into PMSRes, which for an
                    // existing reservation is its old rate.
                    if (CRSRes.RateNameID > 0)
                    {
                        foreach (SdhRateName rn in SdlCache.RateNames)
                        {
                            if (rn.RateNameID == CRSRes.RateNameID)
                            {
                                PMSRes.RateNameID = rn.RateNameID;
                                break;
                            }
                        }
                    }

                    // With no usable rate, own-website bookings get a rate from pWebsiteRate or
                    // from the web service. Every other booking gets a custom rate built from the
                    // remote per-day prices.
                    if (PMSRes.RateNameID <= 0)
                    {
                        if (CRSRes.FromOwnWebsite)
                        {
                            if (pWebsiteRate > 0)
                            {
                                PMSRes.RateNameID = pWebsiteRate;
                            }
                            else
                            {
                                // The last argument tells the rate lookup whether the remote
                                // reservation has no account (AccountID of 0 or less).
                                PMSRes.RateNameID = SdlDB.PMS2WEB.GetRateNameID(CRSRes.ChannelID, CRSRes.VenueID, CRSRes.AccountID <= 0);
                            }
                        }
                        else
                        {
                            // Starts from the reservation's current custom rate, so the fields set
                            // below change it and the ones left alone keep their old values.
                            SdhCustomRate cr = SdlDB.DBServer.LoadCustomRates(PMSRes.CustomRateID);

                            decimal unit = 0, adultpp = 0, child1pp = 0, child2pp = 0, child3pp = 0;
                            if (CRSRes.PricePerDayUnit > 0) unit = CRSRes.PricePerDayUnit;
                            else
                            {
                                // The adult price depends on the number of adults: single for 1,
                                // sharing for 2, extra-adult for 3 or more. For example, 2 adults
                                // with PricePerDaySharing 800 and no unit price give Adultpp 800
                                // and RateType 1.
                                if (CRSRes.Adults == 1 && CRSRes.PricePerDaySingle > 0) adultpp = CRSRes.PricePerDaySingle;
                                else if (CRSRes.Adults == 2 && CRSRes.PricePerDaySharing > 0) adultpp = CRSRes.PricePerDaySharing;
                                else if (CRSRes.Adults >= 3 && CRSRes.PricePerDayExtraAdult > 0) adultpp = CRSRes.PricePerDayExtraAdult;

                                // Child prices are copied only when at least one of the three is
                                // positive. Otherwise all three stay 0 and the child fields keep
                                // their old values.
                                if ((CRSRes.PricePerDayChild1 + CRSRes.PricePerDayChild2 + CRSRes.PricePerDayChild3) > 0)
                                {
                                    child1pp = CRSRes.PricePerDayChild1;
                                    child2pp = CRSRes.PricePerDayChild2;
                                    child3pp = CRSRes.PricePerDayChild3;
                                }
                            }

                            // A unit price, or a no-charge unit, makes a unit rate (RateType 0).
                            // For example, PricePerDayUnit 1500 gives Unit 1500. With
                            // NoChargeUnitPrice set, Unit is 0.
                            if (unit > 0 || CRSRes.NoChargeUnitPrice)
                            {
                                cr.Unit = CRSRes.NoChargeUnitPrice ? 0 : unit;
                                cr.RateType = 0;
                            }
                            else
                            {
                                if (adultpp > 0 || CRSRes.NoChargeSingleAdult || CRSRes.NoChargeSharingAdult || CRSRes.NoChargeExtraAdult)
                                {
                                    // Any adult no-charge flag sets the adult price to 0,
                                    // whichever adult band was used.
                                    if (CRSRes.NoChargeSingleAdult || CRSRes.NoChargeSharingAdult || CRSRes.NoChargeExtraAdult) cr.Adultpp = 0;
                                    else cr.Adultpp = adultpp;
                                }
                                if (child1pp > 0 || CRSRes.NoChargeChild1)
                                {
                                    cr.Child1pp = CRSRes.NoChargeChild1 ? 0 : child1pp; // Child 1
                                }
                                if (child2pp > 0 || CRSRes.NoChargeChild2)
                                {
                                    cr.Child2pp = CRSRes.NoChargeChild2 ? 0 : child2pp; // Child 2
                                }
                                if (child3pp > 0 || CRSRes.NoChargeChild3)
                                {
                                    cr.Child3pp = CRSRes.NoChargeChild3 ? 0 : child3pp; // Child 3
                                }

                                cr.RateType = 1;
                            }

                            // A saved custom rate puts the reservation on RateNameID 1 with the
                            // new CustomRateID, the pair that saveTransactions later recognises.
                            if (SdlDB.DBServer.SaveCustomRates(ref cr))
                            {
                                PMSRes.RateNameID = 1;
                                PMSRes.CustomRateID = cr.CustomRateID;
                            }
                            else
                            {
                                this.writeLog("Could not save custom rate, will try again later", null);
                                // A failed custom rate save stops the mapping. The caller skips
                                // this reservation and the remote row stays unmarked.
                                return false;
                            }
                        }

                        // For these channel IDs the commission is reset to 0 and the percentage
                        // and deducted flag are read from local account and rate settings. For
                        // every other channel the remote commission is written into the booked-by
                        // account's rates.
                        if (CRSRes.ChannelID == 12 || CRSRes.ChannelID == 11 || CRSRes.ChannelID == 52 ||
                            CRSRes.ChannelID == 84 || CRSRes.ChannelID == 157 || CRSRes.ChannelID == 293 || CRSRes.ChannelID == 156 ||
                            CRSRes.ChannelID == 42)
                        {
                            // BAP COMM CALCULATION
                            PMSRes.OnlineCommissionAmount = 0;
                            PMSRes.OnlineCommissionPerc = (float)SdlDB.DBServer.GetCommissionPercentage(PMSRes.OtherAccID, PMSRes.RateNameID);
                            PMSRes.OnlineCommissionDeducted = SdlDB.DBServer.GetCommissionDeducted(PMSRes.OtherAccID, PMSRes.RateNameID);
                        }
                        else
                        {
                            addCommToRate(PMSRes.OtherAccID, CRSRes.CommissionPerc, PMSRes.RateNameID, CRSRes.CommissionDeducted);
                        }
                    }

                    // The rate total is recomputed on every download, whether or not the rate
                    // changed, using the active terminal's transaction generator.
                    SdhTransactionGenerate trx = SdlDB.DBServer.LoadTransactionGenerate(SdlCache.ActiveTerminal.TerminalNo);
                    PMSRes.RateTotal = SdlDB.DBServer.GetReservationRateAmount(ref trx, PMSRes);
                }

                // The pay-by account follows the booked-by pattern and ends up as AgentID. Details
                // update an existing account only for arrivals today or later, and only when the
                // booked-by block did not already update that same account.
                if (pIsUpload) CRSRes.PayByName = SdlDB.DBServer.GetAccountName(PMSRes.AgentID);
                else
                {
                    int aID = -1;
                    string pbn = CRSRes.PayByName.Trim();
                    if (pbn.ToUpper().Trim() != "" && pbn.ToUpper().Trim() != "<GUEST>")
                    {
                        foreach (AccountsStruct a in SdlCache.Accounts)
                        {
                            if (a.mIsActive && a.mName.ToUpper().Trim() == pbn.ToUpper().Trim())
                            {
                                aID = a.mAccountID;

                                if (CRSRes.DateArrival >= DateTime.Today && updatedBookedByAccountID != a.mAccountID && CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                                {
                                    foreach (LANREVO.SdlAccount.AccountInfo account in CRSRes.AccountInfos)
                                    {
                                        if (account.CompanyName.ToUpper().Trim() == pbn.ToUpper().Trim())
                                        {
                                            SdlAccount accountInfo = SdlDB.DBServer.LoadAccount(a.mAccountID);
                                            if (!string.IsNullOrEmpty(account.CompanyName))
                                            {
                                                accountInfo.name = account.CompanyName;
                                                accountInfo.CompanyName = account.CompanyName;
                                            }

                                            if (!string.IsNullOrEmpty(account.TaxNumber))
                                            {
                                                accountInfo.VATRegNumber = account.TaxNumber;
                                            }

                                            if (!string.IsNullOrEmpty(account.CellNo))
                                            {
                                                accountInfo.cellNo = account.CellNo;
                                            }

                                            if (!string.IsNullOrEmpty(account.TelNo))
                                            {
                                                accountInfo.telNo = account.TelNo;
                                            }

                                            if (!string.IsNullOrEmpty(account.FaxNo))
                                            {
                                                accountInfo.faxNo = account.FaxNo;
                                            }

                                            if (!string.IsNullOrEmpty(account.EmailAddress))
                                            {
                                                accountInfo.emailAddress = account.EmailAddress;
                                            }

                                            if (account.DepositPercentage > 0)
                                            {
                                                accountInfo.DepositPercentage = account.DepositPercentage;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressAddress))
                                            {
                                                accountInfo.AddressPostalAddress = account.AddressAddress;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressCity))
                                            {
                                                accountInfo.AddressPostalCity = account.AddressCity;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressCode))
                                            {
                                                accountInfo.AddressPostalCode = account.AddressCode;
                                            }

                                            if (!string.IsNullOrEmpty(account.AddressProv))
                                            {
                                                accountInfo.AddressPostalProv = account.AddressProv;
                                            }

                                            if (account.AddressCntryID > 0)
                                            {
                                                accountInfo.AddressPostalCntryID = account.AddressCntryID;
                                            }

                                            SdlDB.DBServer.SaveAccount(ref accountInfo, SdlCache.ActiveVenueInterfaceUserID);
                                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                                            break;
                                        }
                                    }
                                }

                                    // Stops at the first active account with a matching name,
                                    // whether or not its details were updated.
                                    break;
                            }
                        }

                        if (aID <= 0)
                        {
                            SdlAccount newAccount = SdlDB.DBServer.LoadAccount(-1);
                            if (CRSRes.AccountInfos != null && CRSRes.AccountInfos.Count > 0)
                            {
                                foreach (LANREVO.SdlAccount.AccountInfo account in CRSRes.AccountInfos)
                                {
                                    // As with booked-by, an exact case-sensitive CompanyName match
                                    // picks the details for a new account. The pay-by copy also
                                    // carries TaxNumber but not the company registration number.
                                    if (account.CompanyName == pbn)
                                    {
                                        newAccount.name = account.CompanyName;
                                        newAccount.CompanyName = account.CompanyName;
                                        newAccount.VATRegNumber = account.TaxNumber;
                                        newAccount.cellNo = account.CellNo;
                                        newAccount.telNo = account.TelNo;
                                        newAccount.faxNo = account.FaxNo;
                                        newAccount.emailAddress = account.EmailAddress;
                                        newAccount.DepositPercentage = account.DepositPercentage;
                                        newAccount.AddressPostalAddress = account.AddressAddress;
                                        newAccount.AddressPostalCity = account.AddressCity;
                                        newAccount.AddressPostalCode = account.AddressCode;
                                        newAccount.AddressPostalProv = account.AddressProv;
                                        newAccount.AddressPostalCntryID = account.AddressCntryID;
                                        newAccount.accountTypeID = 3;
                                        break;
                                    }
                                }
                            }

                            if (string.IsNullOrEmpty(newAccount.name) || string.IsNullOrEmpty(newAccount.CompanyName))
                            {
                                newAccount.name = pbn;
                                newAccount.CompanyName = pbn;
                                newAccount.accountTypeID = 3;
                            }

                            SdlDB.DBServer.SaveAccount(ref newAccount, SdlCache.ActiveVenueInterfaceUserID);
                            aID = newAccount.accountID;
                            SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();
                        }
                    }

                    PMSRes.AgentID = aID;
                }

                // On upload, the booked-by contact's display name, work phone and email are sent.
                // The contact is loaded even when BookedByContactID is not set.
                if (pIsUpload)
                {
                    SdlContact eRecon = SdlDB.DBServer.LoadContact(PMSRes.BookedByContactID);
                    CRSRes.BookedByContactPerson = SdlCache.DisplayName(eRecon);
                    CRSRes.BookedByTell = eRecon.TelNumberWork;
                    CRSRes.BookedByEmail = eRecon.EmailAddress;
                }
                else
                {
                    // The contact is resolved only when a booked-by account exists and a contact
                    // name was given. Otherwise BookedByContactID keeps its loaded value.
                    if (PMSRes.OtherAccID > 0 && CRSRes.BookedByContactPerson.Trim() != "")
                    {
                        bool assigned = false;
                        SdlContact eRecon = SdlDB.DBServer.GetAccountContact(PMSRes.OtherAccID, CRSRes.BookedByContactPerson.Trim());
                        // The account contact is reused only when its display name equals the
                        // remote name exactly. If not, a new contact is created below.
                        if (SdlCache.DisplayName(eRecon) == CRSRes.BookedByContactPerson)
                        {
                            assigned = true;
                            // The name is split on spaces: the first word becomes the first name
                            // and up to four more words the last name. "A B C D E F" gives
                            // Firstname "A", Lastname "B C D E", and F is dropped. A single word
                            // becomes the last name only.
                            string[] eReconBookerNameSplit = CRSRes.BookedByContactPerson.Split(' ');
                            if (eReconBookerNameSplit != null && eReconBookerNameSplit.Length > 1)
                            {
                                eRecon.Firstname = eReconBookerNameSplit[0];
                                eRecon.Lastname = eReconBookerNameSplit[1];
                                if (eReconBookerNameSplit.Length > 2)
                                {
                                    eRecon.Lastname += " " + eReconBookerNameSplit[2];
                                }
                                if (eReconBookerNameSplit.Length > 3)
                                {
                                    eRecon.Lastname += " " + eReconBookerNameSplit[3];
                                }
                                if (eReconBookerNameSplit.Length > 4)
                                {
                                    eRecon.Lastname += " " + eReconBookerNameSplit[4];
                                }
                            }
                            else
                            {
                                eRecon.Lastname = CRSRes.BookedByContactPerson;
                            }

                            eRecon.accountID = PMSRes.OtherAccID;
                            eRecon.TelNumberWork = CRSRes.BookedByTell;
                            eRecon.EmailAddress = CRSRes.BookedByEmail;
                            // Booked-by contacts are saved as contact type 3 and linked to the
                            // booked-by account.
                            eRecon.ContactTypeID = 3;
                            SdlDB.DBServer.SaveContact(ref eRecon, SdlCache.ActiveVenueInterfaceUserID);
                            PMSRes.BookedByContactID = eRecon.ContactID;
                        }

                        // Fallback that creates a new contact for the account, filled with the
                        // same name split and details as the match above.
                        if (!assigned)
                        {
                            // Could not find a match somewhere, last attempt... trying to add new contact for account
                            eRecon = SdlDB.DBServer.LoadContact(-1);
                            string[] eReconBookerNameSplit = CRSRes.BookedByContactPerson.Split(' ');
                            if (eReconBookerNameSplit != null && eReconBookerNameSplit.Length > 1)
                            {
                                eRecon.Firstname = eReconBookerNameSplit[0];
                                eRecon.Lastname = eReconBookerNameSplit[1];
                                if (eReconBookerNameSplit.Length > 2)
                                {
                                    eRecon.Lastname += " " + eReconBookerNameSplit[2];
                                }
                                if (eReconBookerNameSplit.Length > 3)
                                {
                                    eRecon.Lastname += " " + eReconBookerNameSplit[3];
                                }
                                if (eReconBookerNameSplit.Length > 4)
                                {
                                    eRecon.Lastname += " " + eReconBookerNameSplit[4];
                                }
                            }
                            else
                            {
                                eRecon.Lastname = CRSRes.BookedByContactPerson;
                            }

                            eRecon.accountID = PMSRes.OtherAccID;
                            eRecon.TelNumberWork = CRSRes.BookedByTell;
                            eRecon.EmailAddress = CRSRes.BookedByEmail;
                            eRecon.ContactTypeID = 3;

                            SdlDB.DBServer.SaveContact(ref eRecon, SdlCache.ActiveVenueInterfaceUserID);
                            PMSRes.BookedByContactID = eRecon.ContactID;
                        }
                    }
                }

                // The caches are reloaded once, and only for the lists that gained entries, so
                // later reservations in the same pass match the new names.
                if (addedReferal) SdlCache.Referals = SdlDB.DBServer.LoadAllReferals1();
                if (addedCat) SdlCache.MarketCategories = SdlDB.DBServer.LoadAllMarketCategories();
                if (addedResT3) SdlCache.ReservationText3s = SdlDB.DBServer.LoadAllReservationText3s();

                return true;
            }
            catch(Exception ex)
            {
                this.writeLog("", ex);
                return false;
            }
        }
        
        /// <summary>
        /// Zero or a negative ID returns an empty string without a database call.
        /// </summary>
        private string getResReasonDescription(int pReasonID)
        {
            if (pReasonID <= 0) return string.Empty;
            return SdlDB.DBServer.GetResReasonDescription(pReasonID);
        }

        /// <summary>
        /// A null or empty code returns -1 without a database call.
        /// </summary>
        private int getResReasonID(string pBookingComMarketCode)
        {
            if (string.IsNullOrEmpty(pBookingComMarketCode)) return -1;
            return SdlDB.DBServer.GetResReasonID(pBookingComMarketCode);
        }

        /// <summary>
        /// Records the commission for an account and rate in the account's agent rates. It adds a
        /// row when the rate is missing, and rewrites it only when the stored commission differs.
        /// It does nothing when the account or rate ID is not positive.
        /// </summary>
        private void addCommToRate(int accID, float commPerc, int rateNameID, bool commDeducted)
        {
            if (accID <= 0) return;
            if (rateNameID <= 0) return;

            AccountRatesInfo tmp = new AccountRatesInfo();

            SdhAccountRates ars = SdlDB.DBServer.LoadAllAccountRates(accID);
            ars.AccountID = accID;

            // The float is widened to double and rounded to three places, so 12.3456f is stored as
            // 12.346, and that value is also what the comparison below uses.
            double tmpComm = Convert.ToDouble(commPerc);
            tmpComm = Math.Round(tmpComm, 3);

            tmp.mAgentRateID = -1;
            tmp.mAccountID = accID;
            tmp.mRateNameID = rateNameID;
            tmp.mCommission = tmpComm;
            tmp.mCommDeducted = commDeducted;
            tmp.mIsDefaultRate = false;

            // A null AgentRates list counts as having no row for this rate, so a new row is
            // inserted. The save happens only when the insert reports success.
            if (ars.AgentRates == null || !ars.AgentRates.Exists(r => r.mRateNameID == rateNameID))
            {
                if (SdlDB.DBServer.InsertAccountRates(ref ars, tmp)) SdlDB.DBServer.SaveAccountRates(ref ars);
            }
            else
            {
                foreach (AccountRatesInfo ri in ars.AgentRates)
                {
                    if (ri.mRateNameID == rateNameID)
                    {
                        // An equal commission is left alone. A different one goes through
                        // InsertAccountRates with the new values and is then saved.
                        if (ri.mCommission != tmpComm
                            && SdlDB.DBServer.InsertAccountRates(ref ars, tmp))
                        {
                            SdlDB.DBServer.SaveAccountRates(ref ars);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Downloads remote reservations one at a time until the service reports no more. Each item
        /// is deserialized, mapped by assignValues(false), given its contacts, saved, and has its
        /// transactions rebuilt. The remote row is marked updated only when that rebuild succeeds,
        /// so reservations that fail are offered again on a later pass.
        /// </summary>
        private void downloadReservationsNew(SdlVenueInfo pActiveVenue)
        {
            try
            {
                this.writeLog("Downloading Reservations", null);

                // Set when a new ContactText1 or ContactText2 is created, so both caches are
                // reloaded once after the loop.
                bool addedX = false;

                // Maps remote group IDs to the local folio of each group leader saved in this
                // pass. Members downloaded later in the same pass can then join the leader's
                // folio.
                List<CRSGroupInfo> newGroups = new List<CRSGroupInfo>();
                CRSGroupInfo newGroup;

                DownloadInfo neDItem = new DownloadInfo();
                SdlContact Contact = SdlDB.DBServer.LoadContact(-1);
                SdhReservation re = SdlDB.DBServer.LoadReservation();
                SdhReservation existingRes;
                byte[] firstArray = null;
                DateTime iFinTime = DateTime.Now;
                // Accounts are reloaded first, so name matching in assignValues sees accounts
                // created by other users since the last pass.
                SdlCache.Accounts = SdlDB.DBServer.LoadAllAccounts();

                // DownloadInfoToPMS fills the serialized bytes and a timestamp through ref. The
                // same timestamp is later handed to SetWebUpdated2 when the item is marked.
                while (SdlDB.PMS2WEB.DownloadInfoToPMS(SdlCache.ActiveVenueID, ref firstArray, ref iFinTime))
                {
                    // DeSerialize
                    this.memStream = new MemoryStream(firstArray);
                    // Deserializes with ServiceDataBinder attached, so the binder chooses the
                    // types the stream is read into.
                    this.binFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                    neDItem = (DownloadInfo)this.binFormatter.Deserialize(this.memStream);
                    this.memStream.Close();

                    this.writeLog("Downloading Reservation - (" + neDItem.Reservation.ReservationID.ToString() + " - " + neDItem.Reservation.Row_ReservationID.ToString() + ")", null);

                    // A reservation known remotely only by its folio gets its local ID from the
                    // folio and venue. If nothing matches, it stays -1 and is saved as a new
                    // reservation.
                    if (neDItem.Reservation.Row_ReservationID > 0 && neDItem.Reservation.ReservationID <= 0) neDItem.Reservation.ReservationID = this.getReservationID(neDItem.Reservation.Row_ReservationID, neDItem.Reservation.VenueID);

                    existingRes = null;
                    if (neDItem.Reservation.ReservationID > 0) 
                    {
                        // The reservation is loaded twice: re is changed by the mapping, while
                        // existingRes keeps the values from before the change so saveTransactions
                        // can see which contact and agent were replaced.
                        re = SdlDB.DBServer.LoadReservation1(neDItem.Reservation.ReservationID);
                        existingRes = SdlDB.DBServer.LoadReservation1(neDItem.Reservation.ReservationID);
                    }
                    else
                    {
                        re = SdlDB.DBServer.LoadReservation();
                    }

                    // When mapping fails the item is only logged. It is neither saved nor marked,
                    // and the loop moves on to the next download.
                    if (this.assignValues(false, neDItem.Reservation, re, pActiveVenue, neDItem.RateNameID) == false)
                    {
                        this.writeLog("Could not assign values, will try again later", null);
                    }
                    else
                    {
                        // Contacts are rebuilt from the download. AddContact below attaches only
                        // the ones that saved successfully.
                        re.Contacts = null;
                        int iCID = -1;

                        if (neDItem.Reservation.Contacts != null && neDItem.Reservation.Contacts.Length > 0)
                        {
                            for (int iCont = 0; iCont < neDItem.Reservation.Contacts.Length; iCont++)
                            {
                                // Finds an existing guest by remote contact ID, name and email.
                                // The name and email are trimmed without a null check. A result
                                // with ContactID of 0 or less is a new contact to fill in.
                                Contact = SdlDB.DBServer.GuestExists(neDItem.Reservation.Contacts[iCont].Row_ContactID, neDItem.Reservation.Contacts[iCont].FirstName.Trim(), neDItem.Reservation.Contacts[iCont].LastName.Trim(), neDItem.Reservation.Contacts[iCont].Email.Trim());
                                if (Contact.ContactID <= 0)
                                {
                                    Contact.TitleID = 0;
                                    foreach (SdlLookupElement tl in SdlCache.LuLookupTitles.list)
                                    {
                                        if (tl.name.ToUpper().Trim() == neDItem.Reservation.Contacts[iCont].Title.ToUpper().Trim())
                                        {
                                            Contact.TitleID = tl.ID;
                                            break;
                                        }
                                    }
                                }

                                // Non-empty remote strings overwrite the local ones. Blank remote
                                // values keep what an existing contact already holds.
                                if(!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].FirstName)) Contact.Firstname = neDItem.Reservation.Contacts[iCont].FirstName;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].LastName)) Contact.Lastname = neDItem.Reservation.Contacts[iCont].LastName;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].Email)) Contact.EmailAddress = neDItem.Reservation.Contacts[iCont].Email;
                                
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].Cell)) Contact.TelNumberCell = neDItem.Reservation.Contacts[iCont].Cell;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].TellHome)) Contact.TelNumberHome = neDItem.Reservation.Contacts[iCont].TellHome;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].TellWork)) Contact.TelNumberWork = neDItem.Reservation.Contacts[iCont].TellWork;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].FaxHome)) Contact.FaxNumberHome = neDItem.Reservation.Contacts[iCont].FaxHome;

                                // The SqlDateTime.MinValue sentinel sent by the other side means
                                // an unknown date. For example, a real birth date sets Birthdate
                                // and birthDateKnown, while the sentinel clears birthDateKnown and
                                // leaves Birthdate as it was.
                                if (neDItem.Reservation.Contacts[iCont].BirthDate > SqlDateTime.MinValue.Value) Contact.Birthdate = neDItem.Reservation.Contacts[iCont].BirthDate;
                                Contact.birthDateKnown = (neDItem.Reservation.Contacts[iCont].BirthDate != SqlDateTime.MinValue.Value);

                                if (neDItem.Reservation.Contacts[iCont].AnniversaryDate > SqlDateTime.MinValue.Value) Contact.anniversary = neDItem.Reservation.Contacts[iCont].AnniversaryDate;
                                Contact.anniversaryKnown = (neDItem.Reservation.Contacts[iCont].AnniversaryDate != SqlDateTime.MinValue.Value);



                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].CarReg)) Contact.CarRegistration1 = neDItem.Reservation.Contacts[iCont].CarReg;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].SpecialRequirements)) Contact.Comment = neDItem.Reservation.Contacts[iCont].SpecialRequirements;
                                // The card type text maps back to IDs 1 to 4. Any other text,
                                // including an empty one, leaves the contact's card type
                                // unchanged.
                                if (neDItem.Reservation.Contacts[iCont].CCardType.Trim().ToUpper() == "MASTERCARD") Contact.CCardTypeID = 1;
                                else if (neDItem.Reservation.Contacts[iCont].CCardType.Trim().ToUpper() == "VISA") Contact.CCardTypeID = 2;
                                else if (neDItem.Reservation.Contacts[iCont].CCardType.Trim().ToUpper() == "AMERICAN EXPRESS") Contact.CCardTypeID = 3;
                                else if (neDItem.Reservation.Contacts[iCont].CCardType.ToUpper() == "DINERS") Contact.CCardTypeID = 4;
                                if(!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].CCardNumber)) Contact.CCardNumber = neDItem.Reservation.Contacts[iCont].CCardNumber;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].CCardHolderName)) Contact.CCardHolderName = neDItem.Reservation.Contacts[iCont].CCardHolderName;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].CCardCVVCode)) Contact.CCardCVVCode = neDItem.Reservation.Contacts[iCont].CCardCVVCode;
                                if (neDItem.Reservation.Contacts[iCont].CCardExpMonth > 0) Contact.CCardExpMonth = neDItem.Reservation.Contacts[iCont].CCardExpMonth;
                                if (neDItem.Reservation.Contacts[iCont].CCardExpYear > 0) Contact.CCardExpYear = neDItem.Reservation.Contacts[iCont].CCardExpYear;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].IdentityNumber)) Contact.IDNo = neDItem.Reservation.Contacts[iCont].IdentityNumber;
                                if (!string.IsNullOrEmpty(neDItem.Reservation.Contacts[iCont].PassPortNumber)) Contact.PassportNo = neDItem.Reservation.Contacts[iCont].PassPortNumber;
                                Contact.RedFlag = neDItem.Reservation.Contacts[iCont].IsBlackListed;
                                // Every downloaded contact is tied to the active venue, whatever
                                // venue the remote contact named.
                                Contact.VenueID = SdlCache.ActiveVenueID;
                                Contact.IsCRSContact = neDItem.Reservation.Contacts[iCont].IsCRSContact;

                                // The user-text ID is reset and then matched by name,
                                // case-insensitively and trimmed. A non-blank name with no match
                                // creates a new active entry.
                                Contact.ContactText1ID = -1;
                                if (SdlCache.ContactText1s != null)
                                {
                                    foreach (SdlContactText1 ct1 in SdlCache.ContactText1s)
                                    {
                                        if (ct1.Name.ToUpper().Trim() == neDItem.Reservation.Contacts[iCont].UserText1.ToUpper().Trim())
                                        {
                                            Contact.ContactText1ID = ct1.ContactText1ID;
                                            break;
                                        }
                                    }
                                }

                                if (Contact.ContactText1ID <= 0 && neDItem.Reservation.Contacts[iCont].UserText1.Trim() != "")
                                {
                                    SdlContactText1 ct1 = SdlDB.DBServer.LoadContactText1();
                                    ct1.IsActive = true;
                                    ct1.Name = neDItem.Reservation.Contacts[iCont].UserText1;
                                    SdlDB.DBServer.SaveContactText1(ref ct1);
                                    addedX = true;

                                    Contact.ContactText1ID = ct1.ContactText1ID;
                                }

                                Contact.ContactText2ID = -1;
                                if (SdlCache.ContactText2s != null)
                                {
                                    foreach (SdlContactText2 ct2 in SdlCache.ContactText2s)
                                    {
                                        if (ct2.Name.ToUpper().Trim() == neDItem.Reservation.Contacts[iCont].UserText2.ToUpper().Trim())
                                        {
                                            Contact.ContactText2ID = ct2.ContactText2ID;
                                            break;
                                        }
                                    }
                                }

                                if (Contact.ContactText2ID <= 0 && neDItem.Reservation.Contacts[iCont].UserText2.Trim() != "")
                                {
                                    SdlContactText2 ct2 = SdlDB.DBServer.LoadContactText2();
                                    ct2.IsActive = true;
                                    ct2.Name = neDItem.Reservation.Contacts[iCont].UserText2;
                                    SdlDB.DBServer.SaveContactText2(ref ct2);
                                    addedX = true;

                                    Contact.ContactText2ID = ct2.ContactText2ID;
                                }

                                // The address fields are always overwritten, so a blank remote
                                // address clears the local one, unlike the name and phone fields
                                // above.
                                Contact.AddressPostalAddress = neDItem.Reservation.Contacts[iCont].Address;
                                Contact.AddressPostalProv = neDItem.Reservation.Contacts[iCont].AddressProvince;
                                Contact.AddressPostalCity = neDItem.Reservation.Contacts[iCont].AddressCity;
                                Contact.AddressPostalCode = neDItem.Reservation.Contacts[iCont].AddressCode;

                                // Countries are matched by name. With no match the ID is 0, for
                                // the postal country and for nationality alike.
                                Contact.AddressPostalCntryID = 0;
                                foreach (SdlCountry ct in SdlCache.Countries)
                                {
                                    if (ct.Name.ToUpper().Trim() == neDItem.Reservation.Contacts[iCont].AddressCountry.ToUpper().Trim())
                                    {
                                        Contact.AddressPostalCntryID = ct.ID;
                                        break;
                                    }
                                }

                                Contact.CountryID = 0;
                                foreach (SdlCountry ct in SdlCache.Countries)
                                {
                                    if (ct.Name.ToUpper().Trim() == neDItem.Reservation.Contacts[iCont].Nationality.ToUpper().Trim())
                                    {
                                        Contact.CountryID = ct.ID;
                                        break;
                                    }
                                }
                                
                                // The title is matched again for every contact, existing ones
                                // included. A title name that is not found keeps the current
                                // TitleID.
                                foreach (SdlLookupElement tl in SdlCache.LuLookupTitles.list)
                                {
                                    if (tl.name.ToUpper().Trim() == neDItem.Reservation.Contacts[iCont].Title.ToUpper().Trim())
                                    {
                                        Contact.TitleID = tl.ID;
                                        break;
                                    }
                                }

                                // Only a successful save links the contact to the reservation.
                                if (SdlDB.DBServer.SaveContact(ref Contact, SdlCache.ActiveVenueInterfaceUserID) == true)
                                {
                                    SdlDB.DBServer.AddContact(ref re, Contact.ContactID);
                                }

                                // The first contact whose remote ID equals the reservation's
                                // CRSContactID becomes the main guest.
                                if (iCID <= 0 && neDItem.Reservation.CRSContactID > 0 && neDItem.Reservation.Contacts[iCont].Row_ContactID == neDItem.Reservation.CRSContactID) iCID = Contact.ContactID;
                            }
                        }

                        if (re.Contacts != null && re.Contacts.Count > 0)
                        {
                            // With no designated main guest, the first attached contact is used.
                            re.ContactID = iCID <= 0 ? re.Contacts[0].ContactID : iCID;

                            if (re.ProductID > 0)
                            {
                                if (re.ReservationID > 0)
                                {
                                    // A ReservationID with no matching row is reset to -1, so the
                                    // save inserts a new reservation and does not update a missing
                                    // one.
                                    if (SdlDB.DBServer.CountRows("SdReservations", " WHERE ReservationID=" + re.ReservationID.ToString()) <= 0)
                                    {
                                        re.ReservationID = -1;
                                    }
                                }

                                re.AgentAsked = true;
                                re.CommissionRecalc = false;

                                bool refreshResCalendar = false;

                                bool IsTempStorage = re.IsTempStorage;
                                // The booking goes into temp storage when any other reservation
                                // overlaps it on the same product. A change in that state triggers
                                // an availability refresh after the save.
                                re.IsTempStorage = SdlDB.DBServer.CountReservationsOnProduct1(re.DateArrival, re.DateDeparture, "", "", re.ProductID, re.ReservationID) > 0;
                                if (IsTempStorage != re.IsTempStorage) refreshResCalendar = true;

                                bool bCancelled = false;
                                // A remote cancel flag cancels the reservation only when it is
                                // still active locally. bCancelled is set only for a reservation
                                // that already exists, so the transaction cancellation and note
                                // below apply to it.
                                if (neDItem.Reservation.CRS_MustBeCanceled)
                                {
                                    if (SdlDB.DBServer.CountRows("SdReservations", "WHERE ReservationID=" + neDItem.Reservation.ReservationID.ToString() + " AND IsActive=" + SdlDB.SQLBoolean(true)) > 0)
                                    {
                                        // For channel 12 the cancel details are stamped here with
                                        // the interface user and a fixed reason. Otherwise the
                                        // values copied by assignValues are kept.
                                        if (neDItem.Reservation.ChannelID == 12)
                                        {
                                            re.CancelDate = DateTime.Now;
                                            re.CancelByUserID = pActiveVenue.InterfaceUserID;
                                            re.CancelReason = "Cancelled by eRes";
                                        }

                                        re.CRS_MustCancelBooking = false;
                                        re.IsActive = false;

                                        bCancelled = re.ReservationID > 0;

                                        refreshResCalendar = true;
                                    }
                                }

                                // A group member, meaning a CRS_GroupID different from its own
                                // row, takes the folio of a leader saved earlier in this pass.
                                // Members of groups not seen in this pass keep the folio copied by
                                // assignValues.
                                if (neDItem.Reservation.CRS_GroupID > 0 && neDItem.Reservation.CRS_GroupID != neDItem.Reservation.Row_ReservationID && newGroups != null)
                                {
                                    foreach (CRSGroupInfo ngi in newGroups)
                                    {
                                        if (ngi.CRSGroupID == neDItem.Reservation.CRS_GroupID)
                                        {
                                            re.GroupReservationFolio = ngi.PMSGroupID;
                                            break;
                                        }
                                    }
                                }

                                // Availability is not updated during this save. A change in
                                // temp-storage state is queued later with AddSRSAvailability.
                                re.UpdateAvailability = false;
                                if (SdlDB.DBServer.SaveReservation(ref re, SdlCache.ActiveVenueInterfaceUserID))
                                {
                                    try
                                    {
                                        // The group leader, whose CRS_GroupID equals its own row
                                        // ID, records its new local folio for later members and
                                        // becomes its own group folio.
                                        if (neDItem.Reservation.CRS_GroupID > 0 && neDItem.Reservation.CRS_GroupID == neDItem.Reservation.Row_ReservationID)
                                        {
                                            newGroup.CRSGroupID = neDItem.Reservation.CRS_GroupID;
                                            newGroup.PMSGroupID = re.ReservationID;
                                            newGroup.VenueID = re.VenueID;
                                            newGroups.Add(newGroup);
                                            re.GroupReservationFolio = re.ReservationID;
                                            SdlDB.DBServer.ChangeGroupFolio(re.ReservationID, re.GroupReservationFolio);
                                        }

                                        // Errors here are logged but do not stop the transaction
                                        // handling that follows.
                                        SdlDB.DBServer.ReservationExist(re, -1, true, re.UserID);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.writeLog("", ex);
                                    }

                                    bool saveSuccess = false;
                                    try
                                    {
                                        // A cancelled existing reservation has all its
                                        // transactions cancelled, and for channel 12 a note for
                                        // today is added. This path counts as a success.
                                        if (bCancelled)
                                        {
                                            if (neDItem.Reservation.ChannelID == 12)
                                            {
                                                string notification = "Cancellation received for booking folio : " + re.ReservationID.ToString();
                                                if (re.Contacts != null && re.Contacts.Count > 0) notification += " for " + SdlCache.DisplayName(re.Contacts[0]);
                                                notification += ", which was received from eRes\r\nThe booking has been cancelled in your system and can be found under Cancelled Reservations";

                                                SdlNote note = SdlDB.DBServer.LoadNote(-1);
                                                note.Description = notification;
                                                note.ReservationID = re.ReservationID;
                                                note.DueDate = DateTime.Now.Date;

                                                SdlDB.DBServer.SaveNote(ref note, SdlCache.ActiveUserID);
                                            }

                                            SdlDB.DBServer.CancelAllTransactions1(re.ReservationID, false, re.CancelReason, true, re.CancelByUserID > 0 ? re.CancelByUserID : SdlCache.ActiveUserID, true);
                                            saveSuccess = true;
                                        }
                                        else
                                        {
                                            // Reservations marked for cancellation or inactive
                                            // count as saved without touching transactions. Only
                                            // active ones go through saveTransactions.
                                            saveSuccess = neDItem.Reservation.CRS_MustBeCanceled || !neDItem.Reservation.IsActive || this.saveTransactions(re, neDItem.Reservation, existingRes, neDItem.Transactions);
                                        }

                                        // Balances are updated and the calendar redraw is raised
                                        // whatever the transaction result was.
                                        SdlDB.DBServer.UpdateBalances(re.ReservationID);
                                        if (evReservationsCalendarRedraw != null) evReservationsCalendarRedraw.Invoke(false, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.writeLog("", ex);
                                    }

                                    try
                                    {
                                        // Only a successful save marks the remote row as updated.
                                        // A failed one is left unmarked so it can be downloaded
                                        // again.
                                        if (saveSuccess)
                                        {
                                            if (SdlDB.PMS2WEB.SetWebUpdated2(neDItem.Reservation.Row_ReservationID, re.ReservationID, re.GroupReservationFolio, re.VenueID, iFinTime))
                                            {
                                                this.writeLog("Downloaded Reservation" + this.getDataUsed(firstArray.Length), null);
                                            }
                                            else
                                            {
                                                this.writeLog("Could not mark Reservation - (" + neDItem.Reservation.Row_ReservationID.ToString() + ")", null);
                                            }

                                            // The availability refresh is queued only after a
                                            // successful transaction save, and only when the
                                            // temp-storage or active state changed.
                                            if (refreshResCalendar) SdlDB.DBServer.AddSRSAvailability(re.ReservationID);
                                        }
                                        else
                                        {
                                            this.writeLog("Could not save transactions for Reservation - (" + neDItem.Reservation.Row_ReservationID.ToString() + ")", null);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        this.writeLog("", ex);
                                    }
                                }
                                else
                                {
                                    this.writeLog("Could not save Reservation - (" + neDItem.Reservation.Row_ReservationID.ToString() + ")", null);
                                }
                            }
                            else
                            {
                                this.writeLog("No room specified for Reservation - (" + neDItem.Reservation.Row_ReservationID.ToString() + ")", null);
                            }
                        }
                        else
                        {
                            this.writeLog("No contact specified for Reservation - (" + neDItem.Reservation.Row_ReservationID.ToString() + ")", null);
                        }

                        // Called after every item that got through assignValues, whatever the
                        // outcome, with the current ReservationID, which may still be -1 when
                        // nothing was saved.
                        SdlDB.DBServer.RemoveReservation(re.ReservationID, re.UserID);
                    }
                }

                // Both contact-text caches are reloaded once after the loop if either list gained
                // an entry.
                if (addedX)
                {
                    SdlCache.ContactText1s = SdlDB.DBServer.LoadAllContactText1s();
                    SdlCache.ContactText2s = SdlDB.DBServer.LoadAllContactText2s();
                }
            }
            catch (Exception ex)
            {
                // An exception ends this download pass. Items that were not yet marked are left
                // for the next call.
                this.writeLog("", ex);
            }
        }
    }
}
