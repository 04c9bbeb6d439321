/*
 * Builds the CSV files for one closed accounting export: debtor accounts, sales and receipts, plus
 * suppliers and supplier invoices unless the active venue excludes them. The export's closing date
 * names the files and sets the period on every transaction row. DoExport opens the writers and
 * fetches each kind of record as JSON objects. It maps each record through addCustomer or
 * addTransaction, which fill a shared cursor struct and hand it to a writer method. That method
 * emits one quoted line to the file chosen by TranType. Writers are closed at the end, and the
 * first export of an ID saves a posting date.
 */
namespace BelraBex
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;

    public class SdlPastelSageExport
    {
        //general..
        private int mExportID;
        /// <summary>
        /// Closing date of the export. It supplies the file name stamp, the period on every
        /// transaction row, and the cut-off after which a payment counts as a deposit.
        /// </summary>
        private DateTime mExportDate;
        /// <summary>
        /// One writer per output file. The two supplier writers stay null when the venue excludes
        /// suppliers, so every use of them is guarded by the same venue flag.
        /// </summary>
        private StreamWriter mCustomerSR;
        private StreamWriter mSupplierSR;
        private StreamWriter mChargeSR;
        private StreamWriter mPaymentSR;
        private StreamWriter mSupplierInvoiceSR;
        /// <summary>
        /// Reused for every row. Each add call sets every field and writes the cursor straight
        /// away, so nothing from the previous row has to be cleared.
        /// </summary>
        private CustomerStruct mCustomerCursor;
        private TransactionStruct mTransactionCursor;
        GarletorGLCode mGLCode = new GarletorGLCode();
        GarletorContact mCustomer = new GarletorContact(-1);
        GarletorAccount mAccount = new GarletorAccount();
        #region CONSTRUCTORS
        /// <summary>
        /// The closing date is read once here, so the writers and the periods use the date as it
        /// stood when the object was built.
        /// </summary>
        public SdlPastelSageExport(int pExportID)
        {
            mExportID = pExportID;
            mExportDate = GarletorAccountingExports.GetClosedAccountingDate(mExportID);
            if (mCustomer == null)
            {
                mCustomer = new GarletorContact(-1);
            }
            if (mAccount == null)
            {
                mAccount = new GarletorAccount();
            }
            if (mGLCode == null)
            {
                mGLCode = new GarletorGLCode();
            }
        }
        #endregion

        /// <summary>
        /// Works out the export folder and stores it back on the venue when it is empty or lacks a
        /// trailing backslash. It then deletes any files with the same names and opens fresh
        /// writers. DoExport calls this before any add call, and every add call needs the writers
        /// open.
        /// </summary>
        private void createWriters()
        {
            string filename;
            string filedate;
            string fileyear;
            string filetime;
            // Fallback folder: an Accounting subfolder under the application's base directory.
            string strExportPath = AppDomain.CurrentDomain.BaseDirectory + "\\Accounting\\";
            // Ensures a non-empty stored export path ends in a backslash before the later checks,
            // because file names are appended to it directly.
            if (GarletorCache.ActiveVenue.ExportPath.Trim() != "" && !GarletorCache.ActiveVenue.ExportPath.Trim().EndsWith("\\"))
            {
                GarletorCache.ActiveVenue.UpdateExportPath(GarletorCache.ActiveVenue.ExportPath.Trim() + "\\");
            }
            // An empty path, or one that points at the base directory itself, is replaced by the
            // fallback. The fallback is saved on the venue, so later exports reuse it.
            if (GarletorCache.ActiveVenue.ExportPath.Trim() == "" || GarletorCache.ActiveVenue.ExportPath.Trim() == AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\")
            {
                GarletorCache.ActiveVenue.UpdateExportPath(strExportPath);
            }
            // Re-read after the updates above, so the path used below is the stored one.
            strExportPath = GarletorCache.ActiveVenue.ExportPath;
            if (!Directory.Exists(strExportPath))
            {
                Directory.CreateDirectory(strExportPath);
            }

            // The name stem is day, month and year as DDMMYYYY, and the stamp is hour, minute and
            // second as HHMMSS. Each file is named stem + kind + stamp + ".csv", for example the
            // "Debtors" file. alterDate zero-pads single digits, so 7 becomes "07".
            string tDay = this.alterDate(mExportDate.Day);
            filedate = this.alterDate(mExportDate.Month);
            fileyear = mExportDate.Year.ToString();
            filename = tDay + filedate + fileyear;
            string thour = this.alterDate(mExportDate.Hour);
            string tsec = this.alterDate(mExportDate.Minute);
            string tmin = this.alterDate(mExportDate.Second);
            filetime = thour + tsec + tmin;

            // Deleting first means the append-mode writers below start empty. Re-running an export
            // with the same closing date replaces the earlier files instead of adding to them. The
            // supplier files are removed even when suppliers are excluded.
            if (File.Exists(strExportPath + filename.Trim() + "Debtors" + filetime.Trim() + ".csv")) { File.Delete(strExportPath + filename.Trim() + "Debtors" + filetime.Trim() + ".csv"); }
            if (File.Exists(strExportPath + filename.Trim() + "Suppliers" + filetime.Trim() + ".csv")) { File.Delete(strExportPath + filename.Trim() + "Suppliers" + filetime.Trim() + ".csv"); }

            if (File.Exists(strExportPath + filename.Trim() + "Sales" + filetime.Trim() + ".csv")) { File.Delete(strExportPath + filename.Trim() + "Sales" + filetime.Trim() + ".csv"); }
            if (File.Exists(strExportPath + filename.Trim() + "Receipts" + filetime.Trim() + ".csv")) { File.Delete(strExportPath + filename.Trim() + "Receipts" + filetime.Trim() + ".csv"); }
            if (File.Exists(strExportPath + filename.Trim() + "SupplierInvoices" + filetime.Trim() + ".csv")) { File.Delete(strExportPath + filename.Trim() + "SupplierInvoices" + filetime.Trim() + ".csv"); }

            mCustomerSR = new StreamWriter(strExportPath + filename.Trim() + "Debtors" + filetime.Trim() + ".csv", append: true);
            mChargeSR = new StreamWriter(strExportPath + filename.Trim() + "Sales" + filetime.Trim() + ".csv", append: true);
            mPaymentSR = new StreamWriter(strExportPath + filename.Trim() + "Receipts" + filetime.Trim() + ".csv", append: true);
            // Supplier writers are opened only when suppliers are included. closeWriters and
            // DoExport test the same flag, so it must not change while an export runs.
            if (!GarletorCache.ActiveVenue.PastelExludeSuppliersGRVs)
            {
                mSupplierSR = new StreamWriter(strExportPath + filename.Trim() + "Suppliers" + filetime.Trim() + ".csv", append: true);
                mSupplierInvoiceSR = new StreamWriter(strExportPath + filename.Trim() + "SupplierInvoices" + filetime.Trim() + ".csv", append: true);
            }
        }
        /// <summary>
        /// Closing flushes the buffered lines to disk; the files are complete only after this call.
        /// </summary>
        private void closeWriters()
        {
            mCustomerSR.Close();
            mChargeSR.Close();
            mPaymentSR.Close();
            if (!GarletorCache.ActiveVenue.PastelExludeSuppliersGRVs)
            {
                mSupplierSR.Close();
                mSupplierInvoiceSR.Close();
            }
        }
        /// <summary>
        /// Runs the sections in a fixed order: debtors, sales, credit notes with their receipts,
        /// payments, expense allocations, and then suppliers and supplier invoices when included. A
        /// section whose fetch returns false is skipped and writes nothing. Returns true on
        /// success. Any error is logged and rethrown wrapped, so the method never returns false.
        /// </summary>
        public bool DoExport()
        {
            string sql = "";
            try
            {

                // Checked before anything is written. An export that already has DateExported
                // counts as a re-export, and its posting date is left unchanged.
                bool IsReExport = SBase.Utils.CountRows("GarletorAccountingExports", "WHERE DateExported IS NOT NULL AND AccountingExportID=" + mExportID.ToString()) > 0 ? true : false;
                createWriters();
                #region DEBTORS
                List<Newtonsoft.Json.Linq.JObject> Debtors = new List<Newtonsoft.Json.Linq.JObject>();
                // Each debtor is written to the debtors file as a company account. Every listed
                // key must be present on the JSON object, because ToString is called on the lookup
                // directly.
                if (GarletorAccountingExports.Debtors(false, ref Debtors, mExportID, mExportID, out sql))
                    foreach (Newtonsoft.Json.Linq.JObject Debtor in Debtors)
                        this.addCustomer(TranType.Debtor, Debtor["AccountNumber"].ToString(), Debtor["Name"].ToString(), Debtor["PostalAddress01"].ToString(), Debtor["PostalAddress02"].ToString(), Debtor["PostalAddress03"].ToString(), Debtor["PostalAddress04"].ToString(), Debtor["PostalAddress05"].ToString(), Debtor["Telephone"].ToString(), Debtor["Fax"].ToString(), Debtor["TaxReference"].ToString(), Debtor["Mobile"].ToString(), Debtor["Email"].ToString(), pIsCompany: true);
                #endregion DEBTORS

                #region SALES
                List<Newtonsoft.Json.Linq.JObject> Sales = new List<Newtonsoft.Json.Linq.JObject>();
                // Each invoice line becomes a Sale row when IsCharge is true and a Receipt row
                // otherwise. The account is the invoice's own account number when AccID is
                // positive, else the venue's guest control account. The reference is prefixed with
                // the reservation number: ResID 1234 and description "Room" give "1234 - Room",
                // while ResID 0 gives just "Room". The pIsAccom key marks accommodation lines for
                // the tax code choice.
                if (GarletorAccountingExports.TaxInvoices(false, ref Sales, false, mExportID, mExportID, out sql, -1))
                {
                    foreach (Newtonsoft.Json.Linq.JObject Sale in Sales)
                    {
                        int ResID = Convert.ToInt32(Sale["ResID"]);
                        int AccID = Convert.ToInt32(Sale["AccID"]);
                        foreach (Newtonsoft.Json.Linq.JToken SaleDetail in Sale["Lines"])
                            this.addTransaction(Convert.ToBoolean(SaleDetail["IsCharge"]) ? TranType.Sale : TranType.Receipt,
                              Convert.ToDateTime(Sale["DueDate"]),
                              AccID > 0 ? Sale["AccountNumber"].ToString() : GarletorCache.ActiveVenue.PastelGuestControlAccount,
                              Sale["InvoiceID"].ToString(),
                              (ResID > 0 ? ResID.ToString() + " - " : "") + SaleDetail["Description"]?.ToString(),
                              Convert.ToDecimal(SaleDetail["Total"]),
                              Convert.ToInt32(SaleDetail["TaxID"]),
                              Convert.ToDouble(SaleDetail["TaxPercentageNonDivided"]),
                              Convert.ToDecimal(SaleDetail["Tax"]),
                              SaleDetail["Code"].ToString(),
                              Convert.ToBoolean(SaleDetail["pIsAccom"]),
                              false
                          );
                    }
                }
                #endregion SALES

                #region CREDIT NOTES
                List<Newtonsoft.Json.Linq.JObject> CreditNotes = new List<Newtonsoft.Json.Linq.JObject>();
                List<Newtonsoft.Json.Linq.JObject> Receipts = new List<Newtonsoft.Json.Linq.JObject>();
                // Credit note lines use the same mapping as sales, but with amount and tax
                // negated: a line total of 100 with tax 15 is written as -100 and -15. Receipts
                // returned with the credit notes go to the receipts file with their total negated,
                // no tax ID and their own GL code.
                if (GarletorAccountingExports.CreditNotes(false, ref CreditNotes, ref Receipts, false, mExportID, mExportID, out sql, -1))
                {
                    foreach (Newtonsoft.Json.Linq.JObject CreditNote in CreditNotes)
                    {
                        int ResID = Convert.ToInt32(CreditNote["ResID"]);
                        int AccID = Convert.ToInt32(CreditNote["AccID"]);
                        foreach (Newtonsoft.Json.Linq.JToken CreditNoteDetail in CreditNote["Lines"])
                            this.addTransaction(Convert.ToBoolean(CreditNoteDetail["IsCharge"]) ? TranType.Sale : TranType.Receipt, Convert.ToDateTime(CreditNote["DueDate"]), AccID > 0 ? CreditNote["AccountNumber"].ToString() : GarletorCache.ActiveVenue.PastelGuestControlAccount, CreditNote["InvoiceID"].ToString(), (ResID > 0 ? ResID.ToString() + " - " : "") + CreditNoteDetail["Description"]?.ToString(), Convert.ToDecimal(CreditNoteDetail["Total"]) * -1, Convert.ToInt32(CreditNoteDetail["TaxID"]), Convert.ToDouble(CreditNoteDetail["TaxPercentageNonDivided"]), Convert.ToDecimal(CreditNoteDetail["Tax"]) * -1, CreditNoteDetail["Code"].ToString(), Convert.ToBoolean(CreditNoteDetail["pIsAccom"]), false);
                    }
                    foreach (Newtonsoft.Json.Linq.JObject Receipt in Receipts)
                    {
                        int ResID = Convert.ToInt32(Receipt["ResID"]);
                        int AccID = Convert.ToInt32(Receipt["AccID"]);
                        this.addTransaction(TranType.Receipt, Convert.ToDateTime(Receipt["Date"]), AccID > 0 ? Receipt["AccountNumber"].ToString() : GarletorCache.ActiveVenue.PastelGuestControlAccount, Receipt["InvoiceID"].ToString(), (ResID > 0 ? ResID.ToString() + " - " : "") + Receipt["GLDesc"]?.ToString(), Convert.ToDecimal(Receipt["Total"]) * -1, -1, 0, 0, Receipt["GLCode"].ToString(), false, false);
                    }
                }
                #endregion CREDIT NOTES

                #region RECEIPTS
                List<Newtonsoft.Json.Linq.JObject> Payments = new List<Newtonsoft.Json.Linq.JObject>();
                // Payments go to the receipts file with the total negated and no tax. The document
                // number is the reservation number, or empty when ResID is not positive.
                if (GarletorAccountingExports.Payments(false, ref Payments, mExportID, mExportID, out sql, -1))
                {
                    foreach (Newtonsoft.Json.Linq.JObject Payment in Payments)
                    {
                        int ResID = Convert.ToInt32(Payment["ResID"]);
                        int AccID = Convert.ToInt32(Payment["AccID"]);
                        string pGLCode = Payment["GLCode"].ToString();
                        string pGLDesc = Payment["GLDesc"].ToString();
                        // A payment whose effective date is after the export's closing date is
                        // treated as a deposit. The venue's deposit code and description replace
                        // the payment's own, each only when the venue value is set.
                        if (Convert.ToDateTime(Payment["DateEffective"]) > mExportDate)
                        {
                            pGLCode = string.IsNullOrEmpty(GarletorCache.ActiveVenue.PastelDepositCode) ? pGLCode : GarletorCache.ActiveVenue.PastelDepositCode;
                            pGLDesc = string.IsNullOrEmpty(GarletorCache.ActiveVenue.PastelDepositDescription) ? pGLDesc : GarletorCache.ActiveVenue.PastelDepositDescription;
                        }
                        this.addTransaction(TranType.Receipt, Convert.ToDateTime(Payment["Date"]),
                            AccID > 0 ? Payment["AccountNumber"].ToString() : GarletorCache.ActiveVenue.PastelGuestControlAccount,
                            ResID > 0 ? ResID.ToString() : "",
                            pGLDesc,
                            Convert.ToDecimal(Payment["Total"]) * -1, -1, 0, 0, pGLCode);
                    }
                }
                #endregion RECEIPTS

                #region Expense Allocations
                List<Newtonsoft.Json.Linq.JObject> ExpenseAllocations = new List<Newtonsoft.Json.Linq.JObject>();
                // Expense allocations go to the sales file with their positive total and their own
                // tax figures. They are not flagged as accommodation or write-off.
                if (GarletorAccountingExports.ExpenseAllocations(false, ref ExpenseAllocations, mExportID, mExportID, out sql, -1))
                {
                    foreach (Newtonsoft.Json.Linq.JObject ExpenseAllocation in ExpenseAllocations)
                    {
                        int ResID = Convert.ToInt32(ExpenseAllocation["ResID"]);
                        int AccID = Convert.ToInt32(ExpenseAllocation["AccID"]);

                        this.addTransaction(TranType.Sale, Convert.ToDateTime(ExpenseAllocation["Date"]),
                          AccID > 0 ? ExpenseAllocation["AccountNumber"].ToString() : GarletorCache.ActiveVenue.PastelGuestControlAccount,
                          ResID > 0 ? ResID.ToString() : "",
                          ExpenseAllocation["GLDesc"].ToString(),
                          Convert.ToDecimal(ExpenseAllocation["Total"]),
                          Convert.ToInt32(ExpenseAllocation["TaxID"]),
                          Convert.ToDouble(ExpenseAllocation["TaxPercentageNonDivided"]),
                          Convert.ToDecimal(ExpenseAllocation["Tax"]),
                          ExpenseAllocation["GLCode"].ToString());

                    }
                }
                #endregion Expense Allocations

                if (!GarletorCache.ActiveVenue.PastelExludeSuppliersGRVs)
                {
                    #region SUPPLIERS .....................................................................................................................................................................
                    List<Newtonsoft.Json.Linq.JObject> Suppliers = new List<Newtonsoft.Json.Linq.JObject>();
                    // Suppliers reuse addCustomer, and the Supplier type sends their rows to the
                    // suppliers file instead of the debtors file.
                    if (GarletorAccountingExports.Suppliers(false, ref Suppliers, mExportID, mExportID, out sql, Enums.ReportAccountingType.CloseAndPost))
                    {
                        foreach (Newtonsoft.Json.Linq.JObject Supplier in Suppliers)
                        {
                            this.addCustomer(TranType.Supplier, Supplier["AccountNumber"].ToString(), Supplier["Name"].ToString(), Supplier["PostalAddress01"].ToString(), Supplier["PostalAddress02"].ToString(), Supplier["PostalAddress03"].ToString(), Supplier["PostalAddress04"].ToString(), Supplier["PostalAddress05"].ToString(), Supplier["Telephone"].ToString(), Supplier["Fax"].ToString(), Supplier["TaxReference"].ToString(), Supplier["Mobile"].ToString(), Supplier["Email"].ToString(), pIsCompany: true);
                        }
                    }
                    #endregion SUPPLIERS .....................................................................................................................................................................

                    #region SUPPLIER INVOICES 
                    List<Newtonsoft.Json.Linq.JObject> SupplierInvoices = new List<Newtonsoft.Json.Linq.JObject>();
                    // Each supplier invoice line is a Supplier row, typed "C", on the supplier
                    // invoices file. The account code is the supplier name cut to six upper-case
                    // characters, and the document number is the order number. The description,
                    // tax ID and GL code come from venue settings, not from the line.
                    if (GarletorAccountingExports.SupplierInvoices(false, ref SupplierInvoices, mExportID, mExportID, out sql, -1))
                    {
                        foreach (Newtonsoft.Json.Linq.JObject SupplierInvoice in SupplierInvoices)
                        {
                            foreach (Newtonsoft.Json.Linq.JToken SupplierInvoiceDetail in SupplierInvoice["Lines"])
                            {
                                this.addTransaction(TranType.Supplier, Convert.ToDateTime(SupplierInvoice["Date"]), SupplierInvoice["SupplierName"].ToString(), SupplierInvoice["OrderNumber"].ToString(), GarletorCache.ActiveVenue.PastelSupplierDescription, Convert.ToDecimal(SupplierInvoiceDetail["Total"]), GarletorCache.ActiveVenue.PastelSupplierTaxID, Convert.ToDouble(SupplierInvoiceDetail["TaxPercentageNonDivided"]), Convert.ToDecimal(SupplierInvoiceDetail["Tax"]), GarletorCache.ActiveVenue.PastelSupplierCode, false, true);
                            }
                        }
                    }
                    #endregion SUPPLIER INVOICES 
                }
                // Closed before the posting date is saved, so the date is recorded only once the
                // files have been written out.
                closeWriters();



                // Only the first export of this ID saves a posting date.
                if (!IsReExport)
                {
                    GarletorAccountingExports.SavePostingDate(mExportID, Enums.ReportAccountingType.CloseAndPost);
                }

            }
            catch (Exception ex)
            {
                // Logged as an SQL-type entry, then rethrown with the original exception kept as
                // the inner exception.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.SQL);
                throw new Exception("Could not export details!", ex);
            }
            return true;
        }
        /// <summary>
        /// Maps one account onto the customer cursor and writes it as one line. Text fields are
        /// trimmed and cut to width: code 6 upper-case characters, name 40 with commas turned into
        /// spaces, addresses 30, phone, fax and mobile 16, VAT number 20, email 52. Every other
        /// column gets a fixed value. Only the Debtor and Supplier types write anything, and a null
        /// argument throws inside getSubstring.
        /// </summary>
        private void addCustomer(TranType pTranType, string mFolio, string mCustDetails, string mAddress1, string mAddress2, string mAddress3, string mAddress4, string mAddress5, string mTelNo, string mFaxNo, string mVatno, string mCelno, string mEmail, bool pIsCompany = true)
        {
            this.mCustomerCursor.tInfo01 = this.getSubstring(mFolio.ToUpper(), 6);
            this.mCustomerCursor.tInfo02 = this.getSubstring(mCustDetails.Replace(",", " "), 40);
            this.mCustomerCursor.tInfo031 = this.getSubstring(mAddress1, 30);
            this.mCustomerCursor.tInfo032 = this.getSubstring(mAddress2, 30);
            this.mCustomerCursor.tInfo033 = this.getSubstring(mAddress3, 30);
            this.mCustomerCursor.tInfo034 = this.getSubstring(mAddress4, 30);
            this.mCustomerCursor.tInfo035 = this.getSubstring(mAddress5, 30);
            this.mCustomerCursor.tInfo04 = this.getSubstring(mTelNo, 16);
            this.mCustomerCursor.tInfo05 = this.getSubstring(mFaxNo, 16);
            this.mCustomerCursor.tInfo06 = "";
            this.mCustomerCursor.tInfo07 = "0";
            this.mCustomerCursor.tInfo08 = "00";
            this.mCustomerCursor.tInfo09 = "1";
            this.mCustomerCursor.tInfo10 = "";
            this.mCustomerCursor.tInfo111 = "";
            this.mCustomerCursor.tInfo112 = "";
            this.mCustomerCursor.tInfo113 = "";
            this.mCustomerCursor.tInfo114 = "";
            this.mCustomerCursor.tInfo115 = "";
            this.mCustomerCursor.tInfo12 = "N";
            this.mCustomerCursor.tInfo13 = "0";
            this.mCustomerCursor.tInfo14 = "Y";
            this.mCustomerCursor.tInfo15 = "1";
            this.mCustomerCursor.tInfo16 = "Y";
            // The venue category is cut to its first two characters.
            this.mCustomerCursor.tInfo17 = this.getSubstring(GarletorCache.ActiveVenue.PastelCategory.ToString(), 2);
            this.mCustomerCursor.tInfo18 = "00";
            this.mCustomerCursor.tInfo19 = "30";
            this.mCustomerCursor.tInfo20 = "999000";
            this.mCustomerCursor.tInfo211 = "";
            this.mCustomerCursor.tInfo212 = "";
            this.mCustomerCursor.tInfo213 = "";
            this.mCustomerCursor.tInfo214 = "";
            this.mCustomerCursor.tInfo215 = "";
            this.mCustomerCursor.tInfo22 = this.getSubstring(mVatno, 20);
            this.mCustomerCursor.tInfo23 = "N";
            this.mCustomerCursor.tInfo24 = this.getSubstring(mCelno, 16);
            this.mCustomerCursor.tInfo25 = this.getSubstring(mEmail, 52);
            this.mCustomerCursor.tInfo26 = "3";
            this.mCustomerCursor.tInfo27 = "1";
            this.mCustomerCursor.tInfo28 = "";
            this.mCustomerCursor.tInfo29 = "";
            this.mCustomerCursor.tInfo30 = "";
            this.mCustomerCursor.tInfo31 = "0";
            this.mCustomerCursor.tInfo32 = "N";
            this.mCustomerCursor.tInfo33 = "N";
            this.mCustomerCursor.tInfo34 = "";
            this.mCustomerCursor.tInfo35 = "";
            this.mCustomerCursor.tInfo36 = "";
            this.mCustomerCursor.tInfo37 = "";
            // Companies get "N" here and individuals get "Y"; every call shown passes true.
            this.mCustomerCursor.tInfo38 = pIsCompany ? "N" : "Y";
            this.mCustomerCursor.tInfo39 = "";
            this.mCustomerCursor.tInfo40 = "";
            this.mCustomerCursor.tInfo41 = "";
            this.mCustomerCursor.tInfo42 = "";
            if (pTranType == TranType.Debtor)
            {
                this.writeCustomerFile(this.mCustomerSR);
            }
            else if (pTranType == TranType.Supplier)
            {
                this.writeCustomerFile(this.mSupplierSR);
            }

        }
        /// <summary>
        /// Turns a month into a financial period counted from the month after YearEnd. With YearEnd
        /// 2, March gives 3 - 2 = 1, January gives 1 + 12 - 2 = 11, and February gives 12. For a
        /// YearEnd from 1 to 12, the result stays within 1 to 12.
        /// </summary>
        private int getPeriod(DateTime pEffDate)
        {
            int period;
            if (pEffDate.Month <= GarletorCache.ActiveVenue.YearEnd)
            {
                period = (pEffDate.Month + 12) - GarletorCache.ActiveVenue.YearEnd;
            }
            else
            {
                period = (pEffDate.Month) - GarletorCache.ActiveVenue.YearEnd;
            }
            return period;
        }
        /// <summary>
        /// Maps one ledger entry onto the transaction cursor and writes it to the file for its
        /// type; the Debtor type writes nothing. The period comes from the export's closing date,
        /// not from pDate, so every row of one export carries the same period. Widths are: account
        /// 6 upper-case characters, document 8, reference 36, GL code 7. The amount is written
        /// twice, in the exclusive amount column and in the last column.
        /// </summary>
        private void addTransaction(TranType pTranType, DateTime pDate, string pDebtor, string pInvResID, string pDescription, decimal pAmount, int pVatID, double pVatPerc, decimal pVatAmount, string pGLAccount, bool pIsAccom = false, bool pIsWriteOff = false)
        {
            this.mTransactionCursor.tInfo01 = this.getPeriod(mExportDate);
            // Written as dd/MM/yyyy, with day and month zero-padded.
            this.mTransactionCursor.tInfo02 = this.alterDate(pDate.Day) + "/" + this.alterDate(pDate.Month) + "/" + pDate.Year.ToString();
            // Supplier rows are typed "C"; all others are typed "D".
            this.mTransactionCursor.tInfo03 = (pTranType == TranType.Supplier ? "C" : "D");
            this.mTransactionCursor.tInfo05 = this.getSubstring(pInvResID, 8);
            this.mTransactionCursor.tInfo04 = this.getSubstring(pDebtor.ToUpper(), 6);
            this.mTransactionCursor.tInfo06 = this.getSubstring(pDescription, 36);
            this.mTransactionCursor.tInfo07 = pAmount;
            // The code stays zero-rated unless a positive tax ID is given. Receipts and payments
            // pass -1 and keep this code.
            int mTaxCode = GarletorCache.ActiveVenue.ZeroRatedTaxCode;
            if (pVatID > 0)
            {
                Structs.TaxInfo taxInfo = SdhTaxes.GetTaxInfo(pVatID);
                // Accommodation lines use the standard accommodation code. They switch to the
                // long-stay code when the passed percentage equals the tax rule's percentage or is
                // 8.4. The comparison is an exact equality on doubles.
                if (pIsAccom)
                {
                    mTaxCode = GarletorCache.ActiveVenue.StandardAccommodationTaxCode;
                    if (taxInfo.mRulePercentage == pVatPerc || pVatPerc == 8.4)
                    {
                        mTaxCode = GarletorCache.ActiveVenue.LongStayTaxCode;
                    }
                }
                else if (pIsWriteOff)
                {
                    mTaxCode = GarletorCache.ActiveVenue.BadDebtTaxCode;
                }
                else if (taxInfo.mRulePercentage == pVatPerc && taxInfo.mRuleRefNumber > 0)
                {
                    mTaxCode = taxInfo.mRuleRefNumber;
                }
                else
                {
                    mTaxCode = GarletorCache.ActiveVenue.PrimaryTaxCode;
                }
            }
            this.mTransactionCursor.tInfo08 = mTaxCode;
            this.mTransactionCursor.tInfo09 = pVatAmount;
            this.mTransactionCursor.tInfo10 = "";
            this.mTransactionCursor.tInfo11 = "";
            this.mTransactionCursor.tInfo12 = this.getSubstring(pGLAccount, 7);
            // Fixed values for the trailing columns, which have no names in the struct.
            this.mTransactionCursor.tInfo13 = 1;
            this.mTransactionCursor.tInfo14 = 1;
            this.mTransactionCursor.tInfo15 = 0;
            this.mTransactionCursor.tInfo16 = 0;
            this.mTransactionCursor.tInfo17 = 0;
            this.mTransactionCursor.tInfo18 = pAmount;
            if (pTranType == TranType.Sale)
            {
                this.writeTransactionFile(this.mChargeSR);
            }
            else if (pTranType == TranType.Receipt)
            {
                this.writeTransactionFile(this.mPaymentSR);
            }
            else if (pTranType == TranType.Supplier)
            {
                this.writeTransactionFile(this.mSupplierInvoiceSR);
            }

        }
        /// <summary>
        /// Writes all 54 customer columns in struct order, each wrapped in double quotes and joined
        /// by commas. stringNA guards only some fields, but C# string concatenation renders any
        /// null as empty anyway.
        /// </summary>
        private void writeCustomerFile(StreamWriter sr)
        {
            sr.WriteLine("\"" + this.mCustomerCursor.tInfo01 + this.stringQuotes() +
                this.mCustomerCursor.tInfo02 + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo031) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo032) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo033) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo034) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo035) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo04) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo05) + this.stringQuotes() +
                this.stringNA(this.mCustomerCursor.tInfo06) + this.stringQuotes() +
                this.mCustomerCursor.tInfo07 + this.stringQuotes() +
                this.mCustomerCursor.tInfo08 + this.stringQuotes() +
                this.mCustomerCursor.tInfo09 + this.stringQuotes() +
                this.mCustomerCursor.tInfo10 + this.stringQuotes() +
                this.mCustomerCursor.tInfo111 + this.stringQuotes() +
                this.mCustomerCursor.tInfo112 + this.stringQuotes() +
                this.mCustomerCursor.tInfo113 + this.stringQuotes() +
                this.mCustomerCursor.tInfo114 + this.stringQuotes() +
                this.mCustomerCursor.tInfo115 + this.stringQuotes() +
                this.mCustomerCursor.tInfo12 + this.stringQuotes() +
                this.mCustomerCursor.tInfo13 + this.stringQuotes() +
                this.mCustomerCursor.tInfo14 + this.stringQuotes() +
                this.mCustomerCursor.tInfo15 + this.stringQuotes() +
                this.mCustomerCursor.tInfo16 + this.stringQuotes() +
                this.mCustomerCursor.tInfo17 + this.stringQuotes() +
                this.mCustomerCursor.tInfo18 + this.stringQuotes() +
                this.mCustomerCursor.tInfo19 + this.stringQuotes() +
                this.mCustomerCursor.tInfo20 + this.stringQuotes() +
                this.mCustomerCursor.tInfo211 + this.stringQuotes() +
                this.mCustomerCursor.tInfo212 + this.stringQuotes() +
                this.mCustomerCursor.tInfo213 + this.stringQuotes() +
                this.mCustomerCursor.tInfo214 + this.stringQuotes() +
                this.mCustomerCursor.tInfo215 + this.stringQuotes() +
                this.mCustomerCursor.tInfo22 + this.stringQuotes() +
                this.mCustomerCursor.tInfo23 + this.stringQuotes() +
                this.mCustomerCursor.tInfo24 + this.stringQuotes() +
                this.mCustomerCursor.tInfo25 + this.stringQuotes() +
                this.mCustomerCursor.tInfo26 + this.stringQuotes() +
                this.mCustomerCursor.tInfo27 + this.stringQuotes() +
                this.mCustomerCursor.tInfo28 + this.stringQuotes() +
                this.mCustomerCursor.tInfo29 + this.stringQuotes() +
                this.mCustomerCursor.tInfo30 + this.stringQuotes() +
                this.mCustomerCursor.tInfo31 + this.stringQuotes() +
                this.mCustomerCursor.tInfo32 + this.stringQuotes() +
                this.mCustomerCursor.tInfo33 + this.stringQuotes() +
                this.mCustomerCursor.tInfo34 + this.stringQuotes() +
                this.mCustomerCursor.tInfo35 + this.stringQuotes() +
                this.mCustomerCursor.tInfo36 + this.stringQuotes() +
                this.mCustomerCursor.tInfo37 + this.stringQuotes() +
                this.mCustomerCursor.tInfo38 + this.stringQuotes() +
                this.mCustomerCursor.tInfo39 + this.stringQuotes() +
                this.mCustomerCursor.tInfo40 + this.stringQuotes() +
                this.mCustomerCursor.tInfo41 + this.stringQuotes() +
                this.mCustomerCursor.tInfo42 + "\"");
        }
        /// <summary>
        /// Same quoted, comma-joined layout for the 18 transaction columns. Numbers use ToString
        /// with the current culture, so the decimal separator follows the machine's regional
        /// settings.
        /// </summary>
        private void writeTransactionFile(StreamWriter sr)
        {
            sr.WriteLine("\"" + this.mTransactionCursor.tInfo01.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo02 + this.stringQuotes() +
                this.mTransactionCursor.tInfo03 + this.stringQuotes() +
                this.mTransactionCursor.tInfo04 + this.stringQuotes() +
                this.mTransactionCursor.tInfo05 + this.stringQuotes() +
                this.mTransactionCursor.tInfo06 + this.stringQuotes() +
                this.mTransactionCursor.tInfo07.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo08.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo09.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo10 + this.stringQuotes() +
                this.mTransactionCursor.tInfo11 + this.stringQuotes() +
                this.mTransactionCursor.tInfo12 + this.stringQuotes() +
                this.mTransactionCursor.tInfo13.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo14.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo15.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo16.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo17.ToString() + this.stringQuotes() +
                this.mTransactionCursor.tInfo18.ToString() + "\"");
        }
        /// <summary>
        /// Trims, keeps at most lenght characters, then trims again, so a cut that ends on a space
        /// leaves no trailing blank. For example, "  ab cd  " with lenght 3 becomes "ab". Throws on
        /// null input.
        /// </summary>
        private string getSubstring(string tStr, int lenght)
        {
            string tSubString;
            if (tStr.Trim().Length > lenght)
            {
                tSubString = tStr.Trim().Substring(0, lenght);
            }
            else
            {
                tSubString = tStr.Trim();
            }
            return tSubString.Trim();
        }
        private string stringNA(string pString)
        {
            return string.IsNullOrEmpty(pString) ? "" : pString;
        }
        /// <summary>
        /// Closes one quoted field and opens the next. The writers put a lone quote only before the
        /// first field and after the last.
        /// </summary>
        private string stringQuotes()
        {
            return "\",\"";
        }
        /// <summary>
        /// Pads values below 10 with a leading zero: 7 gives "07", while 12 stays "12".
        /// </summary>
        private string alterDate(int pDte)
        {
            string tDt;
            if (pDte < 10)
            {
                tDt = "0" + pDte.ToString();
            }
            else
            {
                tDt = pDte.ToString();
            }
            return tDt;
        }
        #region HELPER STRUCT
        /// <summary>
        /// One account row. writeCustomerFile emits the fields in declaration order, and the
        /// trailing comments give the column each field holds.
        /// </summary>
        private struct CustomerStruct
        {
            public string tInfo01; //ACCCODE
            public string tInfo02; //ACCNAME
            public string tInfo031; //ADDR_1
            public string tInfo032; // ADDR_2
            public string tInfo033; // ADDR_3
            public string tInfo034; // ADDR_4
            public string tInfo035; //ADDR_5
            public string tInfo04; //TELNO
            public string tInfo05; //FAXNO
            public string tInfo06; //DATEOPEN
            public string tInfo07; //HELDORDERS
            public string tInfo08; // PDCINVS
            public string tInfo09; // INVORORD
            public string tInfo10; //SUBCODE
            public string tInfo111; //DELADDR_1
            public string tInfo112; //DELADDR_2
            public string tInfo113; //DELADDR_3
            public string tInfo114; //DELADDR_4
            public string tInfo115; //DELADDR_5
            public string tInfo12; //CODABLE
            public string tInfo13; //DAYSDEL
            public string tInfo14; //PRINTSTMTS
            public string tInfo15; //STMTFRQ
            public string tInfo16; //PRINTINV
            public string tInfo17; //CATEGORY
            public string tInfo18; //AGE
            public string tInfo19; //PAYTERMS
            public string tInfo20; //CONTROLACC
            public string tInfo211; //ADDR_1
            public string tInfo212; //ADDR_2
            public string tInfo213; //ADDR_3
            public string tInfo214; //ADDR_4
            public string tInfo215; //ADDR_5
            public string tInfo22; //VATNO
            public string tInfo23; //DISCPERC
            public string tInfo24; //CELNO
            public string tInfo25; //EMAIL
            public string tInfo26; //DISCTYPE
            public string tInfo27; //TABID
            public string tInfo28; //TABCOL1
            public string tInfo29; //TABCOL2
            public string tInfo30; //TABCOL3
            public string tInfo31; //COMMPERC
            public string tInfo32; //DONTCOMM
            public string tInfo33; //STOPACCOMM
            public string tInfo34; //ACCCODE_LIST
            public string tInfo35; //DISCLEVEL
            public string tInfo36; //LASTCALLED
            public string tInfo37; //CREDITLIMIT
            public string tInfo38; //INDIVIDUAL
            public string tInfo39; //DELIVERYMETHOD
            public string tInfo40; //XCHGTOGETHER
            public string tInfo41; //STATEMENTPRINTED
            public string tInfo42; //WIZLINK

        }
        /// <summary>
        /// Selects the target file. Debtor is used only in addCustomer, Sale and Receipt only in
        /// addTransaction, and Supplier in both.
        /// </summary>
        private enum TranType
        {
            Debtor,
            Sale,
            Receipt,
            Supplier
        }
        /// <summary>
        /// One ledger row, in the order writeTransactionFile emits it. tInfo13 to tInfo18 have no
        /// column names here; addTransaction fills them with 1, 1, 0, 0, 0 and the amount.
        /// </summary>
        private struct TransactionStruct
        {
            public int tInfo01; //PERIOD_N
            public string tInfo02; //INV_DATE
            public string tInfo03; //TYPE
            public string tInfo04; //ACCCODE
            public string tInfo05; //DOCNO
            public string tInfo06; //REF  
            public decimal tInfo07; //EXC_AMT
            public int tInfo08; //VAT_CODE
            public decimal tInfo09; //VAT_AMT
            public string tInfo10; //CHEQUENO
            public string tInfo11; //DESCRIP
            public string tInfo12; //CODED
            public decimal tInfo13;
            public decimal tInfo14;
            public int tInfo15;
            public int tInfo16;
            public decimal tInfo17;
            public decimal tInfo18;

        }
        #endregion HELPER STRUCT
    }

}
