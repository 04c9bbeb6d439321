/*
 * Builds comma-separated export files for an accounting import from reconciliation data, and
 * writes two separate summary files for supplier invoices and sales. Export checks the venue's
 * control accounts, prepares the export folder and opens three appending writers (Debtors, Sales
 * and Receipts). It then writes debtor records for reservations and accounts, or a single guest
 * record, and after that writes either one row per transaction through getTransactionInfo and
 * addTransaction, or grouped rows through getSummarisedTransactionInfo and
 * addSummarisedTransaction. The two cursor structs are shared scratch state: each add method fills
 * a cursor and then calls a write method, which serialises it as one fully quoted line to an open
 * writer. The Get...SQLWhere builders give the transaction filters for a day-end or a month-end
 * range, and the AccountingSummary methods total rows per GL code and tax rate through the
 * getBalance overloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Windows;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// One instance carries one export run: the recon settings come from the constructor, and
    /// Export sets the mode flags, the writers and the cursors, which the private helpers then
    /// share. Export expects the helpers to be called only while the writers are open.
    /// </summary>
    public class SdlPastelExport
    {
        /// <summary>
        /// Chooses the filter in every transaction query: when true, rows match on SalesReconID (or
        /// Reversed_SalesReconID); when false, they match on a MonthEndID range.
        /// </summary>
        private bool mIsDayEnd;
        /// <summary>
        /// The id placed in every transaction filter. The instance Get...SQLWhere methods pass it
        /// as both ends of the month-end range, so a month-end run covers exactly one MonthEndID.
        /// </summary>
        private int mReconID;
        private DateTime mReconDate;

        /// <summary>
        /// Set on each Export call. When true, transactions are grouped by GL account and no longer
        /// written one by one.
        /// </summary>
        private bool mSummarised;
        /// <summary>
        /// Only takes effect together with mSummarised. It adds AccountID to the summary grouping
        /// and makes Export write a single guest debtor record instead of one record per
        /// reservation.
        /// </summary>
        private bool mGroupAccounts;

        /// <summary>
        /// Recon date as ddMMyyyy, for example day 5 of month 3 gives "0503" followed by the
        /// four-digit year. Export builds it before any file name is formed.
        /// </summary>
        private string mDateStr;
        /// <summary>
        /// Recon time as HHmmss, for example 9:07:03 gives "090703". Together with mDateStr it
        /// makes the names of the three output files.
        /// </summary>
        private string mTimeStr;

        /// <summary>
        /// Reloaded for each exported row. addTransaction reads DefaultAccount and GLCodeID from
        /// it, so Load must run before each addTransaction call.
        /// </summary>
        private SdlGLCode mGLCode = new SdlGLCode();
        /// <summary>
        /// Reused for every reservation contact. mCustomer.Load replaces its contents before each
        /// debtor record is built.
        /// </summary>
        private SdlContact mCustomer = new SdlContact(-1);
        /// <summary>
        /// Reused for every account with an account number. It is loaded once per row of the
        /// accounts query.
        /// </summary>
        private SdlAccount mAccount = new SdlAccount();

        /// <summary>
        /// Receives one line per addCustomer call. It is opened in append mode by Export and closed
        /// at the end of a successful run.
        /// </summary>
        private StreamWriter mCustomerSR;
        /// <summary>
        /// Receives the rows whose payment type id is negative (charges, levies and expenses), from
        /// both the detailed and the summarised paths.
        /// </summary>
        private StreamWriter mChargeSR;
        /// <summary>
        /// Receives every other transaction row, which is the rows that carry a payment type id.
        /// </summary>
        private StreamWriter mPaymentSR;

        /// <summary>
        /// Holds one debtor record between addCustomer and writeCustomerFile. It is overwritten for
        /// each record.
        /// </summary>
        private CustomerStruct mCustomerCursor;
        /// <summary>
        /// Holds one transaction row between an add...Transaction call and writeTransactionFile.
        /// Every field is assigned again before each write.
        /// </summary>
        private TransactionStruct mTransactionCursor;

        /// <summary>
        /// One debtor line. writeCustomerFile emits the fields in declaration order, so the
        /// three-digit names (031 to 035, 111 to 115, 211 to 215) are sub-columns that sit between
        /// their neighbours. There are 54 columns in all.
        /// </summary>
        private struct CustomerStruct
        {
            public string tInfo01;
            public string tInfo02;
            public string tInfo031;
            public string tInfo032;
            public string tInfo033;
            public string tInfo034;
            public string tInfo035;
            public string tInfo04;
            public string tInfo05;
            public string tInfo06;
            public string tInfo07;
            public string tInfo08;
            public string tInfo09;
            public string tInfo10;
            public string tInfo111;
            public string tInfo112;
            public string tInfo113;
            public string tInfo114;
            public string tInfo115;
            public string tInfo12;
            public string tInfo13;
            public string tInfo14;
            public string tInfo15;
            public string tInfo16;            
            public string tInfo17;
            public string tInfo18;
            public string tInfo19;
            public string tInfo20;
            public string tInfo211;
            public string tInfo212;
            public string tInfo213;
            public string tInfo214;
            public string tInfo215;
            public string tInfo22;
            public string tInfo23;
            public string tInfo24;
            public string tInfo25;
            public string tInfo26;
            public string tInfo27;
            public string tInfo28;
            public string tInfo29;
            public string tInfo30;
            public string tInfo31;
            public string tInfo32;
            public string tInfo33;
            public string tInfo34;
            public string tInfo35;
            public string tInfo36;
            public string tInfo37;
            public string tInfo38;
            public string tInfo39;
            public string tInfo40;
            public string tInfo41;
            public string tInfo42;
        }

        /// <summary>
        /// One transaction line of 18 columns, written in declaration order. tInfo01 is the period,
        /// tInfo07 and tInfo18 both hold the amount, tInfo08 is the tax code and tInfo09 the tax
        /// amount.
        /// </summary>
        private struct TransactionStruct
        {
            public int tInfo01;
            public string tInfo02;
            public string tInfo03;
            public string tInfo04;
            public string tInfo05;
            public string tInfo06;
            public decimal tInfo07;
            public int tInfo08;
            public decimal tInfo09;
            public string tInfo10;
            public string tInfo11;
            public string tInfo12;
            public decimal tInfo13;
            public decimal tInfo14;
            public int tInfo15;
            public int tInfo16;
            public decimal tInfo17;
            public decimal tInfo18;
        }

        #region Public Attributes

        /// <summary>
        /// Selects the day-end filter instead of the month-end filter for the next Export.
        /// </summary>
        public bool IsDayEnd
        {
            get { return mIsDayEnd; }
            set { mIsDayEnd = value; }
        }

        /// <summary>
        /// Reads and writes mReconID, the id used in every transaction filter.
        /// </summary>
        public int RecondID
        {
            get { return mReconID; }
            set { mReconID = value; }
        }

        /// <summary>
        /// The recon date drives the file names, the charge references and the summarised row
        /// dates, so set it before calling Export.
        /// </summary>
        public DateTime ReconDate
        {
            get { return mReconDate; }
            set { mReconDate = value; }
        }

        #endregion

        #region SdlPastelExport Constructors

        /// <summary>
        /// Stores the recon id, date and mode that every later query and file name depends on. The
        /// helper objects are created again here only if a field initialiser left them null.
        /// </summary>
        public SdlPastelExport(int pReconID, DateTime pReconDate, bool pIsDayEnd)
        {
            mReconID = pReconID;
            mReconDate = pReconDate;
            mIsDayEnd = pIsDayEnd;

            if (mCustomer == null)
            {
                mCustomer = new SdlContact(-1);
            }
            
            if (mAccount == null)
            {
                mAccount = new SdlAccount();
            }

            if (mGLCode == null)
            {
                mGLCode = new SdlGLCode();
            }
        }

        /// <summary>
        /// Leaves the recon id at 0, the date at DateTime.MinValue and day-end off. The two
        /// AccountingSummary methods read none of these fields, because they take their date as a
        /// parameter.
        /// </summary>
        public SdlPastelExport()
        {
            
        }

        #endregion

        #region Pastel Export

        /// <summary>
        /// Runs a whole export. It validates, prepares the folder, deletes and reopens the three
        /// files, writes debtor records, then writes transactions either in detail or in summary.
        /// pMessage returns either an error key (and nothing is written) or a list of accounts that
        /// have no account number. Database or file failures close the connection and are rethrown
        /// wrapped with the original as the inner exception.
        /// </summary>
        public void Export(bool summarise, bool groupAccounts, ref string pMessage, bool pEmptyCodesContinue)
        {
            int tContactID;
            int tAccountID;
            string tPath = AppDomain.CurrentDomain.BaseDirectory + "\\Accounting\\";
            string tDte;
            string tMth;
            string tYear;
            string tHr;
            string tMin;
            string tSec;
            string tStr;
            string tFolio;
            string tCustDetails;
            string tAddress1;
            string tAddress2;
            string tAddress3;
            string tAddress4;
            string tAddress5;
            string tTelNo;
            string tFaxNo;
            string tContactPerson;
            string tVATNo;
            string tCelNo;
            string tEmail;

            // Cleared first, so after a normal return an empty message means no validation key and
            // no unnumbered accounts were found.
            pMessage = "";

            mSummarised = summarise;
            mGroupAccounts = groupAccounts;

            // A summarised export needs a control account to post against. Grouped runs need
            // PastelGuestControlAccount, ungrouped ones need PastelDebtorControlAccount, and an
            // empty value returns at once with a resource-style key in pMessage.
            if (mSummarised)
            {
                if (mGroupAccounts)
                {
                    if (SdlCache.ActiveVenue.PastelGuestControlAccount == string.Empty)
                    {
                        pMessage = "strErrGuestAccNo";
                        return;
                    }
                }
                else
                {
                    if (SdlCache.ActiveVenue.PastelDebtorControlAccount == string.Empty)
                    {
                        pMessage = "strErrDebtControlAccNo";
                        return;
                    }
                }
            }

            // With pEmptyCodesContinue false, the method stops after validation, without touching
            // the folder or any file, and leaves pMessage empty.
            if (!pEmptyCodesContinue)
            {
                return;
            }

            // An empty export path, or one equal to the application folder, is replaced by the
            // Accounting subfolder and saved through UpdateExportPath. The single | evaluates both
            // comparisons.
            if (SdlCache.ActiveVenue.ExportPath.Trim() == "" | SdlCache.ActiveVenue.ExportPath.Trim() == AppDomain.CurrentDomain.BaseDirectory + "\\")
            {
                SdlCache.ActiveVenue.UpdateExportPath(tPath);
            }

            // The file names below are appended directly to the path, so a missing trailing
            // backslash would run the folder name into the file name.
            if (!SdlCache.ActiveVenue.ExportPath.Trim().EndsWith("\\"))
            {
                SdlCache.ActiveVenue.UpdateExportPath(SdlCache.ActiveVenue.ExportPath.Trim() + "\\");
            }

            // Reads the path back after any update, so the value saved on the venue is the one
            // used.
            tPath = SdlCache.ActiveVenue.ExportPath;

            if (!Directory.Exists(tPath))
            {
                Directory.CreateDirectory(tPath);
            }
            
            // alterDate zero-pads each part to two digits, so the names sort and compare as
            // fixed-width strings. For example, hour 9, minute 7, second 3 give "090703".
            tDte = alterDate(mReconDate.Day);
            tMth = alterDate(mReconDate.Month);
            tYear = mReconDate.Year.ToString();
            mDateStr = tDte + tMth + tYear;
            tHr = alterDate(mReconDate.Hour);
            tMin = alterDate(mReconDate.Minute);
            tSec = alterDate(mReconDate.Second);
            mTimeStr = tHr + tMin + tSec;

            // The writers below open in append mode, so an existing file with the same date and
            // time stamp is deleted first. Without this, a second run in the same second would add
            // to the old rows.
            if (File.Exists(tPath + mDateStr.Trim() + "Debtors" + mTimeStr.Trim() + ".csv"))
            {
                File.Delete(tPath + mDateStr.Trim() + "Debtors" + mTimeStr.Trim() + ".csv");
            }
            if (File.Exists(tPath + mDateStr.Trim() + "Sales" + mTimeStr.Trim() + ".csv"))
            {
                File.Delete(tPath + mDateStr.Trim() + "Sales" + mTimeStr.Trim() + ".csv");
            }
            if (File.Exists(tPath + mDateStr.Trim() + "Receipts" + mTimeStr.Trim() + ".csv"))
            {
                File.Delete(tPath + mDateStr.Trim() + "Receipts" + mTimeStr.Trim() + ".csv");
            }

            SqlDataReader SQLrs;
            // Created outside the try so the catch can close it. Opening happens inside the try.
            SqlConnection myConn = Utils.newConnection();

            // All three files are created here even when a mode writes nothing to some of them.
            // Those files then stay empty.
            mCustomerSR = new StreamWriter(tPath + mDateStr.Trim() + "Debtors" + mTimeStr.Trim() + ".csv", true);
            mChargeSR = new StreamWriter(tPath + mDateStr.Trim() + "Sales" + mTimeStr.Trim() + ".csv", true);
            mPaymentSR = new StreamWriter(tPath + mDateStr.Trim() + "Receipts" + mTimeStr.Trim() + ".csv", true);
           
            try
            {
                myConn.Open();

                // Debtor records are written for detailed runs and for grouped summarised runs. A
                // summarised run without grouping posts only to the debtor control account and
                // writes no debtor records.
                if (!mSummarised || mGroupAccounts)
                {
                    // Grouped summary: a single debtor named "Guest Account", coded with the guest
                    // control account cut to 6 characters, stands in for all reservations.
                    // Accounts are still listed below.
                    if (mSummarised && mGroupAccounts)
                    {
                        tFolio = getSubstring(SdlCache.ActiveVenue.PastelGuestControlAccount, 6);
                        tCustDetails = "Guest Account";
                        tAddress1 = "";
                        tAddress2 = "";
                        tAddress3 = "";
                        tAddress4 = "";
                        tAddress5 = "";
                        tTelNo = "";
                        tFaxNo = "";
                        tContactPerson = "";
                        tVATNo = "";
                        tCelNo = "";
                        tEmail = "";
                        addCustomer(tFolio, tCustDetails, tAddress1, tAddress2, tAddress3, tAddress4, tAddress5, tTelNo, tFaxNo, tContactPerson, tVATNo, tCelNo, tEmail, false);
                    }
                    else
                    {
                        //Export the contacts charged
                        tStr = "SELECT ReservationID,ContactID FROM SdReservations WHERE ReservationID IS NOT NULL AND DateDepart>@DateDepart AND IsActive="
                            + Utils.SQLBoolean(true)
                            + " AND ContactID IS NOT NULL AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString()
                            //Only reservations with charges or payments are exported
                            + " AND SdReservations.ReservationID IN (SELECT DISTINCT SdTransactions.ReservationID FROM SdTransactions WHERE SdTransactions.AccountID IS NULL AND SdTransactions.ReservationID IS NOT NULL AND SdTransactions.ExcludeMonthEnds="
                            + Utils.SQLBoolean(false);

                        // The subquery keeps only reservations that have unbilled-account
                        // transactions in this run. A day-end run matches SalesReconID, while a
                        // month-end run uses a range whose two ends are both mReconID.
                        if (mIsDayEnd)
                        {
                            tStr += " AND SdTransactions.SalesReconID=" + mReconID.ToString();
                        }
                        else
                        {
                            tStr += " AND SdTransactions.MonthEndID>=" + mReconID.ToString() + " AND SdTransactions.MonthEndID <=" + mReconID.ToString();
                        }
                        // Closes the IN subquery that was opened in the base string.
                        tStr += ")";

                        SqlCommand myCmd = new SqlCommand(tStr, myConn);

                        // Reservations are only considered if they depart after the date three
                        // months before today. This is computed from the clock, not from
                        // mReconDate.
                        SqlParameter myParam = myCmd.Parameters.Add("@DateDepart", SqlDbType.DateTime);
                        myParam.Value = DateTime.Today.AddMonths(-3).Date;

                        SQLrs = myCmd.ExecuteReader();

                        // Each row gives a reservation id and its contact. A contact that fails to
                        // load is skipped, and no record is written for it.
                        while (SQLrs.Read())
                        {
                            // Lets the Windows Forms message loop run between rows, so the UI
                            // keeps repainting during long exports.
                            Application.DoEvents();
                            // The debtor code for a reservation is its ReservationID, later cut to
                            // 6 characters. The transaction rows for reservations use the same
                            // number, so the two files line up.
                            tFolio = SQLrs.GetInt32(0).ToString();
                            tContactID = SQLrs.GetInt32(1);

                            if (mCustomer.Load(tContactID))
                            {
                                tCustDetails = mCustomer.Lastname;
                                string title = SdlCache.Search(mCustomer.TitleID, SdlCache.LuLookupTitles.list);
                                string firstname = mCustomer.Firstname;

                                tAddress1 = mCustomer.AddressPostalAddress;
                                tAddress2 = mCustomer.AddressPostalCity;
                                tAddress3 = mCustomer.AddressPostalCode;
                                tAddress4 = mCustomer.AddressPostalProv;
                                tAddress5 = mCustomer.AddressPostalCntry;

                                tTelNo = mCustomer.TelNumberHome;
                                tFaxNo = mCustomer.FaxNumberHome;
                                tCelNo = mCustomer.TelNumberCell;
                                tContactPerson = "";
                                tVATNo = "";

                                tEmail = mCustomer.EmailAddress;

                                // The name is built as lastname (up to 20 characters), a comma,
                                // the title (up to 9), a space and the first name (up to 9), so at
                                // most 40 characters. addCustomer then turns the comma into a
                                // space. The last argument false sets tInfo38 to "Y".
                                addCustomer(getSubstring(tFolio, 6), getSubstring(tCustDetails, 20) + "," + getSubstring(title, 9) + " " + getSubstring(firstname, 9), getSubstring(tAddress1, 30), getSubstring(tAddress2, 30), getSubstring(tAddress3, 30), getSubstring(tAddress4, 30), getSubstring(tAddress5, 30), getSubstring(tTelNo, 16), getSubstring(tFaxNo, 16), getSubstring(tContactPerson, 16), getSubstring(tVATNo, 16), getSubstring(tCelNo, 16), getSubstring(tEmail, 50), false);
                            }
                        }

                        SQLrs.Close();
                    }

                    //Export accounts
                    tStr = "SELECT AccountID,AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts")
                    + " WHERE AccountID IS NOT NULL AND IsActive="
                    + Utils.SQLBoolean(true)
                    + " AND AccountNumber IS NOT NULL AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString()
                    //Only accounts with charges or payments are exported
                    + " AND " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID IN (SELECT DISTINCT SdTransactions.AccountID FROM SdTransactions WHERE SdTransactions.AccountID IS NOT NULL  AND SdTransactions.ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

                    // Lists active accounts with an account number and transactions in this run.
                    // For month-end runs this subquery matches MonthEndID by equality, while the
                    // others use a range.
                    if (mIsDayEnd)
                    {
                        tStr += " AND SdTransactions.SalesReconID=" + mReconID.ToString();
                    }
                    else
                    {
                        tStr += " AND SdTransactions.MonthEndID=" + mReconID.ToString();
                    }
                    tStr += ")";
                    SqlCommand mySingleSCmd = new SqlCommand(tStr, myConn);
                    // Each reader is closed before the next command runs on the same connection.
                    // SqlConnection allows only one open reader at a time unless multiple active
                    // result sets are enabled.
                    SQLrs = mySingleSCmd.ExecuteReader();

                    while (SQLrs.Read())
                    {
                        Application.DoEvents();
                        tAccountID = SQLrs.GetInt32(0);
                        // A null AccountNumber becomes an empty string, and other values are
                        // trimmed. The value becomes the debtor code after it is cut to 6
                        // characters.
                        tFolio = SQLrs.IsDBNull(1) ? "" : SQLrs.GetString(1).Trim();

                        if (mAccount == null)
                        {
                            mAccount = new SdlAccount();
                        }

                        // Accounts that fail to load are skipped and produce no debtor record.
                        if (mAccount.Load(tAccountID, false))
                        {
                            tCustDetails = mAccount.name;
                            tAddress1 = mAccount.AddressPostalAddress;
                            tAddress2 = mAccount.AddressPostalCity;
                            tAddress3 = mAccount.AddressPostalCode;
                            tAddress4 = mAccount.AddressPostalProv;
                            tAddress5 = mAccount.AddressPostalCntry;

                            tTelNo = mAccount.telNo;
                            tFaxNo = mAccount.faxNo;
                            tContactPerson = "";
                            tVATNo = mAccount.VATRegNumber;
                            tCelNo = "";
                            tEmail = mAccount.emailAddress;

                            // The account name may use up to 40 characters, since it is not split
                            // into parts. pIsCompany true sets tInfo38 to "N".
                            addCustomer(getSubstring(tFolio, 6), getSubstring(tCustDetails, 40), getSubstring(tAddress1, 30), getSubstring(tAddress2, 30), getSubstring(tAddress3, 30), getSubstring(tAddress4, 30), getSubstring(tAddress5, 30), getSubstring(tTelNo, 16), getSubstring(tFaxNo, 16), getSubstring(tContactPerson, 16), getSubstring(tVATNo, 16), getSubstring(tCelNo, 16), getSubstring(tEmail, 50), true);
                        }
                    }

                    SQLrs.Close();

                    // Finds active accounts that have transactions in this run but no
                    // AccountNumber. Their names are collected into pMessage, while the export
                    // itself continues.
                    tStr = "SELECT Name,AccountTypeID FROM " + SdlCache.GetSharedTableName("SdAccounts")
                        + " WHERE AccountID IS NOT NULL AND IsActive="
                        + Utils.SQLBoolean(true)
                        + " AND AccountNumber IS NULL AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString()
                        + " AND " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID IN (SELECT DISTINCT SdTransactions.AccountID FROM SdTransactions WHERE SdTransactions.AccountID IS NOT NULL  AND SdTransactions.ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

                    if(mIsDayEnd)
                    {
                        tStr += " AND SdTransactions.SalesReconID=" + mReconID.ToString();
                    }
                    else
                    {
                        tStr += " AND SdTransactions.MonthEndID>=" + mReconID.ToString() + " AND SdTransactions.MonthEndID<=" + mReconID.ToString();
                    }
                    tStr += ")";

                    SqlCommand mySqlCommd = new SqlCommand(tStr, myConn);
                    SQLrs = mySqlCommd.ExecuteReader();

                    while (SQLrs.Read())
                    {
                        Application.DoEvents();

                        // An account is reported unless its AccountTypeID is 1 and the venue has
                        // an AccountNumber of its own. For example, type 1 with an empty venue
                        // number is still reported.
                        if (SQLrs.GetInt32(1) != 1 || String.IsNullOrEmpty(SdlCache.ActiveVenue.AccountNumber))
                        {
                            // The first name gets a leading newline and each later name gets
                            // ",\n", so two names give "\nA,\n B" without the space. A null Name
                            // adds nothing.
                            if (String.IsNullOrEmpty(pMessage))
                            {
                                pMessage += SQLrs.IsDBNull(0) ? "" : "\n" + SQLrs.GetString(0).Trim();
                            }
                            else
                            {
                                pMessage += SQLrs.IsDBNull(0) ? "" : ",\n" + SQLrs.GetString(0).Trim();
                            }
                        }
                    }
                    
                    // Wraps the collected names in an explanation. The files are still written and
                    // closed below, so the caller receives both the files and this message.
                    if (!String.IsNullOrEmpty(pMessage))
                    {
                        pMessage = "The following accounts do not have an account number and will not be exported to pastel. " + pMessage + " . "+ "\n\nPlease correct this and try again.";
                    }

                    SQLrs.Close();
                }

                // Detailed mode makes fifteen passes: five categories (sales, levies, expenses,
                // payments, reversals) for each of reservations, accounts and casual sales. Rows
                // reach the files in this call order.
                if (!mSummarised)
                {
                    //Export the exportable transactions for contacts                                     
                    getTransactionInfo(GetChargesSQLWhere(), myConn, Enums.transactionType.Reservations, Enums.incomeTypes.sales);
                    getTransactionInfo(GetLeviesSQLWhere(), myConn, Enums.transactionType.Reservations, Enums.incomeTypes.levies);
                    getTransactionInfo(GetExpensesSQLWhere(), myConn, Enums.transactionType.Reservations, Enums.incomeTypes.expenses);
                    getTransactionInfo(GetPaymentsSQLWhere(), myConn, Enums.transactionType.Reservations, Enums.incomeTypes.payments);
                    getTransactionInfo(GetReversalsSQLWhere(), myConn, Enums.transactionType.Reservations, Enums.incomeTypes.reversals);

                    //Export the exportable transactions for accounts
                    getTransactionInfo(GetChargesSQLWhere(), myConn, Enums.transactionType.Accounts, Enums.incomeTypes.sales);
                    getTransactionInfo(GetLeviesSQLWhere(), myConn, Enums.transactionType.Accounts, Enums.incomeTypes.levies);
                    getTransactionInfo(GetExpensesSQLWhere(), myConn, Enums.transactionType.Accounts, Enums.incomeTypes.expenses);
                    getTransactionInfo(GetPaymentsSQLWhere(), myConn, Enums.transactionType.Accounts, Enums.incomeTypes.payments);
                    getTransactionInfo(GetReversalsSQLWhere(), myConn, Enums.transactionType.Accounts, Enums.incomeTypes.reversals);

                    //Export the exportable transactions for casual sales
                    getTransactionInfo(GetChargesSQLWhere(), myConn, Enums.transactionType.CasualSales, Enums.incomeTypes.sales);
                    getTransactionInfo(GetLeviesSQLWhere(), myConn, Enums.transactionType.CasualSales, Enums.incomeTypes.levies);
                    getTransactionInfo(GetExpensesSQLWhere(), myConn, Enums.transactionType.CasualSales, Enums.incomeTypes.expenses);
                    getTransactionInfo(GetPaymentsSQLWhere(), myConn, Enums.transactionType.CasualSales, Enums.incomeTypes.payments);
                    getTransactionInfo(GetReversalsSQLWhere(), myConn, Enums.transactionType.CasualSales, Enums.incomeTypes.reversals);                
                }
                else
                {                                        
                    // Summarised mode joins GL codes to transactions on the key column of each
                    // category. The WHERE fragment then keeps only that category's rows for this
                    // run.
                    tStr = " FULL OUTER JOIN SdTransactions ON SdlGLCodes.ProductID=SdTransactions.ProductID"
                    + GetChargesSQLWhere();
                    getSummarisedTransactionInfo(tStr, myConn, Enums.incomeTypes.sales);

                    tStr = " FULL OUTER JOIN SdTransactions ON SdlGLCodes.LevyID=SdTransactions.LevyID"
                    + GetLeviesSQLWhere();
                    getSummarisedTransactionInfo(tStr, myConn, Enums.incomeTypes.levies);

                    tStr = " FULL OUTER JOIN SdTransactions ON SdlGLCodes.ExpenseTypeID=SdTransactions.ExpenseTypeID"
                        + GetExpensesSQLWhere();
                    getSummarisedTransactionInfo(tStr, myConn, Enums.incomeTypes.expenses);

                    tStr = " FULL OUTER JOIN SdTransactions ON SdlGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID"
                    + GetPaymentsSQLWhere();
                    getSummarisedTransactionInfo(tStr, myConn, Enums.incomeTypes.payments);

                    // Reversals may come from any category, so the join matches on any of the four
                    // key columns.
                    tStr = " FULL OUTER JOIN SdTransactions ON SdlGLCodes.ProductID=SdTransactions.ProductID"
                    + " OR  SdlGLCodes.LevyID=SdTransactions.LevyID"
                    + " OR  SdlGLCodes.PaymentTypeID=SdTransactions.PaymentTypeID"
                    + " OR  SdlGLCodes.ExpenseTypeID=SdTransactions.ExpenseTypeID"
                    + GetReversalsSQLWhere();
                    getSummarisedTransactionInfo(tStr, myConn, Enums.incomeTypes.reversals);
                }

                // Closing flushes the buffered writers. The files are only complete once this line
                // is reached.
                mCustomerSR.Close();
                mChargeSR.Close();
                mPaymentSR.Close();
                myConn.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before wrapping. Any text already placed in pMessage
                // stays as it is.
                myConn.Close();
                throw new Exception("Could not export details!", ex);
            }
        }

        /// <summary>
        /// Copies the given values into the debtor cursor, fills every other column with fixed
        /// defaults, and writes the line at once. The cursor is therefore free again when the
        /// method returns. Callers pass values that are already cut to length.
        /// </summary>
        private void addCustomer(string mFolio, string mCustDetails, string mAddress1, string mAddress2, string mAddress3, string mAddress4, string mAddress5, string mTelNo, string mFaxNo, string mContactPerson, string mVatno, string mCelno, string mEmail, bool pIsCompany)
        {
            //Folio No
            mCustomerCursor.tInfo01 = mFolio.ToUpper();

            //Name
            mCustomerCursor.tInfo02 = mCustDetails.Replace(",", " ");

            //Address details
            mCustomerCursor.tInfo031 = mAddress1;
            // The five address arguments fill the postal columns in order: address, city, code,
            // province, country for reservations and accounts. They are empty strings for the
            // guest record.
            mCustomerCursor.tInfo032 = mAddress2;
            mCustomerCursor.tInfo033 = mAddress3;
            mCustomerCursor.tInfo034 = mAddress4;
            mCustomerCursor.tInfo035 = mAddress5;

            //Tel no
            mCustomerCursor.tInfo04 = mTelNo;

            //Fax no
            mCustomerCursor.tInfo05 = mFaxNo;

            //Contact person
            mCustomerCursor.tInfo06 = mContactPerson;

            //Account type
            mCustomerCursor.tInfo07 = "0";

            //Account category
            mCustomerCursor.tInfo08 = "00";

            //Currency category
            mCustomerCursor.tInfo09 = "1";

            //Credit terms
            mCustomerCursor.tInfo10 = "";

            //Postal address details
            mCustomerCursor.tInfo111 = "";
            // These five columns are always blank.
            mCustomerCursor.tInfo112 = "";
            mCustomerCursor.tInfo113 = "";
            mCustomerCursor.tInfo114 = "";
            mCustomerCursor.tInfo115 = "";

            //Include in statment run
            mCustomerCursor.tInfo12 = "N";

            //Amount in credit terms
            mCustomerCursor.tInfo13 = "0";

            //Include age analysis
            mCustomerCursor.tInfo14 = "Y";

            //Report category
            mCustomerCursor.tInfo15 = "1";

            //Include in VAT reconciliation
            mCustomerCursor.tInfo16 = "Y";

            //Credit limit category
            mCustomerCursor.tInfo17 = SdlCache.ActiveVenue.PastelCategory.ToString();
            
            //Salesrep code
            mCustomerCursor.tInfo18 = "00";

            //Payment days
            mCustomerCursor.tInfo19 = "30";

            //Global customer code
            mCustomerCursor.tInfo20 = "999000";

            //Delivery address details
            mCustomerCursor.tInfo211 = "";
            // These five columns are always blank too.
            mCustomerCursor.tInfo212 = "";
            mCustomerCursor.tInfo213 = "";
            mCustomerCursor.tInfo214 = "";
            mCustomerCursor.tInfo215 = "";

            //VAT registration no
            mCustomerCursor.tInfo22 = mVatno;

            //Account on hold
            mCustomerCursor.tInfo23 = "N";

            //Mobile number
            mCustomerCursor.tInfo24 = mCelno;

            //Email address
            mCustomerCursor.tInfo25 = mEmail;

            //Fax mobile number
            mCustomerCursor.tInfo26 = "3";

            //Fax mobile number
            mCustomerCursor.tInfo27 = "1";

            //Bank code
            mCustomerCursor.tInfo28 = "";

            //Bank account No
            mCustomerCursor.tInfo29 = "";

            //Bank Branch code
            mCustomerCursor.tInfo30 = "";

            //Rep's discount
            mCustomerCursor.tInfo31 = "0";

            //Allow credit card payment
            mCustomerCursor.tInfo32 = "N";

            //Non-VAT customer
            mCustomerCursor.tInfo33 = "N";

            //VAT Exception appoved by SARS
            mCustomerCursor.tInfo34 = "";

            //Service Sales only for ePoS
            mCustomerCursor.tInfo35 = "";

            //Division applicable to ePOS
            mCustomerCursor.tInfo36 = "";

            //Import Transaction Date
            mCustomerCursor.tInfo37 = "";

            //Import Transaction GLAccount
            mCustomerCursor.tInfo38 = pIsCompany ? "N" : "Y";

            //Import Transaction Debitamount
            mCustomerCursor.tInfo39 = "";

            //Import Transaction Creditamount
            mCustomerCursor.tInfo40 = "";

            //Randises target customer
            mCustomerCursor.tInfo41 = "";

            //Produce Export File
            mCustomerCursor.tInfo42 = "";

            // Writes immediately, because the next addCustomer call overwrites every field of the
            // shared cursor.
            writeCustomerFile();
        }

        /// <summary>
        /// Reads the transactions of one owner type and one category, works out a GL code id for
        /// each row from the cached products, levies, expense types or payment types, and passes
        /// each row that has a GL account to addTransaction. pSQLstr must begin with " WHERE",
        /// because the owner condition is appended with " AND".
        /// </summary>
        private void getTransactionInfo(string pSQLstr, SqlConnection myConn, Enums.transactionType pTransactionType, Enums.incomeTypes pIncomeType)
        {
            string tStr = "";
            string strFolio = "-1";

            int intResID = -1;

            // These hold the last row's values between iterations. Every path below assigns them
            // again, so no value carries over from one row to the next.
            double vatPrc = 0;
            int vatID = -1;

            int pastelID = -1;
            int productTypeID;
            int pLevyID;
            int pPaymentTypeID;
            int pExpenseTypeID;

            bool isGlobalOrFinancialTransfer;                       
                                    
            bool isAccom;

            // The column layout differs by owner type. Accounts put AccountID first and
            // ReservationID ninth, reservations put ReservationID first, and casual sales have no
            // owner column. The read indexes below depend on these exact positions.
            if (pTransactionType == Enums.transactionType.Accounts)
            {
                // Reversals negate Amount and Tax1 in SQL, so a reversed sale of 100 arrives as
                // -100 and offsets the original row.
                tStr = "SELECT AccountID,ProductID,LevyID,PaymentTypeID,ExpenseTypeID," + (pIncomeType == Enums.incomeTypes.reversals ? "(Amount * -1)" : "Amount")
                + ",DateEffective,DateCreated,TransactionID,ReservationID,Comments," + (pIncomeType == Enums.incomeTypes.reversals ? "(Tax1 * -1)" : "Tax1")
                + ",Tax1_TaxID,Tax1Perc FROM SdTransactions" + pSQLstr + " AND AccountID IS NOT NULL";
            }
            else if (pTransactionType == Enums.transactionType.CasualSales)
            {
                // Casual sales are the rows that belong to neither an account nor a reservation.
                tStr = "SELECT ProductID,LevyID,PaymentTypeID,ExpenseTypeID," + (pIncomeType == Enums.incomeTypes.reversals ? "(Amount * -1)" : "Amount")
                + ",DateEffective,DateCreated,TransactionID,Comments," + (pIncomeType == Enums.incomeTypes.reversals ? "(Tax1 * -1)" : "Tax1") + ",Tax1_TaxID,Tax1Perc FROM SdTransactions"
                + pSQLstr + " AND AccountID IS NULL AND ReservationID IS NULL";
            }
            else if (pTransactionType == Enums.transactionType.Reservations)
            {
                tStr = "SELECT ReservationID,ProductID,LevyID,PaymentTypeID,ExpenseTypeID," + (pIncomeType == Enums.incomeTypes.reversals ? "(Amount * -1)" : "Amount")
                + ",DateEffective,DateCreated,TransactionID,Comments," + (pIncomeType == Enums.incomeTypes.reversals ? "(Tax1 * -1)" : "Tax1")
                + ",Tax1_TaxID,Tax1Perc FROM SdTransactions" + pSQLstr + " AND AccountID IS NULL AND ReservationID IS NOT NULL";
            }
               
            SqlCommand myCmd = new SqlCommand(tStr, myConn);
            SqlParameter myParam;
            myParam = myCmd.Parameters.Add("@DateChanged", SqlDbType.DateTime);
            myParam.Value = mReconDate;

            SqlDataReader SQLrs = myCmd.ExecuteReader();

            int transactionID;
            int fromFolio;
            decimal amount = 0;
            decimal tax = 0;
            string tDesc = "-1";
            DateTime effDate;
            DateTime created;

            while (SQLrs.Read())
            {
                Application.DoEvents();

                // Reset for each row, so a row whose lookup finds nothing has pastelID -1 and is
                // skipped, instead of reusing the previous row's GL code.
                pastelID = -1;
                fromFolio = -1;

                if (pTransactionType == Enums.transactionType.CasualSales)
                {
                    // Casual sales have no owner. The "-1" folio is replaced with "CASH01" inside
                    // addTransaction.
                    strFolio = "-1";

                    productTypeID = Utils.SQLGetId(SQLrs, 0);
                    pLevyID = Utils.SQLGetId(SQLrs, 1);
                    pPaymentTypeID = Utils.SQLGetId(SQLrs, 2);
                    pExpenseTypeID = Utils.SQLGetId(SQLrs, 3);
                    amount = SQLrs.GetDecimal(4);
                    effDate = SQLrs.GetDateTime(5);
                    created = SQLrs.GetDateTime(6);
                    transactionID = Utils.SQLGetId(SQLrs, 7);
                    tDesc = Utils.SQLGetString(SQLrs, 8);
                    tax = SQLrs.GetDecimal(9);
                    vatID = Utils.SQLGetId(SQLrs, 10);
                    // A null Tax1Perc becomes 0, which then fails the percentage match in
                    // addTransaction's tax selection.
                    vatPrc = Convert.ToDouble(SQLrs.IsDBNull(11) ? 0 : SQLrs.GetDouble(11));
                    intResID = -1;
                }
                else
                {
                    if (pTransactionType == Enums.transactionType.Reservations)
                    {
                        intResID = Utils.SQLGetId(SQLrs, 0);
                        // A reservation's folio is its id, so it matches the debtor code written
                        // earlier for that reservation.
                        strFolio = intResID.ToString();
                    }
                    else if (pTransactionType == Enums.transactionType.Accounts)
                    {
                        // An account's folio is looked up from the AccountID through
                        // SdlAccount.GetAccountNumber, once per row.
                        strFolio = SdlAccount.GetAccountNumber(Utils.SQLGetId(SQLrs, 0));
                    }

                    productTypeID = Utils.SQLGetId(SQLrs, 1);
                    pLevyID = Utils.SQLGetId(SQLrs, 2);
                    pPaymentTypeID = Utils.SQLGetId(SQLrs, 3);
                    pExpenseTypeID = Utils.SQLGetId(SQLrs, 4);
                    amount = SQLrs.GetDecimal(5);
                    effDate = SQLrs.GetDateTime(6);
                    created = SQLrs.GetDateTime(7);
                    transactionID = Utils.SQLGetId(SQLrs, 8);

                    if (pTransactionType == Enums.transactionType.Reservations)
                    {
                        tDesc = Utils.SQLGetString(SQLrs, 9);
                        tax = SQLrs.GetDecimal(10);
                        vatID = Utils.SQLGetId(SQLrs, 11);
                        vatPrc = Convert.ToDouble(SQLrs.IsDBNull(12) ? 0 : SQLrs.GetDouble(12));
                    }
                    else if (pTransactionType == Enums.transactionType.Accounts)
                    {
                        // Account rows also carry a ReservationID. It is passed as pFromFolio, so
                        // the description becomes "reservation id - comments" when it is above
                        // zero.
                        intResID = Utils.SQLGetId(SQLrs, 9);
                        tDesc = Utils.SQLGetString(SQLrs, 10);
                        tax = SQLrs.GetDecimal(11);
                        vatID = Utils.SQLGetId(SQLrs, 12);
                        vatPrc = Convert.ToDouble(SQLrs.IsDBNull(13) ? 0 : SQLrs.GetDouble(13));
                    }
                }

                // A negative payment type id marks the row as a charge. It goes to the Sales file
                // and takes the recon month as its reference.
                isGlobalOrFinancialTransfer = (pPaymentTypeID < 0);
                // A positive product that is not flagged as non-accommodation counts as
                // accommodation, which changes the tax code chosen in addTransaction.
                isAccom = (productTypeID > 0 && !SdlCache.IsNonAccommodation(productTypeID));

                #region Find Pastel ID

                // For charges the key is checked in this order: product, then levy, then expense
                // type. Only the first positive one is looked up, and the cache search stops at
                // the first match.
                if (isGlobalOrFinancialTransfer)
                {
                    if (productTypeID > 0)
                    {
                        foreach (SdhProduct tProd in SdlCache.Products)
                        {
                            if (tProd.ProductID == productTypeID)
                            {
                                // GetGLCodeID takes the product, payment type, expense type and
                                // levy ids in those positions, with -1 for the unused ones.
                                pastelID = SdlGLCode.GetGLCodeID(tProd.ProductID, -1, -1, -1);

                                // fromFolio holds the matched source id and is passed to
                                // addTransaction as pProdPayExpID.
                                fromFolio = tProd.ProductID;

                                break;
                            }
                        }
                    }
                    else if (pLevyID > 0)
                    {
                        foreach (Structs.LevyInfo tLevy in SdlCache.Levies)
                        {
                            if (tLevy.mLevyID == pLevyID)
                            {
                                pastelID = SdlGLCode.GetGLCodeID(-1, -1, -1, tLevy.mLevyID);

                                fromFolio = tLevy.mLevyID;

                                break;
                            }
                        }
                    }
                    else if (pExpenseTypeID > 0)
                    {
                        foreach (SdlExpenseType tExpenseType in SdlCache.ExpenseTypes)
                        {
                            if (tExpenseType.ExpenseTypeID == pExpenseTypeID)
                            {
                                pastelID = SdlGLCode.GetGLCodeID(-1, -1, tExpenseType.ExpenseTypeID, -1);

                                fromFolio = tExpenseType.ExpenseTypeID;

                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Rows that are not charges are looked up by payment type only. A zero payment
                    // type id leaves pastelID at -1, and the row is dropped.
                    if (pPaymentTypeID > 0)
                    {
                        foreach (SdlPaymentType tPayType in SdlCache.PaymentTypes)
                        {
                            if (tPayType.PaymentTypeID == pPaymentTypeID)
                            {
                                pastelID = SdlGLCode.GetGLCodeID(-1, tPayType.PaymentTypeID, -1, -1);

                                fromFolio = tPayType.PaymentTypeID;

                                break;
                            }
                        }
                    }
                }

                #endregion

                #region Export Records

                // A row is written only if a GL code id was found and that code has a non-empty
                // GLAccount. Every other row is left out of the files without any message.
                if (pastelID > 0)
                {
                    mGLCode.Load(pastelID);

                    if (mGLCode.GLAccount != string.Empty)
                    {
                        // Payments are dated by DateCreated and all other rows by DateEffective.
                        // The folio is cut to 7 characters.
                        addTransaction(transactionID, fromFolio, isGlobalOrFinancialTransfer, (pLevyID > 0), isAccom, pPaymentTypeID > 0 ? created : effDate, getSubstring(strFolio, 7), amount, vatID, vatPrc, tax, intResID, tDesc);

                        // GenerateReversal adds a second row against the code's ReverseAccount
                        // with the amount and tax negated. For example, 100 and 15 give a mirror
                        // row of -100 and -15.
                        if (mGLCode.GenerateReversal == true)
                        {
                            addTransaction(transactionID, fromFolio, isGlobalOrFinancialTransfer, (pLevyID > 0), isAccom, pPaymentTypeID > 0 ? created : effDate, getSubstring(mGLCode.ReverseAccount, 7), amount * -1, vatID, vatPrc, tax * -1, intResID, tDesc);
                        }
                    }
                }

                #endregion
            }

            SQLrs.Close();
        }

        /// <summary>
        /// Sums transactions per GL account for one category and writes one summarised row per
        /// group. pSQLstr supplies the join and the WHERE fragment. mGroupAccounts decides whether
        /// the groups are also split by account.
        /// </summary>
        private void getSummarisedTransactionInfo(string pSQLstr, SqlConnection myConn, Enums.incomeTypes pIncomeType)
        {
            int pastelID = -1;
            string tStr = "";
            string strFolio = "-1";

            double vatPrc = 0;
            int vatID = -1;

            int pAccountID;
            int productTypeID;
            int pLevyID;
            int pPaymentTypeID;
            bool isGlobalOrFinancialTransfer;
            bool isAccom;

            decimal tBalance;
            decimal tTmpBalance;
            
            // The correlated subqueries choose one GLCodeID, ProductID and LevyID among the codes
            // that share the grouped GLAccount, because those columns are not part of the GROUP
            // BY. The summed Amount and Tax1 are negated for reversals.
            tStr = "SELECT SdlGLCodes.GLAccount,(SELECT TOP 1 SdlGLCodes_5.GLCodeID FROM SdlGLCodes AS SdlGLCodes_5 WHERE (GLAccount = SdlGLCodes.GLAccount)),(SELECT TOP 1 SdlGLCodes_1.ProductID FROM SdlGLCodes AS SdlGLCodes_1 WHERE (GLAccount = SdlGLCodes.GLAccount)),(SELECT TOP 1 SdlGLCodes_2.LevyID FROM SdlGLCodes AS SdlGLCodes_2 WHERE (GLAccount = SdlGLCodes.GLAccount))"
            + (pIncomeType == Enums.incomeTypes.reversals ? ",(SUM(SdTransactions.Amount) * -1)" : ",SUM(SdTransactions.Amount)")
            + (pIncomeType == Enums.incomeTypes.reversals ? ",(SUM(SdTransactions.Tax1) * -1)" : ",SUM(SdTransactions.Tax1)")
            + ",SdTransactions.Tax1_TaxID,SdTransactions.Tax1Perc,SdTransactions.PaymentTypeID";

            if (mGroupAccounts)
            {
                // When grouping, AccountID is selected at position 9 and added to the GROUP BY
                // below, so the query stays valid.
                tStr += ",SdTransactions.AccountID";
            }

            tStr += " FROM SdlGLCodes" + pSQLstr
                + " GROUP BY SdlGLCodes.GLAccount";

            if (mGroupAccounts)
            {
                tStr += ",SdTransactions.AccountID";
            }

            // Rows are also split by tax id, tax percentage and payment type. One GL account can
            // therefore give several rows, one per rate and payment type.
            tStr += ",SdTransactions.Tax1_TaxID,SdTransactions.Tax1Perc,SdTransactions.PaymentTypeID";
            // The HAVING clause drops groups that sum to zero, so fully reversed amounts produce
            // no row. Results come out ordered by GL account.
            tStr += " HAVING (SUM(SdTransactions.Amount) <> 0) ORDER BY SdlGLCodes.GLAccount";

            SqlCommand myCmd = new SqlCommand(tStr, myConn);
            SqlParameter myParam;
            myParam = myCmd.Parameters.Add("@DateChanged", SqlDbType.DateTime);
            myParam.Value = mReconDate;
            SqlDataReader sqlrs = myCmd.ExecuteReader();

            while (sqlrs.Read())
            {
                Application.DoEvents();

                // Position 0, the GLAccount text, is not read, because the code is reloaded from
                // the GLCodeID at position 1.
                pastelID = Utils.SQLGetId(sqlrs, 1);
                productTypeID = Utils.SQLGetId(sqlrs, 2);
                pLevyID = Utils.SQLGetId(sqlrs, 3);
                tBalance = sqlrs.GetDecimal(4);
                // Despite its name, tTmpBalance is the summed tax and becomes pVatAmount.
                tTmpBalance = sqlrs.GetDecimal(5);
                vatID = Utils.SQLGetId(sqlrs, 6);
                vatPrc = Convert.ToDouble(sqlrs.IsDBNull(7) ? 0 : sqlrs.GetDouble(7));

                pPaymentTypeID = Utils.SQLGetId(sqlrs, 8);

                if (mGroupAccounts)
                {
                    pAccountID = Utils.SQLGetId(sqlrs, 9);

                    // A grouped row that has an AccountID posts to that account's number. A row
                    // without one posts to the guest control account, which matches the single
                    // guest debtor written in Export.
                    if (pAccountID > 0)
                    {
                        strFolio = SdlAccount.GetAccountNumber(pAccountID);
                    }
                    else
                    {
                        strFolio = SdlCache.ActiveVenue.PastelGuestControlAccount;
                    }
                }
                else
                {
                    // An ungrouped summary posts every row to the debtor control account that
                    // Export checked for emptiness.
                    strFolio = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                }

                isGlobalOrFinancialTransfer = (pPaymentTypeID < 0);
                isAccom = (productTypeID > 0 && !SdlCache.IsNonAccommodation(productTypeID));

                if (pastelID > 0)
                {
                    mGLCode.Load(pastelID);

                    if (mGLCode.GLAccount != string.Empty)
                    {
                        // The GL account, description and default account are passed as values, so
                        // addSummarisedTransaction does not depend on mGLCode itself.
                        addSummarisedTransaction(isGlobalOrFinancialTransfer, (pLevyID > 0), (isAccom), getSubstring(strFolio, 7), tBalance, vatID, vatPrc, tTmpBalance, mGLCode.GLAccount, mGLCode.GLAccountDescription, mGLCode.DefaultAccount);

                        if (mGLCode.GenerateReversal == true)
                        {
                            // The accommodation flag is worked out again inline and gives the same
                            // value as isAccom.
                            addSummarisedTransaction(isGlobalOrFinancialTransfer, (pLevyID > 0), (productTypeID > 0 && !SdlCache.IsNonAccommodation(productTypeID)), getSubstring(mGLCode.ReverseAccount, 7), tBalance * -1, vatID, vatPrc, tTmpBalance * -1, mGLCode.GLAccount, mGLCode.GLAccountDescription, mGLCode.DefaultAccount);
                        }
                    }
                }
            }

            sqlrs.Close();
        }

        /// <summary>
        /// Turns a calendar month into a financial period counted from the month after the venue's
        /// YearEnd. With YearEnd 2, month 3 gives 1, month 12 gives 10, month 1 gives 11 and month
        /// 2 gives 12. When YearEnd is 12, the period equals the month.
        /// </summary>
        private int getPeriod(DateTime pEffDate)
        {
            int retPeriod;

            if (pEffDate.Month <= SdlCache.ActiveVenue.YearEnd)
            {
                retPeriod = pEffDate.Month + 12 - SdlCache.ActiveVenue.YearEnd;
            }
            else
            {
                retPeriod = pEffDate.Month - SdlCache.ActiveVenue.YearEnd;
            }

            return retPeriod;
        }

        /// <summary>
        /// Fills the transaction cursor for one detailed row and writes it to the Sales file for
        /// charges or the Receipts file otherwise. It reads mGLCode, so the caller must have loaded
        /// the matching code. pProdPayExpID and pIsLevy are not used here.
        /// </summary>
        private void addTransaction(int pTranID, int pProdPayExpID, bool pIsCharge, bool pIsLevy, bool pIsAccom, DateTime pEffDate, string pFolio, decimal pAmount, int pVatID, double pVatPerc, decimal pVatAmount, int pFromFolio, string pDesc)
        {
            // The "-1" folio used for casual sales becomes the fixed code "CASH01" before it is
            // used as the account or the reference.
            if (pFolio == "-1")
            {
                pFolio = "CASH01";
            }

            mTransactionCursor.tInfo01 = getPeriod(pEffDate);

            // The date is written as dd/MM/yyyy with zero padding, separate from any culture
            // setting.
            mTransactionCursor.tInfo02 = alterDate(pEffDate.Day) + "/" + alterDate(pEffDate.Month) + "/" + pEffDate.Year.ToString();

            // The venue's GDCCharacter sets the account width below: 7 characters when it is "G",
            // otherwise 6.
            mTransactionCursor.tInfo03 = SdlCache.ActiveVenue.GDCCharacter;

            // A non-blank DefaultAccount on the GL code replaces the row's folio as the account
            // column. For example, default "SALES01" is used for every row of that code, whatever
            // the reservation.
            if (mGLCode.DefaultAccount.Trim() != "")
            {
                if (mTransactionCursor.tInfo03 == "G")
                {
                    mTransactionCursor.tInfo04 = getSubstring(mGLCode.DefaultAccount, 7);
                }
                else
                {
                    mTransactionCursor.tInfo04 = getSubstring(mGLCode.DefaultAccount, 6);
                }
            }
            else
            {
                if (mTransactionCursor.tInfo03 == "G")
                {
                    mTransactionCursor.tInfo04 = getSubstring(pFolio.ToUpper(), 7);
                }
                else
                {
                    mTransactionCursor.tInfo04 = getSubstring(pFolio.ToUpper(), 6);
                }
            }

            // Charges take the recon month as their reference, formatted as "MMMyyyy" in the
            // current culture. Other rows use the folio, cut to 8 characters.
            if (pIsCharge)
            {
                mTransactionCursor.tInfo05 = mReconDate.ToString("MMMyyyy");
            }
            else
            {
                mTransactionCursor.tInfo05 = getSubstring(pFolio.ToUpper(), 8);
            }

            // When an owner reservation id is given, it is placed in front of the comments, and
            // the result is cut to 36 characters. For example, 1234 and "Room" give "1234 - Room".
            if (pFromFolio > 0)
            {
                String transName = pFromFolio.ToString() + " - " + pDesc;

                mTransactionCursor.tInfo06 = getSubstring(transName, 36);
            }
            else
            {
                mTransactionCursor.tInfo06 = getSubstring(pDesc, 36);
            }

            mTransactionCursor.tInfo07 = pAmount;

            // Tax code choice: no tax id gives the zero-rated code. Accommodation gives the
            // standard accommodation code, or the long-stay code when the rule percentage matches
            // the row's percentage or the row's percentage is 8.4. Other rows use the tax's own
            // reference number when the percentages match and that number is positive, and
            // otherwise the primary code.
            int tTaxID = SdlCache.ActiveVenue.ZeroRatedTaxCode;
            if (pVatID > 0)
            {
                Structs.TaxInfo tTax = SdhTaxes.GetTaxInfo(pVatID);

                //Added for Long stay
                if (pIsAccom)
                {
                    tTaxID = SdlCache.ActiveVenue.StandardAccommodationTaxCode;

                    // The percentages are doubles compared exactly, so the match holds only when
                    // the stored values are identical.
                    if (tTax.mRulePercentage == pVatPerc || pVatPerc == 8.4)
                    {
                        tTaxID = SdlCache.ActiveVenue.LongStayTaxCode;
                    }
                }
                else
                {
                    if (tTax.mRulePercentage == pVatPerc && tTax.mRuleRefNumber > 0)
                    {
                        tTaxID = tTax.mRuleRefNumber;
                    }
                    else
                    {
                        tTaxID = SdlCache.ActiveVenue.PrimaryTaxCode;
                    }
                }
            }

            mTransactionCursor.tInfo08 = tTaxID;

            mTransactionCursor.tInfo09 = pVatAmount;

            // tInfo11 is always blank. tInfo12 is the GL account of the loaded code, cut to 7
            // characters. tInfo13 to tInfo17 are always 0, and tInfo18 repeats the amount.
            mTransactionCursor.tInfo11 = "";

            // GetGLAccount is given mGLCode.GLCodeID, so the loaded code decides the GL column as
            // well as the default account.
            mTransactionCursor.tInfo12 = getSubstring(SdlGLCode.GetGLAccount(mGLCode.GLCodeID), 7);
            mTransactionCursor.tInfo13 = 0;
            mTransactionCursor.tInfo14 = 0;
            mTransactionCursor.tInfo15 = 0;
            mTransactionCursor.tInfo16 = 0;
            mTransactionCursor.tInfo17 = 0;
            mTransactionCursor.tInfo18 = pAmount;

            // Charges leave this column blank, and all other rows get "A".
            if (pIsCharge)
            {
                mTransactionCursor.tInfo10 = "";
            }
            else
            {
                mTransactionCursor.tInfo10 = "A";
            }

            // The destination follows pIsCharge: negative payment type ids go to Sales, all others
            // to Receipts.
            if (pIsCharge)
            {
                writeTransactionFile(mChargeSR);
            }
            else
            {
                writeTransactionFile(mPaymentSR);
            }
        }

        /// <summary>
        /// Summarised version of addTransaction. The period and date come from mReconDate instead
        /// of a row date, the description is the GL account description, and the GL column comes
        /// from pGLAccount. There is no "CASH01" substitution, because the folio is always a
        /// control account or an account number.
        /// </summary>
        private void addSummarisedTransaction(bool pIsCharge, bool pIsLevy, bool pIsAccom, string pFolio, decimal pAmount, int pVatID, double pVatPerc, decimal pVatAmount, string pGLAccount, string pGLAccountDescription, string pGLDefaultAccount)
        {
            mTransactionCursor.tInfo01 = getPeriod(mReconDate);

            mTransactionCursor.tInfo02 = alterDate(mReconDate.Day) + "/" + alterDate(mReconDate.Month) + "/" + mReconDate.Year.ToString();

            mTransactionCursor.tInfo03 = SdlCache.ActiveVenue.GDCCharacter;

            // As in addTransaction, a non-blank GL default account replaces the folio. The width
            // is 7 for "G" and 6 otherwise.
            if (pGLDefaultAccount.Trim() != "")
            {
                if (mTransactionCursor.tInfo03 == "G")
                {
                    mTransactionCursor.tInfo04 = getSubstring(pGLDefaultAccount, 7);
                }
                else
                {
                    mTransactionCursor.tInfo04 = getSubstring(pGLDefaultAccount, 6);
                }
            }
            else
            {
                if (mTransactionCursor.tInfo03 == "G")
                {
                    mTransactionCursor.tInfo04 = getSubstring(pFolio.ToUpper(), 7);
                }
                else
                {
                    mTransactionCursor.tInfo04 = getSubstring(pFolio.ToUpper(), 6);
                }
            }

            if (pIsCharge)
            {
                mTransactionCursor.tInfo05 = mReconDate.ToString("MMMyyyy");
            }
            else
            {
                mTransactionCursor.tInfo05 = getSubstring(pFolio.ToUpper(), 8);
            }

            // No owner or comment goes into the description, because a summarised row stands for
            // many transactions.
            mTransactionCursor.tInfo06 = getSubstring(pGLAccountDescription, 36);

            mTransactionCursor.tInfo07 = pAmount;

            int tTaxID = SdlCache.ActiveVenue.ZeroRatedTaxCode;

            // Uses the same tax code rules as addTransaction, applied to the group's tax id and
            // percentage.
            if (pVatID > 0)
            {
                Structs.TaxInfo tTax = SdhTaxes.GetTaxInfo(pVatID);

                //Added for Long stay
                if (pIsAccom)
                {
                    tTaxID = SdlCache.ActiveVenue.StandardAccommodationTaxCode;

                    if (tTax.mRulePercentage == pVatPerc || pVatPerc == 8.4)
                    {
                        tTaxID = SdlCache.ActiveVenue.LongStayTaxCode;
                    }
                }
                else
                {
                    if (tTax.mRulePercentage == pVatPerc && tTax.mRuleRefNumber > 0)
                    {
                        tTaxID = tTax.mRuleRefNumber;
                    }
                    else
                    {
                        tTaxID = SdlCache.ActiveVenue.PrimaryTaxCode;
                    }
                }
            }

            mTransactionCursor.tInfo08 = tTaxID;
            mTransactionCursor.tInfo09 = pVatAmount;
            mTransactionCursor.tInfo11 = "";
            // pGLAccount is cut to 7 characters, the same width as the detailed rows use.
            mTransactionCursor.tInfo12 = getSubstring(pGLAccount, 7);
            mTransactionCursor.tInfo13 = 0;
            mTransactionCursor.tInfo14 = 0;
            mTransactionCursor.tInfo15 = 0;
            mTransactionCursor.tInfo16 = 0;
            mTransactionCursor.tInfo17 = 0;
            mTransactionCursor.tInfo18 = pAmount;

            if (pIsCharge)
            {
                mTransactionCursor.tInfo10 = "";
            }
            else
            {
                mTransactionCursor.tInfo10 = "A";
            }

            if (pIsCharge)
            {
                writeTransactionFile(mChargeSR);
            }
            else
            {
                writeTransactionFile(mPaymentSR);
            }
        }

        /// <summary>
        /// Writes the debtor cursor as 54 fields in declaration order. Each field is wrapped in
        /// double quotes and the fields are separated by commas. Field text is written as it is, so
        /// any quote inside a value appears unchanged in the line.
        /// </summary>
        private void writeCustomerFile()
        {
            mCustomerSR.WriteLine("\""
                + mCustomerCursor.tInfo01 + stringQuotes()
                + mCustomerCursor.tInfo02 + stringQuotes()
                + stringNA(mCustomerCursor.tInfo031) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo032) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo033) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo034) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo035) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo04) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo05) + stringQuotes()
                + stringNA(mCustomerCursor.tInfo06) + stringQuotes()
                + mCustomerCursor.tInfo07 + stringQuotes()
                + mCustomerCursor.tInfo08 + stringQuotes()
                + mCustomerCursor.tInfo09 + stringQuotes()
                + mCustomerCursor.tInfo10 + stringQuotes()
                + mCustomerCursor.tInfo111 + stringQuotes()
                + mCustomerCursor.tInfo112 + stringQuotes()
                + mCustomerCursor.tInfo113 + stringQuotes()
                + mCustomerCursor.tInfo114 + stringQuotes()
                + mCustomerCursor.tInfo115 + stringQuotes()
                + mCustomerCursor.tInfo12 + stringQuotes()
                + mCustomerCursor.tInfo13 + stringQuotes()
                + mCustomerCursor.tInfo14 + stringQuotes()
                + mCustomerCursor.tInfo15 + stringQuotes()
                + mCustomerCursor.tInfo16 + stringQuotes()
                + mCustomerCursor.tInfo17 + stringQuotes()
                + mCustomerCursor.tInfo18 + stringQuotes()
                + mCustomerCursor.tInfo19 + stringQuotes()
                + mCustomerCursor.tInfo20 + stringQuotes()
                + mCustomerCursor.tInfo211 + stringQuotes()
                + mCustomerCursor.tInfo212 + stringQuotes()
                + mCustomerCursor.tInfo213 + stringQuotes()
                + mCustomerCursor.tInfo214 + stringQuotes()
                + mCustomerCursor.tInfo215 + stringQuotes()
                + mCustomerCursor.tInfo22 + stringQuotes()
                + mCustomerCursor.tInfo23 + stringQuotes()
                + mCustomerCursor.tInfo24 + stringQuotes()
                + mCustomerCursor.tInfo25 + stringQuotes()
                + mCustomerCursor.tInfo26 + stringQuotes()
                + mCustomerCursor.tInfo27 + stringQuotes()
                + mCustomerCursor.tInfo28 + stringQuotes()
                + mCustomerCursor.tInfo29 + stringQuotes()
                + mCustomerCursor.tInfo30 + stringQuotes()
                + mCustomerCursor.tInfo31 + stringQuotes()
                + mCustomerCursor.tInfo32 + stringQuotes()
                + mCustomerCursor.tInfo33 + stringQuotes()
                + mCustomerCursor.tInfo34 + stringQuotes()
                + mCustomerCursor.tInfo35 + stringQuotes()
                + mCustomerCursor.tInfo36 + stringQuotes()
                + mCustomerCursor.tInfo37 + stringQuotes()
                + mCustomerCursor.tInfo38 + stringQuotes()
                + mCustomerCursor.tInfo39 + stringQuotes()
                + mCustomerCursor.tInfo40 + stringQuotes()
                + mCustomerCursor.tInfo41 + stringQuotes()
                + mCustomerCursor.tInfo42
                + "\"");
        }

        /// <summary>
        /// Writes the transaction cursor as 18 quoted fields. The numbers use ToString, so decimal
        /// separators follow the current culture.
        /// </summary>
        private void writeTransactionFile(StreamWriter sr)
        {
            sr.WriteLine("\""
                + mTransactionCursor.tInfo01.ToString() + stringQuotes()
                + mTransactionCursor.tInfo02 + stringQuotes()
                + mTransactionCursor.tInfo03 + stringQuotes()
                + mTransactionCursor.tInfo04 + stringQuotes()
                + mTransactionCursor.tInfo05 + stringQuotes()
                + mTransactionCursor.tInfo06 + stringQuotes()
                + mTransactionCursor.tInfo07.ToString() + stringQuotes()
                + mTransactionCursor.tInfo08.ToString() + stringQuotes()
                + mTransactionCursor.tInfo09.ToString() + stringQuotes()
                + mTransactionCursor.tInfo10 + stringQuotes()
                + mTransactionCursor.tInfo11 + stringQuotes()
                + mTransactionCursor.tInfo12 + stringQuotes()
                + mTransactionCursor.tInfo13.ToString() + stringQuotes()
                + mTransactionCursor.tInfo14.ToString() + stringQuotes()
                + mTransactionCursor.tInfo15.ToString() + stringQuotes()
                + mTransactionCursor.tInfo16.ToString() + stringQuotes()
                + mTransactionCursor.tInfo17.ToString() + stringQuotes()
                + mTransactionCursor.tInfo18.ToString()
                + "\"");
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Trims the string and keeps at most lenght characters. For example, "  ABCDEFGH " with 6
        /// gives "ABCDEF", and "AB " gives "AB". The argument must not be null, because Trim is
        /// called on it directly.
        /// </summary>
        private string getSubstring(string tStr, int lenght)
        {
            string retStr;

            if (tStr.Trim().Length > lenght)
            {
                retStr = tStr.Trim().Substring(0, lenght);
            }
            else
            {
                retStr = tStr.Trim();
            }
            return retStr.Trim();
        }

        /// <summary>
        /// Turns null or empty into an empty string, so the field is written as "" either way.
        /// </summary>
        private string stringNA(string pString)
        {
            if (string.IsNullOrEmpty(pString))
                return "";
            else
                return pString;
        }

        /// <summary>
        /// Closes one field and opens the next. With the opening quote at the start of a line and
        /// the closing quote at its end, every field comes out quoted.
        /// </summary>
        private string stringQuotes()
        {
            return "\",\"";
        }

        /// <summary>
        /// Pads values below 10 with a leading zero: 7 gives "07" and 12 gives "12". This keeps
        /// day, month and time parts two digits wide.
        /// </summary>
        private string alterDate(int pDte)
        {
            string dte;

            if (pDte < 10)
            {
                dte = "0" + pDte.ToString();
            }
            else
            {
                dte = pDte.ToString();
            }

            return dte;
        }

        #endregion   

        #region Pastel Payments

        /// <summary>
        /// Charge filter for this instance: mReconID is used for both ends of the range, and
        /// day-end follows mIsDayEnd.
        /// </summary>
        public string GetChargesSQLWhere()
        {
            return getChargeSQLWhere(mReconID, mReconID, mIsDayEnd);
        }

        /// <summary>
        /// Static overload for a range of month-end ids. It always uses the month-end columns.
        /// </summary>
        public static string GetChargesSQLWhere(int pFromMonthEndID, int pToMonthEndID)
        {
            return getChargeSQLWhere(pFromMonthEndID, pToMonthEndID, false);
        }

        /// <summary>
        /// Returns a fragment that starts with " WHERE", so callers can add further " AND"
        /// conditions or place it after a join. A day-end filter uses only pFromMonthEndID, and
        /// pToMonthEndID is ignored.
        /// </summary>
        private static string getChargeSQLWhere(int pFromMonthEndID, int pToMonthEndID, bool pIsDayEnd)
        {
            string tStr = " WHERE SdTransactions.ProductID IS NOT NULL AND ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

            if (pIsDayEnd)
            {
                tStr += " AND SdTransactions.SalesReconID=" + pFromMonthEndID.ToString();
            }
            else
            {
                tStr += " AND SdTransactions.MonthEndID>=" + pFromMonthEndID.ToString() + " AND SdTransactions.MonthEndID<=" + pToMonthEndID.ToString();
            }

            return tStr;
        }

        /// <summary>
        /// Levy filter for this instance. It uses mReconID and mIsDayEnd in the same way as the
        /// charge filter.
        /// </summary>
        public string GetLeviesSQLWhere()
        {
            return getLeviesSQLWhere(mReconID, mReconID, mIsDayEnd);
        }

        /// <summary>
        /// Static month-end levy filter over a range of ids.
        /// </summary>
        public static string GetLeviesSQL(int pFromMonthEndID, int pToMonthEndID)
        {
            return getLeviesSQLWhere(pFromMonthEndID, pToMonthEndID, false);
        }

        /// <summary>
        /// The same form as the charge filter, keyed on a non-null LevyID.
        /// </summary>
        private static string getLeviesSQLWhere(int pFromMonthEndID, int pToMonthEndID, bool pIsDayEnd)
        {
            string tStr = " WHERE SdTransactions.LevyID IS NOT NULL AND ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

            if (pIsDayEnd)
            {
                tStr += " AND SdTransactions.SalesReconID=" + pFromMonthEndID.ToString();
            }
            else
            {
                tStr += " AND SdTransactions.MonthEndID>=" + pFromMonthEndID.ToString() + " AND SdTransactions.MonthEndID<=" + pToMonthEndID.ToString();
            }

            return tStr;
        }

        /// <summary>
        /// Expense filter for this instance. It uses mReconID and mIsDayEnd.
        /// </summary>
        public string GetExpensesSQLWhere()
        {
            return getExpensesSQLWhere(mReconID, mReconID, mIsDayEnd);
        }

        public static string GetExpensesSQLWhere(int pFromMonthEndID, int pToMonthEndID)
        {
            return getExpensesSQLWhere(pFromMonthEndID, pToMonthEndID, false);
        }

        /// <summary>
        /// The same form as the charge filter, keyed on a non-null ExpenseTypeID.
        /// </summary>
        private static string getExpensesSQLWhere(int pFromMonthEndID, int pToMonthEndID, bool pIsDayEnd)
        {
            string tStr = " WHERE SdTransactions.ExpenseTypeID IS NOT NULL AND ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

            if (pIsDayEnd)
            {
                tStr += " AND SdTransactions.SalesReconID=" + pFromMonthEndID.ToString();
            }
            else
            {
                tStr += " AND SdTransactions.MonthEndID>=" + pFromMonthEndID.ToString() + " AND SdTransactions.MonthEndID<=" + pToMonthEndID.ToString();
            }

            return tStr;
        }

        /// <summary>
        /// Payment filter for this instance. It uses mReconID and mIsDayEnd.
        /// </summary>
        public string GetPaymentsSQLWhere()
        {
            return getPaymentsSQLWhere(mReconID, mReconID, mIsDayEnd);
        }

        public static string GetPaymentsSQLWhere(int pFromMonthEndID, int pToMonthEndID)
        {
            return getPaymentsSQLWhere(pFromMonthEndID, pToMonthEndID, false);
        }

        /// <summary>
        /// The same form as the charge filter, keyed on a non-null PaymentTypeID.
        /// </summary>
        private static string getPaymentsSQLWhere(int pFromMonthEndID, int pToMonthEndID, bool pIsDayEnd)
        {
            string tStr = " WHERE SdTransactions.PaymentTypeID IS NOT NULL AND ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

            if (pIsDayEnd)
            {
                tStr += " AND SdTransactions.SalesReconID=" + pFromMonthEndID.ToString();
            }
            else
            {
                tStr += " AND SdTransactions.MonthEndID>=" + pFromMonthEndID.ToString() + " AND SdTransactions.MonthEndID<=" + pToMonthEndID.ToString();
            }

            return tStr;
        }

        /// <summary>
        /// Reversal filter for this instance. It uses mReconID and mIsDayEnd.
        /// </summary>
        public string GetReversalsSQLWhere()
        {
            return getReversalsSQLWhere(mReconID, mReconID, mIsDayEnd);
        }

        public static string GetReversalsSQLWhere(int pFromMonthEndID, int pToMonthEndID)
        {
            return getReversalsSQLWhere(pFromMonthEndID, pToMonthEndID, false);
        }

        /// <summary>
        /// Reversals are the rows with a Cancel_TransactionID. They are filtered on the Reversed_
        /// recon columns, so a reversal falls in the run in which it was reversed.
        /// </summary>
        private static string getReversalsSQLWhere(int pFromMonthEndID, int pToMonthEndID, bool pIsDayEnd)
        {
            string tStr = " WHERE SdTransactions.Cancel_TransactionID IS NOT NULL AND ExcludeMonthEnds="
                        + Utils.SQLBoolean(false);

            if (pIsDayEnd)
            {
                tStr += " AND SdTransactions.Reversed_SalesReconID=" + pFromMonthEndID.ToString();
            }
            else
            {
                tStr += " AND SdTransactions.Reversed_MonthEndID>=" + pFromMonthEndID.ToString() + " AND SdTransactions.Reversed_MonthEndID<=" + pToMonthEndID.ToString();
            }

            return tStr;
        }

        #endregion

        #region Accounting Summaries

        /// <summary>
        /// Writes a Suppliers file with a header row and, for each GRV invoice whose Reference
        /// parses to a matching invoice id, one row per tax rate for general-expense lines and one
        /// row per rate for the other lines. Returns true when the file was written, and false on
        /// empty input or on any exception.
        /// </summary>
        public bool AccountingSummarySuppliersExport(List<Structs.AccountingGRVInvoices> pGRVInvoices, List<SdhInvoice> pInvoices, DateTime pDate)
        {
            // A null or empty list returns false before any folder or file is touched.
            if (pGRVInvoices == null || pGRVInvoices.Count <= 0)
                return false;

            try
            {
                string tPath = AppDomain.CurrentDomain.BaseDirectory + "\\Accounting\\";
                string tDte = alterDate(pDate.Day);
                string tMth = alterDate(pDate.Month);
                string tYear = pDate.Year.ToString();
                string tDateStr = tDte + tMth + tYear;
                string tHr = alterDate(pDate.Hour);
                string tMin = alterDate(pDate.Minute);
                string tSec = alterDate(pDate.Second);
                string tTimeStr = tHr + tMin + tSec;

                // Uses the same export-path defaulting and trailing-backslash rule as Export. The
                // saved venue path is therefore shared by both kinds of export.
                if (SdlCache.ActiveVenue.ExportPath.Trim() == "" | SdlCache.ActiveVenue.ExportPath.Trim() == AppDomain.CurrentDomain.BaseDirectory + "\\")
                {
                    SdlCache.ActiveVenue.UpdateExportPath(tPath);
                }

                if (!SdlCache.ActiveVenue.ExportPath.Trim().EndsWith("\\"))
                {
                    SdlCache.ActiveVenue.UpdateExportPath(SdlCache.ActiveVenue.ExportPath.Trim() + "\\");
                }

                tPath = SdlCache.ActiveVenue.ExportPath;

                if (!Directory.Exists(tPath))
                {
                    Directory.CreateDirectory(tPath);
                }

                if (File.Exists(tPath + tDateStr.Trim() + "Suppliers" + tTimeStr.Trim() + ".csv"))
                {
                    File.Delete(tPath + tDateStr.Trim() + "Suppliers" + tTimeStr.Trim() + ".csv");
                }

                // The using block closes and flushes the file even when an exception leaves the
                // loop early.
                using (StreamWriter mChargeSR = new StreamWriter(tPath + tDateStr.Trim() + "Suppliers" + tTimeStr.Trim() + ".csv"))
                {
                    // The header row is quoted like the data rows. Its blank and fixed entries
                    // keep the column count equal to the rows below.
                    mChargeSR.WriteLine("\""
                        + "Month" + stringQuotes()
                        + "Date" + stringQuotes()
                        + stringQuotes()
                        + "Inv nr" + stringQuotes()
                        + "Supplier Code" + stringQuotes()
                        + "Supplier name" + stringQuotes()
                        + "Tax Incl" + stringQuotes()
                        + "Tax %" + stringQuotes()
                        + "Tax" + stringQuotes()
                        + stringQuotes()
                        + stringQuotes()
                        + "GL Code" + stringQuotes()
                        + "1" + stringQuotes()
                        + "1" + stringQuotes()
                        + "0" + stringQuotes()
                        + "0" + stringQuotes()
                        + "0" + stringQuotes()
                        + "Tax Incl"
                        + "\""
                        );

                    decimal tValue = 0;
                    decimal tTaxAmt = 0;

                    // int.TryParse leaves tInvID at 0 when Reference is not a number, for example
                    // "GRV-12". Such invoices then fail the positive id check and produce no rows.
                    for (int i = 0; i < pGRVInvoices.Count; i++)
                    {
                        int tInvID = -1;

                        if(!String.IsNullOrEmpty(pGRVInvoices[i].Reference))
                        {
                            int.TryParse(pGRVInvoices[i].Reference, out tInvID);
                        }

                        if (tInvID > 0)
                        {
                            for (int j = 0; j < pInvoices.Count; j++)
                            {
                                if (tInvID == pInvoices[j].InvoiceID)
                                {
                                    // Collects each distinct Tax1Perc on the invoice once. For
                                    // example, lines at 15, 15 and 0 give the list 15, 0.
                                    List<double> tTaxPercList = new List<double>();

                                    for (int k = 0; k < pInvoices[j].Transactions.Count; k++)
                                    {
                                        if (!tTaxPercList.Contains(pInvoices[j].Transactions[k].Tax1Perc))
                                        {
                                            tTaxPercList.Add(pInvoices[j].Transactions[k].Tax1Perc);
                                        }
                                    }

                                    // First pass: totals the general-expense product lines for
                                    // each rate. Rates whose total is zero produce no row.
                                    for (int l = 0; l < tTaxPercList.Count; l++)
                                    {
                                        tValue = 0;
                                        tTaxAmt = 0;

                                        getBalance(tInvID, pInvoices[j].Transactions, true, out tValue, out tTaxAmt, tTaxPercList[l]);

                                        if (tValue != 0)
                                        {                                             
                                            // The month column is the calendar month shifted back
                                            // by two: month 3 gives 1, month 1 gives 11 and month
                                            // 2 gives 12. It does not use the venue's YearEnd.
                                            mChargeSR.WriteLine("\""
                                                + ((pDate.Month) > 2 ? pDate.Month - 2 : 10 + pDate.Month) + stringQuotes()
                                                + pGRVInvoices[i].InvoiceDate.ToShortDateString() + stringQuotes()
                                                + stringQuotes()
                                                + pGRVInvoices[i].Reference + stringQuotes()
                                                + pGRVInvoices[i].SupplierCode + stringQuotes()
                                                + pGRVInvoices[i].SupplierName + stringQuotes()
                                                + tValue.ToString() + stringQuotes()
                                                + tTaxPercList[l].ToString("0.00") + stringQuotes()
                                                + tTaxAmt.ToString() + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + pGRVInvoices[i].GLCode + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + tValue.ToString()
                                                + "\""
                                                );
                                        }
                                    }

                                    // Second pass: totals every other line, including lines
                                    // without a product, for each rate. The two passes split each
                                    // invoice between general expenses and everything else.
                                    for (int l = 0; l < tTaxPercList.Count; l++)
                                    {
                                        tValue = 0;
                                        tTaxAmt = 0;

                                        getBalance(tInvID, pInvoices[j].Transactions, false, out tValue, out tTaxAmt, tTaxPercList[l]);

                                        if (tValue != 0)
                                        {
                                            
                                            mChargeSR.WriteLine("\""
                                                + ((pDate.Month) > 2 ? pDate.Month - 2 : 10 + pDate.Month) + stringQuotes()
                                                + pGRVInvoices[i].InvoiceDate.ToShortDateString() + stringQuotes()
                                                + stringQuotes()
                                                + pGRVInvoices[i].Reference + stringQuotes()
                                                + pGRVInvoices[i].SupplierCode + stringQuotes()
                                                + pGRVInvoices[i].SupplierName + stringQuotes()
                                                + tValue.ToString() + stringQuotes()
                                                + tTaxPercList[l].ToString("0.00") + stringQuotes()
                                                + tTaxAmt.ToString() + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + pGRVInvoices[i].GLCode + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + stringQuotes()
                                                + tValue.ToString()
                                                + "\""
                                                );
                                        }
                                    }

                                    // Only the first invoice with the matching id is used for each
                                    // GRV entry.
                                    break;
                                }
                            }

                        }
                    }
                }

                // Returns true once the file is closed, even when no GRV entry matched an invoice
                // and only the header was written.
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into a false return, not rethrown.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return false;
        }

        /// <summary>
        /// Writes a Sales file with one row per distinct GL code and tax percentage among rows that
        /// have no positive payment type. Each row gives the total including tax, the tax, and the
        /// total excluding tax, posted against the debtor control account. Returns false on empty
        /// input or on any exception.
        /// </summary>
        public bool AccountingSummarySalesExport(List<Structs.AccountingTransStruct> pTransactions, DateTime pDate)
        {
            if (pTransactions == null || pTransactions.Count <= 0)
                return false;

            try
            {
                string tPath = AppDomain.CurrentDomain.BaseDirectory + "\\Accounting\\";
                string tDte = alterDate(pDate.Day);
                string tMth = alterDate(pDate.Month);
                string tYear = pDate.Year.ToString();
                string tDateStr = tDte + tMth + tYear;
                string tHr = alterDate(pDate.Hour);
                string tMin = alterDate(pDate.Minute);
                string tSec = alterDate(pDate.Second);
                string tTimeStr = tHr + tMin + tSec;

                if (SdlCache.ActiveVenue.ExportPath.Trim() == "" | SdlCache.ActiveVenue.ExportPath.Trim() == AppDomain.CurrentDomain.BaseDirectory + "\\")
                {
                    SdlCache.ActiveVenue.UpdateExportPath(tPath);
                }

                if (!SdlCache.ActiveVenue.ExportPath.Trim().EndsWith("\\"))
                {
                    SdlCache.ActiveVenue.UpdateExportPath(SdlCache.ActiveVenue.ExportPath.Trim() + "\\");
                }

                tPath = SdlCache.ActiveVenue.ExportPath;

                if (!Directory.Exists(tPath))
                {
                    Directory.CreateDirectory(tPath);
                }

                if (File.Exists(tPath + tDateStr.Trim() + "Sales" + tTimeStr.Trim() + ".csv"))
                {
                    File.Delete(tPath + tDateStr.Trim() + "Sales" + tTimeStr.Trim() + ".csv");
                }

                using (StreamWriter mExportSR = new StreamWriter(tPath + tDateStr.Trim() + "Sales" + tTimeStr.Trim() + ".csv"))
                {
                    mExportSR.WriteLine("\""
                        + "Month" + stringQuotes()
                        + "Date" + stringQuotes()
                        + stringQuotes()
                        + "Debtor control account " + stringQuotes()
                        + "Month" + stringQuotes()
                        + "GL sales account description" + stringQuotes()
                        + "Tax Incl" + stringQuotes()
                        + "Tax %" + stringQuotes()
                        + "Tax" + stringQuotes()
                        + stringQuotes()
                        + stringQuotes()
                        + "Tax Excl" + stringQuotes()
                        + "1" + stringQuotes()
                        + "1" + stringQuotes()
                        + "0" + stringQuotes()
                        + "0" + stringQuotes()
                        + "0" + stringQuotes()
                        + "Tax Incl"
                        + "\""
                        );

                    // Keys are built as GLCode, then "|", then the percentage text. For example,
                    // "4000|15" and "4000|0" are kept apart.
                    List<string> tGLCodeList = new List<string>();

                    decimal tValue = 0;
                    decimal tTaxAmt = 0;

                    for (int i = 0; i < pTransactions.Count; i++)
                    {
                        // The GL code list makes each combination of code and tax percentage
                        // appear once, and getBalance sums the rows sharing that code and rate.
                        if (pTransactions[i].PaymentTypeID <= 0 && !tGLCodeList.Contains(pTransactions[i].GLCode + "|" + pTransactions[i].TaxPercentage.ToString()))
                        {
                            tGLCodeList.Add(pTransactions[i].GLCode + "|" + pTransactions[i].TaxPercentage.ToString());

                            tValue = 0;
                            tTaxAmt = 0;

                            getBalance(pTransactions[i], pTransactions, out tValue, out tTaxAmt);
                                                        
                            // Each row is dated pDate and uses the venue's GDC character and the
                            // debtor control account. The excluded amount is tValue minus tTaxAmt,
                            // so 115.00 with tax 15.00 gives 100.00.
                            mExportSR.WriteLine("\""
                                + ((pDate.Month) > 2 ? pDate.Month - 2 : 10 + pDate.Month) + stringQuotes()
                                + pDate.ToShortDateString() + stringQuotes()
                                + SdlCache.ActiveVenue.GDCCharacter + stringQuotes()
                                + SdlCache.ActiveVenue.PastelDebtorControlAccount + stringQuotes()
                                + stringQuotes()
                                + pTransactions[i].GLDescription + stringQuotes()
                                + tValue.ToString("0.00") + stringQuotes()
                                + pTransactions[i].TaxPercentage.ToString("0.00") + stringQuotes()
                                + tTaxAmt.ToString("0.00") + stringQuotes()
                                + stringQuotes()
                                + stringQuotes()
                                + (tValue - tTaxAmt).ToString("0.00") + stringQuotes()
                                + stringQuotes()
                                + stringQuotes()
                                + stringQuotes()
                                + stringQuotes()
                                + stringQuotes()
                                + tValue.ToString("0.00")
                                + "\""
                                );
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return false;
        }


        /// <summary>
        /// Sums Amount and TaxAmount over every row in pTrans that has the same GLCode and
        /// TaxPercentage as pTran, including pTran itself. Rows are matched on code and rate only,
        /// whatever their payment type.
        /// </summary>
        private void getBalance(Structs.AccountingTransStruct pTran, List<Structs.AccountingTransStruct> pTrans, out decimal pBalance, out decimal pTaxBalance)
        {
            pBalance = 0;
            pTaxBalance = 0;

            try
            {
                for (int i = 0; i < pTrans.Count; i++)
                {
                    if (pTran.GLCode == pTrans[i].GLCode && pTran.TaxPercentage == pTrans[i].TaxPercentage)
                    {
                        decimal tAmount = pTrans[i].Amount;
                        decimal tTaxAmount = pTrans[i].TaxAmount;

                        // Rows flagged AdjustNegativeAmount have their sign flipped, unless they
                        // are refunds or have the Refund expense type. For example, 100 plus an
                        // adjusted 30 gives 70.
                        if (pTrans[i].AdjustNegativeAmount && !pTrans[i].IsReFund && pTrans[i].ExpenseTypeID != (int)Enums.ExpenseTypes.Refund)
                        {
                            tAmount *= -1;
                            tTaxAmount *= -1;
                        }

                        pBalance += tAmount;
                        pTaxBalance += tTaxAmount;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged, and the totals gathered up to that point are returned.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }

        /// <summary>
        /// Sums Amount and Tax1 over the lines whose Tax1Perc equals pTaxPerc exactly. pGenExpense
        /// chooses between general-expense product lines and all other lines, so the two calls
        /// split the invoice without counting any line twice. pInvoiceID is not read.
        /// </summary>
        private void getBalance(int pInvoiceID, List<SdhTransaction> pTrans, bool pGenExpense, out decimal pBalance, out decimal pTaxBalance, double pTaxPerc)
        {
            pBalance = 0;
            pTaxBalance = 0;

            // A null or empty list returns totals of 0, and the caller then writes no row for that
            // rate.
            if (pTrans == null || pTrans.Count <= 0)
                return;

            try
            {
                for (int i = 0; i < pTrans.Count; i++)
                {
                    if(pTrans[i].Tax1Perc == pTaxPerc)
                    {
                        // IsGeneralExpense is checked only for positive product ids. Lines with no
                        // product always fall into the non-general group.
                        if (pTrans[i].ProductID > 0 && SdlCache.IsGeneralExpense(pTrans[i].ProductID) && pGenExpense)
                        {
                            pBalance += pTrans[i].Amount;
                            pTaxBalance += pTrans[i].Tax1;
                        }
                        else if ((pTrans[i].ProductID <= 0 || !SdlCache.IsGeneralExpense(pTrans[i].ProductID)) && !pGenExpense)
                        {
                            pBalance += pTrans[i].Amount;
                            pTaxBalance += pTrans[i].Tax1;
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
        }

        #endregion               
    }
}
