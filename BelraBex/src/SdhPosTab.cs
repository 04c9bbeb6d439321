/*
 * Keeps POS table (tab) rows in SdPosTabs in step with this object, and builds the printed slips
 * for a tab: customer dockets, kitchen and bar order slips, fire-table plating slips, pay-out and
 * credit-limit slips and cash-up lists. It also sends configurable control bytes to receipt
 * printers. Instance methods load and save one tab; the static methods query tabs, transactions
 * and reservations with their own short-lived connections. Slips are laid out as 40-column text.
 * Terminals marked PrintRaw send that text through the Windows spooler as a RAW job on a
 * background thread, and other terminals hand the data to PosPrint. A static busy flag keeps the
 * stock-deduction run for printed orders from overlapping itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Dynamic;
using System.Drawing.Printing;
using BelraBex;
using static SBase.Utils;
using static BelraBex.Structs;
using static BelraBex.Enums;

namespace BelraBex
{
    /// <summary>
    /// Instances are plain data holders whose defaults come from Initialise. A value of -1 marks an
    /// unset ID throughout, which matches the "&lt;= 0" checks used by the loaders and by Save.
    /// </summary>
    public class SdhPosTab
    {
        #region Imports

        /// <summary>
        /// These are Win32 spooler entry points for RAW jobs. print and OpenCashDrawer call them in
        /// this order for each job: OpenPrinter, StartDocPrinter, StartPagePrinter, WritePrinter,
        /// EndPagePrinter, EndDocPrinter, ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", CharSet = CharSet.Unicode)]
        private static extern long OpenPrinter(string pPrinterName, ref IntPtr phPrinter, int pDefault);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinter", CharSet = CharSet.Unicode)]
        private static extern long StartDocPrinter(IntPtr hPrinter, int Level, ref DOCINFO pDocInfo);

        [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern long StartPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// This overload marshals the string as ANSI, so on single-byte code pages each character
        /// becomes one byte. Callers pass the string length as the byte count, which matches the
        /// bytes written on those code pages.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "WritePrinter", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern long WritePrinter(IntPtr hPrinter, string data, int buf, ref int pcWritten);

        /// <summary>
        /// Byte overload used for control sequences. The caller copies a managed byte array into
        /// unmanaged memory and passes the pointer together with the exact byte count.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true)]
        public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern long EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern long EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern long ClosePrinter(IntPtr hPrinter);

        #endregion

        #region Local Members

        /// <summary>
        /// Set while doGOHBackgroundWork runs, so a second call returns at once instead of working
        /// on the same unprocessed lines at the same time. Because it is static, every instance and
        /// thread shares it.
        /// </summary>
        private static bool mStockBusy;
        /// <summary>
        /// Text of a separator row in the order list view: twenty dashes. Order printing compares
        /// rows against it exactly, and PrintPosOrder emits it between groups.
        /// </summary>
        const string mSeparatorText = "--------------------";
        /// <summary>
        /// Underscore line that summariseTextNew removes, together with its leading newline, before
        /// it splits slip text into entries.
        /// </summary>
        const string mCategorySeperatorStr = "__________________";
        private int mPosTabID;
        private int mUserID;
        private int mClosed_UserID;
        private DateTime mClosed_Date;
        private DateTime mDateCreated;
        private string mName;
        private string mOpenTerminalID;
        /// <summary>
        /// Room IDs are held as a list in memory but stored as comma-separated text in the RoomName
        /// column. Load parses that text and Save joins the list back.
        /// </summary>
        private List<int> mRooms;
        private bool mClosed;
        private int mCovers;
        private int mContactID;
        private int mAccountID;
        private decimal mTotal;
        private bool mIsDeleted;
        /// <summary>
        /// Count of docket prints so far. The raw docket shows REPRINT when the count is above
        /// zero. updateDocketPrintCount changes it in the database only, not in this field.
        /// </summary>
        private int mDocketPrintCount;
        /// <summary>
        /// User currently holding the table, or -1 when nobody holds it. UpdateHeldByUserID writes
        /// the database column directly and does not touch this field.
        /// </summary>
        private int mHeldByUserID;
        /// <summary>
        /// Compared with Enums.PosTableType to choose how a new tab is named on insert and how the
        /// docket heading is worded. The default is 0.
        /// </summary>
        private int mTableTypeID;
        private int mExternalReservationID;
        private int mExternalAccountID;
        private int mClosedMealCategoryTimeID;
        private string mTakeOutContactDetails;
        #endregion

        #region Public Members

        public int ClosedMealCategoryTimeID { get { return mClosedMealCategoryTimeID; } set { mClosedMealCategoryTimeID = value; } }
        public decimal Total { get { return mTotal; } set { mTotal = value; } }
        public int Closed_UserID { get { return mClosed_UserID; } set { mClosed_UserID = value; } }
        public DateTime Closed_Date { get { return mClosed_Date; } set { mClosed_Date = value; } }
        public DateTime DateCreated { get { return mDateCreated; } set { mDateCreated = value; } }
        public int ContactID { get { return mContactID; } set { mContactID = value; } }
        public int AccountID { get { return mAccountID; } set { mAccountID = value; } }
        public int PosTabID { get { return mPosTabID; } set { mPosTabID = value; } }
        public int UserID { get { return mUserID; } set { mUserID = value; } }
        public string Name { get { return mName; } set { mName = value; } }
        public string OpenTerminalID { get { return mOpenTerminalID; } set { mOpenTerminalID = value; } }
        public List<int> Rooms { get { return mRooms; } set { mRooms = value; } }
        /// <summary>
        /// Positions of separator rows, stored comma-separated in the SeparatorIndexes column. It
        /// is null on a new instance until Load sets it, and Save treats null as an empty list.
        /// </summary>
        public List<int> SeparatorIndexes { get; set; }
        public bool Closed { get { return mClosed; } set { mClosed = value; } }
        public bool IsDeleted { get { return mIsDeleted; } set { mIsDeleted = value; } }
        public int Covers { get { return mCovers; } set { mCovers = value; } }
        public int DocketPrintCount { get { return mDocketPrintCount; } set { mDocketPrintCount = value; } }
        public int HeldByUserID { get { return mHeldByUserID; } set { mHeldByUserID = value; } }
        public int TableTypeID { get { return mTableTypeID; } set { mTableTypeID = value; } }
        public int ExternalReservationID { get { return mExternalReservationID; } set { mExternalReservationID = value; } }
        public int ExternalAccountID { get { return mExternalAccountID; } set { mExternalAccountID = value; } }
        public string TakeOutContactDetails { get { return mTakeOutContactDetails; } set { mTakeOutContactDetails = value; } }
        /// <summary>
        /// Filled only by LoadPosTabs from the SdUsers first and last names; Load leaves both
        /// display names unset.
        /// </summary>
        public string UserDisplayName { get; set; }
        public string ClosedUserDisplayName { get; set; }
        /// <summary>
        /// Set by LoadPosTabs when the tab has at least one printed, unplated, uncancelled product
        /// line in a plate-control category whose comments contain no asterisk.
        /// </summary>
        public bool PlateControlled { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// C'tor for the SdhPosTab class.
        /// </summary>
        public SdhPosTab()
        {
            // Every new instance starts from the defaults in Initialise before any property is
            // assigned. This includes the objects built with object initialisers in the static
            // loaders.
            Initialise();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialise PosTab
        /// </summary>
        public void Initialise()
        {
            // A non-positive PosTabID makes Save insert a new row, so -1 here means the tab has
            // not been stored yet.
            mPosTabID = -1;
            mUserID = -1;
            mClosed_UserID = -1;
            // SqlDateTime.MinValue is the earliest value the SQL Server datetime type accepts, so
            // Save can always send this through the @Closed_Date parameter. DateTime.MinValue
            // would fall outside that range and be rejected.
            mClosed_Date = SqlDateTime.MinValue.Value;
            // The creation time comes from the local clock at construction; Load replaces it with
            // the stored value.
            mDateCreated = DateTime.Now;
            mName = "";
            mOpenTerminalID = "";
            mRooms = new List<int>();
            mClosed = false;
            mCovers = 0;
            mContactID = -1;
            mAccountID = -1;
            mTotal = 0.00m;
            mIsDeleted = false;
            mDocketPrintCount = 0;
            mHeldByUserID = -1;
            mTableTypeID = 0;
            mExternalReservationID = -1;
            mExternalAccountID = -1;
            mClosedMealCategoryTimeID = -1;
            mTakeOutContactDetails = string.Empty;
        }

        /// <summary>
        /// Load a specific PosTab by ID
        /// </summary>
        /// <param name="pPosTabID"></param>
        /// <returns>Returns TRUE if found else FALSE (independant of exceptions which may occur)</returns>
        public bool Load(int pPosTabID)
        {
            bool result = false;
            SqlDataReader reader;
            SqlConnection conn = newConnection();
            // A non-positive ID returns false at once and leaves every field as it was.
            if (pPosTabID <= 0)
                return false;
            // Reset before the query, so a missing row leaves PosTabID at -1. A following Save
            // would then insert rather than update.
            mPosTabID = -1;
            try
            {
                // The column order here fixes the ordinal reads below. Adding or moving a column
                // means shifting every index that follows it.
                string select = "SELECT PosTabID,UserID,Name,Closed,Covers,RoomName,Closed_UserID,Closed_Date,DateCreated,ContactID,AccountID,IsDeleted,SeparatorIndexes,Open_POSTerminalID,DocketPrintCount,HeldByUserID,TableTypeID,ExternalReservationID,ExternalAccountID FROM SdPosTabs WHERE PosTabID=" + pPosTabID.ToString();
                conn.Open();
                SqlCommand selectCommand = new SqlCommand(select, conn);
                reader = selectCommand.ExecuteReader();
                if (reader.Read())
                {
                    result = true;
                    mPosTabID = reader.GetInt32(0);
                    mUserID = reader.GetInt32(1);
                    mName = reader.IsDBNull(2) ? "" : reader.GetString(2);
                    mClosed = reader.GetBoolean(3);
                    mCovers = reader.GetInt32(4);
                    mRooms = new List<int>();
                    // RoomName holds IDs such as "3,7", which becomes the list [3, 7]. Empty
                    // pieces from stray commas are skipped. A non-numeric piece makes
                    // Convert.ToInt32 throw, and that reaches the caller as the wrapped load
                    // error.
                    if (!reader.IsDBNull(5))
                    {
                        string[] tmpRooms = reader.GetString(5).Split(',');
                        if (tmpRooms != null)
                        {
                            foreach (string ri in tmpRooms)
                            {
                                if (!string.IsNullOrEmpty(ri))
                                {
                                    mRooms.Add(Convert.ToInt32(ri));
                                }
                            }
                        }
                    }
                    mClosed_UserID = SQLGetId(reader, 6);
                    mClosed_Date = SQLGetDateTime(reader, 7);
                    mDateCreated = SQLGetDateTime(reader, 8);
                    mContactID = SQLGetId(reader, 9);
                    mAccountID = SQLGetId(reader, 10);
                    mIsDeleted = reader.GetBoolean(11);
                    // A new list is created on every load, so loading again never appends to
                    // indexes left over from an earlier row.
                    SeparatorIndexes = new List<int>();
                    if (!reader.IsDBNull(12))
                    {
                        string[] arr = reader.GetString(12).Split(',');
                        foreach (string ri in arr)
                        {
                            if (!string.IsNullOrEmpty(ri))
                            {
                                SeparatorIndexes.Add(Convert.ToInt32(ri));
                            }
                        }
                    }
                    mOpenTerminalID = reader.IsDBNull(13) ? "" : reader.GetString(13);
                    mDocketPrintCount = reader.IsDBNull(14) ? 0 : reader.GetInt32(14);
                    mHeldByUserID = reader.IsDBNull(15) ? -1 : SQLGetId(reader, 15);
                    mTableTypeID = reader.IsDBNull(16) ? 0 : SQLGetId(reader, 16);
                    mExternalReservationID = reader.IsDBNull(16) ? -1 : SQLGetId(reader, 17);
                    mExternalAccountID = SQLGetId(reader, 18);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                // Any failure closes the connection and is rethrown wrapped, including a parse
                // error in the room or separator text. Callers therefore get an exception rather
                // than a false return.
                conn.Close();
                throw new Exception("Error loading Pos Tabs", ex);
            }
            return result;
        }

        /// <summary>
        /// Save changes to the Tab name if no PosTab is open and assigned else save whole PosTab info.
        /// </summary>
        /// <returns>Returns the save result and PosTabID as a List<object> collection. List[0] = save result, List[1] = the PosTabID
        /// of the newly saved PosTab (indicating that it has been created)</returns>
        public List<object> Save()
        {
            string insert;
            SqlCommand cmd;
            SqlConnection conn = newConnection();
            // The result starts as [false, current ID]. Element 1 changes only when a new row
            // receives an ID, so a caller can compare it with the ID it held to tell an insert
            // from an update.
            List<object> results = new List<object>() { false, mPosTabID };
            try
            {
                // Joins the room IDs with commas and removes the trailing comma. Rooms [3, 7]
                // become "3,7", and an empty list gives an empty string.
                string roomNames = string.Empty;
                if (mRooms != null)
                {
                    foreach (int i in mRooms)
                    {
                        roomNames += i.ToString() + ",";
                    }
                    if (!string.IsNullOrEmpty(roomNames))
                    {
                        roomNames = roomNames.Remove(roomNames.Length - 1);
                    }
                }
                string separators = string.Empty;
                if (SeparatorIndexes != null)
                {
                    foreach (int index in SeparatorIndexes)
                    {
                        separators += index.ToString() + ",";
                    }
                    if (!string.IsNullOrEmpty(separators))
                    {
                        separators = separators.Remove(separators.Length - 1);
                    }
                }
                // A closed tab stores whatever SdhTransaction.GetMealCategoryEnum returns at the
                // moment of saving, so saving the same tab later can store a different value.
                if (Closed)
                {
                    ClosedMealCategoryTimeID = SdhTransaction.GetMealCategoryEnum();
                }
                if (mPosTabID <= 0) // add
                {
                    // The new ID is drawn from the shared sequence before the name is built,
                    // because casual-sale names include it.
                    mPosTabID = GarletorSequence.GetNextValue("SdPosTabs");
                    results[1] = mPosTabID;
                    // Casual sales get the ID appended: the name "Sale" with ID 57 becomes "Sale
                    // 57".
                    if (TableTypeID == (int)Enums.PosTableType.CasualSale)
                    {
                        mName = mName + " " + mPosTabID.ToString();
                    }
                    else if (TableTypeID == (int)Enums.PosTableType.TakeOut)
                    {
                        // Take-out numbering restarts each day. The code counts rows whose name
                        // starts with "Take Out" and that were created from one second past
                        // midnight today, then adds one. With three earlier today the new tab gets
                        // number 4. " - " and the contact details follow when details are set.
                        int count = SBase.Utils.CountRows("SdPosTabs", DateTime.Today.Date.AddSeconds(1), "WHERE Name LIKE 'Take Out%' AND DateCreated >= @Date", "@Date") + 1;
                        string contactDetails = !string.IsNullOrEmpty(mTakeOutContactDetails) ? " - " + mTakeOutContactDetails : "";

                        mName = mName + " " + count.ToString() + contactDetails;
                    }
                    else if(TableTypeID == (int)Enums.PosTableType.Delivery)
                    {
                        // Deliveries are numbered the same way, from today's rows whose name
                        // starts with "Delivery", but without contact details.
                        int count = SBase.Utils.CountRows("SdPosTabs", DateTime.Today.Date.AddSeconds(1), "WHERE Name LIKE 'Delivery%' AND DateCreated >= @Date", "@Date") + 1;

                        mName = mName + " " + count.ToString();
                    }
                    insert = "INSERT INTO SdPosTabs (PosTabID,UserID,Name,Closed,Covers,RoomName,Closed_UserID,Closed_Date,DateCreated,ContactID,AccountID,IsDeleted,SeparatorIndexes,Open_POSTerminalID,HeldByUserID,TableTypeID,ExternalReservationID,ExternalAccountID,ClosedMealCategoryTimeID)";
                    // Only the two dates travel as parameters. Every other value is spliced into
                    // the text through SQLSetIdStr, SQLBoolean or Tables.SQLString, so a new
                    // column follows the same pattern with the matching helper.
                    insert = insert + " VALUES (" + SQLSetIdStr(mPosTabID) + "," + SQLSetIdStr(mUserID) + "," + Tables.SQLString("SdPosTabs", "Name", mName, false) + "," + SQLBoolean(mClosed) + "," + SQLSetIdStr(mCovers) + "," + Tables.SQLString("SdPosTabs", "RoomName", roomNames, true) + "," + SQLSetIdStr(mClosed_UserID) + ",@Closed_Date,@DateCreated," + SQLSetIdStr(mContactID) + "," + SQLSetIdStr(mAccountID) + "," + SQLBoolean(mIsDeleted) + "," + Tables.SQLString("SdPosTabs", "SeparatorIndexes", separators, true) + "," + Tables.SQLString("SdPosTabs", "Open_POSTerminalID", mOpenTerminalID, true) + "," + SQLSetIdStr(mHeldByUserID) + "," + SQLSetIdStr(mTableTypeID) + "," + SQLSetIdStr(mExternalReservationID) + "," + SQLSetIdStr(mExternalAccountID) + "," + SQLSetIdStr(mClosedMealCategoryTimeID) + ")";
                }
                else
                {
                    // The update rewrites every column, not only the name, and is keyed on the
                    // current PosTabID.
                    insert = "UPDATE SdPosTabs SET UserID=" + SQLSetIdStr(mUserID) + ",Name=" + Tables.SQLString("SdPosTabs", "Name", mName, false) + ",Closed=" + SQLBoolean(mClosed) + ",Covers=" + SQLSetIdStr(mCovers) + ",RoomName=" + Tables.SQLString("SdPosTabs", "RoomName", roomNames, true) + ",Closed_UserID=" + SQLSetIdStr(mClosed_UserID) + ",Closed_Date=@Closed_Date,DateCreated=@DateCreated,ContactID=" + SQLSetIdStr(mContactID) + ",AccountID=" + SQLSetIdStr(mAccountID) + ",IsDeleted=" + SQLBoolean(mIsDeleted) + ",SeparatorIndexes=" + Tables.SQLString("SdPosTabs", "SeparatorIndexes", separators, true) + ",Open_POSTerminalID=" + Tables.SQLString("SdPosTabs", "Open_POSTerminalID", mOpenTerminalID, true) + ",HeldByUserID=" + SQLSetIdStr(mHeldByUserID) + ",TableTypeID=" + SQLSetIdStr(mTableTypeID) + ",ExternalReservationID=" + SQLSetIdStr(mExternalReservationID) + ",ExternalAccountID=" + SQLSetIdStr(mExternalAccountID) + ",ClosedMealCategoryTimeID=" + SQLSetIdStr(mClosedMealCategoryTimeID) + " WHERE PosTabID=" + mPosTabID.ToString();
                }
                conn.Open();
                cmd = new SqlCommand(insert, conn);
                // Dates go in as typed DateTime parameters, so their value does not depend on
                // culture-specific text formatting.
                cmd.Parameters.Add("@Closed_Date", SqlDbType.DateTime).Value = mClosed_Date;
                cmd.Parameters.Add("@DateCreated", SqlDbType.DateTime).Value = mDateCreated;
                // Success means exactly one row was affected. An update of an ID that no longer
                // exists affects zero rows and leaves the flag false without throwing.
                results[0] = (cmd.ExecuteNonQuery() == 1);
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error saving Pos Tabs", ex);
            }
            // The shared selling-options cache is reloaded only after a save that did not throw,
            // because the catch block above rethrows before reaching this line.
            GarletorCache.SellingOptions = SellingOptions.LoadAll();
            return results;
        }

        /// <summary>
        /// Get a PosTab name by ID.
        /// </summary>
        /// <returns>The PosTab name as a string else returns empty string.</returns>
        public static string GetName(int pPosTabID)
        {
            string result = "";
            SqlDataReader reader;
            SqlConnection conn = newConnection();
            // A non-positive ID, a missing row and a NULL name all yield an empty string; only
            // database errors throw.
            if (pPosTabID <= 0)
            {
                return result;
            }
            try
            {
                string select = "SELECT Name FROM SdPosTabs WHERE PosTabID=" + pPosTabID.ToString();
                conn.Open();
                SqlCommand selectCommand = new SqlCommand(select, conn);
                reader = selectCommand.ExecuteReader();
                if (reader.Read() && !reader.IsDBNull(0))
                {
                    result = reader.GetString(0);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Error loading Pos Tab", ex);
            }
            return result;
        }

        /// <summary>
        /// List of open PosTabIDs
        /// </summary>
        /// <returns></returns>
        public static List<int> GetOpenPostabIDs()
        {
            List<int> postabIDs = new List<int>();
            try
            {
                // Lists only tabs whose Closed flag is false, highest ID first; IDs that read as
                // non-positive are left out.
                string select = "SELECT PosTabID FROM SdPosTabs WHERE Closed=" + SBase.Utils.SQLBoolean(false) + " ORDER BY PosTabID DESC";
                using (SqlConnection sqlConn = newConnection())
                {
                    using (SqlCommand sqlCmd = new SqlCommand(select, sqlConn))
                    {
                        sqlConn.Open();
                        using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                int postabID = SBase.Utils.SQLGetId(sqlReader, 0);
                                if (postabID > 0)
                                    postabIDs.Add(postabID);
                            }
                        }
                    }
                }
            }
            catch (Exception sqlException)
            {
                SBase.Utils.WriteLog(sqlException, SBase.Utils.LogType.Error);
                // The error is logged first, then rethrown with its message appended to the new
                // exception's text.
                throw new Exception("Error loading Pos Table Ids: " + sqlException.Message, sqlException);
            }
            return postabIDs;
        }

        /// <summary>
        /// Load all PosTabs - refreshed by the main POS Menu client so it picks up newly added PosTabs.
        /// </summary>
        /// <returns>Returns a collection of all the PosTabs as List<PosTab>.</returns>
        public static List<SdhPosTab> LoadPosTabs(bool pShowDeletedTables, bool pCreatedOn, DateTime pStartDate, DateTime pEndDate, int pActiveUserID)
        {
            List<SdhPosTab> tabs = new List<SdhPosTab>();
            List<int> rooms = new List<int>();
            try
            {
                // The select is built in pieces. Reader positions 0 to 11 in the loop below must
                // stay in step with this column order.
                string select = "SELECT Name,PosTabID,UserID,Closed_UserID,DateCreated,Closed_Date,RoomName";
                // Each display-name subquery joins first and last name with a space and treats
                // NULL parts as empty. The loop trims the result, so a user with only a last name
                // shows without a leading space.
                select += ",(SELECT ISNULL(SdUsers.Firstname,'') + ' ' + ISNULL(SdUsers.Lastname,'') FROM SdUsers WITH (NOLOCK) WHERE SdUsers.UserID = SdPosTabs.UserID) AS UserDisplayName";
                select += ",(SELECT ISNULL(SdUsers.Firstname,'') + ' ' + ISNULL(SdUsers.Lastname,'') FROM SdUsers WITH (NOLOCK) WHERE SdUsers.UserID = SdPosTabs.Closed_UserID) AS ClosedUserDisplayName";
                // PlateControlled yields one transaction ID from the tab that is printed, not yet
                // plated, not cancelled, tied to a product, has no asterisk in its comments, and
                // sits in a plate-control category. The flag is set when that ID reads as
                // positive.
                select += ",(SELECT TOP 1 T.TransactionID FROM SdTransactions T WITH (NOLOCK) WHERE T.PosTabID=SdPosTabs.PosTabID AND ((SELECT PlateControl FROM GarletorProductTypes WITH (NOLOCK) WHERE GarletorProductTypes.ProductTypeID = T.CategoryID)=" + SQLBoolean(true) + ") AND T.HasBeenPlated=" + SQLBoolean(false) + " AND T.IsPOSPrinted=" + SQLBoolean(true) + " AND T.Cancel_TransactionID IS NULL AND T.ProductID IS NOT NULL AND T.Comments NOT LIKE '%*%') AS PlateControlled";
                select += ",SdPosTabs.ExternalAccountID,SdPosTabs.ExternalReservationID";
                // pShowDeletedTables is the value matched against Closed. False lists open tabs;
                // true lists closed tabs and also switches on the date filter below.
                select += " FROM SdPosTabs WITH (NOLOCK) WHERE Closed=" + SQLBoolean(pShowDeletedTables);
                if (pShowDeletedTables)
                {
                    // With pCreatedOn the range applies to DateCreated, otherwise to Closed_Date;
                    // both bounds are inclusive.
                    if (pCreatedOn)
                        select += " AND (DateCreated>=@StartDate AND DateCreated<=@EndDate)";
                    else
                        select += " AND (Closed_Date>=@StartDate AND Closed_Date<=@EndDate)";
                }
                // A positive user ID narrows the list to tabs owned by that user.
                if (pActiveUserID > 0)
                {
                    select += " AND UserID=" + pActiveUserID.ToString();
                }
                select += " ORDER BY Name";
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand selectCommand = new SqlCommand(select, conn))
                    {
                        // Both date parameters are always added, even when the text does not use
                        // them; SQL Server ignores parameters that the statement does not
                        // reference.
                        selectCommand.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = SBase.Utils.SQLSetDateTimeParm(pStartDate);
                        selectCommand.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = SBase.Utils.SQLSetDateTimeParm(pEndDate);
                        conn.Open();
                        using (SqlDataReader reader = selectCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A fresh list for each row keeps tabs from sharing one Rooms
                                // instance.
                                if (reader.IsDBNull(6))
                                    rooms = new List<int>();
                                else
                                {
                                    rooms = new List<int>();
                                    foreach (string ri in reader.GetString(6).Split(','))
                                    {
                                        if (!string.IsNullOrEmpty(ri))
                                        {
                                            rooms.Add(Convert.ToInt32(ri));
                                        }
                                    }
                                }
                                tabs.Add(new SdhPosTab
                                {
                                    Name = SBase.Utils.SQLGetString(reader, 0),
                                    PosTabID = SBase.Utils.SQLGetId(reader, 1),
                                    UserID = SBase.Utils.SQLGetId(reader, 2),
                                    Closed_UserID = SBase.Utils.SQLGetId(reader, 3),
                                    DateCreated = reader.IsDBNull(4) ? new DateTime() : reader.GetDateTime(4),
                                    Closed_Date = reader.IsDBNull(5) ? new DateTime() : reader.GetDateTime(5),
                                    Rooms = rooms,
                                    UserDisplayName = SQLGetString(reader, 7).Trim(),
                                    ClosedUserDisplayName = SQLGetString(reader, 8).Trim(),
                                    PlateControlled = (SQLGetId(reader, 9) > 0),
                                    ExternalAccountID = SQLGetId(reader, 10),
                                    ExternalReservationID = SQLGetId(reader, 11)
                                });
                            }
                        }
                    }
                    // Totals are read in a second pass after the first reader is disposed. The
                    // same connection is reused, and a SqlConnection cannot run a new command
                    // while a reader is still open on it unless multiple active result sets are
                    // enabled.
                    if (!GarletorCache.ListIsNullOrEmpty(tabs))
                    {
                        for (int i = 0; i < tabs.Count; i++)
                        {
                            select = "";
                            //// Only get the transaction totals if tables are not closed or we are viewing deleted tables and the tables are not reservations or accounts.
                            if (!pShowDeletedTables || (tabs[i].ExternalAccountID <= 0 && tabs[i].ExternalReservationID <= 0))
                            {
                                // One query runs per tab. It sums lines that are not cancelled and
                                // not charged to a reservation or an account.
                                select += "SELECT SUM(Amount) FROM SdTransactions WITH (NOLOCK) WHERE SdTransactions.PosTabID = " + tabs[i].PosTabID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL";
                                using (SqlCommand selectCommand = new SqlCommand(select, conn))
                                {
                                    using (SqlDataReader reader = selectCommand.ExecuteReader())
                                    {
                                        if (reader.Read())
                                        {
                                            tabs[i].Total = SQLGetDecimal(reader, 0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error loading Pos Tables: " + ex.Message, ex);
            }
            return tabs;
        }

        /// <summary>
        /// Load all PosTabs - refreshed by the main POS Menu client so it picks up newly added PosTabs.
        /// </summary>
        /// <returns>Returns a collection of all the PosTabs as List<PosTab>.</returns>
        public static List<SdhPosTab> LoadPosTables(bool pShowClosedTables)
        {
            List<SdhPosTab> tabs = new List<SdhPosTab>();
            List<int> rooms = new List<int>();
            SdhPosTab tab = new SdhPosTab();
            SqlDataReader reader;
            SqlConnection conn = newConnection();
            try
            {
                // Unlike LoadPosTabs, this computes the total inline and returns at most 100 tabs,
                // most recently closed first, matching pShowClosedTables against Closed. The
                // column order fixes the reads below.
                string select = "SELECT TOP 100 Name,PosTabID,UserID,Closed_UserID,DateCreated,Closed_Date,RoomName,ContactID,AccountID,Covers,Closed,(SELECT SUM(Amount) FROM SdTransactions WHERE PosTabID = SdPosTabs.PosTabID AND Cancel_TransactionID IS NULL  AND SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL) AS TotalAmount,Open_POSTerminalID,HeldByUserID,TableTypeID,ExternalReservationID,ExternalAccountID,ClosedMealCategoryTimeID FROM SdPosTabs WHERE Closed=" + SQLBoolean(pShowClosedTables) + " ORDER BY Closed_Date DESC";
                conn.Open();
                SqlCommand selectCommand = new SqlCommand(select, conn);
                reader = selectCommand.ExecuteReader();
                while (reader.Read())
                {
                    if (reader.IsDBNull(6))
                        rooms = new List<int>();
                    else
                    {
                        rooms = new List<int>();
                        foreach (string ri in reader.GetString(6).Split(','))
                        {
                            if (!string.IsNullOrEmpty(ri))
                            {
                                rooms.Add(Convert.ToInt32(ri));
                            }
                        }
                    }
                    tab = new SdhPosTab
                    {
                        Name = SBase.Utils.SQLGetString(reader, 0),
                        PosTabID = SBase.Utils.SQLGetId(reader, 1),
                        UserID = SBase.Utils.SQLGetId(reader, 2),
                        Closed_UserID = SBase.Utils.SQLGetId(reader, 3),
                        DateCreated = reader.IsDBNull(4) ? new DateTime() : reader.GetDateTime(4),
                        Closed_Date = reader.IsDBNull(5) ? new DateTime() : reader.GetDateTime(5),
                        Rooms = rooms,
                        ContactID = SBase.Utils.SQLGetId(reader, 7),
                        AccountID = SBase.Utils.SQLGetId(reader, 8),
                        Covers = SBase.Utils.SQLGetId(reader, 9),
                        Closed = reader.GetBoolean(10),
                        Total = SBase.Utils.SQLGetDecimal(reader, 11),
                        OpenTerminalID = SBase.Utils.SQLGetString(reader, 12),
                        HeldByUserID = SBase.Utils.SQLGetId(reader, 13),
                        TableTypeID = SBase.Utils.SQLGetId(reader, 14),
                        ExternalReservationID = SBase.Utils.SQLGetId(reader, 15),
                        ExternalAccountID = SBase.Utils.SQLGetId(reader, 16),
                        ClosedMealCategoryTimeID = SBase.Utils.SQLGetId(reader, 17)
                    };
                    tabs.Add(tab);
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed and the error logged, then rethrown with its message,
                // so the caller still has to handle it.
                conn.Close();
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error loading Pos Tables: " + ex.Message, ex);
            }
            return tabs;
        }

        /// <summary>
        /// Position the text in the center of the display.
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pNewLine"></param>
        /// <returns></returns>
        private static string centerText(string pText, bool pNewLine, int pCharWidth = 40)
        {
            // Empty input returns an empty string, not a bare newline, even when pNewLine is true.
            if (string.IsNullOrEmpty(pText))
                return "";
            // A label with an empty value is dropped. In "Tel : " the separator " : " sits at
            // index 3 and nothing follows index 6, so the result is "" and the slip gets no line
            // for it.
            int indexOf = pText.LastIndexOf(" : ");
            if (indexOf > 0)
                if (String.IsNullOrEmpty(pText.Substring(indexOf + 3)))
                    return "";
            // Spare space is split evenly. A 10-character text in 40 columns has 30 spare, so 15
            // spaces go on each side. With 11 characters, 29 are spare, 14 go each side and the
            // line is 39 wide. Text of 40 or more is returned unpadded.
            int len = pCharWidth - pText.Length;
            if (len > 0)
            {
                Int32 temp = len / 2;
                pText = pText.PadLeft(pText.Length + temp);
                pText = pText.PadRight(pText.Length + temp);
            }
            // The newline goes before the text, so each centred line after the first starts a line
            // of its own.
            if (pNewLine)
                return "\n" + pText;
            else
                return pText;
        }

        /// <summary>
        /// Public wrapper that always uses the default width of 40 columns.
        /// </summary>
        public static string CenterText(string pText, bool pNewLine)
        {
            return centerText(pText, pNewLine);
        }

        public static bool PosPrintCreditLimit(int pAccID
                                               , int pTerminalID
                                               , int pActiveUserID)
        {
            // Any non-positive ID returns false before anything is loaded or printed.
            if (pAccID <= 0 || pTerminalID <= 0 || pActiveUserID <= 0)
                return false;
            try
            {
                GarletorAccount tmpAccount = new GarletorAccount(pAccID);
                // A failed load is detected through accountID, since a constructor call never
                // yields null.
                if (tmpAccount == null || tmpAccount.accountID <= 0)
                {
                    return false;
                }
                SdhTerminal posTerminal = SdhTerminals.Load(pTerminalID);
                // Without a printer on the terminal there is nowhere to send the slip, so false is
                // returned.
                if (posTerminal == null || string.IsNullOrEmpty(posTerminal.Printer))
                    return false;
                decimal balance; balance = decimal.Zero;
                // The balance is taken from the first debtor ageing entry and stays zero when the
                // list is empty.
                List<Structs.DebtorAgeing> debAgeList = SdhDebtor.GetDebtorAgeingDebtor(pAccID);
                if (debAgeList != null && debAgeList.Count > 0)
                {
                    balance = debAgeList[0].balance;
                }
                GarletorVenueInfo venueInfo = GarletorCache.ActiveVenue;
                string printText = string.Empty;
                printText = centerText(venueInfo.Name, false);
                printText += centerText("Tel : " + (venueInfo.TelBusiness != null ? venueInfo.TelBusiness : ""), true);
                printText += centerText("Email : " + (venueInfo.EmailManager != null ? venueInfo.EmailManager : ""), true);
                printText += centerText("Website : " + (venueInfo.WebSite != null ? venueInfo.WebSite : ""), true);
                printText += "\n\nOperator : " + GarletorUsers.getUserFirstLastName(pActiveUserID).Trim();
                printText += "\nPrint Date : " + DateTime.Now.ToString("ddd dd/MM/yyyy HH:mm:ss");
                printText += "\n\nAccount Name : " + tmpAccount.name;
                printText += "\nAccount Number : " + tmpAccount.AccountNumber;
                // Amounts use a custom format with the venue currency symbol as a literal prefix,
                // so 1200 prints as the symbol, a space and 1200.00.
                printText += "\n\nCredit Limit : " + (tmpAccount.HasCreditLimit ? tmpAccount.CreditLimit.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00") : "n/a");
                printText += "\nBalance : " + balance.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00");
                printText += "\nTotal Available : ";
                // With a limit, available credit is the limit minus the balance: 5000.00 less
                // 1200.00 gives 3800.00. Without a limit the line repeats the balance itself.
                if (tmpAccount.HasCreditLimit)
                {
                    printText += (tmpAccount.CreditLimit - balance).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00");
                }
                else
                {
                    printText += balance.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00");
                }

                // print returns as soon as its background thread starts, so reaching the activity
                // log does not mean the slip came out of the printer.
                print(printText, posTerminal.Printer);

                GarletorActivityLog.AddActivity("User printed credit limit slip for account " + tmpAccount.name, ActivityCategory.POS, -1, pActiveUserID);
            }
            catch (Exception ex)
            {
                // Errors are only logged; after an exception the method still goes on to return
                // true.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }
            return true;
        }

        /// <summary>
        /// Print function to handle the POSMenu Payouts Dialog - Expense Type "WriteOff".
        /// </summary>
        /// <param name="pTran"></param>
        /// <param name="pPosTerminal"></param>
        /// <param name="pUserName"></param>
        /// <returns></returns>
        public static bool PosPrintPayOut(SdhTransaction pTran, SdhTerminal pPosTerminal, string pUserName)
        {
            // All four inputs are required; a missing printer name or user name returns false
            // without printing anything.
            if (pTran == null || pPosTerminal == null || string.IsNullOrEmpty(pPosTerminal.Printer) || string.IsNullOrEmpty(pUserName))
                return false;
            try
            {
                GarletorVenueInfo venueInfo = GarletorCache.ActiveVenue;
                Structs.TaxInfo tax = GarletorCache.GetTaxInfo(GarletorCache.GetDefaultTaxID());

                // Lines are laid out for 40 columns. "Payout" (6) plus 25 spaces plus the amount
                // padded to 9 makes 40, and "Cash" plus 27 plus 9 does the same. The terminal
                // shows its number alone when name and number match, otherwise "number - name".
                print(centerText(venueInfo.Name, false)
                + centerText("Reg# : " + venueInfo.CompanyRegNumber, true)
                + centerText(tax.mName + "# : " + venueInfo.VATRegNo, true)
                + centerText("Tel : " + (venueInfo.TelBusiness != null ? venueInfo.TelBusiness : ""), true)
                + centerText("Fax : " + (venueInfo.TelFax != null ? venueInfo.TelFax : ""), true)
                + centerText("Email : " + (venueInfo.EmailManager != null ? venueInfo.EmailManager : ""), true)
                + centerText("Website : " + (venueInfo.WebSite != null ? venueInfo.WebSite : ""), true)
                + "\n\nOperator : " + pUserName.Trim()
                + "\nPrint Date : " + DateTime.Now.ToString("ddd dd/MM/yyyy HH:mm:ss")
                + "\nPayout Date : " + pTran.DateCreated.ToString("ddd dd/MM/yyyy HH:mm:ss")
                + "\n\nTerminal : " + (pPosTerminal.TermNo.Equals(pPosTerminal.TermName) ? pPosTerminal.TermNo : pPosTerminal.TermNo + " - " + pPosTerminal.TermName)
                + "\nPayout" + "".PadRight(25) + pTran.Amount.ToString("0.00").PadLeft(9)
                + "\n" + wordWrap(pTran.PayoutReason, 40)
                + "\n\nCash" + "".PadRight(27) + pTran.Amount.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00").PadLeft(9)
                + "\n\nName & Surname " + "".PadRight(25, '_')
                + "\n\n\nSignature " + "".PadRight(30, '_')
                , pPosTerminal.Printer);
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                // A failure while building or queueing the slip is logged and reported as false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Capitalise the first letter of the string.
        /// </summary>
        /// <param name="pStr"></param>
        /// <returns></returns>
        private string capitalizeString(string pStr)
        {
            // Only the first character is upper-cased, using the current culture; the rest is left
            // as given, so "tABLE" becomes "TABLE".
            if (string.IsNullOrEmpty(pStr))
                return string.Empty;
            char[] stringArray = pStr.ToCharArray();
            stringArray[0] = char.ToUpper(stringArray[0]);
            return new string(stringArray);
        }

        /// <summary>
        /// Wrap the string around the wrap length.
        /// </summary>
        /// <param name="pStr"></param>
        /// <param name="pCharLength"></param>
        /// <returns></returns>
        private static string wrapText(string pStr, int pCharLength = 40)
        {
            if (string.IsNullOrEmpty(pStr))
                return string.Empty;

            // Inserts a line break after every run of pCharLength characters, so a 90-character
            // line breaks after 40 and after 80. The regex '.' does not match a newline, so
            // counting restarts on each existing line. Breaks can fall mid-word, and a line of
            // exactly 40 gets a trailing break.
            return Regex.Replace(pStr, "(.{" + pCharLength.ToString() + "})", "$1" + System.Environment.NewLine);
        }

        /// <summary>
        /// Word wrap a string.
        /// </summary>
        /// <param name="pStr"></param>
        /// <param name="pMaxCharLength"></param>
        /// <returns></returns>
        private static string wordWrap(string pStr, int pMaxCharLength = 40)
        {
            if (string.IsNullOrEmpty(pStr))
                return string.Empty;
            // Strings no longer than the limit come back unchanged, including any newlines they
            // already contain.
            if (pStr.Length <= pMaxCharLength)
                return pStr;

            int lineIndex = 0;
            List<string> result = new List<string>();
            result.Add(string.Empty);

            // With embedded newlines, each source line starts a new output line. The empty entry
            // added after each line is what forces the break when the entries are joined.
            if (pStr.Contains("\n"))
            {
                string[] lines = pStr.Split('\n');
                foreach (string line in lines)
                {
                    string[] words = line.Split(' ');
                    foreach (string word in words)
                    {
                        // The check counts the space already added after each word. With a limit
                        // of 10, "aaaa bbbb cccc" gives "aaaa bbbb " (10 characters) and then
                        // "cccc". A single word longer than the limit gets a line of its own and
                        // is not split.
                        if (result[lineIndex].Length + word.Length > pMaxCharLength)
                        {
                            result.Add(string.Empty);
                            lineIndex++;
                        }
                        result[lineIndex] += word + " ";
                    }
                    result.Add(string.Empty);
                    lineIndex++;
                }
            }
            else
            {
                string[] words = pStr.Split(' ');
                foreach (string word in words)
                {
                    if (result[lineIndex].Length + word.Length > pMaxCharLength)
                    {
                        lineIndex++;
                        result.Add(string.Empty);
                    }
                    result[lineIndex] += word + " ";
                }
            }

            // Trim removes the final trailing space and any empty lines at the end; spaces at the
            // end of inner lines stay.
            return String.Join("\n", result.Select(x => x.ToString()).ToArray()).Trim();
        }

        /// <summary>
        /// Remove new lines.
        /// </summary>
        /// <param name="pString"></param>
        /// <returns></returns>
        public static string CleanString(string pString)
        {
            if (string.IsNullOrEmpty(pString))
                return string.Empty;
            // Windows, Unix and old Mac line endings each become a single space, so "a", CR LF,
            // "b" gives "a b" rather than two spaces.
            return pString.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ").Trim();
        }

        #region Pos Print Docket

        public static bool PosPrintDocket(out string strText
                                          , SdhPosTab pPostab
                                          , int pActiveUserID
                                          , Int64 pSiteID)
        {
            ////Get tab information directly from the DB
            SdhTransaction t = new SdhTransaction();
            // Transactions and terminal are reloaded from the database rather than taken from the
            // caller, so the docket shows what is stored. Cancelled lines are excluded.
            List<SdhTransaction> pTrans = t.LoadTransactions("WHERE PostabID = " + pPostab.PosTabID.ToString() + " AND Cancel_TransactionID IS NULL", 0);
            ////Get terminal information directly from DB
            SdhTerminal pPosTerminal = SdhTerminals.Load(pPostab.OpenTerminalID);
            // The first room ID is used when the tab has rooms, otherwise the external reservation
            // ID. A room name is looked up only when that value is positive.
            int roomResID = GarletorCache.ListIsNullOrEmpty(pPostab.Rooms) ? pPostab.ExternalReservationID : pPostab.Rooms[0];
            string tableName = string.Empty;
            if (roomResID > 0)
            {
                tableName = SdhReservation.GetRoomName(roomResID);
            }

            // The tab name is passed as the table name. This path always prints a non-deleted,
            // summary docket, with the operator taken from the cached display name of the active
            // user.
            return PosPrintDocket(out strText
                                  , pTrans
                                  , pPosTerminal
                                  , pPostab.Name
                                  , false
                                  , GarletorCache.UserDisplayName(pActiveUserID)
                                  , tableName
                                  , roomResID
                                  , pSiteID);
        }

        public static bool PosPrintDocket(out string strText
                                          , List<SdhTransaction> pTrans
                                          , SdhTerminal posTerminal
                                          , string tableName
                                          , bool showDeleted
                                          , string userName
                                          , string roomName
                                          , int resId
                                          , Int64 pSiteID
                                          , int pInvoiceID = -1
                                          , bool pTranDetail = false
                                          , bool pExcludeResSystem = false
                                          , int pSupervisorID = -1
                                          , int pActiveUserID = -1)
        {
            strText = string.Empty;
            // Printing with an invoice outside the deleted view resets the stored count to 0, so
            // the invoice copy is not marked as a reprint; the raw path later raises it to 1. This
            // step and several later ones read pTrans[0], so the list must not be empty.
            if (pInvoiceID > 0 && !showDeleted && pTrans[0].PosTabID > 0)
            {
                updateDocketPrintCount(pTrans[0].PosTabID, true);
            }

            // Non-raw terminals hand the whole layout to PosPrint and return true either way. The
            // count is raised only when PosPrint reports success.
            if (!posTerminal.PrintRaw)
            {
                PosPrint pp = new PosPrint(posTerminal.Printer);
                if (pp.PrintDocket(pTrans
                                   , posTerminal
                                   , tableName
                                   , showDeleted
                                   , userName
                                   , roomName
                                   , resId
                                   , pSiteID
                                   , pInvoiceID
                                   , pTranDetail
                                   , pExcludeResSystem
                                   , pSupervisorID
                                   , pActiveUserID))
                {   // docket printed successfully
                    updateDocketPrintCount(pTrans[0].PosTabID);
                }
                return true;
            }

            // Leave out the room and booking reference when the reservation system is excluded
            if (pExcludeResSystem)
            {
                roomName = string.Empty;
                resId = -1;
            }

            try
            {
                // Running totals for the summary block. Each starts at zero and is filled by the
                // main loop below.
                decimal grandTotal = 0.00m;
                decimal totalTax = 0.00m;
                decimal totalPayments = 0.00m;
                decimal totalPayouts = 0.00m;
                decimal totalChange = 0.00m;
                decimal totalDiscounts = 0.00m;

                decimal totalGratuity = 0.00m;
                GarletorVenueInfo venueInfo = GarletorCache.ActiveVenue;
                strText = centerText(venueInfo.Name, false);

                SdhPosTab posTab = null;
                PosDelivery posDelivery = null;
                DataTable deliveryDataTable;
                posTab = new SdhPosTab();
                // The tab is reloaded through the first line's PosTabID, to get its type, print
                // count, creation time and contact.
                posTab.Load(pTrans[0].PosTabID);
                if(posTab.TableTypeID == (int)Enums.PosTableType.Delivery)
                {
                    posDelivery = PosDelivery.Load(posTab.PosTabID, posTab.ContactID);
                }
                // When no room name was passed but a reservation ID was, the name is built from
                // the reserved product as "Name - Description".
                if (String.IsNullOrEmpty(roomName) && resId > 0)
                {
                    deliveryDataTable = GarletorCache.GetDataTable(GarletorCache.GetDataSet("SELECT (ISNULL(P.Name,'') + ' - ' + ISNULL(P.Description,'')) FROM GarletorProducts P WITH (NOLOCK) WHERE P.ProductId = (SELECT R.ProductId FROM SdReservations R WITH (NOLOCK) WHERE R.ReservationId=" + resId.ToString() + ")"));
                    roomName = deliveryDataTable.Rows.Count > 0 ? deliveryDataTable.Rows[0].ItemArray[0].ToString() : "";
                }

                // Header lines with empty values are dropped by centerText, so a venue without a
                // fax number prints no fax line.
                strText += centerText("Reg# : " + venueInfo.CompanyRegNumber, true);
                Structs.TaxInfo tax = GarletorCache.GetTaxInfo(GarletorCache.GetDefaultTaxID());
                strText += centerText(tax.mName + "# : " + venueInfo.VATRegNo, true);
                if (venueInfo.TelBusiness != null)
                    strText += centerText("Tel : " + venueInfo.TelBusiness, true);
                else
                    strText += centerText("Tel : ", true);
                if (venueInfo.TelFax != null)
                    strText += centerText("Fax : " + venueInfo.TelFax, true);
                else
                    strText += centerText("Fax : ", true);
                strText += centerText("Email : " + venueInfo.EmailManager, true);
                strText += centerText("Website : " + venueInfo.WebSite, true);
                strText += "\n\nDate : " + DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss");
                // When viewing deleted or closed tabs without an invoice ID, the first line that
                // carries an invoice number supplies it.
                if (pInvoiceID <= 0 && showDeleted)
                {
                    foreach (SdhTransaction tmpTran in pTrans)
                    {
                        if (tmpTran.InvoiceID > 0)
                        {
                            pInvoiceID = tmpTran.InvoiceID;
                            break;
                        }
                    }
                }
                // The REPRINT heading shows on pro-forma prints and on deleted-view prints. A
                // count of 1 prints "REPRINT"; a count of 3 prints "REPRINT # 3". A supervisor
                // name is added when one was passed.
                if (pInvoiceID <= 0 || (pInvoiceID > 0 && showDeleted))
                {
                    if (posTab != null && posTab.DocketPrintCount > 0)
                    {
                        strText += "\n\n" + centerText("REPRINT" + (posTab.DocketPrintCount > 1 ? " # " + posTab.DocketPrintCount.ToString() : ""), true);
                        if(pSupervisorID != -1)
                        {
                            strText += "\nSupervisor : " + GarletorUsers.getUserFirstLastName(pSupervisorID);
                        }
                    }
                }
                strText += "\n\n";
                // Heading choice: a known invoice prints the venue invoice header and number, an
                // open pro-forma prints "Pro-Forma Invoice", and the deleted view without an
                // invoice prints only the header.
                if (pInvoiceID > 0)
                    strText += venueInfo.InvoiceHeader + "\nInvoice# : " + pInvoiceID.ToString();
                else if (!showDeleted)
                    strText += "Pro-Forma Invoice";
                else
                    strText += venueInfo.InvoiceHeader;
                strText += "\n\n";
                // The table name is relabelled by tab type. "Table : Take Out 4 Covers 2" becomes
                // "Take Out : 4 ", with everything from the last "Covers" cut off.
                if (posTab.TableTypeID == (int)Enums.PosTableType.TakeOut)
                {
                    tableName = tableName.Replace("Table :", "").Replace("Take Out", "Take Out :").Trim();
                    if (tableName.Contains("Covers"))
                        tableName = tableName.Substring(0, tableName.LastIndexOf("Covers"));
                }
                else if (posTab.TableTypeID == (int)Enums.PosTableType.CasualSale)
                {
                    tableName = tableName.Replace("Table :", "").Replace("Sale", "Sale :").Trim();
                    if (tableName.Contains("Covers"))
                        tableName = tableName.Substring(0, tableName.LastIndexOf("Covers"));
                }
                else if (posTab.TableTypeID == (int)Enums.PosTableType.Delivery)
                {
                    // Delivery names are also cut at the first comma, so any text after it is left
                    // off the heading.
                    tableName = tableName.Replace("Table :", "").Replace("Delivery", "Delivery :").Trim();
                    if (tableName.Contains(","))
                        tableName = tableName.Substring(0, tableName.IndexOf(","));
                    else if (tableName.Contains("Covers"))
                        tableName = tableName.Substring(0, tableName.LastIndexOf("Covers"));
                }
                else
                {
                    // Sit-down tables keep their covers text. "Table 5 Covers 4" becomes "Sit Down
                    // 5 Covers 4", and the next step moves the covers part to a line of its own.
                    tableName = tableName.Replace("Table", "Sit Down").Trim();
                }
                // "Covers" is pushed onto a new line, and the heading is wrapped every 40
                // characters.
                strText += wrapText(tableName.Replace("Covers", "\nCovers"), 40);
                if (!string.IsNullOrEmpty(roomName))
                    strText += "\nRoom : " + roomName;
                if (resId > 0)
                    strText += "\nFolio : " + resId.ToString();

                DateTime closedDate = DateTime.MinValue;
                // For the deleted view or an invoiced docket, the operator is the user who closed
                // the tab, read fresh from SdPosTabs. Rows[0] is read directly, so the tab row
                // must exist. A closing date that does not parse leaves MinValue, and the Closed
                // On line is skipped.
                if (showDeleted || pInvoiceID > 0)
                {
                    int operatorID = -1;
                    string query = "SELECT Closed_UserID, Closed_Date FROM SdPosTabs WHERE PosTabID = " + pTrans[0].PosTabID.ToString();
                    DataTable dt = GarletorCache.GetDataTable(GarletorCache.GetDataSet(query));
                    if (!string.IsNullOrEmpty(dt.Rows[0][0].ToString()))
                        operatorID = Convert.ToInt32(dt.Rows[0][0]);
                    if (!string.IsNullOrEmpty(dt.Rows[0][1].ToString()))
                        closedDate = DateTime.TryParse(dt.Rows[0][1].ToString(), out closedDate) ? closedDate : DateTime.MinValue;

                    strText += "\nOperator : " + GarletorUsers.getUserFirstLastName(operatorID);
                }
                else if (!showDeleted)
                    strText += "\nOperator : " + userName;
                strText += "\nOpened On : " + posTab.DateCreated.ToString("ddd dd/MM/yyyy HH:mm:ss") + "\n";
                if (!closedDate.Equals(DateTime.MinValue))
                    strText += "Closed On : " + closedDate.ToString("ddd dd/MM/yyyy HH:mm:ss") + "\n";

                // Delivery dockets add the customer's title, name and mobile number, each centred.
                // The home address is split on any line-ending style into separate centred lines.
                if (posTab.TableTypeID == (int)Enums.PosTableType.Delivery)
                {
                    if (posDelivery != null)
                    {
                        GarletorContact contact = GarletorContact.getContact(posDelivery.ContactID);
                        // A title missing from the active titles list is left out of the name.
                        GarletorLookupElement title = GarletorCache.LuLookupTitlesActive.list.FirstOrDefault(T => T.ID == contact.TitleID);
                        strText += "\n";
                        strText += centerText((title != null ? title.name + " " : "") + (String.IsNullOrEmpty(contact.Firstname) ? "" : contact.Firstname + " ") + contact.Lastname, true);
                        strText += centerText(contact.TelNumberCell, true);
                        foreach (var address in contact.AddressHomeAddress.Replace("\r\n", "\n").Replace("\r", "\n").Trim().Split('\n'))
                        {
                            strText += wrapText(centerText(address, true), 40);
                        }
                        strText += "\n";
                    }
                }

                // The column header is 40 wide: QTY (3), ITEM padded to 17, then UNIT and TOTAL
                // each right-aligned in 10. The following line is a newline plus 40 dashes.
                strText += "\n\nQTY";
                strText += " ITEM".PadRight(17, ' ');
                strText += " UNIT".PadLeft(10, ' ');
                strText += " TOTAL".PadLeft(10, ' ');
                strText += "\n".PadRight(41, '-');

                decimal grandTotalCharges = 0.00m;
                List<int> updatedTrans = new List<int>();
                List<SdhTransaction> filteredTrans = new List<SdhTransaction>();
                // Change given back is summed from payment lines before filtering, so it covers
                // every payment in the list.
                for (int x = 0; x < pTrans.Count; x++)
                {
                    if (pTrans[x].PaymentTypeID > 0 && pTrans[x].CashChangeAmount > 0)
                    {
                        totalChange += pTrans[x].CashChangeAmount;
                    }
                }
                
                try
                {
                    // Sorting by time, then expense type, then payment type sets the base order
                    // for the passes below. If a comparison throws, the list keeps its previous
                    // order.
                    pTrans = pTrans.OrderBy(T => T.DateCreated).ThenBy(T => T.ExpenseTypeID).ThenBy(T => T.PaymentTypeID).ToList();
                }
                catch
                {
                    // Keep the original order if sorting fails
                }
                // Levy lines are collapsed into one row per LevyID before filtering; it is these
                // summary rows that pass 1 adds.
                List<SdhTransaction> summarisedLevyList = new List<SdhTransaction>();
                SummariseLevyTrans(pTrans, ref summarisedLevyList);
                bool levyAdded = true;
                // Five passes fix the printed order: products and packages (ProductID 2 excluded),
                // summarised levies, expense lines, ProductID 2 lines, then payments. A line that
                // matches more than one pass is added once for each pass it matches.
                for (int type = 0; type < 5; type++)
                {
                    foreach (SdhTransaction tran in pTrans)
                    {
                        // Pass 1 needs no per-line test. On the first iteration it adds every levy
                        // summary and clears levyAdded; on the next iteration it breaks out of the
                        // loop.
                        if (!levyAdded && type == 1)
                        {
                            break;
                        }
                        switch (type)
                        {
                            case 0:
                                if ((tran.ProductID > 0 && tran.ProductID != 2) || tran.PackageID > 0)
                                {
                                    filteredTrans.Add(tran);
                                }
                                break;
                            case 1:
                                if (levyAdded)
                                {
                                    foreach (SdhTransaction levyTran in summarisedLevyList)
                                    {
                                        filteredTrans.Add(levyTran);
                                    }
                                    levyAdded = false;
                                }
                                break;
                            case 2:
                                if (tran.ExpenseTypeID > 0)
                                {
                                    filteredTrans.Add(tran);
                                }
                                break;

                            case 3:
                                if (tran.ProductID == 2)
                                {
                                    filteredTrans.Add(tran);
                                }
                                break;

                            case 4:
                                if (tran.PaymentTypeID > 0)
                                {
                                    filteredTrans.Add(tran);
                                }
                                break;
                        }
                    }
                }
                pTrans = filteredTrans;

                Dictionary<int, decimal> typeCategories = new Dictionary<int, decimal>();
                bool regularSale;
                bool noLevy;
                foreach (SdhTransaction rdr in pTrans)
                {
                    // Lines already merged into an earlier printed row are skipped.
                    if (updatedTrans.Contains(rdr.TransactionID))
                    {
                        continue;
                    }
                    int q = 0;
                    decimal totalAmount = 0;
                    decimal partialTax = 0;
                    noLevy = rdr.LevyID <= 0;
                    // Unless detail is asked for, a non-levy line is merged with every line that
                    // has the same product, expense type or payment type and the same unit price.
                    // Two coffees of quantity 1 at 25.00 print as one row of 2 totalling 50.00.
                    // The line matches itself, so it counts once and is marked merged.
                    if (!pTranDetail && noLevy)
                    {
                        foreach (SdhTransaction rd in pTrans)
                        {
                            if (rd.ProductID > 0 && (rdr.ProductID == rd.ProductID && rdr.UnitPrice == rd.UnitPrice)
                                || rd.ExpenseTypeID > 0 && (rdr.ExpenseTypeID == rd.ExpenseTypeID && rdr.UnitPrice == rd.UnitPrice)
                                || rd.PaymentTypeID > 0 && rdr.PaymentTypeID == rd.PaymentTypeID && rdr.UnitPrice == rd.UnitPrice
                                )
                            {
                                q += rd.Quantity;
                                totalAmount += rd.Amount;
                                partialTax += rd.Tax1;
                                updatedTrans.Add(rd.TransactionID);
                            }
                        }
                    }
                    else
                    {
                        // Levy summary rows, and every line in detail mode, are printed on their
                        // own.
                        q += rdr.Quantity;
                        totalAmount += rdr.Amount;
                        partialTax += rdr.Tax1;
                    }
                    // Void and levy expense lines and payments are kept out of the item rows, but
                    // they still feed the totals below.
                    regularSale = (rdr.ExpenseTypeID > 0 && (rdr.ExpenseTypeID == (int)Enums.ExpenseType.VoidTransaction
                                                             || rdr.ExpenseTypeID == (int)Enums.ExpenseType.Levy)
                                   || rdr.PaymentTypeID > 0);
                    if (!regularSale)
                    {
                        // Quantities wider than three digits are cut to their first three
                        // characters to keep the columns aligned, so 1250 prints as 125.
                        if (q.ToString().Trim().Length > 3)
                            strText += "\n" + q.ToString().Trim().Substring(0, 3);
                        else
                            strText += "\n" + q.ToString().Trim().PadRight(3, ' ');
                        strText += " ";

                        if (rdr.ExpenseTypeID == (int)Enums.ExpenseType.VoidTransaction)
                        {
                            rdr.Comments = GarletorExpenseTypes.GetExpenseTypeName((int)Enums.ExpenseType.VoidTransaction);
                        }

                        string desc = rdr.Comments.Trim();

                        // Double measures drop their " (Dbl)" marker. Lines starting with '*' lose
                        // everything from their last '(' onward.
                        if (rdr.IsPOSDouble)
                        {
                            desc = rdr.Comments.Replace(" (Dbl)", "").Trim();
                        }

                        if (desc.StartsWith("*") && desc.Contains('('))
                        {
                            desc = desc.Substring(0, desc.LastIndexOf('('));
                        }

                        // Descriptions are cut or padded to 16 characters, so each item row is
                        // 3+1+16+1+9+1+9 = 40 wide.
                        if (desc.Length > 16)
                        {
                            strText += desc.Substring(0, 16);
                        }
                        else
                        {
                            strText += desc.PadRight(16, ' ');
                        }

                        strText += " ";

                        strText += (rdr.UnitPrice).ToString("0.00").PadLeft(9, ' ');

                        strText += " ";

                        strText += totalAmount.ToString("0.00").PadLeft(9, ' ');

                    }

                    ////Calculate running total for all categories that will be included in the Grand Total for this invoice
                    if (rdr.ProductID > 0 || rdr.LevyID > 0 || rdr.PackageID > 0)
                    {
                        // Charges cover products, levies and packages, plus lines that have no
                        // product, levy, expense or payment type at all.
                        grandTotalCharges += totalAmount;
                    }
                    else if (rdr.ProductID <= 0 && rdr.LevyID <= 0 && rdr.ExpenseTypeID <= 0 && rdr.PaymentTypeID <= 0)
                    {
                        grandTotalCharges += totalAmount;
                    }

                    grandTotal += totalAmount;

                    ////Calculate running total of Tax
                    totalTax += partialTax;

                    // Running total of payments
                    if ((rdr.PaymentTypeID > 0 || (rdr.ExpenseTypeID > 0 && rdr.ProductID != (int)Enums.ProductConsts.GratuityDebit
                                                   && rdr.ExpenseTypeID != (int)Enums.ExpenseType.VoidTransaction
                                                   && rdr.ExpenseTypeID != (int)Enums.ExpenseType.Levy)))
                    {
                        // Pay-outs are totalled apart from other payments. Other payment lines,
                        // and expense lines other than gratuity debits, voids and levies, add to
                        // the payment total and are also grouped by PaymentTypeID for the
                        // breakdown.
                        if (rdr.PaymentTypeID == (int)Enums.PaymentTypeConsts.PayOut)
                        {
                            totalPayouts += totalAmount;
                        }
                        else
                        {
                            #region Collating Payments
                            if (typeCategories.ContainsKey(rdr.PaymentTypeID))
                            {
                                typeCategories[rdr.PaymentTypeID] += totalAmount;
                            }
                            else
                            {
                                typeCategories.Add(rdr.PaymentTypeID, totalAmount);
                            }
                            #endregion
                            ////Calculate running total of All Payments
                            totalPayments += totalAmount;
                        }
                    }

                    // Void expense amounts are summed as discounts; the discount line prints only
                    // when that total is negative.
                    if (rdr.ExpenseTypeID == (int)Enums.ExpenseType.VoidTransaction)
                    {
                        totalDiscounts += totalAmount;
                    }

                    // Lines with ProductID 2 and levy expense lines form the gratuity total, which
                    // is added on top of the charges.
                    if (rdr.ProductID == 2
                        || rdr.ExpenseTypeID == (int)Enums.ExpenseType.Levy)
                    {
                        totalGratuity += totalAmount;
                    }
                }
                // Sales total is charges minus the size of the discounts, plus gratuity: charges
                // 300.00, discounts -30.00 and gratuity 20.00 give 290.00. Net payments are the
                // payments minus the change.
                decimal totalSales = grandTotalCharges - Math.Abs(totalDiscounts) + totalGratuity;
                decimal totalTakenOnPayments = totalPayments - totalChange;
                strText += "\n\nTotal Charges" + "".PadRight(18) + grandTotalCharges.ToString("0.00").PadLeft(9);
                if (totalGratuity != 0)
                {
                    strText += "\nTotal Gratuity" + "".PadRight(17) + totalGratuity.ToString("0.00").PadLeft(9);
                }
                if (totalDiscounts < 0)
                {
                    strText += "\nTotal Discount" + "".PadRight(17) + totalDiscounts.ToString("0.00").PadLeft(9);
                }
                if (totalTax != 0)
                {
                    // Tax is printed in brackets after the default tax name, as an amount already
                    // included in the total.
                    strText += "\n\n" + GarletorCache.GetDefaultTaxName() + "".PadRight(1) + "(" + totalTax.ToString("0.00") + ")";
                }
                if (totalSales != 0)
                {
                    strText += "\nTotal (Incl.)" + "".PadRight(18) + totalSales.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00").PadLeft(9);
                    // With foreign currency active, the same total is repeated in the alternative
                    // currency through GetAltCurr.
                    if (GarletorCache.ActiveVenue.ActivateForeignCurrency)
                        strText += "\nTotal (Incl.)" + "".PadRight(18) + GetAltCurr(totalSales).PadLeft(9);
                }
                if (totalPayouts > 0)
                {
                    strText += "\nTotal Payouts" + "".PadRight(18) + totalPayouts.ToString("0.00").PadLeft(9);
                }
                // The per-type breakdown appears only when net payments are below zero, listing
                // active payment types that occurred. Each row is 40 wide: " * Cash" is padded to
                // 31 before the 9-wide amount. The Total Payments line needs at least two types.
                if (totalTakenOnPayments < decimal.Zero)
                {
                    strText += "\n";
                    int numPays = 0;
                    int ptLength = 0;
                    foreach (GarletorPaymentType pt in GarletorCache.PaymentTypes.Where(PT => PT.IsActive).ToList())
                    {
                        if (typeCategories.ContainsKey(pt.PaymentTypeID))
                        {
                            ptLength = ("\n * " + pt.Name).Length;
                            strText += "\n * " + pt.Name + "".PadRight(32 - ptLength) + typeCategories[pt.PaymentTypeID].ToString("0.00").PadLeft(9);
                            numPays += 1;
                        }
                    }
                    if (numPays > 1)
                        strText += "\n\nTotal Payments" + "".PadRight(17) + totalTakenOnPayments.ToString("0.00").PadLeft(9);
                }

                strText += "\n\n".PadRight(41, '-');
                // Balance due is sales minus the size of net payments, printed as 0.00 when
                // negative. Sales of 290.00 with payments of -200.00 leave 90.00.
                decimal depositChargeDue = totalSales - Math.Abs(totalTakenOnPayments);
                strText += "\nBalance Due" + "".PadRight(20) + (depositChargeDue > 0 ? depositChargeDue : 0.00m).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " 0.00").PadLeft(9);
                strText += "\n".PadRight(41, '-');
                if (totalChange > decimal.Zero)
                {
                    strText += "\nChange" + "".PadRight(25) + totalChange.ToString("0.00").PadLeft(9);
                }

                // Footer blocks are left off detail prints.
                if (!pTranDetail)
                {
                    // The terminal's gratuity flags decide whether the gratuity and total write-in
                    // lines appear, with separate flags for invoices and pro-formas.
                    if (shouldBeOnDocket(pInvoiceID, posTerminal, true))
                    {
                        // Some footer lines depend on the active venue ID. 15693 gets separate
                        // waiter and kitchen gratuity lines, 15799 a name line and 17900 a guest
                        // name line.
                        if (GarletorCache.ActiveVenue.VenueID == 15693)
                        {
                            strText += "\n\nGratuity Waiter  " + "".PadRight(23, '_');
                            strText += "\n\nGratuity Kitchen " + "".PadRight(23, '_');
                        }
                        else
                        {
                            strText += "\n\nGratuity  " + "".PadRight(30, '_');
                        }
                        strText += "\n\nTotal     " + "".PadRight(30, '_');
                    }
                    if (GarletorCache.ActiveVenue.VenueID == 15799)
                    {
                        strText += "\n\nName & Surname " + "".PadRight(28, '_');
                    }
                    if (GarletorCache.ActiveVenue.VenueID == 17900)                    
                    {
                        strText += "\n\nGuest Name " + "".PadRight(28, '_');
                    }
                    // The room number write-in line is added unless the reservation system is
                    // excluded.
                    if (!pExcludeResSystem)
                    {
                        strText += "\n\nRoom Number " + "".PadRight(28, '_');
                    }
                    if (shouldBeOnDocket(pInvoiceID, posTerminal, false))
                    {
                        strText += "\n\nSignature " + "".PadRight(30, '_');
                    }
                    // An invoice with an invoice footer uses it. Otherwise, including invoices
                    // that have no invoice footer, the pro-forma footer is used when present.
                    if (pInvoiceID > 0 && !string.IsNullOrEmpty(posTerminal.FooterInvoice))
                    {
                        strText += "\n\n" + wordWrap(posTerminal.FooterInvoice, 40);
                    }
                    else if (!string.IsNullOrEmpty(posTerminal.FooterProForma))
                    {
                        strText += "\n\n" + wordWrap(posTerminal.FooterProForma, 40);
                    }
                    if (posTab.TableTypeID == (int)Enums.PosTableType.Delivery && posDelivery != null)
                    {
                        strText += "\n\n\n" + wordWrap(posDelivery.SpecialRequirements, 40);
                    }
                }
                // The slip is queued on a background thread, then the print is logged and the
                // stored count raised. A printer fault inside that thread does not reach this
                // method.
                print(strText, posTerminal.Printer);
                LogDocketPrint(posTab, depositChargeDue, pActiveUserID, pSupervisorID);
                updateDocketPrintCount(posTab.PosTabID);    // docket printed successfully
            }
            catch (Exception exc)
            {
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Error);
                // Any exception while building the docket is logged and reported as false.
                return false;
            }
            return true;
        }

        public static void LogDocketPrint(SdhPosTab pPosTable, decimal pBalanceDue, int pActiveUserID, int pSupervisorID)
        {
            // A supervisor is credited when one is given, otherwise the active user; with neither
            // positive nothing is logged. Negative balances appear in the message as 0.00.
            if (pActiveUserID > 0 || pSupervisorID > 0)
            {
                int userID = -1;
                if (pSupervisorID > 0)
                    userID = pSupervisorID;
                else if (pActiveUserID > 0)
                    userID = pActiveUserID;
                if (userID > 0)
                {
                    GarletorActivityLog.AddActivity("Docket printed for Table: " + pPosTable.Name + ", Balance Due: " + (pBalanceDue > decimal.Zero ? pBalanceDue : decimal.Zero).ToString("0.00"), ActivityCategory.POS, pPosTable.PosTabID, userID);
                }
            }
        }

        /// <summary>
        /// Count pos docket print
        /// </summary>
        /// <param name="pPosTabID"></param>
        /// <returns></returns>
        public static bool updateDocketPrintCount(int pPosTabID, bool pResetCount = false)
        {
            bool result = false;
            try
            {
                if (pPosTabID > 0)
                {
                    using (SqlConnection conn = newConnection())
                    {
                        // The increment happens inside the UPDATE itself, so two prints each add
                        // one without reading the value in code; a reset writes 0. The result is
                        // true when a row changed, and false for a non-positive ID, a missing row
                        // or a logged error.
                        string update = "UPDATE SdPosTabs SET DocketPrintCount=" + (pResetCount ? "0" : "(DocketPrintCount + 1)") + " WHERE PosTabID=" + pPosTabID.ToString();
                        using (SqlCommand cmd = new SqlCommand(update, conn))
                        {
                            conn.Open();
                            result = (cmd.ExecuteNonQuery() > 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                return false;
            }
            return result;
        }

        /// <summary>
        /// Check if the value should be printed on the docket or not.
        /// </summary>
        /// <param name="pInvoiceID"></param>
        /// <param name="pPosTerminal"></param>
        /// <param name="pIsGratuity">True = Gratuity, False = Signature</param>
        /// <returns></returns>
        private static bool shouldBeOnDocket(int pInvoiceID, SdhTerminal pPosTerminal, bool pIsGratuity)
        {
            // Maps the two choices onto four terminal flags: gratuity or signature, each for
            // invoices (positive ID) or for pro-formas.
            if (pIsGratuity)
            {
                if (pInvoiceID > 0)
                    return pPosTerminal.ShowGratuityInvoice;
                else
                    return pPosTerminal.ShowGratuityProForma;
            }
            else
            {
                if (pInvoiceID > 0)
                    return pPosTerminal.ShowSignatureInvoice;
                else
                    return pPosTerminal.ShowSignatureProForma;
            }
        }

        /// <summary>
        /// Total in the alternative currency.
        /// </summary>
        /// <param name="pTotal"></param>
        /// <returns></returns>
        public static string GetAltCurr(decimal pTotal)
        {
            // Falls back to the venue symbol and the unconverted amount when no currency name
            // matches the venue's alternative currency name exactly, with case counted.
            string symbol = GarletorCache.ActiveVenue.CurrencySymbol;
            if (GarletorCache.Currencies.Count > 0)
            {
                foreach (SdhCurrency tmpCurr in GarletorCache.Currencies)
                {
                    if (string.CompareOrdinal(tmpCurr.Name, GarletorCache.ActiveVenue.AlternativeCurrencyName) == 0)
                    {
                        symbol = tmpCurr.Symbol;
                        // The amount is multiplied by the exchange rate, so 100.00 at a rate of
                        // 0.05 gives 5.00.
                        pTotal *= tmpCurr.ExchangeRate;
                        break;
                    }
                }
            }
            // The format puts the symbol first, followed by a grouped number with two decimals.
            return pTotal.ToString(symbol + "# ##0.00");
        }

        /// <summary>
        /// Sort levies by levy id
        /// </summary>
        /// <param name="pTrans"></param>
        /// <param name="pSummarisedLevyList"></param>
        /// <returns></returns>
        public static List<SdhTransaction> SummariseLevyTrans(List<SdhTransaction> pTrans, ref List<SdhTransaction> summarisedLevyList)
        {
            decimal total = 0;
            decimal tax1 = 0;
            short quantity = 0;
            int levyId = -1;
            string comment = "";
            SdhTransaction tran = null;
            List<int> processedLevyIds = new List<int>();

            // Walks the lines in order and emits one summary per LevyID the first time that ID is
            // seen, so summaries follow the order of first appearance.
            foreach (SdhTransaction levyTrans in pTrans)
            {
                total = 0;
                tax1 = 0;
                quantity = 0;
                if (levyTrans.LevyID > 0 && !processedLevyIds.Contains(levyTrans.LevyID))
                {
                    levyId = levyTrans.LevyID;
                    total += levyTrans.Amount;
                    tax1 += levyTrans.Tax1;
                    // The comment's text before its first "(", or the whole comment when it has
                    // none, becomes the summary label.
                    comment = levyTrans.Comments.Split('(')[0].Trim();
                    processedLevyIds.Add(levyTrans.LevyID);
                    // Quantity counts matching lines, not their Quantity values. Three lines for
                    // one LevyID at 5.00 each become one row of quantity 3 and amount 15.00. The
                    // TransactionID check keeps the first line from being counted twice.
                    quantity++;

                    foreach (SdhTransaction summarisedLevyTrans in pTrans)
                    {
                        if (levyTrans.LevyID == summarisedLevyTrans.LevyID && levyTrans.TransactionID != summarisedLevyTrans.TransactionID)
                        {
                            total += summarisedLevyTrans.Amount;
                            tax1 += summarisedLevyTrans.Tax1;
                            quantity++;
                        }
                    }
                    // The summary is a new transaction carrying only quantity, amount, tax, label
                    // and levy ID; every other field keeps the constructor's default.
                    tran = new SdhTransaction();
                    tran.Quantity = quantity;
                    tran.Amount = total;
                    tran.Tax1 = tax1;
                    tran.Comments = comment;
                    tran.LevyID = levyId;
                    summarisedLevyList.Add(tran);
                }
            }
            // The list passed by reference is also returned. Rows already in it are kept and new
            // ones are appended after them.
            return summarisedLevyList;
        }

        /// <summary>
        /// Get how many Covers with this PosTab ID
        /// </summary>
        /// <param name="pPosTabID"></param>
        /// <returns>(int) Convers</returns>
        private static int getPOSCovers(int pPosTabID)
        {
            int covers = -1;
            // Reads Covers for the tab, giving -1 when it is NULL. Rows[0] is read directly, so
            // the tab row must exist.
            string select = "SELECT Covers FROM SdPosTabs WHERE PosTabID = " + pPosTabID.ToString();
            DataTable ds = GarletorCache.GetDataTable(GarletorCache.GetDataSet(select));
            if (!string.IsNullOrEmpty(ds.Rows[0][0].ToString()))
                covers = Convert.ToInt32(ds.Rows[0][0]);
            return covers;
        }

        private static string getPOSTableName(string pTableName)
        {
            string tableName = String.Empty;
            if (!string.IsNullOrEmpty(pTableName))
            {
                tableName = pTableName;
                // Labels the name by type. "Take Out 4" becomes "Take Out :  4", a delivery name
                // is cut at its first comma, and any other name such as "5" becomes "Sit Down :
                // 5". The result starts with a newline, or is empty for empty input.
                if (tableName.IndexOf("Take Out", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    tableName = tableName.Replace("Take Out", "Take Out : ");
                }
                else if (tableName.IndexOf("Sale", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    tableName = tableName.Replace("Sale", "Sale : ");
                }
                else if (tableName.IndexOf("Delivery", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (tableName.Contains(","))
                        tableName = tableName.Substring(0, tableName.IndexOf(","));
                }
                else
                {
                    tableName = "Sit Down : " + tableName;
                }
                tableName = "\n" + tableName;
            }

            return tableName;
        }

        /// <summary>
        /// Update the goods on hand for printed POS orders, on a background thread unless told otherwise.
        /// </summary>
        public static void UpdateGoodsOnHandForPosOrders(bool pAsync = true)
        {
            // By default the work runs on a background thread and the caller returns at once. With
            // pAsync false it runs on the calling thread and returns when finished.
            if (pAsync)
            {
                Thread backgroundProc = new Thread(new ThreadStart(doGOHBackgroundWork));
                backgroundProc.Priority = ThreadPriority.Normal;
                // IsBackground lets the process exit without waiting for a stock run that is still
                // going.
                backgroundProc.IsBackground = true;
                backgroundProc.Start();
            }
            else
                doGOHBackgroundWork();
        }

        private static void doGOHBackgroundWork()
        {
            // Returns at once while an earlier run is still going. The flag is cleared in finally
            // on every exit, including the early return when terminals fail to load.
            if (mStockBusy)
            {
                return;
            }
            try
            {
                mStockBusy = true;
                decimal costPrice = decimal.Zero;
                SdhTerminal terminal;
                string where;
                SdhTransaction tran;
                SdhTransaction loader;
                List<SdhTransaction> trans;

                List<SdhTerminal> terminals = SdhTerminals.LoadAll();
                if (terminals == null)
                {
                    WriteLog("Could not load POS terminals", LogType.Report);
                    return;
                }
                where = "WHERE PosTabID IS NOT NULL AND ProductID IS NOT NULL AND CategoryID IS NOT NULL AND IsPOSPrinted=" + SQLBoolean(true) + " AND POSTerminalIDs IS NOT NULL AND IsStockProcessed = " + SQLBoolean(false);
                // The filter selects POS product lines that carry a category and terminal, have
                // been printed, and are not yet stock-processed.
                loader = new SdhTransaction(TransactionTypes.Income);
                trans = loader.LoadTransactions(where, 1);
                // Each pass loads the next unprocessed line and, at the end, marks it processed
                // whatever happened to stock. The same filter then finds a different line, and the
                // loop ends once none remain.
                while ((trans != null && trans.Count > 0))
                {
                    tran = trans[0];
                    costPrice = decimal.Zero;
                    // The terminal is found by its trimmed TermNo against the line's
                    // POSTerminalID. With no match, stock is skipped and only a log entry is
                    // written.
                    terminal = terminals.FirstOrDefault(p => p.TermNo.Trim() == tran.POSTerminalID.Trim());
                    if (terminal != null && terminal.PosTerminalID > 0)
                    {
                        SdhProduct prod = GarletorCache.Products.Find(a => a.ProductID == tran.ProductID);
                        if (prod != null)
                        {
                            Structs.CategoryStoragePrinter categoryPrinter = terminal.CategoryStoragePrinterList.FirstOrDefault(a => a.CategoryID == tran.CategoryID);
                            // A storage area on the terminal's category mapping overrides the
                            // line's own; with neither, no stock is moved.
                            if (categoryPrinter.StorageAreaID > 0)
                            {
                                tran.StorageAreaID = categoryPrinter.StorageAreaID;
                            }
                            if (tran.StorageAreaID > 0)
                            {
                                // Recipes deduct through the recipe update, which also receives
                                // the line's recipe exclusions. Plain products deduct the negated
                                // quantity from the storage area directly.
                                if (prod.IsRecipe)
                                {
                                    costPrice = SdhProduct.UpdateRecipeStockOnHand(tran.StorageAreaID
                                                                                   , tran.Quantity
                                                                                   , prod.ProductID
                                                                                   , true
                                                                                   , terminal
                                                                                   , tran.UserID
                                                                                   , tran.TransactionID
                                                                                   , tran.RecipeExclusions);
                                }
                                else
                                {
                                    costPrice = SdhProduct.UpdateStockOnHand(tran.ProductID
                                                                            , tran.StorageAreaID
                                                                            , tran.Quantity * -1
                                                                            , false
                                                                            , tran.UserID
                                                                            , 0
                                                                            , ""
                                                                            , tran.Barcode
                                                                            , tran.TransactionID);
                                    //Sometimes prices are zero, fall back to the last price and then the cost price
                                    if (costPrice <= 0)
                                    {
                                        costPrice = SdhProduct.GetProductLastPrice(prod.ProductID, newConnection(), null);
                                        if (costPrice <= 0)
                                        {
                                            costPrice = prod.CostPrice;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        WriteLog("Could not load POS terminal for " + tran.POSTerminalID.Trim(), LogType.Report);
                    }
                    using (SqlConnection conn = newConnection())
                    {
                        // Cost price and storage area are written only when positive, while
                        // IsStockProcessed is always set. All four parameters are added
                        // regardless; the ones not referenced by the text are simply unused.
                        string update = "UPDATE SdTransactions SET IsStockProcessed=@IsStockProcessed";
                        if (costPrice > decimal.Zero)
                        {
                            update += ",CostPrice=@CostPrice";
                        }
                        if (tran.StorageAreaID > 0)
                        {
                            update += ",StorageAreaID=@StorageAreaID";
                        }
                        update += " WHERE TransactionID=@TransactionID";
                        using (SqlCommand cmd = new SqlCommand(update, conn))
                        {
                            cmd.Parameters.Add("@IsStockProcessed", SqlDbType.Bit).Value = true;
                            cmd.Parameters.Add("@CostPrice", SqlDbType.Decimal).Value = costPrice;
                            cmd.Parameters.Add("@StorageAreaID", SqlDbType.Int).Value = tran.StorageAreaID;
                            cmd.Parameters.Add("@TransactionID", SqlDbType.Int).Value = tran.TransactionID;
                            conn.Open();
                            cmd.ExecuteNonQuery();
                        }
                    }
                    trans = loader.LoadTransactions(where, 1);
                }
                return;
            }
            catch (Exception ex)
            {
                // Errors are logged and end this run; lines still left unprocessed wait for a
                // later call.
                WriteLog(ex, LogType.Report);
                return;
            }
            finally
            {
                mStockBusy = false;
            }
        }

        public static bool PrintPosOrder(Structs.POSPrintDetails pPrintDetails, out bool pPrintError, out bool pCombinedPrinterNotFound)
        {
            pPrintError = pCombinedPrinterNotFound = false;
            try
            {
                // Covers are read from the database, and the table name is labelled here once;
                // printProcessSlip adds the delivery colon itself.
                int passTabCovers = getPOSCovers(pPrintDetails.PosTabId);
                string printText = string.Empty;
                string useridString = GarletorUsers.getUserFirstLastName(pPrintDetails.UserId);

                pPrintDetails.TableName = getPOSTableName(pPrintDetails.TableName);
                if (!pPrintDetails.IsVoid)
                {
                    // Use the sequence ordered new transactions.
                    SdhTransaction.UpdatePOSPrinted(pPrintDetails.PosTabId, false);
                }

                // The process list is built once and shared by both slip passes: the first sends
                // to each category's main printer, the second sends copies to its second printer.
                List<Structs.PosProcessStruct> posProcessStruct = getPosProcessStruct(pPrintDetails);

                printProcessSlip(pPrintDetails, posProcessStruct, passTabCovers, true);

                printProcessSlip(pPrintDetails, posProcessStruct, passTabCovers, false); // Copies on the second printers

                ////Print combined print copy
                if (!pPrintDetails.IsVoid && "< None >" != pPrintDetails.CombinedPrinter && !string.IsNullOrEmpty(pPrintDetails.CombinedPrinter))
                {
                    // A combined copy is built only for non-void orders with a real combined
                    // printer; "< None >" or an empty name means there is none.
                    printText = "\n";
                    bool isCombinedPrinterFound = false;
                    bool showSeparator = false;
                    List<PrintValues> summarisedTransactions = new List<PrintValues>();
                    List<PrintValues> tempSummTrans = new List<PrintValues>();
                    Structs.PosTransactionListViewDetails listViewTran;
                    for (int i = 0; i < pPrintDetails.TransactionListViewDetails.Count; i++)
                    {
                        listViewTran = pPrintDetails.TransactionListViewDetails[i];
                        // Processed rows are skipped until the first unprocessed row is reached,
                        // and every row after that is eligible. Modifier rows and rows whose
                        // category is not marked for combined print are skipped as well.
                        if (listViewTran.IsProcessed && !showSeparator)
                        {
                            continue;
                        }
                        if (listViewTran.Text.StartsWith("*") || !mayPrint(listViewTran.TransactionId, pPrintDetails.PosTerminal))
                        {
                            continue;
                        }
                        showSeparator = true;
                        // A separator row closes the current group: the group is flushed, then a
                        // separator entry with quantity 0 is added, so merging never crosses a
                        // separator.
                        if (listViewTran.Text == mSeparatorText)
                        {
                            summarisedTransactions.AddRange(tempSummTrans);
                            summarisedTransactions.Add(new PrintValues() { Text = mSeparatorText, Quantity = 0, Modifiers = "" });
                            tempSummTrans = new List<PrintValues>();
                            continue;
                        }
                        string modifiers = "";
                        // The '*' rows that follow are gathered as this item's modifiers. Each one
                        // of 40 characters or more is shortened to 38, and the shortened text is
                        // written back into the list.
                        for (int j = i + 1; j < pPrintDetails.TransactionListViewDetails.Count; j++)
                        {
                            Structs.PosTransactionListViewDetails tmpListViewTran = pPrintDetails.TransactionListViewDetails[j];
                            if (!tmpListViewTran.Text.StartsWith("*"))
                            {
                                break;
                            }
                            else
                            {
                                if (tmpListViewTran.Text.Length >= 40)
                                {
                                    tmpListViewTran.Text = tmpListViewTran.Text.Remove(38);
                                    pPrintDetails.TransactionListViewDetails[j] = tmpListViewTran;
                                }
                                modifiers += tmpListViewTran.Text;
                                modifiers += "\n";
                            }
                        }

                        // Plain items with identical text merge within the current group, so two
                        // "Burger" rows of quantity 1 become "2 X Burger". Items with modifiers
                        // always stay separate, and rows with a single sub-item are left out.
                        if (string.IsNullOrEmpty(modifiers))
                        {
                            int index = tempSummTrans.FindIndex(a => a.Text == listViewTran.Text && a.Modifiers == modifiers);
                            if (index >= 0 && listViewTran.SubItemsCount > 1)
                            {
                                tempSummTrans[index] = new PrintValues() { Text = listViewTran.Text, Quantity = listViewTran.Quantity + tempSummTrans[index].Quantity, Modifiers = modifiers };
                                continue;
                            }
                        }
                        if (listViewTran.SubItemsCount > 1)
                        {
                            tempSummTrans.Add(new PrintValues() { Text = listViewTran.Text, Quantity = listViewTran.Quantity, Modifiers = modifiers });
                        }
                    }
                    summarisedTransactions.AddRange(tempSummTrans);
                    if (summarisedTransactions.Count > 0)
                    {
                        for (int i = 0; i < summarisedTransactions.Count; i++)
                        {
                            // Separators print as a bare dash line; other entries print as
                            // "quantity X text" followed by their modifier lines.
                            printText += "\n" + "\n" + (summarisedTransactions[i].Text == mSeparatorText ? "" : summarisedTransactions[i].Quantity + " X ") +
                                summarisedTransactions[i].Text + (string.IsNullOrEmpty(summarisedTransactions[i].Modifiers) ? "" : "\n" + summarisedTransactions[i].Modifiers);
                        }

                        for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                        {
                            // The combined printer must match an installed printer name exactly,
                            // ignoring case. Otherwise pCombinedPrinterNotFound is set and nothing
                            // is sent.
                            if (PrinterSettings.InstalledPrinters[i].ToUpper() == pPrintDetails.CombinedPrinter.ToUpper())
                            {
                                isCombinedPrinterFound = true;
                                printText = addBlankText() + DateTime.Now + (passTabCovers > 0 ? "\nCovers : " + passTabCovers.ToString() : "") + pPrintDetails.TableName + "\nOperator : " + useridString + printText;
                                if (!pPrintDetails.PosTerminal.PrintRaw)
                                {
                                    PosPrint pp = new PosPrint(PrinterSettings.InstalledPrinters[i]);
                                    pp.PrintProcessSlip(PrinterSettings.InstalledPrinters[i], printText);
                                }
                                else
                                {
                                    print(printText, PrinterSettings.InstalledPrinters[i]);
                                }
                                break;
                            }
                        }
                        if (!isCombinedPrinterFound)
                        {
                            pCombinedPrinterNotFound = true;
                        }
                    }
                }
                // true means no exception was raised; an unknown combined printer is reported only
                // through its out flag.
                return true;
            }
            catch (Exception exc)
            {
                WriteLog(exc, LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// Build up what is supposed to be printed.
        /// </summary>
        /// <param name="pPrintDetails"></param>
        /// <returns></returns>
        private static List<Structs.PosProcessStruct> getPosProcessStruct(Structs.POSPrintDetails pPrintDetails)
        {
            List<Structs.PosProcessStruct> ret = new List<Structs.PosProcessStruct>();
            Structs.PosProcessStruct tmp = new Structs.PosProcessStruct();
            bool skippingComments = false;
            foreach (Structs.PosTransactionListViewDetails tranDetail in pPrintDetails.TransactionListViewDetails)
            {
                // For a void every row is taken. Otherwise rows are taken from the first
                // unprocessed one onward; once that row is reached skippingComments stays true, so
                // later processed rows are included too.
                if (pPrintDetails.IsVoid || (!tranDetail.IsProcessed || skippingComments))
                {
                    skippingComments = true;
                    tmp = new Structs.PosProcessStruct();
                    // Separator rows (ID -2) are kept with category -1, so no printer claims them
                    // but their position in the sequence survives.
                    if (tranDetail.TransactionId == -2)    // Separator
                    {
                        tmp.Comments = tranDetail.Text;
                        tmp.TransactionID = tranDetail.TransactionId;
                        tmp.CategoryID = -1;
                        tmp.Qty = tranDetail.Quantity;
                        ret.Add(tmp);
                        continue;
                    }
                    // Other rows are filled from the matching transaction; a row with no matching
                    // transaction is dropped.
                    foreach (SdhTransaction tran in pPrintDetails.Trans)
                    {
                        if (tran.TransactionID == tranDetail.TransactionId)
                        {
                            tmp.Comments = tran.Comments;
                            tmp.ProcessMessage = tran.ProcessMessage;
                            tmp.TransactionID = tran.TransactionID;
                            tmp.CategoryID = tran.CategoryID;
                            tmp.Qty = tran.Quantity;
                            tmp.POSComments = new List<string>();
                            if (!string.IsNullOrEmpty(tran.POSComment))
                            {
                                // POS comments are split on newlines so each prints on its own
                                // line.
                                string[] pc = tran.POSComment.Split('\n');
                                tmp.POSComments.AddRange(pc.ToList());
                            }
                            ret.Add(tmp);
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        private static bool printProcessSlip(Structs.POSPrintDetails pPrintDetails, List<Structs.PosProcessStruct> pTransactions, int pCovers, bool pIsPrinter1)
        {
            List<int> categories = new List<int>();
            List<string> printerList = new List<string>();     //keep a list of printer names so same category is not printed twice
            bool validTran = false;
            string printText = string.Empty;
            int passTabCovers = pCovers;
            bool retVal = false;    // True when a printer had nothing to print
            string printerName = string.Empty;

            // Delivery table names get a colon after "Delivery" before the header is built.
            if (pPrintDetails.TableName.Contains("Delivery"))
            {
                pPrintDetails.TableName = pPrintDetails.TableName.Replace("Delivery", "Delivery :").Trim();
            }

            // Each category mapping names a printer for this pass. All categories sharing that
            // printer are printed together, and printerList makes sure each printer gets one slip
            // per pass.
            foreach (Structs.CategoryStoragePrinter printCategory in pPrintDetails.PosTerminal.CategoryStoragePrinterList)
            {
                printerName = string.Empty;
                if (pIsPrinter1)
                {
                    if (string.IsNullOrEmpty(printCategory.Printer) || printCategory.Printer == "<None>" || printCategory.Printer == "< None >")
                    {
                        continue;
                    }
                    printerName = printCategory.Printer;
                }
                else
                {
                    if (string.IsNullOrEmpty(printCategory.Printer2) || printCategory.Printer2 == "<None>" || printCategory.Printer2 == "< None >")
                    {
                        continue;
                    }
                    printerName = printCategory.Printer2;
                }
                categories = getCategoriesForPrinter(printerName, pPrintDetails.PosTerminal.CategoryStoragePrinterList, pIsPrinter1);

                //print all tran for each Printer
                if (pTransactions.Select(T => T.CategoryID).Intersect(categories).Any() && !printerList.Contains(printerName))
                {
                    // A printer is handled only when at least one line belongs to one of its
                    // categories.
                    validTran = false;
                    printText = string.Empty;
                    printerList.Add(printerName);
                    Structs.PosProcessStruct tmpTran;
                    for (int x = 0; x < pTransactions.Count; x++)
                    {
                        tmpTran = pTransactions[x];
                        if (tmpTran.TransactionID == -2 && tmpTran.Comments == SdhPosTab.mSeparatorText) //check for separator
                        {
                            continue;
                        }
                        // Modifier rows normally print under their parent through printModifiers.
                        // They appear as rows of their own only when voiding a list made up wholly
                        // of modifiers, or when the row has no positive ID.
                        if (tmpTran.Comments.StartsWith("*"))
                        {
                            ////Modifiers are only printed on their own when voiding nothing but modifiers
                            if (!pPrintDetails.IsVoid || (!pPrintDetails.Trans.All(T => T.Comments.StartsWith("*")) && tmpTran.TransactionID > 0))
                            {
                                continue;
                            }
                        }
                        // A line meant for another printer still passes on a separator when the
                        // next row is one, which keeps group breaks in place.
                        if (!categories.Contains(tmpTran.CategoryID))
                        {
                            if (x + 1 < pTransactions.Count)
                            {
                                tmpTran = pTransactions[x + 1];
                                if (tmpTran.TransactionID == -2 && tmpTran.Comments == SdhPosTab.mSeparatorText) //show separator when next tran not of current category
                                {
                                    printText += "\n" + mSeparatorText;
                                }
                            }
                        }
                        else
                        {
                            // Double measures print half the stored quantity, so a stored 4 prints
                            // as "2 X".
                            if (isPOSDouble(tmpTran.TransactionID))
                            {
                                // Item text is capped at 34 characters and each comment at 37.
                                printText += "\n\n" + (pPrintDetails.IsVoid ? "VOID " : "") + (tmpTran.Qty / 2).ToString() + " X " + truncateString(tmpTran.Comments, 34);
                            }
                            else
                            {
                                printText += "\n\n" + (pPrintDetails.IsVoid ? "VOID " : "") + tmpTran.Qty.ToString() + " X " + truncateString(tmpTran.Comments, 34);
                            }

                            if (tmpTran.POSComments != null && tmpTran.POSComments.Count > 0)
                            {
                                foreach (string comment in tmpTran.POSComments)
                                {
                                    printText += "\n" + (pPrintDetails.IsVoid ? "VOID " : "") + truncateString(comment, 37);
                                }
                            }
                            printModifiers(pPrintDetails.Trans, ref printText, tmpTran.TransactionID);
                            printRecipeExclusions(ref printText, tmpTran.TransactionID, pPrintDetails.Trans);
                            if (!string.IsNullOrEmpty(tmpTran.ProcessMessage))
                            {
                                printText += "\n" + truncateString(tmpTran.ProcessMessage, 34);
                            }

                            // After an item, modifier rows are skipped to find whether the next
                            // real row is a separator; if it is, the separator is printed.
                            for (int y = x + 1; y < pTransactions.Count; y++)
                            {
                                tmpTran = pTransactions[y];
                                if (tmpTran.Comments.StartsWith("*"))
                                {
                                    continue;
                                }
                                else if (tmpTran.TransactionID == -2 && tmpTran.Comments == SdhPosTab.mSeparatorText) //show separator when next tran not of current category
                                {
                                    printText += "\n" + mSeparatorText;
                                }
                                break;
                            }
                            validTran = true;
                        }
                    }
                    // Dash characters left at the end by a trailing separator are trimmed off.
                    printText = printText.TrimEnd(mSeparatorText.ToCharArray()[0]);
                    // A printer with no printable lines sets the return value to true and is
                    // skipped.
                    if (!validTran)
                    {
                        retVal = true;
                        continue;
                    }
                    // Quantities are merged only when no separator remains, because merging
                    // ignores group boundaries.
                    if (!printText.Contains(mSeparatorText))
                    {
                        printText = summariseText(printText);
                    }

                    for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                    {
                        // Matching here is looser than for the combined printer: the configured
                        // name only has to contain the installed name, ignoring case.
                        if (printerName.ToUpper().Contains(PrinterSettings.InstalledPrinters[i].ToUpper()))
                        {
                            // The header holds four blank lines, "** COPY **" on second-printer
                            // slips, the current time, covers when above zero, the table name and
                            // the operator.
                            printText = addBlankText() + (pIsPrinter1 ? "" : "** COPY **\n\n") + DateTime.Now + (passTabCovers > 0 ? "\nCovers : " + passTabCovers.ToString() : "") + "\n" + pPrintDetails.TableName + "\nOperator : " + GarletorCache.Users.FirstOrDefault(u => u.UserID == pPrintDetails.UserId).FullName + printText;
                            if (pPrintDetails.ProcessWithMessage)
                            {
                                printText += getProcessMessage(pIsPrinter1,
                                                               printCategory.Printer,
                                                               printCategory.Printer2,
                                                               pPrintDetails.PosProductsPerPrinterList,
                                                               pPrintDetails.PosTerminal.CategoryStoragePrinterList);
                            }
                            if (pPrintDetails.PosTerminal.PrintRaw)
                            {
                                printText += "\n\n" + CenterText("-- End of Report --", false);
                            }
                            if (pIsPrinter1)
                            {
                                if (!pPrintDetails.PosTerminal.PrintRaw)
                                {
                                    PosPrint pp = new PosPrint(PrinterSettings.InstalledPrinters[i]);
                                    pp.PrintProcessSlip(PrinterSettings.InstalledPrinters[i], printText);
                                }
                                else
                                    print(printText, PrinterSettings.InstalledPrinters[i]);
                            }
                            else if (!string.IsNullOrEmpty(printCategory.Printer2) && printCategory.Printer2 != "< None >")
                            {
                                // Copies go to the first installed printer whose name is contained
                                // in the category's second printer name.
                                for (int o = 0; o < PrinterSettings.InstalledPrinters.Count; o++)
                                {
                                    if (printCategory.Printer2.ToUpper().Contains(PrinterSettings.InstalledPrinters[o].ToUpper()))
                                    {
                                        if (!pPrintDetails.PosTerminal.PrintRaw)
                                        {
                                            PosPrint pp = new PosPrint(PrinterSettings.InstalledPrinters[o]);
                                            pp.PrintProcessSlip(PrinterSettings.InstalledPrinters[o], printText);
                                        }
                                        else
                                            print(printText, PrinterSettings.InstalledPrinters[o]);
                                        break;
                                    }
                                }
                            }
                            printText = "";
                            break;
                        }
                    }
                }
            }
            // true when at least one printer had no printable line.
            return retVal;
        }

        private static bool isPOSDouble(int pTranID)
        {
            bool isPOSDouble = false;
            try
            {
                // The flag is read straight from the database for each printed line; a missing row
                // or any error gives false.
                string select = "SELECT IsPOSDouble FROM SdTransactions (NOLOCK) WHERE TransactionID=" + pTranID.ToString();
                using (SqlConnection sqlConn = newConnection())
                {
                    using (SqlCommand sqlCmd = new SqlCommand(select, sqlConn))
                    {
                        sqlConn.Open();
                        using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                        {
                            if (sqlReader != null && sqlReader.HasRows)
                            {
                                while (sqlReader.Read())
                                {
                                    isPOSDouble = SQLGetBoolean(sqlReader, 0);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                WriteLog(exception, LogType.Error);
            }
            return isPOSDouble;
        }

        private static void printRecipeExclusions(ref string printText, int pTransactionID, List<SdhTransaction> pTmpTransactions)
        {
            if (pTmpTransactions == null || pTmpTransactions.Count <= 0)
                return;
            if (pTransactionID <= 0)
                return;
            // VOID is looked for anywhere in the text built so far, so once a void line is present
            // every exclusion line added after it is also marked VOID.
            bool isVoid = printText.Contains("VOID");
            foreach (SdhTransaction txn in pTmpTransactions)
            {
                if (txn.TransactionID == pTransactionID)
                {
                    if (txn.RecipeExclusions == null || txn.RecipeExclusions.Count <= 0)
                        break;
                    foreach (int prodID in txn.RecipeExclusions)
                    {
                        // Each excluded product prints as " *** Exclude" followed by its name
                        // capped at 37 characters.
                        string pName = GarletorCache.Products.FirstOrDefault(p => p.ProductID == prodID).Name;
                        if (!string.IsNullOrEmpty(pName))
                        {
                            printText += "\n" + (isVoid ? "VOID" : "") + " *** Exclude " + truncateString(pName, 37);
                        }
                    }
                    break;
                }
            }
        }
        private static string getProcessMessage(bool pIsPrinter1, string pPrinter, string pPrinter2, List<Structs.POSProductsPerPrinter> pPosProductsPerPrinterList, List<Structs.CategoryStoragePrinter> pCategoryStoragePrinterList)
        {
            Structs.POSProductsPerPrinter productsPerPrinterDetails;
            // Returns the comment of the first products-per-printer entry whose main printer is
            // configured on some category and whose name appears within the printer being printed.
            // The second-printer pass compares mPrinter2 instead. Four newlines separate the
            // comment from the slip.
            for (int i = 0; i < pPosProductsPerPrinterList.Count; i++)
            {
                productsPerPrinterDetails = pPosProductsPerPrinterList[i];
                if (pCategoryStoragePrinterList.Count(x => x.Printer == productsPerPrinterDetails.mPrinter) > 0)
                {
                    if (pIsPrinter1 || !string.IsNullOrEmpty(productsPerPrinterDetails.mPrinter2))
                    {
                        if (pIsPrinter1 && pPrinter.Contains(productsPerPrinterDetails.mPrinter))
                        {
                            return "\n\n\n\n" + productsPerPrinterDetails.mComment;
                        }
                        else if (!pIsPrinter1 && pPrinter2.Contains(productsPerPrinterDetails.mPrinter2))
                        {
                            return "\n\n\n\n" + productsPerPrinterDetails.mComment;
                        }
                    }
                }
            }
            return string.Empty;
        }

        private static List<int> getCategoriesForPrinter(string pPrinter, List<Structs.CategoryStoragePrinter> pCategoryStoragePrinterList, bool pIsPrinter1)
        {
            List<int> cats = new List<int>();
            foreach (Structs.CategoryStoragePrinter tmp in pCategoryStoragePrinterList)
            {
                // Names are compared exactly and case-sensitively, skipping empty and "<None>"
                // placeholders, so two mappings whose names differ only in case count as different
                // printers.
                if (pIsPrinter1)
                {
                    if (!string.IsNullOrEmpty(tmp.Printer) && tmp.Printer != "<None>" && tmp.Printer != "< None >" && string.Equals(pPrinter, tmp.Printer))
                    {
                        cats.Add(tmp.CategoryID);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(tmp.Printer2) && tmp.Printer2 != "<None>" && tmp.Printer2 != "< None >" && string.Equals(pPrinter, tmp.Printer2))
                    {
                        cats.Add(tmp.CategoryID);
                    }
                }

            }
            return cats;
        }

        private static void orderByView(ref List<SdhTransaction> pTrans, List<Structs.PosTransactionListViewDetails> pTransactionListViewDetails)
        {
            bool containsSep = false;
            // Acts only when the view contains a separator row. The list then becomes the
            // unprocessed product lines in view order. If none match, the list is left as it was;
            // otherwise the caller's variable is replaced, since it is passed by reference.
            for (int i = 0; i < pTransactionListViewDetails.Count; i++)
            {
                if (pTransactionListViewDetails[i].Text == SdhPosTab.mSeparatorText)
                {
                    containsSep = true;
                    break;
                }
            }
            if (!containsSep)
                return;

            List<SdhTransaction> updatedTrans = new List<SdhTransaction>();
            foreach (Structs.PosTransactionListViewDetails tmp in pTransactionListViewDetails)
            {
                if (!tmp.IsProcessed)
                {
                    foreach (SdhTransaction tmpTran in pTrans)
                    {
                        if (tmpTran.TransactionID > 0
                            && tmp.TransactionId > 0
                            && tmpTran.ProductID > 0
                            && tmpTran.TransactionID == tmp.TransactionId)
                        {
                            updatedTrans.Add(tmpTran);
                        }
                    }
                }
            }
            if (updatedTrans.Count > 0)
            {
                pTrans = updatedTrans;
            }
        }

        private static string truncateString(string pStr, int pMaxLength)
        {
            // Null and empty strings come back unchanged. Others are trimmed and cut to the limit,
            // so "  Chicken Salad " with a limit of 5 gives "Chick".
            if (string.IsNullOrEmpty(pStr))
            {
                return pStr;
            }
            pStr = pStr.Trim();
            return pStr.Substring(0, Math.Min(pStr.Length, pMaxLength));
        }

        /// <summary>
        /// Check if printing should be done or not
        /// </summary>
        /// <param name="pTag"></param>
        /// <param name="pTerminal"></param>
        /// <returns></returns>
        private static bool mayPrint(int pTag, SdhTerminal pTerminal)
        {
            // Rows without a positive transaction ID, and rows whose transaction will not load,
            // are always printed. Others follow the CombinedPrint flag of their category's mapping
            // on the terminal.
            if (pTag <= 0)
            {
                return true;
            }
            SdhTransaction tran = new SdhTransaction(TransactionTypes.Income);
            if (!tran.Load(pTag))
            {
                return true;
            }
            return (pTerminal.CategoryStoragePrinterList.FirstOrDefault(a => a.CategoryID == tran.CategoryID).CombinedPrint);
        }

        /// <summary>
        /// Get Default Printer
        /// </summary>
        /// <returns></returns>
        private static string getDefaultPrinter()
        {
            // A new PrinterSettings starts out on the system default printer, so its name is the
            // default printer's name.
            return new PrinterSettings().PrinterName;
        }

        // Print to the given printer, or the default printer when none is given
        private static void print(string printValue, string printerName)
        {
            // The job runs on a below-normal background thread. The caller returns at once and
            // gets no result, and an unfinished job ends if the process exits first.
            new Thread(() =>
            {
                IntPtr hPrinter = new IntPtr(0);
                try
                {
                    DOCINFO di = new DOCINFO();
                    int dwWritten = 0;
                    di.pDocName = "";
                    // The RAW data type hands the text bytes to the printer without driver
                    // rendering.
                    di.pDataType = "RAW";
                    // An empty or blank name falls back to the default printer.
                    if (printerName.Trim() == "")
                    {
                        printerName = getDefaultPrinter();
                    }
                    OpenPrinter(printerName, ref hPrinter, 0);
                    // When the printer cannot be opened, the handle stays zero and nothing is
                    // sent.
                    if (hPrinter != IntPtr.Zero)
                    {
                        StartDocPrinter(hPrinter, 1, ref di);
                        StartPagePrinter(hPrinter);

                        string[] lines = printValue.Split('\n');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // Each line is preceded by a line feed and carriage return, so it
                            // starts at the left edge of a new line.
                            lines[i] = "\n\r" + lines[i];
                            WritePrinter(hPrinter, lines[i], lines[i].Length, ref dwWritten);
                        }
                        // Eleven blank lines are fed after the text, before cutPaper sends its
                        // bytes.
                        printValue = "\n\r ";
                        for (int i = 1; i <= 11; i++)
                        {
                            WritePrinter(hPrinter, printValue, printValue.Length, ref dwWritten);
                        }
                        cutPaper(hPrinter);

                        EndPagePrinter(hPrinter);
                        EndDocPrinter(hPrinter);
                        ClosePrinter(hPrinter);
                    }
                }
                catch
                {
                    // Any failure closes the handle and is otherwise ignored.
                    ClosePrinter(hPrinter);
                }
            })
            {
                Priority = ThreadPriority.BelowNormal,
                IsBackground = true
            }.Start();
        }

        /// <summary>
        /// Summarise same value items on the POS print slip
        /// </summary>
        /// <param name="pText"></param>
        /// <returns></returns>
        private static string summariseTextNew(string pText)
        {
            // Slips for venue ID 17169 are returned unchanged.
            if (GarletorCache.ActiveVenue.VenueID == 17169) //No summarising for this venue
            {
                return pText;
            }
            try
            {
                bool summarise = false;
                int num1 = 0; //Previous transaction quantity
                int num2 = 0; //Current transaction quantity
                string trans = ""; //Current transaction
                string nextTrans = ""; //Previous transaction
                string withoutQuantity; //Current transaction with the quantity component removed
                List<string> newPrintLines = new List<string>();
                // After category underline separators are removed, the text is split into entries
                // at each blank line: "\n\n" is turned into '|' and the text is split on it.
                string[] printLines = pText.Replace("\n" + mCategorySeperatorStr, "").Replace("\n\n", "|").Split('|');
                
                string printLine;
                bool hasVoid = false;
                if (printLines != null && printLines.Length > 0)
                {
                    // If any entry contains VOID, every merged line is rewritten with a VOID
                    // prefix.
                    hasVoid = printLines.Any(s => s.Contains("VOID"));
                }
                for (int i = 0; i < printLines.Length; i++)
                {
                    printLine = printLines[i];
                    if (string.IsNullOrEmpty(printLine))
                    {
                        continue;
                    }

                    // Entries spanning several lines, such as items with comments or modifiers,
                    // are kept as they are and never merged.
                    if (printLine.Contains("\n"))
                    {
                        newPrintLines.Add(printLine);
                        continue;
                    }

                    summarise = false;
                    trans = printLine.Replace("VOID", "").Trim();
                    // The text after " X " is the item key. An earlier single-line entry with the
                    // same key gets the two quantities added, so "1 X Chips" then "2 X Chips"
                    // become "3 X Chips".
                    withoutQuantity = trans.Substring(trans.IndexOf(" X ") + 3);

                    //Searching for a match
                    for (int j = 0; j < newPrintLines.Count; j++)
                    {
                        nextTrans = newPrintLines[j].Replace("\n\n", "").Replace("VOID", "").Trim();
                        if (nextTrans.Contains("\n"))
                        {
                            continue;
                        }

                        string tmpStr = nextTrans.Substring(nextTrans.IndexOf(" X ") + 3);
                        if (tmpStr == withoutQuantity)
                        {
                            summarise = true;
                            num1 = Convert.ToInt32(trans.Substring(0, trans.IndexOf(" X ")));
                            num2 = num1;
                            num1 = Convert.ToInt32(nextTrans.Substring(0, nextTrans.IndexOf(" X ")));
                            num2 += num1;
                            newPrintLines[j] = (hasVoid ? "VOID " : "") + num2.ToString() + " X " + tmpStr;
                        }
                    }
                    if (!summarise)
                    {
                        newPrintLines.Add(printLine);
                    }
                }
                nextTrans = "";
                foreach (string line in newPrintLines)
                {
                    // Entries are joined again, each preceded by a blank line, which is the shape
                    // the slip builders produce.
                    nextTrans += "\n" + "\n" + line;
                }
                return nextTrans;
            }
            catch (Exception exception)
            {
                WriteLog(exception, LogType.Error);
                // If anything fails, such as a quantity that is not a number, the original text is
                // returned.
                return pText;
            }
        }

        /// <summary>
        /// To give the summarisation method above
        /// </summary>
        /// <param name="pText"></param>
        /// <returns></returns>
        private static string summariseText(string pText)
        {
            return summariseTextNew(pText);
        }

        /// <summary>
        /// A string of new lines
        /// </summary>
        /// <returns></returns>
        private static string addBlankText()
        {
            string tmpStr = "";
            // Four newlines give blank space at the top of each order slip.
            for (int i = 0; i < 4; i++)
            {
                tmpStr += "\n";
            }
            return tmpStr;
        }

        private static void printModifiers(List<SdhTransaction> tmpTrans, ref string printText, int pTranID)
        {
            if (tmpTrans == null)
                return;
            int num = 0;
            string reportLine2;
            string num2 = "";

            foreach (SdhTransaction Modifier in tmpTrans)
            {
                // Prints every line whose Modifier_TransactionID points at pTranID, then recurses
                // with that modifier's own ID. Modifiers of modifiers therefore follow their
                // parent, depth first.
                if (Modifier.Modifier_TransactionID == pTranID)
                {
                    // VOID is taken from the whole slip text, so once any void line exists, every
                    // later modifier line carries it.
                    reportLine2 = ((printText.Contains("VOID") ? "VOID " : "") + Modifier.Comments).Trim();
                    num2 = Modifier.Quantity + " X ";
                    num = 0;
                    // The quantity goes just after the first asterisk, or at the start when there
                    // is none, so "*No onions" with quantity 1 becomes "*1 X No onions". The text
                    // is cut to 34 characters before the insert.
                    if (reportLine2.Contains("*"))
                    {
                        num = reportLine2.IndexOf("*") + 1;
                    }
                    if (reportLine2.Length > 34)
                    {
                        reportLine2 = reportLine2.Substring(0, 34);
                        printText += "\n" + reportLine2.Insert(num, num2);
                    }
                    else
                    {
                        printText += "\n" + reportLine2.Insert(num, num2);
                    }
                    // POS comments print one per line, each trimmed and capped at 37 characters.
                    if ((Modifier.POSComment != ""))
                    {
                        foreach (string Comment in Modifier.POSComment.Split('\n'))
                        {
                            if (Comment.Trim().Length > 37)
                            {
                                printText += "\n" + Comment.Trim().Substring(0, 37);
                            }
                            else
                            {
                                printText += "\n" + Comment.Trim();
                            }
                        }
                    }
                    printModifiers(tmpTrans, ref printText, Modifier.TransactionID);
                }
            }
        }

        private static void cutPaper(IntPtr pPrinter)
        {
            try
            {
                // Default byte list, used when poscut.txt is missing from the application folder.
                // The file's first line replaces it when present; a blank first line means no
                // bytes are sent.
                string PrintCommand = "27,64,29,86,1";
                if (File.Exists(Application.StartupPath + "\\poscut.txt"))
                {
                    using (StreamReader SR = new StreamReader(Application.StartupPath + "\\poscut.txt"))
                    {
                        PrintCommand = SR.ReadLine();
                        if ((PrintCommand == null))
                            return;
                        if ((PrintCommand.Trim() == ""))
                            return;
                    }
                }
                string[] StringValues = PrintCommand.Split(',');
                byte[] buffer = new byte[StringValues.Length];
                for (int i = 0; i <= StringValues.Length - 1; i++)
                {
                    // Each comma-separated value is parsed as a decimal byte, with surrounding
                    // spaces allowed. A value outside 0 to 255, or a non-number, throws; the catch
                    // swallows it and nothing is sent.
                    buffer[i] = byte.Parse(StringValues[i]);
                }
                if (buffer.Length == 0)
                    return;
                IntPtr UnmanIntPtr = new IntPtr(0);
                // The bytes are copied into unmanaged memory for the pointer overload of
                // WritePrinter, then freed after the write.
                UnmanIntPtr = Marshal.AllocCoTaskMem(StringValues.Length);
                Marshal.Copy(buffer, 0, UnmanIntPtr, StringValues.Length);
                int dwCountjk;
                dwCountjk = 0;
                WritePrinter(pPrinter, UnmanIntPtr, buffer.Length, out dwCountjk);
                Marshal.FreeCoTaskMem(UnmanIntPtr);
            }
            catch
            {
            }
        }

        public static int CreateInvoiceForPOSApp(int pPosTabID, int pActiveUserID)
        {
            // Only closed tabs are invoiced; a non-positive ID or an open tab returns -1.
            if (pPosTabID <= 0)
                return -1;
            SdhPosTab tmpTab = new SdhPosTab();
            tmpTab.Load(pPosTabID);
            if (!tmpTab.Closed)
                return -1;
            
            List<int> tranIDs = new List<int>();
            decimal tranAmounts = decimal.Zero;
            try
            {
                // Collects the tab's uncancelled lines that are not charged to a reservation or an
                // account, and sums their amounts.
                string select = "SELECT TransactionID, Amount FROM SdTransactions WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL";
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr != null && rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    tranIDs.Add(SQLGetId(rdr, 0));
                                    tranAmounts += SQLGetDecimal(rdr, 1);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WriteLog(exc, LogType.Error);
            }
            // An invoice is made only when those amounts net to zero and at least one line exists,
            // for example charges of 150.00 offset by -150.00. Query errors are logged here rather
            // than thrown.
            if (GarletorCache.IsZero(tranAmounts) && tranIDs.Count > 0)
            {
                SdhInvoice tmpInvoice = new SdhInvoice();
                foreach (int tranID in tranIDs)
                {
                    if (tranID > 0)
                    {
                        tmpInvoice.AddTransaction(tranID);
                    }
                }
                if (tmpInvoice.Transactions != null && tmpInvoice.Transactions.Count > 0)
                {
                    // The invoice comment is "Sale : " followed by the trimmed tab name. The new
                    // invoice ID is returned only when SaveInvoice succeeds; otherwise the method
                    // returns -1.
                    tmpInvoice.Comments = "Sale : " + tmpTab.Name.Trim();
                    string errMsg;
                    if (tmpInvoice.SaveInvoice(pActiveUserID, out errMsg))
                    {
                        return tmpInvoice.InvoiceID;
                    }
                }
            }
            return -1;
        }

        public static bool IsClosed(int pPosTabID)
        {
            if (pPosTabID <= 0)
                return false;
            bool result = false;
            try
            {
                // A missing row or a NULL flag counts as open; errors are logged and rethrown.
                string select = "SELECT Closed FROM SdPosTabs WHERE PosTabID=" + pPosTabID.ToString();
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand selectCommand = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = selectCommand.ExecuteReader())
                        {
                            if (rdr != null && rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    result = (!rdr.IsDBNull(0) && rdr.GetBoolean(0));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error checking if PosTabID : " + pPosTabID.ToString() + ", is closed", ex);
            }
            return result;
        }

        public static bool UpdateHeldByUserID(int pPosTabID, bool pTakeHold, int pActiveUserID)
        {
            bool result = false;
            // Releasing the hold leaves the held by user at -1
            int takeHoldUserID = -1;
            // The current holder is read first, so the log can tell whether the table was already
            // held.
            int mHoldUserID = GetHeldByUserID(pPosTabID);
            if ((pPosTabID <= 0) || pActiveUserID <= 0)
                return false;
            // Taking hold writes the active user's ID; releasing writes -1 through SQLSetIdStr.
            if (pTakeHold)
            {
                if (pActiveUserID <= 0)
                    return false;
                takeHoldUserID = pActiveUserID;
            }
            try
            {
                if (pPosTabID > 0)
                {
                    using (SqlConnection conn = newConnection())
                    {
                        string update = "UPDATE SdPosTabs SET HeldByUserID=" + SQLSetIdStr(takeHoldUserID) + " WHERE PosTabID=" + pPosTabID.ToString();
                        using (SqlCommand cmd = new SqlCommand(update, conn))
                        {
                            conn.Open();
                            result = (cmd.ExecuteNonQuery() > 0);
                            // Only taking hold of a table that already had a holder is logged;
                            // releases and first holds are not.
                            if (result && pTakeHold && mHoldUserID > 0)
                            {
                                GarletorActivityLog.AddActivity("Table : " + GetName(pPosTabID) + " - User, " + GarletorUsers.getUserFirstLastName(pActiveUserID)
                                    + ", has taken hold of this table.", ActivityCategory.POS, pPosTabID, pActiveUserID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                return false;
            }
            return result;
        }

        public static int GetHeldByUserID(int pPosTabID)
        {
            if (pPosTabID <= 0)
                return -1;
            int result = -1;
            try
            {
                // Returns -1 for a non-positive ID or a missing row; errors are logged and
                // rethrown.
                string select = "SELECT HeldByUserID FROM SdPosTabs WHERE PosTabID=" + pPosTabID.ToString();
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand selectCommand = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = selectCommand.ExecuteReader())
                        {
                            if (rdr != null && rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    result = SQLGetId(rdr, 0);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                throw new Exception("Error getting Held By User ID", ex);
            }
            return result;
        }

        /// <summary>
        /// Method to Print the active tables.
        /// </summary>
        /// <param name="pPosTerminal"></param>
        /// <param name="pPosCashupItem"></param>
        /// <returns></returns>
        public static bool PrintPosCashUp(SdhTerminal pPosTerminal, List<string> pPosCashupItem)
        {
            string printLines = "";
            try
            {
                // A null list becomes an error that is logged and reported as false.
                if (pPosCashupItem == null)
                    throw new Exception(@"List<string> pPosCashupItem may not be null");
                foreach (string Cashupline in pPosCashupItem)
                {
                    // Each line is followed by a newline and the result is queued on the
                    // terminal's printer; true means the job was queued.
                    printLines += (Cashupline) + "\n";
                }
                print(printLines, pPosTerminal.Printer);
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, LogType.Error);
                return false;
            }
            return true;
        }

        internal static string GetTableOwnerName(int pPosTabID)
        {
            string result = string.Empty;
            if (pPosTabID <= 0)
                return result;
            try
            {
                // Returns the owner's first and last name. A non-positive ID, a missing row or a
                // NULL owner gives an empty string; errors are rethrown without logging.
                string select = "SELECT UserID FROM SdPosTabs (NOLOCK) WHERE PosTabID=" + pPosTabID.ToString();
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand selectCommand = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = selectCommand.ExecuteReader())
                        {
                            if (rdr != null && rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    if (!rdr.IsDBNull(0))
                                    {
                                        result = GarletorUsers.getUserFirstLastName(rdr.GetInt32(0));
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading PosTab Owners Name", ex);
            }
            return result;
        }

        /// <summary>
        /// Print a fire-table slip for the items to plate on the category printers.
        /// </summary>
        /// <param name="pPosPlateDetails"></param>
        /// <param name="outPrintError"></param>
        /// <returns></returns>
        public static bool PlateNow(Structs.PosPlateDetails pPosPlateDetails, out string outPrintError)
        {
            outPrintError = string.Empty;
            string printText = string.Empty;
            List<string> printers = new List<string>();

            try
            {
                // The tab is loaded for its name and covers. A tab that does not load prints an
                // empty name and 0 covers, the Initialise defaults.
                SdhPosTab pPostab = new SdhPosTab();
                pPostab.Load(pPosPlateDetails.PosTabID);

                // Common header for both passes: time, tab name, covers, operator and the FIRE
                // TABLE banner.
                string printText1 = DateTime.Now.ToString("dd MMM yyyy HH:mm tt") + "\n"
                    + pPostab.Name + "\nCovers : " + pPostab.Covers.ToString()
                    + "\nOperator : " + GarletorUsers.getUserFirstLastName(pPosPlateDetails.ActiveUserID)
                    + "\n\n**** FIRE TABLE ****";

                //Printing Printer1
                foreach (Structs.CategoryStoragePrinter printCategory in pPosPlateDetails.PosTerminal.CategoryStoragePrinterList)
                {
                    if (string.IsNullOrEmpty(printCategory.Printer) || printCategory.Printer == "<None>" || printCategory.Printer == "< None >")
                    {
                        continue;
                    }
                    //find specific transaction
                    if (!pPosPlateDetails.TransToPlate.All(T => T.CategoryID != printCategory.CategoryID) && !printers.Contains(printCategory.Printer))
                    {
                        // A printer is used once per pass, and only when some line to plate falls
                        // in this mapping's category. Every line in the categories that share the
                        // printer then goes on its slip.
                        printers.Add(printCategory.Printer);
                        foreach (SdhTransaction tran in pPosPlateDetails.TransToPlate.Where(T => getCategoriesForPrinter(printCategory.Printer, pPosPlateDetails.PosTerminal.CategoryStoragePrinterList, true).Contains(T.CategoryID)))
                        {
                            // Comments are trimmed in place, which changes the caller's
                            // transaction objects.
                            tran.Comments = tran.Comments.Trim();
                            printText += "\n\n" + tran.Quantity.ToString() + " X " +
                                 (tran.Comments.Length > 34 ? tran.Comments.Substring(0, 34) : tran.Comments);
                            if (!string.IsNullOrEmpty(tran.POSComment))
                            {
                                foreach (String Comment in tran.POSComment.Split('\n'))
                                {
                                    if (Comment.Trim().Length > 37)
                                    {
                                        printText += "\n" + Comment.Trim().Substring(0, 37);
                                    }
                                    else
                                    {
                                        printText += "\n" + Comment.Trim();
                                    }
                                }
                            }
                            printModifiers(pPosPlateDetails.AllTrans, ref printText, tran.TransactionID);
                            printRecipeExclusions(ref printText, tran.TransactionID, pPosPlateDetails.AllTrans);
                            if (!string.IsNullOrEmpty(tran.ProcessMessage))
                            {
                                printText += "\n" + truncateString(tran.ProcessMessage, 34);
                            }
                        }
                        // Identical single-line items are merged before the header is added.
                        printText = summariseText(printText);
                        printText = printText1 + printText;
                        for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                        {
                            // Uses the same loose match as order slips: the configured name must
                            // contain the installed name, ignoring case.
                            if (printCategory.Printer.ToUpper().Contains(PrinterSettings.InstalledPrinters[i].ToUpper()))
                            {
                                if (pPosPlateDetails.PosTerminal.PrintRaw)
                                {
                                    print(printText, PrinterSettings.InstalledPrinters[i]);
                                }
                                else
                                {
                                    PosPrint pp = new PosPrint(PrinterSettings.InstalledPrinters[i]);
                                    pp.PrintProcessSlip(PrinterSettings.InstalledPrinters[i], printText);
                                }
                                printText = "";
                                break;
                            }
                        }
                    }
                }

                //Printing Printer2
                printText = string.Empty;
                // The second pass repeats the first for each category's second printer, marks the
                // slips **COPY** and adds no process messages.
                printers = new List<string>();
                foreach (CategoryStoragePrinter printCategory in pPosPlateDetails.PosTerminal.CategoryStoragePrinterList)
                {
                    if (string.IsNullOrEmpty(printCategory.Printer2) || printCategory.Printer2 == "<None>" || printCategory.Printer2 == "< None >")
                    {
                        continue;
                    }
                    //find specific transaction
                    if (!pPosPlateDetails.TransToPlate.All(T => T.CategoryID != printCategory.CategoryID) && !printers.Contains(printCategory.Printer2))
                    {
                        printers.Add(printCategory.Printer2);
                        foreach (SdhTransaction tran in pPosPlateDetails.TransToPlate.Where(T => getCategoriesForPrinter(printCategory.Printer2, pPosPlateDetails.PosTerminal.CategoryStoragePrinterList, false).Contains(T.CategoryID)))
                        {
                            tran.Comments = tran.Comments.Trim();

                            printText += "\n\n" + tran.Quantity.ToString() + " X " +
                                 (tran.Comments.Length > 34 ? tran.Comments.Substring(0, 34) : tran.Comments);

                            if (!string.IsNullOrEmpty(tran.POSComment))
                            {
                                foreach (String Comment in tran.POSComment.Split('\n'))
                                {
                                    if (Comment.Trim().Length > 37)
                                    {
                                        printText += "\n" + Comment.Trim().Substring(0, 37);
                                    }
                                    else
                                    {
                                        printText += "\n" + Comment.Trim();
                                    }
                                }
                            }
                            printModifiers(pPosPlateDetails.AllTrans, ref printText, tran.TransactionID);
                            printRecipeExclusions(ref printText, tran.TransactionID, pPosPlateDetails.AllTrans);
                        }
                        printText = summariseText(printText);
                        printText = "**COPY**\n\n" + printText1 + printText;
                        for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                        {
                            if (printCategory.Printer2.ToUpper().Contains(PrinterSettings.InstalledPrinters[i].ToUpper()))
                            {
                                if (pPosPlateDetails.PosTerminal.PrintRaw)
                                {
                                    print(printText, PrinterSettings.InstalledPrinters[i]);
                                }
                                else
                                {
                                    PosPrint pp = new PosPrint(PrinterSettings.InstalledPrinters[i]);
                                    pp.PrintProcessSlip(PrinterSettings.InstalledPrinters[i], printText);
                                }
                                printText = "";
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // A printing failure returns false before any line is marked plated.
                outPrintError = "Could not print!";
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Report);
                return false;
            }

            try
            {
                // Lines are marked plated only after both passes. A failure here is logged and
                // described in outPrintError, but the method still returns true.
                SdhTransaction.updatePOSPlated(pPosPlateDetails.PosTabID, pPosPlateDetails.TransToPlate);
            }
            catch (Exception exc)
            {
                outPrintError = "Could not Update the Plated Items!";
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Report);
            }
            return true;
        }

        public static List<int> GetPlateControlCategories()
        {
            List<int> catIDs = new List<int>();
            try
            {
                // Returns active product types flagged for plate control; errors are rethrown
                // wrapped.
                string select = "SELECT ProductTypeID FROM GarletorProductTypes WHERE PlateControl=" + SQLBoolean(true) + " AND IsActive=" + SQLBoolean(true);
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    if (SQLGetId(rdr, 0) > 0)
                                    {
                                        catIDs.Add(SQLGetId(rdr, 0));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not Get Plate Control Categories", ex);
            }
            return catIDs;
        }

        public static bool PosTabHasPlateControlItem(int pPosTabID)
        {
            // Same test as the PlateControlled column in LoadPosTabs, for one tab. There is no
            // catch, so database errors reach the caller.
            string select = "SELECT TOP 1 TransactionID FROM SdTransactions WHERE PosTabID=" + pPosTabID.ToString() + " AND CategoryID IN (SELECT ProductTypeID FROM GarletorProductTypes WHERE PlateControl=" + SQLBoolean(true) + ") AND HasBeenPlated=" + SQLBoolean(false) + " AND IsPOSPrinted=" + SQLBoolean(true) + " AND Cancel_TransactionID IS NULL AND ProductID IS NOT NULL  AND Comments NOT LIKE '%*%'";
            using (SqlConnection conn = newConnection())
            {
                using (SqlCommand cmd = new SqlCommand(select, conn))
                {
                    conn.Open();
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            while (rdr.Read())
                            {
                                return SQLGetId(rdr, 0) > 0;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static string getCountProductString()
        {
            // Shared filter for food product lines: positive quantity, not stock-updated or
            // excluded, not cancelled, not from a POS tab. They must also be dated after the
            // latest stock take in the same storage area for the product, or for the product whose
            // small unit it is. A fixed early default applies when there is none.
            string whereClause = " FROM SdTransactions WHERE (SdTransactions.ProductID > 0) AND (SdTransactions.Quantity > 0) AND (SdTransactions.StockUpdated=" + SQLBoolean(false) + ") AND (SdTransactions.StockExcluded=" + SQLBoolean(false) + ") AND (SdTransactions.DateEffective>(SELECT ISNULL(MAX(GarletorStockTake.StockTakeDateTime),'2000/01/01') FROM GarletorStockTake WHERE ((GarletorStockTake.ProductID=SdTransactions.ProductID) OR (GarletorStockTake.ProductID=(SELECT ISNULL(ProductID,-1) FROM GarletorProducts (NOLOCK) WHERE SmallUnitProductID=SdTransactions.ProductID))) AND GarletorStockTake.StorageAreaID=SdTransactions.StorageAreaID)) AND (SdTransactions.Cancel_TransactionID IS NULL) AND (SdTransactions.DateEffective<DATEADD(ms, -3, DATEDIFF(dd, 0, getdate()) + 1)) AND PosTabID IS NULL AND (SdTransactions.ProductId IN (SELECT P.ProductId FROM GarletorProducts P WHERE P.ProductTypeId IN (SELECT PT.ProductTypeId FROM GarletorProductTypes PT WHERE PT.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Food).ToString() + ")))";
            // Returns four extra select columns summing quantities for the reservation, charged to
            // the guest contact, the agent account, the other account and the second agent
            // account. The outer query must have SdReservations and SxReservationContacts in
            // scope.
            return ",(SELECT SUM(Quantity)" + whereClause + " AND SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.ContactID=SxReservationContacts.ContactID),(SELECT SUM(Quantity)" + whereClause + " AND SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID=SdReservations.Agent_AccountID),(SELECT SUM(Quantity)" + whereClause + " AND SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID=SdReservations.Other_AccountID),(SELECT SUM(Quantity)" + whereClause + " AND SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.AccountID=SdReservations.Agent2_AccountID)";
        }

        public static List<Structs.ReserTagInfo> LoadInHouseReservations()
        {
            List<Structs.ReserTagInfo> retVal = new List<Structs.ReserTagInfo>();
            List<int> resIds = new List<int>();
            string select = string.Empty;
            // Reader positions: 6 contact; 7, 8 and 9 the other, agent and second-agent accounts;
            // 11 and 12 first and last name; 13 to 16 the POS block flags for those three accounts
            // and the contact; 17 the account contact. Only active, non-tentative,
            // non-conference-room, unblocked reservations qualify; non-conference ones need the
            // contact to have an account.
            select = "SELECT SdReservations.ReservationID,SdReservations.IsConference,GarletorProducts.Name,GarletorProducts.Description,SdReservations.DateArrival,SdReservations.DateDepart,SxReservationContacts.ContactID,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.Agent2_AccountID,SdReservations.GroupName,(SELECT " + GarletorCache.GetSharedTableName("SdContacts") + ".Firstname FROM " + GarletorCache.GetSharedTableName("SdContacts") + " WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID),(SELECT " + GarletorCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + GarletorCache.GetSharedTableName("SdContacts") + " WHERE " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID),isnull((SELECT BlockPOS FROM SdAccounts WHERE AccountID = SdReservations.Other_AccountID),0) AS BlockOtherFromPOS,isnull((SELECT BlockPOS FROM SdAccounts WHERE AccountID = SdReservations.Agent_AccountID),0) AS BlockAgentFromPOS,isnull((SELECT BlockPOS FROM SdAccounts WHERE AccountID = SdReservations.Agent2_AccountID),0) AS BlockAgent2FromPOS,isnull((SELECT BlockFromPOS FROM SdContacts WHERE ContactID = SdReservations.ContactID),0) AS BlockContactFromPOS,SdReservations.Account_ContactID FROM SdReservations INNER JOIN SxReservationContacts ON SxReservationContacts.ReservationID=SdReservations.ReservationID FULL OUTER JOIN GarletorProducts ON GarletorProducts.ProductID=SdReservations.ProductID WHERE SdReservations.IsActive=" + SQLBoolean(true) + " AND SdReservations.IsConfRoom=" + SQLBoolean(false) + " AND SdReservations.POSBlock=" + SQLBoolean(false) + " AND SdReservations.IsTentative=" + SQLBoolean(false) + " AND (SdReservations.IsConference=" + SQLBoolean(true) + " OR (SdReservations.IsConference=" + SQLBoolean(false) + " AND SxReservationContacts.HaveAccount=" + SQLBoolean(true) + "))";
            // Venues that allow checked-out guests in POS also list checked-out reservations.
            if (GarletorCache.ActiveVenue.ActiveOutsInPOS)
            {
                select = select + " AND (SdReservations.ReservationStatusID=" + ((long)Enums.ReservationStatus.CheckedIn).ToString() + " OR SdReservations.ReservationStatusID=" + ((long)Enums.ReservationStatus.CheckedOut).ToString() + ")";
            }
            else
            {
                select = select + " AND SdReservations.ReservationStatusID=" + ((long)Enums.ReservationStatus.CheckedIn).ToString();
            }

            // Numeric room names are left-padded with zeros to 21 characters, so "2" sorts before
            // "10"; other names sort as text.
            select = select + "  ORDER BY Case When IsNumeric(GarletorProducts.Name) = 1 then Right(Replicate('0',21) + GarletorProducts.Name, 21) When IsNumeric(GarletorProducts.Name) = 0 then Left(GarletorProducts.Name + Replicate('',21), 21) Else GarletorProducts.Name End";
            try
            {
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr != null && rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    int resId = SQLGetId(rdr, 0);
                                    bool isConference = rdr.GetBoolean(1);
                                    string roomName = SQLGetString(rdr, 2).Trim() + " - " + SQLGetString(rdr, 3).Trim();
                                    DateTime arrive = SQLGetDateTime(rdr, 4);
                                    DateTime depart = SQLGetDateTime(rdr, 5);
                                    // The join gives one row per reservation contact. The first
                                    // row of a reservation builds its billing entries, and each
                                    // later row adds a guest entry for another contact.
                                    if (!resIds.Contains(resId))
                                    {
                                        resIds.Add(resId);
                                        if (isConference)
                                        {
                                            // For conferences, the master billing block runs only
                                            // when the agent account is not blocked from POS.
                                            if (!(((!rdr.IsDBNull(14)) ? rdr.GetBoolean(14) : false)))
                                            {
                                                #region Master Billing Account

                                                int contactId = SQLGetId(rdr, 6);
                                                int billAccountId1 = SQLGetId(rdr, 7);
                                                int billAccountId2 = SQLGetId(rdr, 8);
                                                // The agent account gets an entry when set. The
                                                // other account gets one when set and different from
                                                // the agent, and the guest is added when the account
                                                // contact differs from the reservation contact.
                                                if (billAccountId2 > 0)
                                                {
                                                    Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                                    tmp.ResID = resId;
                                                    tmp.IsConference = isConference;
                                                    tmp.Room = "Conference";
                                                    tmp.Arrival = arrive;
                                                    tmp.Departure = depart;
                                                    tmp.ContactID = contactId;
                                                    tmp.AccountID = billAccountId2;
                                                    tmp.Name = GarletorAccount.GetName(tmp.AccountID).Trim();
                                                    retVal.Add(tmp);
                                                }
                                                if (billAccountId1 > 0)
                                                {
                                                    //If other != Agent show this as a billing account on grid.
                                                    if (billAccountId1 != billAccountId2)
                                                    {
                                                        Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                                        tmp.ResID = resId;
                                                        tmp.IsConference = isConference;
                                                        tmp.Room = "Conference";
                                                        tmp.Arrival = arrive;
                                                        tmp.Departure = depart;
                                                        tmp.ContactID = contactId;
                                                        tmp.AccountID = billAccountId1;
                                                        tmp.Name = GarletorAccount.GetName(tmp.AccountID).Trim();
                                                        retVal.Add(tmp);
                                                    }

                                                    //If account contact != contactId, show this as a billing account on grid.
                                                    if (SQLGetId(rdr, 17) != SQLGetId(rdr, 6))
                                                    {
                                                        Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                                        tmp.ResID = resId;
                                                        tmp.IsConference = isConference;
                                                        tmp.Room = "Conference";
                                                        tmp.Arrival = arrive;
                                                        tmp.Departure = depart;
                                                        tmp.ContactID = contactId;
                                                        tmp.AccountID = -1;
                                                        tmp.Name = SQLGetString(rdr, 11).Trim() + " " + SQLGetString(rdr, 12).Trim();
                                                        retVal.Add(tmp);
                                                    }
                                                }
                                                else if (!rdr.GetBoolean(16))
                                                {
                                                    // Without an other account, the guest gets an entry
                                                    // unless the contact is blocked from POS.
                                                    Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                                    tmp.ResID = resId;
                                                    tmp.IsConference = isConference;
                                                    tmp.Room = "Conference";
                                                    tmp.Arrival = arrive;
                                                    tmp.Departure = depart;
                                                    tmp.ContactID = contactId;
                                                    tmp.AccountID = -1;
                                                    tmp.Name = SQLGetString(rdr, 11).Trim() + " " + SQLGetString(rdr, 12).Trim();
                                                    retVal.Add(tmp);
                                                }
                                                #endregion
                                            }

                                            #region Other Bill To Accounts
                                            // Extra bill-to contacts and accounts of a conference
                                            // are added when the contact or the account is not
                                            // blocked. Accounts show their account name; contacts
                                            // show "First - Last".
                                            string select1 = "SELECT S.ContactID, S.AccountID FROM SxReservationBillAccounts S WHERE S.ReservationID=" + SQLSetIdParm(resId) + " AND (S.ContactID IN (SELECT ContactID FROM SdContacts C WHERE C.ContactID=S.ContactID AND BlockFromPOS=" + SQLBoolean(false) + ") OR S.AccountID IN (SELECT AccountID FROM SdAccounts A WHERE A.AccountID=S.AccountID AND BlockPOS=" + SQLBoolean(false) + "))";
                                            try
                                            {
                                                using (SqlConnection conn1 = newConnection())
                                                {
                                                    using (SqlCommand cmd1 = new SqlCommand(select1, conn1))
                                                    {
                                                        conn1.Open();
                                                        using (SqlDataReader rdr1 = cmd1.ExecuteReader())
                                                        {
                                                            if (rdr1 != null && rdr1.HasRows)
                                                            {
                                                                while (rdr1.Read())
                                                                {
                                                                    Structs.ReserTagInfo tmp1 = new Structs.ReserTagInfo();
                                                                    tmp1.ResID = resId;
                                                                    tmp1.IsConference = isConference;
                                                                    tmp1.Room = "Conference";
                                                                    tmp1.Arrival = arrive;
                                                                    tmp1.Departure = depart;
                                                                    tmp1.ContactID = SQLGetId(rdr1, 0);
                                                                    tmp1.AccountID = SQLGetId(rdr1, 1);
                                                                    if (tmp1.AccountID > 0)
                                                                    {
                                                                        tmp1.Name = GarletorAccount.GetName(tmp1.AccountID).Trim();
                                                                    }
                                                                    else if (tmp1.ContactID > 0)
                                                                    {
                                                                        GarletorContact tmpContact = GarletorContact.getContact(tmp1.ContactID);
                                                                        if (tmpContact != null)
                                                                        {
                                                                            tmp1.Name = tmpContact.Firstname + " - " + tmpContact.Lastname;
                                                                        }
                                                                    }
                                                                    retVal.Add(tmp1);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                WriteLog(exc, LogType.Error);
                                                // A failure here is logged, rethrown, and then
                                                // logged again by the outer handler.
                                                throw new Exception("Could not get other accounts on Conference", exc);
                                            }
                                            #endregion
                                            // Conference handling ends here, skipping the
                                            // room-based entries below.
                                            continue;
                                        }
                                        // Room reservations list the other account, then the agent
                                        // account if different, then the second agent if different
                                        // from both, each one unless blocked. The guest comes last
                                        // unless blocked, so one reservation can yield up to four
                                        // entries.
                                        if (SQLGetId(rdr, 7) > 0 && !rdr.GetBoolean(13))
                                        {
                                            Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                            tmp.ResID = resId;
                                            tmp.IsConference = isConference;
                                            tmp.Room = roomName;
                                            tmp.Arrival = arrive;
                                            tmp.Departure = depart;
                                            tmp.ContactID = -1;
                                            tmp.AccountID = SQLGetId(rdr, 7);
                                            tmp.Name = GarletorAccount.GetName(tmp.AccountID).Trim();
                                            retVal.Add(tmp);
                                        }
                                        if (SQLGetId(rdr, 8) > 0 && SQLGetId(rdr, 7) != SQLGetId(rdr, 8) && !rdr.GetBoolean(14))
                                        {
                                            Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                            tmp.ResID = resId;
                                            tmp.IsConference = isConference;
                                            tmp.Room = roomName;
                                            tmp.Arrival = arrive;
                                            tmp.Departure = depart;
                                            tmp.ContactID = -1;
                                            tmp.AccountID = SQLGetId(rdr, 8);
                                            tmp.Name = GarletorAccount.GetName(tmp.AccountID).Trim();
                                            retVal.Add(tmp);
                                        }
                                        if (SQLGetId(rdr, 9) > 0 && SQLGetId(rdr, 9) != SQLGetId(rdr, 7) && SQLGetId(rdr, 9) != SQLGetId(rdr, 8) && !rdr.GetBoolean(15))
                                        {
                                            Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                            tmp.ResID = resId;
                                            tmp.IsConference = isConference;
                                            tmp.Room = roomName;
                                            tmp.Arrival = arrive;
                                            tmp.Departure = depart;
                                            tmp.ContactID = -1;
                                            tmp.AccountID = SQLGetId(rdr, 9);
                                            tmp.Name = GarletorAccount.GetName(tmp.AccountID).Trim();
                                            retVal.Add(tmp);
                                        }

                                        if (!rdr.GetBoolean(16))
                                        {
                                            Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                            tmp.ResID = resId;
                                            tmp.IsConference = isConference;
                                            tmp.Room = roomName;
                                            tmp.Arrival = arrive;
                                            tmp.Departure = depart;
                                            tmp.ContactID = SQLGetId(rdr, 6);
                                            tmp.AccountID = -1;
                                            tmp.Name = SQLGetString(rdr, 11).Trim() + " " + SQLGetString(rdr, 12).Trim();
                                            retVal.Add(tmp);
                                        }
                                    }
                                    else
                                    {
                                        Structs.ReserTagInfo tmp = new Structs.ReserTagInfo();
                                        tmp.ResID = resId;
                                        tmp.IsConference = isConference;
                                        tmp.Room = roomName;
                                        tmp.Arrival = arrive;
                                        tmp.Departure = depart;
                                        tmp.ContactID = SQLGetId(rdr, 6);
                                        tmp.AccountID = -1;
                                        // Extra contacts on a conference are shown under
                                        // "Conference" instead of a room.
                                        if (isConference)
                                        {
                                            tmp.Room = "Conference";
                                        }
                                        tmp.Name = SQLGetString(rdr, 11).Trim() + " " + SQLGetString(rdr, 12).Trim();
                                        retVal.Add(tmp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(e, LogType.Error);
                throw new Exception("Could not find reservations", e);
            }
            return retVal;
        }

        public static List<ReservationProductDetails> GetResUnProcessedProducts(int pResID, int pAccID, int pContactID)
        {
            List<ReservationProductDetails> retVal = new List<ReservationProductDetails>();
            // Non-positive reservation IDs return an empty list without querying.
            if (pResID <= 0)
                return retVal;
            // Uses the same stock filter as getCountProductString, plus lines on no invoice and
            // charged to this reservation. A positive account ID narrows to that account;
            // otherwise a positive contact ID narrows to that contact.
            string select = "SELECT ProductID,Quantity,TransactionID,UnitPrice,Amount,DateEffective ,(SELECT Name FROM GarletorProducts P WHERE P.ProductId=SdTransactions.ProductId)  ,(SELECT BlockPOS FROM GarletorProducts P, GarletorProductTypes PT WHERE (P.ProductTypeID=PT.ProductTypeID AND P.ProductId=SdTransactions.ProductId)) AS BlockedPOS  ,(SELECT PT.Name FROM GarletorProducts P, GarletorProductTypes PT WHERE (P.ProductTypeID=PT.ProductTypeID AND P.ProductId=SdTransactions.ProductId)) AS ProductTypeName  ,ConsumedIndicator ,(SELECT MaySwopInPOS FROM GarletorProducts P WHERE P.ProductId=SdTransactions.ProductId) AS MaySwopInPOS ,(SELECT (ISNULL(P.Name,'') + ' - ' + ISNULL(P.Description,'')) FROM GarletorProducts P WHERE P.ProductId = (SELECT R.ProductId FROM SdReservations R WHERE R.ReservationId=" + SQLSetIdStr(pResID) + ")) AS RoomName FROM SdTransactions WHERE (SdTransactions.ProductID > 0) AND (SdTransactions.Quantity > 0) AND (SdTransactions.StockUpdated=" + SQLBoolean(false) + ") AND (SdTransactions.StockExcluded=" + SQLBoolean(false) + ") AND (SdTransactions.DateEffective>(SELECT ISNULL(MAX(GarletorStockTake.StockTakeDateTime),'2000/01/01') FROM GarletorStockTake WHERE ((GarletorStockTake.ProductID=SdTransactions.ProductID) OR (GarletorStockTake.ProductID=(SELECT ISNULL(ProductID,-1) FROM GarletorProducts (NOLOCK) WHERE SmallUnitProductID=SdTransactions.ProductID))) AND GarletorStockTake.StorageAreaID=SdTransactions.StorageAreaID)) AND (SdTransactions.Cancel_TransactionID IS NULL) AND (SdTransactions.DateEffective<DATEADD(ms, -3, DATEDIFF(dd, 0, getdate()) + 1)) AND PosTabID IS NULL AND (SdTransactions.ProductId IN (SELECT P.ProductId FROM GarletorProducts P WHERE P.ProductTypeId IN (SELECT PT.ProductTypeId FROM GarletorProductTypes PT WHERE PT.ProductTypeType=" + ((int)Enums.ProdTypeTypes.Food).ToString() + "))) AND (SELECT Max(InvoiceID) FROM SxInvoiceTransaction WHERE TransactionID=SdTransactions.TransactionID) IS NULL AND ReservationID=" + SQLSetIdStr(pResID) + (pAccID > 0 ? (" AND AccountID=" + pAccID.ToString()) : "") + (pAccID <= 0 && pContactID > 0 ? " AND ContactID=" + pContactID.ToString() : "");
            try
            {
                using (SqlConnection conn = newConnection())
                {
                    using (SqlCommand cmd = new SqlCommand(select, conn))
                    {
                        conn.Open();
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            if (rdr != null && rdr.HasRows)
                            {
                                while (rdr.Read())
                                {
                                    Structs.ReservationProductDetails tmpProdDetails = new Structs.ReservationProductDetails();
                                    tmpProdDetails.ProductID = SQLGetId(rdr, 0);
                                    // Detail columns are read only for ProductID 1000 and above.
                                    // Rows below that keep default values apart from the account
                                    // and contact IDs.
                                    if (tmpProdDetails.ProductID >= 1000)
                                    {
                                        // Quantity is read through GetValue and Convert, so any
                                        // numeric column type yields an int, with NULL read as 0.
                                        Object tmp = rdr.IsDBNull(1) ? 0 : rdr.GetValue(1);
                                        tmpProdDetails.Quantity = Convert.ToInt32(tmp);
                                        tmpProdDetails.TransactionID = SQLGetId(rdr, 2);
                                        tmpProdDetails.UnitPrice = SQLGetDecimal(rdr, 3);
                                        tmpProdDetails.TotalPrice = SQLGetDecimal(rdr, 4);
                                        tmpProdDetails.EffectiveDate = SQLGetDateTime(rdr, 5);
                                        tmpProdDetails.ProductName = SQLGetString(rdr, 6);
                                        tmpProdDetails.BlockPOS = SQLGetBoolean(rdr, 7);
                                        tmpProdDetails.ProductTypeName = SQLGetString(rdr, 8);
                                        tmpProdDetails.AlreadyConsumed = SQLGetBoolean(rdr, 9);
                                        tmpProdDetails.MaySwopInPos = SQLGetBoolean(rdr, 10);
                                        tmpProdDetails.RoomName = SQLGetString(rdr, 11);
                                        tmpProdDetails.ReservationID = pResID;
                                    }
                                    tmpProdDetails.AccountID = pAccID;
                                    tmpProdDetails.ContactID = pContactID;

                                    // Only swappable, unconsumed and unblocked products are
                                    // returned, sorted by product name.
                                    if (tmpProdDetails.MaySwopInPos && !tmpProdDetails.AlreadyConsumed && !tmpProdDetails.BlockPOS)
                                    {
                                        retVal.Add(tmpProdDetails);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WriteLog(exc, LogType.Error);
                throw new Exception(exc.Message, exc);
            }
            retVal = retVal.OrderBy(a => a.ProductName).ToList();
            return retVal;
        }

        /// <summary>
        /// Open the cash drawer attached to the given printer.
        /// </summary>
        /// <param name="pPrinterName"></param>
        /// <returns></returns>
        public static bool OpenCashDrawer(string pPrinterName)
        {
            if (string.IsNullOrEmpty(pPrinterName))
            {
                return false;
            }

            IntPtr hPrinter = new IntPtr(0);
            try
            {
                // Default byte list, replaced by the first line of postill.txt in the application
                // folder when that file exists; a blank line there returns false.
                string PrintCommand = "27, 112, 48, 25, 250";
                if (File.Exists(Application.StartupPath + "\\postill.txt"))
                {
                    using (StreamReader SR = new StreamReader(Application.StartupPath + "\\postill.txt"))
                    {
                        PrintCommand = SR.ReadLine();
                        if (PrintCommand == null || PrintCommand.Trim() == "")
                        {
                            return false;
                        }
                    }
                }
                string[] StringValues = PrintCommand.Split(',');
                byte[] SupinfoBytes = new byte[StringValues.Length];
                for (int i = 0; i <= StringValues.Length - 1; i++)
                {
                    // Each value is parsed as a decimal byte; a bad value throws and is reported
                    // as false.
                    SupinfoBytes[i] = byte.Parse(StringValues[i]);
                }
                if (SupinfoBytes == null || SupinfoBytes.Length == 0)
                {
                    return false;
                }
                IntPtr UnmanIntPtr = new IntPtr(0);
                UnmanIntPtr = Marshal.AllocCoTaskMem(StringValues.Length);
                Marshal.Copy(SupinfoBytes, 0, UnmanIntPtr, StringValues.Length);
                int dwCountjk = 0;

                DOCINFO di = new DOCINFO();
                di.pDocName = "";
                di.pDataType = "RAW";
                // Unlike print, the job runs on the caller's thread, so true means the spooler
                // calls returned without an exception.
                OpenPrinter(pPrinterName, ref hPrinter, 0);
                StartDocPrinter(hPrinter, 1, ref di);
                StartPagePrinter(hPrinter);

                WritePrinter(hPrinter, UnmanIntPtr, SupinfoBytes.Length, out dwCountjk);
                EndPagePrinter(hPrinter);
                EndDocPrinter(hPrinter);
                ClosePrinter(hPrinter);
                Marshal.FreeCoTaskMem(UnmanIntPtr);
            }
            catch
            {
                ClosePrinter(hPrinter);
                return false;
            }
            return true;
        }

        #endregion

        #endregion

        #region Structs

        /// <summary>
        /// Layout of the Win32 DOC_INFO_1 structure passed to StartDocPrinter at level 1: document
        /// name, output file and data type as wide strings. pOutputFile is left null, so output
        /// goes to the printer itself.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DOCINFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDataType;
        }

        /// <summary>
        /// One line of the combined slip: its text, merged quantity and the modifier lines printed
        /// beneath it. Separator entries carry mSeparatorText with quantity 0.
        /// </summary>
        private struct PrintValues
        {
            public string Text;
            public int Quantity;
            public string Modifiers;
        }

        #endregion
    }
}
