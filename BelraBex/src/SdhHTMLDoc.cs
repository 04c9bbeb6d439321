/*
 * Loads, saves and fills HTML document templates kept in the SdHTMLDocs table, then renders them
 * to PDF. A template's HTMLText and HTMLBody are filled in place by one of the Add...Variables
 * methods. These gather reservation, contact, account, transaction or debtor data and get merge
 * values from VariableClass. They then replace each placeholder in both strings, run bookmarks on
 * HTMLText, and put a [Display] link with a base64 payload into HTMLBody. Statement generation
 * keeps ageing totals and filter settings in private fields; AddStatementVariables sets them
 * before calcAgeing and filterWordArray read them. SaveToPDF converts the filled HTMLText to PDF,
 * writes it under the report path and can attach it to a reservation.
 */
using System;
using System.Collections.Generic;
using OpenHtmlToPdf;

namespace BelraBex
{
    /// <summary>
    /// One instance is one template row. The same object is loaded and then filled in place by an
    /// Add...Variables call, so after a fill HTMLText and HTMLBody no longer hold the stored
    /// template, and a later Save would write the filled text back to the row.
    /// </summary>
    public class SdhHTMLDoc
    {
        /// <summary>
        /// Each flag in this block except WebOnly marks the template that GetHTMLDocID returns for
        /// a document type. Save clears the same flag on every other row, so setting a flag here
        /// moves it to this template instead of sharing it. WebOnly is only a filter for
        /// LoadHTMLDocs.
        /// </summary>
        public bool WebOnly { get; set; }
        public bool Invoice { get; set; }
        public bool Proforma { get; set; }
        public bool Deposit { get; set; }
        public bool Quote { get; set; }
        public bool Waitlist { get; set; }
        public bool AutomateDepositInvoice { get; set; }
        public bool GuestStatement { get; set; }
        public bool CompanyStatement { get; set; }
        public bool PaymentReceipt { get; set; }

        /// <summary>
        /// -1 marks a template with no row yet. Save inserts when the value is zero or less and
        /// updates otherwise, and Load sets -1 before querying.
        /// </summary>
        public int HTMLDocID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// HTMLBody receives the merge values, has newlines turned into &lt;br /&gt;, and carries
        /// the [Display] link; bookmarks are never run on it.
        /// </summary>
        public string HTMLBody { get; set; }
        /// <summary>
        /// HTMLText receives merge values and bookmark output but no [Display] link, and it is the
        /// string ConvertToPDF renders.
        /// </summary>
        public string HTMLText { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// All applies no filtering in mayNotShow. Custom limits items to a date range. Current
        /// hides future dates and amounts that round to zero.
        /// </summary>
        public enum StatementType
        {
            All = 0,
            Custom = 1,
            Current = 2,
        };
        /// <summary>
        /// These fields hold statement state. AddStatementVariables sets the type and end date, and
        /// calcAgeing fills the totals from mDebtor. filterWordArray passes balance, debtor, dates
        /// and type to the statement bookmarks and writes type and end date into the link payload,
        /// so these must be set before filterWordArray runs for a statement.
        /// </summary>
        decimal mBalance = 0;
        decimal mCurrentTotal = 0;
        decimal mDays30Total = 0;
        decimal mDays60Total = 0;
        decimal mDays90Total = 0;
        decimal mUnAllocated = 0;
        SdhDebtor mDebtor = null;
        DateTime mEndDate;
        DateTime mStartDate;
        bool mEmail;
        StatementType mStatementType;

        /// <summary>
        /// Leaves a blank template with HTMLDocID -1, so a later Save inserts it as a new row.
        /// </summary>
        public SdhHTMLDoc()
        {
            Initialise();
        }

        /// <summary>
        /// Ids of zero or less skip the database and keep the Initialise defaults. A positive id
        /// with no matching row leaves HTMLDocID at -1, which callers can test to detect the miss.
        /// </summary>
        public SdhHTMLDoc(int pHTMLDocID)
        {
            Initialise();
            if (pHTMLDocID > 0)
            {
                Load(pHTMLDocID);
            }
        }

        /// <summary>
        /// Resets every public property to its default; the private statement fields keep whatever
        /// they hold.
        /// </summary>
        public void Initialise()
        {
            HTMLDocID = -1;
            Name = "";
            HTMLBody = "";
            HTMLText = "";
            IsActive = true;
            Invoice = false;
            Proforma = false;
            Deposit = false;
            Quote = false;
            Waitlist = false;
            WebOnly = false;
            AutomateDepositInvoice = false;
            GuestStatement = false;
            CompanyStatement = false;
            PaymentReceipt = false;
        }

        /// <summary>
        /// Chooses the base address of the document viewer used in [Display] links; Live and any
        /// unlisted environment get the same address. The finally block writes both the chosen
        /// address and the environment name to the webservice log on every call.
        /// </summary>
        public static string GetDocumentViewerURL(Enums.Environment pEnvironment)
        {
            var lURL = "https://services.vendor.example/WEBDocs";
            try
            {
                switch (pEnvironment)
                {
                    case Enums.Environment.Local:
                        lURL = "http://localhost:4300";
                        break;
                    case Enums.Environment.Demo:
                        lURL = "https://internal.vendor.example/WEBDocsDemo";
                        break;
                    case Enums.Environment.Debug:
                        lURL = "https://internal.vendor.example/WEBDocsDebug";
                        break;
                    case Enums.Environment.Live:
                        lURL = "https://services.vendor.example/WEBDocs";
                        break;
                    default:
                        lURL = "https://services.vendor.example/WEBDocs";
                        break;
                }
            }
            catch
            {
            }
            finally
            {
                SBase.Utils.WriteLog(lURL, SBase.Utils.LogType.Webservice);
                SBase.Utils.WriteLog(pEnvironment.ToString(), SBase.Utils.LogType.Webservice);
            }

            return lURL;
        }

        /// <summary>
        /// Returns the id of the template flagged for a document type, or -1 when no row carries
        /// that flag. Pro-forma and casual pro-forma share one flag, as do tax and casual tax
        /// invoices, and quotation and quick quote. Any type not listed falls back to the Proforma
        /// flag. With TOP 1 and no ORDER BY, the row returned is only fixed when a single row
        /// carries the flag.
        /// </summary>
        public static int GetHTMLDocID(Enums.HTMLDocType pHTMLDocType)
        {
            string lSQL;
            int lHTMLDocID = -1;
            System.Data.SqlClient.SqlDataReader myReader = null;
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();
            try
            {
                lSQL = "SELECT TOP 1 HTMLDocID FROM SdHTMLDocs";

                switch (pHTMLDocType)
                {
                    case Enums.HTMLDocType.ProFormaInvoice:
                    case Enums.HTMLDocType.CasualProFormaInvoice:
                        lSQL += " WHERE Proforma=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.TaxInvoice:
                    case Enums.HTMLDocType.CasualTaxInvoice:
                        lSQL += " WHERE Invoice=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.DepositInvoice:
                        lSQL += " WHERE Deposit=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.Quotation:
                    case Enums.HTMLDocType.QuickQuote:
                        lSQL += " WHERE Quote=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.Waitlist:
                        lSQL += " WHERE Waitlist=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.AutomateDepositInvoice:
                        lSQL += " WHERE AutomateDepositInvoice=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.GuestStatement:
                        lSQL += " WHERE GuestStatement=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.CompanyStatement:
                        lSQL += " WHERE CompanyStatement=" + SBase.Utils.SQLBoolean(true);
                        break;

                    case Enums.HTMLDocType.PaymentReceipt:
                        lSQL += " WHERE PaymentReceipt=" + SBase.Utils.SQLBoolean(true);
                        break;

                    // This class has no property for SelfServiceCheckIn, so Load and Save never
                    // read it and Save does not clear it on other rows as it does for the other
                    // flags.
                    case Enums.HTMLDocType.SelfServiceCheckIn:
                        lSQL += " WHERE SelfServiceCheckIn=" + SBase.Utils.SQLBoolean(true);
                        break;

                    default:
                        lSQL += " WHERE Proforma=" + SBase.Utils.SQLBoolean(true);
                        break;
                }


                con.Open();
                System.Data.SqlClient.SqlCommand sqlcomm = new System.Data.SqlClient.SqlCommand(lSQL, con);
                myReader = sqlcomm.ExecuteReader();
                // Only the first row is read; if none matches, lHTMLDocID stays -1.
                if (myReader.Read())
                {
                    lHTMLDocID = myReader.GetInt32(0);
                }

                myReader.Close();
                con.Close();
            }
            catch (Exception ex)
            {
                // The connection is closed before rethrowing, and the original error is kept as
                // the inner exception.
                con.Close();
                throw new Exception("Error loading HTMLDocID", ex);
            }

            return lHTMLDocID;
        }

        /// <summary>
        /// Fills this object from the row with the given id and returns true only when a row was
        /// found. Ids of zero or less return false without touching any property, and database
        /// errors are rethrown wrapped.
        /// </summary>
        public bool Load(int pHTMLDocID)
        {
            bool isFilled = false;
            string lSQL;
            System.Data.SqlClient.SqlDataReader myReader = null;
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();

            if (pHTMLDocID <= 0)
            {
                return false;
            }

            // Cleared before the query so that a miss reads -1 even if the object held another
            // template; the other properties keep their previous values.
            HTMLDocID = -1;
            try
            {
                lSQL = "SELECT HTMLDocID,Name,HTMLBody,HTMLText,IsActive,Invoice,Proforma,Deposit,Quote,Waitlist,WebOnly,AutomateDepositInvoice,GuestStatement,CompanyStatement,PaymentReceipt FROM SdHTMLDocs WHERE HTMLDocID=" + pHTMLDocID.ToString();

                con.Open();
                System.Data.SqlClient.SqlCommand sqlcomm = new System.Data.SqlClient.SqlCommand(lSQL, con);
                myReader = sqlcomm.ExecuteReader();
                // Columns are read by position, so the order here must match the SELECT list
                // above. WebOnly is column 10 in this query.
                if (myReader.Read())
                {
                    isFilled = true;
                    HTMLDocID = myReader.GetInt32(0);
                    Name = SBase.Utils.SQLGetString(myReader, 1);
                    HTMLBody = SBase.Utils.SQLGetString(myReader, 2);
                    HTMLText = SBase.Utils.SQLGetString(myReader, 3);
                    IsActive = myReader.GetBoolean(4);
                    Invoice = myReader.GetBoolean(5);
                    Proforma = myReader.GetBoolean(6);
                    Deposit = myReader.GetBoolean(7);
                    Quote = myReader.GetBoolean(8);
                    Waitlist = myReader.GetBoolean(9);
                    WebOnly = myReader.GetBoolean(10);
                    AutomateDepositInvoice = myReader.GetBoolean(11);
                    GuestStatement = myReader.GetBoolean(12);
                    CompanyStatement = myReader.GetBoolean(13);
                    PaymentReceipt = myReader.GetBoolean(14);
                }

                myReader.Close();
                con.Close();
            }
            catch (Exception ex)
            {
                con.Close();
                throw new Exception("Error loading HTMLDoc", ex);
            }

            return isFilled;

        }

        /// <summary>
        /// Writes the template, then clears each flag that is true here from every other row.
        /// Returns true only when the insert or update touched exactly one row. The flag-clearing
        /// statement then runs on the same open connection whatever that count was, and its own row
        /// count is not used.
        /// </summary>
        public bool Save()
        {
            string lSQL;
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();
            bool lSaved = false;
            try
            {
                // A new id comes from SdlSequence for SdHTMLDocs and stays on the object, so
                // saving the same object again updates that row instead of inserting another.
                if (HTMLDocID <= 0)
                {
                    //  We are adding a new record
                    HTMLDocID = SdlSequence.GetNextValue("SdHTMLDocs");
                    // Only HTMLBody passes true as the last argument to Tables.SQLString, here and
                    // in the UPDATE; Name and HTMLText pass false.
                    lSQL = "INSERT INTO SdHTMLDocs (HTMLDocID,Name,HTMLBody,HTMLText,IsActive,Invoice,Proforma,Deposit,Quote,Waitlist,WebOnly,AutomateDepositInvoice,GuestStatement,CompanyStatement,PaymentReceipt) " + "VALUES ("
                        + SBase.Utils.SQLSetIdStr(HTMLDocID) + ","
                        + Tables.SQLString("SdHTMLDocs", "Name", Name, false) + ","
                        + Tables.SQLString("SdHTMLDocs", "HTMLBody", HTMLBody, true) + ","
                        + Tables.SQLString("SdHTMLDocs", "HTMLText", HTMLText, false) + ","
                        + SBase.Utils.SQLBoolean(IsActive) + ","
                        + SBase.Utils.SQLBoolean(Invoice) + ","
                        + SBase.Utils.SQLBoolean(Proforma) + ","
                        + SBase.Utils.SQLBoolean(Deposit) + ","
                        + SBase.Utils.SQLBoolean(Quote) + ","
                        + SBase.Utils.SQLBoolean(Waitlist) + ","
                        + SBase.Utils.SQLBoolean(WebOnly) + ","
                        + SBase.Utils.SQLBoolean(AutomateDepositInvoice) + ","
                        + SBase.Utils.SQLBoolean(GuestStatement) + ","
                        + SBase.Utils.SQLBoolean(CompanyStatement) + ","
                        + SBase.Utils.SQLBoolean(PaymentReceipt) + ")";
                }
                else
                {
                    //  We are updating an existing record
                    lSQL = "UPDATE SdHTMLDocs SET Name=" + Tables.SQLString("SdHTMLDocs", "Name", Name, false) + ","
                        + "HTMLText=" + Tables.SQLString("SdHTMLDocs", "HTMLText", HTMLText, false) + ","
                        + "HTMLBody=" + Tables.SQLString("SdHTMLDocs", "HTMLBody", HTMLBody, true) + ","
                        + "IsActive=" + SBase.Utils.SQLBoolean(IsActive) + ","
                        + "Invoice=" + SBase.Utils.SQLBoolean(Invoice) + ","
                        + "Proforma=" + SBase.Utils.SQLBoolean(Proforma) + ","
                        + "Deposit=" + SBase.Utils.SQLBoolean(Deposit) + ","
                        + "Quote=" + SBase.Utils.SQLBoolean(Quote) + ","
                        + "Waitlist=" + SBase.Utils.SQLBoolean(Waitlist) + ","
                        + "WebOnly=" + SBase.Utils.SQLBoolean(WebOnly) + ","
                        + "AutomateDepositInvoice=" + SBase.Utils.SQLBoolean(AutomateDepositInvoice) + ","
                        + "GuestStatement=" + SBase.Utils.SQLBoolean(GuestStatement) + ","
                        + "CompanyStatement=" + SBase.Utils.SQLBoolean(CompanyStatement) + ","
                        + "PaymentReceipt=" + SBase.Utils.SQLBoolean(PaymentReceipt) + " "
                        + "WHERE HTMLDocID=" + HTMLDocID.ToString();

                }
                con.Open();

                var cmd = new System.Data.SqlClient.SqlCommand(lSQL, con);

                lSaved = cmd.ExecuteNonQuery() == 1;

                // HTMLDocID=HTMLDocID is a no-op assignment that gives the SET list a first item.
                // Each flag below can then be appended with a leading comma, and the statement
                // stays valid when no flag is true; it then updates the other rows without
                // changing them.
                lSQL = "UPDATE SdHTMLDocs SET HTMLDocID=HTMLDocID";

                // Example: with Invoice and Quote true, the statement becomes SET
                // HTMLDocID=HTMLDocID,Invoice = <false>,Quote = <false> WHERE HTMLDocID<>this id.
                // That leaves this template the only one flagged for invoices and quotes. WebOnly
                // and IsActive are never cleared.
                if (Invoice == true)
                {
                    lSQL += ",Invoice = " + SBase.Utils.SQLBoolean(false);
                }
                if (Proforma == true)
                {
                    lSQL += ",Proforma = " + SBase.Utils.SQLBoolean(false);
                }
                if (Deposit == true)
                {
                    lSQL += ",Deposit = " + SBase.Utils.SQLBoolean(false);
                }
                if (Quote == true)
                {
                    lSQL += ",Quote = " + SBase.Utils.SQLBoolean(false);
                }
                if (Waitlist == true)
                {
                    lSQL += ",Waitlist = " + SBase.Utils.SQLBoolean(false);
                }
                if (AutomateDepositInvoice == true)
                {
                    lSQL += ",AutomateDepositInvoice = " + SBase.Utils.SQLBoolean(false);
                }
                if (GuestStatement == true)
                {
                    lSQL += ",GuestStatement = " + SBase.Utils.SQLBoolean(false);
                }
                if (CompanyStatement == true)
                {
                    lSQL += ",CompanyStatement = " + SBase.Utils.SQLBoolean(false);
                }
                if (PaymentReceipt == true)
                {
                    lSQL += ",PaymentReceipt = " + SBase.Utils.SQLBoolean(false);
                }

                // Excluding this id keeps the row just written; HTMLDocID is already set at this
                // point, even for a new row.
                lSQL += " WHERE HTMLDocID<>" + HTMLDocID.ToString();

                var cmd2 = new System.Data.SqlClient.SqlCommand(lSQL, con);

                cmd2.ExecuteNonQuery();

                con.Close();

            }
            catch (Exception ex)
            {
                con.Close();
                throw new Exception("Error saving HTMLDoc", ex);
            }
            return lSaved;
        }

        /// <summary>
        /// Fills the template for a quote. It builds one SdhReservation per entry in
        /// pQuote.AccProducts and totals the quote's transactions into guest and company balances.
        /// It then merges VariableClass values, runs bookmarks on HTMLText and adds a [Display]
        /// link built on pRequestURL. A contact id of zero or less returns with nothing changed.
        /// Any exception is logged and swallowed, which can leave the text partly merged.
        /// </summary>
        public void AddQuoteVariables(int pHTMLDocID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, SdhQuote pQuote, string pRequestURL = "")
        {
            try
            {
                SdlContact lContact = null;
                int customAccomTranId = -1;

                if (pContactID > 0)
                {
                    lContact = new SdlContact(pContactID);
                }
                else { return; }

                SdhReservation lRes = new SdhReservation();
                SdlAccount lAccount = null;
                List<SdhTransaction.sTransDispInfo> lTransArray = null;
                List<SdhReservation> lResArray = new List<SdhReservation>();

                List<VariableClass.mergeStruct> lWordArray = new List<VariableClass.mergeStruct>();
                // Every entry becomes a reservation carrying the quote's header fields. Only
                // entries whose product SdlCache reports as accommodation also get product,
                // occupancy, venue times and the quote id as ReservationID.
                int lTotalRes = pQuote.AccProducts.Count;
                for (int lResNr = 0; lResNr < lTotalRes; lResNr++)
                {
                    lRes = new SdhReservation();
                    lRes.GroupName = pQuote.GroupName;
                    lRes.ContactID = pQuote.ContactID;
                    lRes.BookedByContactID = pQuote.BookedByContactID;
                    lRes.AgentAsked = true;
                    lRes.OtherAccID = pQuote.OtherAccID;
                    lRes.AgentID = pQuote.OtherAccID;
                    lRes.RateNameID = pQuote.RateNameID;
                    lRes.UserID = pQuote.UserID;
                    lRes.Remarks = pQuote.Remarks;
                    lRes.DateArrival = pQuote.DateArrival;
                    lRes.DateDeparture = pQuote.DateDeparture;
                    if (SdlCache.IsAccommodation(pQuote.AccProducts[lResNr].ProductID))
                    {
                        // When arrival and departure fall on the same calendar day, departure is
                        // set to arrival plus one day, keeping arrival's time of day, so a
                        // same-day stay becomes one night.
                        if (pQuote.DateArrival.Date == pQuote.DateDeparture.Date)
                        {
                            lRes.DateArrival = pQuote.DateArrival;
                            lRes.DateDeparture = pQuote.DateArrival.AddDays(1);
                        }
                        lRes.IsConference = false;
                        lRes.IsConfRoom = false;
                        lRes.ProductID = pQuote.AccProducts[lResNr].ProductID;
                        lRes.Adults = pQuote.AccProducts[lResNr].Adults;
                        lRes.Child1 = pQuote.AccProducts[lResNr].Child1;
                        lRes.Child2 = pQuote.AccProducts[lResNr].Child2;
                        lRes.Child3 = pQuote.AccProducts[lResNr].Child3;
                        lRes.GroupName = pQuote.GroupName;
                        lRes.StartTime = SdlCache.ActiveVenue.TimeArrive;
                        lRes.EndTime = SdlCache.ActiveVenue.TimeDepart;
                        // customAccomTranId is -1 throughout, so ConfResID is -1 for every
                        // accommodation entry.
                        lRes.ConfResID = customAccomTranId;
                        lRes.ReservationID = pQuote.QuoteID;
                        lRes.GroupReservationFolio = -1;
                    }

                    lResArray.Add(lRes);
                }

                // From here lRes is the last reservation built in the loop, or the blank one
                // created earlier when the quote has no products. It alone receives the balances,
                // goes into the layout, and supplies ReservationID and VenueID for the link.
                lRes.BalanceCompany = 0;
                lRes.BalanceGuest = 0;

                if (pAccountID > 0)
                {
                    lAccount = new SdlAccount(pAccountID);
                }

                var transList = new List<SdhTransaction>();
                transList = SdhTransaction.GetQuoteTransactions(pQuote.QuoteID); // to calculate balance
                if (transList != null)
                {
                    foreach (var curTran in transList)
                    {
                        // Transactions with an AccountID above zero add to BalanceCompany and all
                        // others to BalanceGuest. Example: 100 on an account and 40 without one
                        // give company 100 and guest 40. A null list leaves both at 0.
                        if (curTran.AccountID > 0)
                            lRes.BalanceCompany += curTran.Amount;
                        else
                            lRes.BalanceGuest += curTran.Amount;
                    }
                }

                // The layout always uses the TaxInvoice type, while the merge and bookmarks below
                // use pHTMLDocType.
                SdhTransactionLayout lTransLayout = new SdhTransactionLayout(Enums.TransactionViewConsts.Invoice, lRes, transList, Enums.HTMLDocType.TaxInvoice, true);
                lTransArray = lTransLayout.Transactions;

                //Load variables into wordarray
                lWordArray = new VariableClass(pActiveUserID).LoadVer6WordVariables(lContact, lAccount, lRes, pInvoiceID, lResArray, lTransArray, pHTMLDocType, "", "", pUseGroupPax);

                // A null merge list ends the method with both strings unchanged.
                if (lWordArray == null) { return; }

                // Each name and value is trimmed before Replace, which matches case-sensitively
                // and replaces every occurrence; a null value leaves its placeholder in place.
                // HTMLBody has newlines turned into <br /> after each replacement, so newlines
                // inside inserted values become breaks too.
                for (int I = 0; I < lWordArray.Count; I++)
                {
                    if (lWordArray[I].valueObject != null)
                    {
                        HTMLText = HTMLText.Replace(lWordArray[I].nameString.Trim(), lWordArray[I].valueObject.ToString().Trim());
                        HTMLBody = HTMLBody.Replace(lWordArray[I].nameString.Trim(), lWordArray[I].valueObject.ToString().Trim()).Replace("\n", "<br />");
                    }
                }

                // Bookmarks go into HTMLText only; HTMLBody gets the [Display] link instead.
                HTMLText = new BookmarkClass().DoBookmarks(HTMLText, pHTMLDocType, lRes, lTransArray, pAccountID, pContactID);

                //Replace the Display bookmark with the correct Quote
                string gParamQuote = pHTMLDocID.ToString() + "|" + lRes.ReservationID.ToString() + "|" + pQuote.QuoteID.ToString() + "|" + pContactID.ToString() + "|" + pAccountID.ToString() + "|" + pInvoiceID.ToString() + "|" + pHTMLDocType.ToString() + "|" + pInvoiceType.ToString() + "|" + pUseGroupPax.ToString();
                // This quote link has a different field layout, with the quote ID third. Its
                // base64 value is URL-encoded before it goes in the query string.
                string gURLQuote = pRequestURL + "/datatables?pData=" + System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(gParamQuote))) + "&pVenueID=" + lRes.VenueID.ToString();

                // Every [Display] in HTMLBody becomes a link that opens in a new window; a
                // template without the marker gets no link.
                HTMLBody = HTMLBody.Replace("[Display]", "<a target='_blank' href='" + gURLQuote + "'>Click here</a>");




            }
            catch (Exception ex)
            {
                // Failures here are only logged, unlike AddVariables, so the caller is not told
                // the fill stopped.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
            }
        }


        /// <summary>
        /// Fills the template for a reservation or invoice. It picks the account and contact to
        /// address and gathers transactions from the invoice, the reservation or its group folio.
        /// It filters and lays those out, and can generate pro-forma lines from rates. It then
        /// loads merge values and hands them to filterWordArray, which replaces the values, runs
        /// the bookmarks and adds the [Display] link. Any exception is rethrown wrapped.
        /// </summary>
        public void AddVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, Enums.Environment pEnvironment)
        {
            try
            {
                SdlContact lContact = null;
                SdlAccount lAccount = null;
                List<SdhReservation> lResArray = null;
                List<VariableClass.mergeStruct> lWordArray = new List<VariableClass.mergeStruct>();
                List<SdhTransaction> lTransPFN = new List<SdhTransaction>();

                SdhReservation lRes = new SdhReservation(pReservationID);
                // For deposit invoice types the account always comes from the reservation's
                // AgentID, replacing the pAccountID passed in. The new value is used for the rest
                // of the method, including the filters and the link payload.
                if (pHTMLDocType == Enums.HTMLDocType.AutomateDepositInvoice || pHTMLDocType == Enums.HTMLDocType.DepositInvoice)
                {
                    pAccountID = lRes.AgentID;
                }

                if (pContactID > 0) { lContact = new SdlContact(pContactID); }

                if (pAccountID > 0)
                {
                    lAccount = new SdlAccount(pAccountID);
                    // Once an account with a positive id loads, the contact is always replaced,
                    // even if pContactID gave one. An account that is both OtherAccID and AgentID,
                    // with a payment contact set, uses that contact. Otherwise OtherAccID gives
                    // the booked-by contact, AgentID gives the payment contact, and any other
                    // account gives its default contact.
                    if (lAccount != null && lAccount.accountID > 0)
                    {
                        if (lContact == null) { lContact = new SdlContact(-1); }
                        if (lRes.OtherAccID == lAccount.accountID && lRes.OtherAccID == lRes.AgentID && lRes.PaymentContactID > 0)
                        {
                            lContact = new SdlContact(lRes.PaymentContactID);
                        }
                        else if (lRes.OtherAccID == lAccount.accountID)
                        {
                            lContact = new SdlContact(lRes.BookedByContactID);
                        }
                        else if (lRes.AgentID == lAccount.accountID)
                        {
                            lContact = new SdlContact(lRes.PaymentContactID);
                        }
                        else
                        {
                            lContact = new SdlContact(lAccount.defaultContactID);
                        }
                    }
                }

                // Without an invoice, transactions come from the group folio when the reservation
                // has one (passing true) or from the reservation itself (passing false); with
                // neither, the list stays empty. With an invoice, the invoice's own transactions
                // are used.
                if (pInvoiceID <= 0)
                {
                    if (lRes.GroupReservationFolio > 0 || pReservationID > 0)
                    {
                        if (lRes.GroupReservationFolio > 0)
                        {
                            lTransPFN = SdhTransaction.GetResGroupTrans(lRes.GroupReservationFolio, true);
                        }
                        else
                        {
                            lTransPFN = SdhTransaction.GetResGroupTrans(pReservationID, false);
                        }
                    }
                }
                else if (pInvoiceID > 0)
                {
                    SdhInvoice gInvoice = new SdhInvoice(pInvoiceID);
                    lTransPFN = gInvoice.Transactions;
                }


                // Either source may return null; an empty list keeps the filters and the Count
                // check below working.
                if (lTransPFN == null) { lTransPFN = new List<SdhTransaction>(); }

                // Invoice documents are filtered with the invoice id. Without an invoice, every
                // type except the two pro-forma deposit types is filtered, and those two keep the
                // full list.
                if (pInvoiceID > 0)
                {
                    lTransPFN = SdhTransactionLayout.FilterTransArrayFoInvoice(lTransPFN, pReservationID, pInvoiceType, pContactID, pAccountID, pInvoiceID);
                }
                else if (pInvoiceType != Enums.InvoiceType.PFDeposit && pInvoiceType != Enums.InvoiceType.PFDepositAcc) // because I need them on the invoice
                {
                    lTransPFN = SdhTransactionLayout.FilterTransArray(lTransPFN, pReservationID, pInvoiceType, pContactID, pAccountID);
                }

                // lTransArray is the display form of the transactions, and the merge, the
                // bookmarks and the pro-forma branch below all work with it.
                SdhTransactionLayout lTransLayout = new SdhTransactionLayout(Enums.TransactionViewConsts.Invoice, lRes, lTransPFN, pHTMLDocType, true);
                List<SdhTransaction.sTransDispInfo> lTransArray = lTransLayout.Transactions;

                // lResArray stays null for a reservation outside a group and is passed to
                // VariableClass as is.
                if (lRes.GroupReservationFolio > 0)
                {
                    lResArray = SdhGroupReservation.GetGroupResers(lRes.GroupReservationFolio);
                }

                //Generate Pro-Forma transactions if that option is set and there are no PF transactions
                if (pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && SdlCache.ActiveVenue.GenAccommFromRates)
                {
                    // Lines are generated only when the filtered list is empty and the venue's
                    // GenAccommFromRates option is on. They are billed to the reservation's agent
                    // and contact from the arrival date, and pInvoiceID is passed through
                    // unchanged.
                    if (lTransPFN.Count <= 0)
                    {
                        Structs.BillAccount lInvoiceAccount = new Structs.BillAccount()
                        {
                            AccountID = lRes.AgentID,
                            ContactID = lRes.ContactID,
                            DisplayText = ""
                        };
                        List<SdhTransaction> lExistingTrans = null;
                        lTransPFN = SdhTransaction.GetProFormaTransactions(pInvoiceID, lRes, lExistingTrans, lInvoiceAccount, pActiveUserID, lRes.DateArrival);
                        // Each generated line with an id of zero or less takes its position plus
                        // one. Example: three such lines at positions 0, 1 and 2 get ids 1, 2 and
                        // 3; lines that already have an id keep it.
                        for (int t = 0; t < lTransPFN.Count; t++)
                        {
                            if (lTransPFN[t].TransactionID <= 0)
                                lTransPFN[t].TransactionID = t + 1;
                        }
                        //Layout invoice now
                        SdhTransactionLayout lTransLayout2 = new SdhTransactionLayout(Enums.TransactionViewConsts.Invoice, lRes, lTransPFN, pHTMLDocType, true);
                        // The layout is rebuilt so lTransArray shows the generated lines instead
                        // of the empty filtered list.
                        lTransArray = lTransLayout2.Transactions;
                    }
                }


                var lVariableClass = new VariableClass(pActiveUserID);

                //Load variables into wordarray
                if (pHTMLDocType == Enums.HTMLDocType.SelfServiceCheckIn)
                {
                    // For self-service check-in, the reservation's ContactID is overwritten with
                    // the chosen contact before variables load. The list from
                    // LoadVer6WordVariables is then replaced by LoadSelfServiceVariables, so only
                    // the self-service values are merged.
                    if (lContact != null) { lRes.ContactID = lContact.ContactID; }
                    lWordArray = lVariableClass.LoadVer6WordVariables(lContact, lAccount, lRes, pInvoiceID, lResArray, lTransArray, pHTMLDocType, "", "", pUseGroupPax);
                    lWordArray = lVariableClass.LoadSelfServiceVariables();
                }
                else
                {
                    lWordArray = lVariableClass.LoadVer6WordVariables(lContact, lAccount, lRes, pInvoiceID, lResArray, lTransArray, pHTMLDocType, "", "", pUseGroupPax);
                }

                //now replace acccordingly
                if (lWordArray == null) { return; }
                // The returned address is not used here; the effect that matters is the change to
                // HTMLText and HTMLBody.
                string lStrOutput = filterWordArray(lWordArray, pHTMLDocType, lRes, lTransArray, pAccountID, pContactID, pHTMLDocID, pInvoiceID, pInvoiceType, pUseGroupPax, pEnvironment);
            }
            catch (Exception ex)
            {
                throw new Exception("Error generating document", ex);
            }
        }

        /// <summary>
        /// Merges the values, runs the bookmarks and adds the [Display] link, changing HTMLText and
        /// HTMLBody in place and returning the link address. Statement types use the statement
        /// bookmarks fed from the private ageing fields, so AddStatementVariables must have set
        /// those first. Other types use the ordinary bookmarks with the account and contact ids. A
        /// null transaction list is passed on as an empty list.
        /// </summary>
        private string filterWordArray(List<VariableClass.mergeStruct> pWordArray, Enums.HTMLDocType pHTMLDocType, SdhReservation pRes, List<SdhTransaction.sTransDispInfo> pTrans, int pAccountID, int pContactID, int pHTMLDocID, int pInvoiceID, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, Enums.Environment pEnvironment)
        {
            string lURL = "";

            // Same merge as in AddQuoteVariables: trimmed, case-sensitive, every occurrence
            // replaced, null values skipped, and HTMLBody newlines turned into <br /> after each
            // replacement.
            for (int I = 0; I < pWordArray.Count; I++)
            {
                if (pWordArray[I].valueObject != null)
                {
                    HTMLText = HTMLText.Replace(pWordArray[I].nameString.Trim(), pWordArray[I].valueObject.ToString().Trim());
                    HTMLBody = HTMLBody.Replace(pWordArray[I].nameString.Trim(), pWordArray[I].valueObject.ToString().Trim()).Replace("\n", "<br />");
                }
            }

            var lBookClass = new BookmarkClass();

            if (pHTMLDocType == Enums.HTMLDocType.GuestStatement || pHTMLDocType == Enums.HTMLDocType.CompanyStatement)
            {
                HTMLText = lBookClass.DoStatementBookmarks(HTMLText, pHTMLDocType, pRes, (pTrans == null ? new List<SdhTransaction.sTransDispInfo>() : pTrans), mBalance, mUnAllocated, mDebtor, mStartDate, mEndDate, mStatementType);
            }
            else
            {
                HTMLText = lBookClass.DoBookmarks(HTMLText, pHTMLDocType, pRes, (pTrans == null ? new List<SdhTransaction.sTransDispInfo>() : pTrans), pAccountID, pContactID);
            }

            // The payload has twelve pipe-separated fields: template id, reservation id, contact
            // id, account id, invoice id, document type, invoice type, group-pax flag, -1 in the
            // transaction slot, environment, statement type and end date. Enums are written by
            // name, and the end date uses the current culture's format.
            // filterPaymentReceiptWordArray uses the same layout with the transaction id in the
            // ninth field.
            string gParamInvoice = pHTMLDocID.ToString() + "|" + pRes.ReservationID.ToString() + "|" + pContactID.ToString() + "|" + pAccountID.ToString() + "|" + pInvoiceID.ToString() + "|" + pHTMLDocType.ToString() + "|" + pInvoiceType.ToString() + "|" + pUseGroupPax.ToString() + "|" + (-1).ToString() + "|" + pEnvironment.ToString() + "|" + mStatementType.ToString() + "|" + mEndDate.ToString();
            // The payload is UTF-8 encoded, base64 encoded and then URL-encoded, so base64's +, /
            // and = survive in the query string. The venue id comes from the reservation.
            lURL += GetDocumentViewerURL(pEnvironment) + "/datatables?pVenueID=" + pRes.VenueID.ToString() + "&pData=" + System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(gParamInvoice)));
            HTMLBody = HTMLBody.Replace("[Display]", "<a target='_blank' href='" + lURL + "'>Click here</a>");

            return lURL;
        }

        /// <summary>
        /// Merges and adds the [Display] link like filterWordArray, but runs no bookmarks on
        /// HTMLText and puts pTranID in the ninth payload field instead of -1.
        /// </summary>
        private string filterPaymentReceiptWordArray(List<VariableClass.mergeStruct> pWordArray, Enums.HTMLDocType pHTMLDocType, SdhReservation pRes, int pTranID, int pAccountID, int pContactID, int pHTMLDocID, int pInvoiceID, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, Enums.Environment pEnvironment)
        {
            string lURL = "";

            for (int I = 0; I < pWordArray.Count; I++)
            {
                if (pWordArray[I].valueObject != null)
                {
                    HTMLText = HTMLText.Replace(pWordArray[I].nameString.Trim(), pWordArray[I].valueObject.ToString().Trim());
                    HTMLBody = HTMLBody.Replace(pWordArray[I].nameString.Trim(), pWordArray[I].valueObject.ToString().Trim()).Replace("\n", "<br />");
                }
            }

            // Statement type and end date come from the private fields, so a receipt carries their
            // defaults unless this object also generated a statement.
            string gParamInvoice = pHTMLDocID.ToString() + "|" + pRes.ReservationID.ToString() + "|" + pContactID.ToString() + "|" + pAccountID.ToString() + "|" + pInvoiceID.ToString() + "|" + pHTMLDocType.ToString() + "|" + pInvoiceType.ToString() + "|" + pUseGroupPax.ToString() + "|" + pTranID.ToString() + "|" + pEnvironment.ToString() + "|" + mStatementType.ToString() + "|" + mEndDate.ToString();
            lURL += GetDocumentViewerURL(pEnvironment) + "/datatables?pVenueID=" + pRes.VenueID.ToString() + "&pData=" + System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(gParamInvoice)));
            HTMLBody = HTMLBody.Replace("[Display]", "<a target='_blank' href='" + lURL + "'>Click here</a>");

            return lURL;
        }

        /// <summary>
        /// Fills a payment receipt from one income transaction loaded by pTranID. That
        /// transaction's ReservationID decides the reservation used for the link, and the merge
        /// values come only from LoadPaymentReceiptVariables. A null merge list returns with the
        /// template unchanged. There is no try block here, so loading errors reach the caller
        /// unwrapped.
        /// </summary>
        public void AddPaymentVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, int pTranID, Enums.Environment pEnvironment)
        {
            List<VariableClass.mergeStruct> lWordArray = new List<VariableClass.mergeStruct>();

            var lTran = new SdhTransaction(Enums.TransactionTypes.Income);
            lTran.Load(pTranID);

            SdhReservation lRes = new SdhReservation(lTran.ReservationID);

            lWordArray = new VariableClass(pActiveUserID).LoadPaymentReceiptVariables(lTran);

            if (lWordArray == null) { return; }

            string lStrOutput = filterPaymentReceiptWordArray(lWordArray, pHTMLDocType, lRes, pTranID, pAccountID, pContactID, pHTMLDocID, pInvoiceID, pInvoiceType, pUseGroupPax, pEnvironment);

            return;
        }

        /// <summary>
        /// Fills a statement. With an account that loads with a positive id, the debtor is read for
        /// that account as at pEndDate. Otherwise, when a contact id above zero is given, a guest
        /// debtor is built from the reservation's allocation details. Either path runs calcAgeing
        /// and then merges statement variables that take the ageing totals as arguments. With
        /// neither an account nor a contact, the template is left unchanged.
        /// </summary>
        public void AddStatementVariables(int pHTMLDocID, int pReservationID, int pContactID, int pAccountID, int pInvoiceID, int pActiveUserID, Enums.HTMLDocType pHTMLDocType, Enums.InvoiceType pInvoiceType, bool pUseGroupPax, bool pEmail, StatementType pStatementType, DateTime pEndDate, Enums.Environment pEnvironment)
        {
            SdlContact lContact = null;
            SdlAccount lAccount = null;
            List<VariableClass.mergeStruct> lWordArray = new List<VariableClass.mergeStruct>();
            List<SdhTransaction.sTransDispInfo> lTrans = new List<SdhTransaction.sTransDispInfo>();

            // Stored first because mayNotShow, called from calcAgeing, filters by them, and
            // filterWordArray writes them into the link payload.
            mStatementType = pStatementType;
            mEndDate = pEndDate;

            SdhReservation lRes = new SdhReservation(pReservationID); //incase we show web next stay on statements


            lAccount = new SdlAccount(pAccountID);
            if (lAccount.accountID > 0)
            {
                // When a contact id is given, the contact used is the reservation's
                // PaymentContactID, not pContactID; otherwise an empty contact is made. In both
                // cases a resulting contact id of zero or less falls back to the account's main
                // contact.
                if (pContactID > 0)
                {
                    lContact = new SdlContact(lRes.PaymentContactID);
                }
                else { lContact = new SdlContact(-1); }

                mDebtor = new SdhDebtor(pAccountID, mEndDate);
                if (lContact.ContactID <= 0) { lContact = SdlAccount.GetMainContact(lAccount.accountID); }

                calcAgeing();

                //Load variables into wordarray
                lWordArray = new VariableClass(pActiveUserID).LoadStatementVariables(lContact, lAccount, mCurrentTotal, mUnAllocated, mDays30Total, mDays60Total, mDays90Total, mBalance, lRes);

                if (lWordArray == null) { return; }

                string lStrOutput = filterWordArray(lWordArray, pHTMLDocType, lRes, lTrans, pAccountID, pContactID, pHTMLDocID, pInvoiceID, pInvoiceType, pUseGroupPax, pEnvironment);
            }
            else
            {
                // Reached when the account did not load with a positive id; lAccount is still
                // passed on to the statement variables.
                if (pContactID > 0)
                {
                    var lDebtorDetails = new Structs.ReservationAllocateDetails();
                    lDebtorDetails.IsStatement = true;

                    if (pContactID > 0)
                    {
                        lContact = new SdlContact(pContactID);
                    }
                    // The details are filled by reference and copied list by list onto a new
                    // SdhDebtor, giving calcAgeing the same lists the account path provides.
                    SdhDebtor.LoadGuestDebtorDetailsForReservation(pReservationID, pContactID, pAccountID, ref lDebtorDetails);

                    mDebtor = new SdhDebtor();
                    mDebtor.DebtorInvoices = lDebtorDetails.DebtorInvoices;
                    mDebtor.DebtorPayments = lDebtorDetails.DebtorPayments;
                    mDebtor.PaymentAllocations = lDebtorDetails.PaymentAllocations;
                    mDebtor.DebtorExpenses = lDebtorDetails.DebtorExpenses;
                    mDebtor.DebtorCommisionsPaid = lDebtorDetails.DebtorCommisionsPaid;

                    calcAgeing();

                    //Load variables into wordarray
                    lWordArray = new VariableClass(pActiveUserID).LoadStatementVariables(lContact, lAccount, mCurrentTotal, mUnAllocated, mDays30Total, mDays60Total, mDays90Total, mBalance, lRes);

                    if (lWordArray == null) { return; }

                    string lStrOutput = filterWordArray(lWordArray, pHTMLDocType, lRes, lTrans, pAccountID, pContactID, pHTMLDocID, pInvoiceID, pInvoiceType, pUseGroupPax, pEnvironment);
                }

            }


        }

        /// <summary>
        /// Builds the ageing totals from mDebtor. Invoices add their balance to mBalance and, with
        /// a positive invoice id, to one age bucket. Payments and expenses each add their amount,
        /// less the allocations sharing their transaction id, to both mBalance and mUnAllocated.
        /// Items mayNotShow rejects by amount or date are skipped entirely. The four buckets and
        /// mUnAllocated are zeroed at the start.
        /// </summary>
        private void calcAgeing()
        {
            mCurrentTotal = 0;
            mDays30Total = 0;
            mDays60Total = 0;
            mDays90Total = 0;
            mUnAllocated = 0;
            decimal tmpAllocated = 0;

            if (mDebtor != null)
            {
                if (mDebtor.DebtorInvoices != null)
                {
                    for (int i = 0; i < mDebtor.DebtorInvoices.Count; i++)
                    {
                        var lInvoice = mDebtor.DebtorInvoices[i];
                        if (mayNotShow(lInvoice.balance) || mayNotShow(lInvoice.mDate)) { continue; }

                        mBalance += lInvoice.balance;
                        // Buckets are measured back from the current time in calendar months.
                        // Current covers the last month, Days30 is over one and up to two months
                        // old, Days60 over two and up to three, and Days90 older than three.
                        // Example: an invoice dated 45 days ago is at or before now minus one
                        // month and after now minus two, so it lands in mDays30Total. A
                        // future-dated invoice counts only toward mBalance.
                        if (lInvoice.mInvoiceID > 0 && lInvoice.mDate <= DateTime.Now && lInvoice.mDate > DateTime.Now.AddMonths(-1))
                        {
                            mCurrentTotal += lInvoice.balance;
                        }
                        else if (lInvoice.mInvoiceID > 0 && lInvoice.mDate <= DateTime.Now.AddMonths(-1) && lInvoice.mDate > DateTime.Now.AddMonths(-2))
                        {
                            mDays30Total += lInvoice.balance;
                        }
                        else if (lInvoice.mInvoiceID > 0 && lInvoice.mDate <= DateTime.Now.AddMonths(-2) && lInvoice.mDate > DateTime.Now.AddMonths(-3))
                        {
                            mDays60Total += lInvoice.balance;
                        }
                        else if (lInvoice.mInvoiceID > 0 && lInvoice.mDate <= DateTime.Now.AddMonths(-3))
                        {
                            mDays90Total += lInvoice.balance;
                        }
                    }
                }
                if (mDebtor.DebtorPayments != null)
                {
                    for (int i = 0; i < mDebtor.DebtorPayments.Count; i++)
                    {
                        var lPayment = mDebtor.DebtorPayments[i];
                        if (mayNotShow(lPayment.mAmount) || mayNotShow(lPayment.mDate)) { continue; }

                        tmpAllocated = 0;
                        if (mDebtor.PaymentAllocations != null)
                        {
                            for (int a = 0; a < mDebtor.PaymentAllocations.Count; a++)
                            {
                                // Allocations are matched on transaction id across the whole
                                // PaymentAllocations list for each payment.
                                if (mDebtor.PaymentAllocations[a].mTransactionID == lPayment.mTransactionID) { tmpAllocated += mDebtor.PaymentAllocations[a].mAmount; }
                            }
                        }
                        // Example: a payment of 500 with allocations of 200 and 100 adds 500 - 300
                        // = 200 to both mBalance and mUnAllocated; a fully allocated payment adds
                        // 0.
                        mBalance += lPayment.mAmount + (tmpAllocated * -1);
                        mUnAllocated += lPayment.mAmount + (tmpAllocated * -1);
                    }
                }
                if (mDebtor.DebtorExpenses != null)
                {
                    for (int i = 0; i < mDebtor.DebtorExpenses.Count; i++)
                    {
                        // Expenses use the same allocation netting as payments and also add to
                        // mUnAllocated, but never to an age bucket.
                        var lPayment = mDebtor.DebtorExpenses[i];
                        if (mayNotShow(lPayment.mAmount) || mayNotShow(lPayment.mDate)) { continue; }

                        tmpAllocated = 0;
                        if (mDebtor.PaymentAllocations != null)
                        {
                            for (int a = 0; a < mDebtor.PaymentAllocations.Count; a++)
                            {
                                if (mDebtor.PaymentAllocations[a].mTransactionID == lPayment.mTransactionID) { tmpAllocated += mDebtor.PaymentAllocations[a].mAmount; }
                            }
                        }
                        mBalance += lPayment.mAmount + (tmpAllocated * -1);
                        mUnAllocated += lPayment.mAmount + (tmpAllocated * -1);
                    }
                }
            }
        }

        /// <summary>
        /// Filters by date only for Custom and Current statements. For Custom, dates outside the
        /// inclusive mStartDate to mEndDate range are hidden, compared by calendar day; for Current,
        /// dates after today are hidden. For All statements this always returns false.
        /// </summary>
        private bool mayNotShow(DateTime pDate)
        {
            if (mStatementType == StatementType.Custom)
            {
                if (pDate.Date > mEndDate.Date || pDate.Date < mStartDate.Date) { return true; }
            }
            if (mStatementType == StatementType.Current && pDate.Date > DateTime.Now) { return true; }

            return false;
        }

        /// <summary>
        /// Current statements hide amounts that round to zero at two decimals. decimal.Round uses
        /// banker's rounding, so 0.004 and 0.005 both become 0.00 and are hidden, while 0.006
        /// becomes 0.01 and shows. Other types never hide by amount.
        /// </summary>
        private bool mayNotShow(decimal pAmount)
        {
            return ((mStatementType == StatementType.Current && decimal.Round(pAmount, 2) == 0) ? true : false);
        }

        /// <summary>
        /// Returns only the stored HTMLText. It gives an empty string when the id is zero or less,
        /// no row matches, or the column is NULL, and rethrows errors wrapped.
        /// </summary>
        public static string LoadHTMLDocText(int pHTMLDocID)
        {
            string HTMLText = "";
            string lSQL;
            System.Data.SqlClient.SqlDataReader myReader = null;
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();

            if (pHTMLDocID <= 0)
            {
                return HTMLText;
            }

            try
            {
                lSQL = "SELECT HTMLText FROM SdHTMLDocs WHERE HTMLDocID=" + pHTMLDocID.ToString();

                con.Open();
                System.Data.SqlClient.SqlCommand sqlcomm = new System.Data.SqlClient.SqlCommand(lSQL, con);
                myReader = sqlcomm.ExecuteReader();
                if (myReader.Read() && !myReader.IsDBNull(0))
                {
                    HTMLText = myReader.GetString(0);
                }
                myReader.Close();
                con.Close();
            }
            catch (Exception ex)
            {
                con.Close();
                throw new Exception("Error loading HTMLDoc", ex);
            }
            return HTMLText;
        }

        /// <summary>
        /// Returns every template whose IsActive and WebOnly both equal the arguments, so the
        /// default call lists only templates with WebOnly false. WebOnly is not selected, so each
        /// result keeps the false set by Initialise. The ordinals after Waitlist differ from Load:
        /// AutomateDepositInvoice is column 10 here and 11 there.
        /// </summary>
        public static List<SdhHTMLDoc> LoadHTMLDocs(bool pIsActive, bool pWebOnly = false)
        {
            List<SdhHTMLDoc> lResults = new List<SdhHTMLDoc>();
            SdhHTMLDoc LResult = new SdhHTMLDoc();

            string lSQL;
            System.Data.SqlClient.SqlDataReader myReader = null;
            System.Data.SqlClient.SqlConnection con = SBase.Utils.newConnection();

            try
            {
                lSQL = "SELECT HTMLDocID,Name,HTMLBody,HTMLText,IsActive,Invoice,Proforma,Deposit,Quote,Waitlist,AutomateDepositInvoice,GuestStatement,CompanyStatement,PaymentReceipt";
                lSQL += " FROM SdHTMLDocs WHERE IsActive=" + SBase.Utils.SQLBoolean(pIsActive) + " AND WebOnly=" + SBase.Utils.SQLBoolean(pWebOnly);

                con.Open();
                System.Data.SqlClient.SqlCommand sqlcomm = new System.Data.SqlClient.SqlCommand(lSQL, con);
                myReader = sqlcomm.ExecuteReader();
                while (myReader.Read())
                {
                    // A new object is made per row, so every list entry is a separate instance.
                    LResult = new SdhHTMLDoc
                    {
                        HTMLDocID = myReader.GetInt32(0),
                        Name = SBase.Utils.SQLGetString(myReader, 1),
                        HTMLBody = SBase.Utils.SQLGetString(myReader, 2),
                        HTMLText = SBase.Utils.SQLGetString(myReader, 3),
                        IsActive = myReader.GetBoolean(4),
                        Invoice = myReader.GetBoolean(5),
                        Proforma = myReader.GetBoolean(6),
                        Deposit = myReader.GetBoolean(7),
                        Quote = myReader.GetBoolean(8),
                        Waitlist = myReader.GetBoolean(9),
                        AutomateDepositInvoice = myReader.GetBoolean(10),
                        GuestStatement = myReader.GetBoolean(11),
                        CompanyStatement = myReader.GetBoolean(12),
                        PaymentReceipt = myReader.GetBoolean(13),
                    };
                    lResults.Add(LResult);
                }

                myReader.Close();
                con.Close();
            }
            catch (Exception ex)
            {
                con.Close();
                // This wrapper also copies the inner message into its own, unlike the other
                // loaders.
                throw new Exception("Error loading HTMLDocs: " + ex.Message, ex);
            }

            return lResults;
        }


        /// <summary>
        /// Runs the instance SaveToPDF on a new thread and returns at once; the caller gets neither
        /// its result nor its exceptions. Changes made to pDoc before the thread reads Name and
        /// HTMLText can show up in the PDF.
        /// </summary>
        public static void SaveToPDF(BelraBex.SdhHTMLDoc pDoc, int pContactID, int pAccountID, int pReservationID, bool pAttachToReservation = false)
        {
            System.Threading.Thread doSaveThread = new System.Threading.Thread(delegate ()
            {
                pDoc.SaveToPDF(pContactID, pAccountID, pReservationID, pAttachToReservation);
            });
            doSaveThread.Start();
        }


        /// <summary>
        /// Names the file, renders HTMLText to PDF and writes it under the report path. When asked,
        /// and with a positive reservation id, it reads the file back and stores it as an
        /// attachment, returning that save's result. Otherwise it returns SaveToDisk's result,
        /// which is true unless it throws.
        /// </summary>
        public bool SaveToPDF(int pContactID, int pAccountID, int pReservationID, bool pAttachToReservation)
        {
            string lName = Name;
            int lProductID = -1;

            // The name part is chosen in priority order: a contact id beats an account id, which
            // beats a reservation id. Only the reservation case appends its id and supplies a
            // product id for the report path. With none of them, Name appears twice in the file
            // name.
            if (pContactID > 0)
            {
                lName = SdlContact.GetNameSurname(pContactID);
            }
            else if (pAccountID > 0)
            {
                lName = SdlAccount.GetName(pAccountID);
            }
            else if (pReservationID > 0)
            {
                lName = SdlContact.GetNameSurname(SdhReservation.GetReservationContactID(pReservationID));
                lName = lName + "_" + pReservationID.ToString();
                lProductID = new SdhReservation(pReservationID).ProductID;
            }

            //Generate Document Name
            string lDocName = Name + "_" + lName + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString(); ;
            // The name is Name, the chosen part, then day, month, year, hour, minute and second,
            // joined by underscores with no zero-padding; invalid file-name characters become
            // underscores. Two saves with the same name in the same second share a file name, and
            // the later write replaces the earlier file.
            lDocName = ToFileName(lDocName);
            //Generate PDF (byte[])
            byte[] gDocPDF = ConvertToPDF();
            //Get Live Directory Path for Main Reports
            string lDirectoryPath = GetReportsPath(lProductID);
            //Save to Disk
            var lStatus = SaveToDisk(gDocPDF, lDocName, lDirectoryPath);

            if (pAttachToReservation && pReservationID > 0)
            {
                //Attach to reservation
                SdlAttachment lAttachment1 = new SdlAttachment();

                // The attachment bytes are read back from the file just written rather than taken
                // from gDocPDF; closing the BinaryReader also closes the FileStream it wraps.
                System.IO.FileStream lFile = new System.IO.FileStream(lDirectoryPath + lDocName + ".pdf", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.IO.BinaryReader br = new System.IO.BinaryReader(lFile);
                lAttachment1.FileData = br.ReadBytes((int)lFile.Length);
                lAttachment1.FileDataLength = (int)lFile.Length;
                lAttachment1.FileName = lDocName + ".pdf";
                br.Close();

                lAttachment1.AttachmentID = -1;
                lAttachment1.ReservationID = pReservationID;
                lAttachment1.AccountID = pAccountID;
                lAttachment1.DateCreated = DateTime.Now;
                lAttachment1.UserID = -1;
                lAttachment1.ContactID = pContactID;

                return SdlAttachment.Save(lAttachment1);
            }

            return lStatus;
        }

        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars lists with '_' one for one, so
        /// the length is unchanged.
        /// </summary>
        private static string ToFileName(string pName)
        {
            char[] lChars = pName.ToCharArray();
            char[] lInvalid = System.IO.Path.GetInvalidFileNameChars();
            for (int i = 0; i < lChars.Length; i++)
            {
                if (Array.IndexOf(lInvalid, lChars[i]) >= 0) { lChars[i] = '_'; }
            }
            return new string(lChars);
        }

        /// <summary>
        /// Product ids of zero or less all become -1 before the lookup. Temp\WebDocuments\ is
        /// appended with backslashes and created, along with any missing parent folders, so the
        /// returned path ends in a separator and exists when returned.
        /// </summary>
        public string GetReportsPath(int pProductID = -1)
        {
            string lTempPath = SdhProductTypes.GetReportPath(pProductID > 0 ? pProductID : -1) + "Temp\\WebDocuments\\";
            if (!System.IO.Directory.Exists(lTempPath))
            {
                System.IO.Directory.CreateDirectory(lTempPath);
            }

            return lTempPath;
        }

        /// <summary>
        /// File.WriteAllBytes creates the file or overwrites one with the same name. The path is
        /// joined by plain concatenation, so pDirectory must end with a separator, as
        /// GetReportsPath's result does. The method returns true or throws the wrapped error.
        /// </summary>
        public bool SaveToDisk(byte[] pPDF, string pDocumentName, string pDirectory)
        {
            try
            {
                System.IO.File.WriteAllBytes(pDirectory + pDocumentName + ".pdf", pPDF);
            }
            catch (Exception ex)
            {
                throw new Exception("Error saving Converted HTMLDoc to directory", ex);
            }

            return true;
        }

        /// <summary>
        /// Renders HTMLText, not HTMLBody, as a compressed portrait A3 PDF with 1 cm margins, no
        /// outline and a fixed title, and returns the bytes. Conversion errors are rethrown
        /// wrapped.
        /// </summary>
        public byte[] ConvertToPDF()
        {
            byte[] PdfContents = null;
            try
            {
                PdfContents = OpenHtmlToPdf.FluentSettings
                    .OfSize(OpenHtmlToPdf.Pdf.From(HTMLText), OpenHtmlToPdf.PaperSize.A3)
                    .WithTitle("Title")
                    .WithoutOutline()
                    .WithMargins(1.Centimeters())
                    .Portrait()
                    .Comressed()
                    .Content();
            }
            catch (Exception ex)
            {
                throw new Exception("Error Converting HTMLDoc To PDF", ex);
            }
            return PdfContents;
        }

    }
}
