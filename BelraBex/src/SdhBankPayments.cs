/*
 * Records bank card payments and prepares hosted payment-gateway checkouts for the active venue.
 * An instance holds one SdBankPayments row: the constructor fills defaults from the cached active
 * venue and the clock, the caller sets an ID and amount, and Save inserts the row.
 * UpdatePaymentVCS later rewrites an existing row's payment type and transaction link by its ID.
 * RandomRefNumber builds a merchant reference from the venue ID, the date and a database sequence.
 * GetPayGateURL sends a SOAP payment request to the gateway and turns the reply into either an
 * auto-post HTML form or a readable message.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using SBase;
using System.Xml;
using System.Security;
using System.Windows.Forms;


namespace BelraBex
{
    /// <summary>
    /// Mutable holder for one SdBankPayments row, plus static helpers that need no instance; the
    /// instance and static members share no state other than the active-venue cache.
    /// </summary>
    public class SdhBankPayments
    {
        /// <summary>
        /// Row key; the constructor sets -1 to mean not yet assigned, and Save refuses to write
        /// while it is zero or negative.
        /// </summary>
        private int mBankPaymentID;
        private string mDeclineReason;
        private int mVenueID;
        private DateTime mPaymentDate;
        /// <summary>
        /// Links the payment to a transaction; it stays -1 until the caller sets it.
        /// </summary>
        private int mTransactionID;
        /// <summary>
        /// The constructor does not set this, so it starts at 0; Save writes the VCS payment-type
        /// constant in its place.
        /// </summary>
        private int mPaymentTypeID;
        /// <summary>
        /// Held in major currency units; Save writes it with exactly two decimals.
        /// </summary>
        private decimal mAmount;

        public int BankPaymentID
        {
            get
            {
                return mBankPaymentID;
            }
            set
            {
                mBankPaymentID = value;
            }
        }

        public string DeclineReason
        {
            get
            {
                return mDeclineReason;
            }
            set
            {
                mDeclineReason = value;
            }
        }

        public int VenueID
        {
            get
            {
                return mVenueID;
            }
            set
            {
                mVenueID = value;
            }
        }

        public DateTime PaymentDate
        {
            get
            {
                return mPaymentDate;
            }
            set
            {
                mPaymentDate = value;
            }
        }

        public int TransactionID
        {
            get
            {
                return mTransactionID;
            }
            set
            {
                mTransactionID = value;
            }
        }

        public int PaymentTypeID
        {
            get
            {
                return mPaymentTypeID;
            }
            set
            {
                mPaymentTypeID = value;
            }
        }

        public decimal Amount
        {
            get
            {
                return mAmount;
            }
            set
            {
                mAmount = value;
            }
        }


        /// <summary>
        /// Defaults describe an unsaved payment for the venue currently cached as active, dated
        /// now, with a zero amount; BankPaymentID must be set to a positive value before Save will
        /// write anything.
        /// </summary>
        public SdhBankPayments()
        {
            mBankPaymentID = -1;
            mDeclineReason = string.Empty;
            mVenueID = SdlCache.ActiveVenue.VenueID;
            mPaymentDate = DateTime.Now;
            mTransactionID = -1;
            mAmount = 0.0M;
        }



        /// <summary>
        /// Inserts this instance as a new row and returns true when the database reports at least
        /// one affected row. It returns false without running any command when BankPaymentID is not
        /// positive. Any database error is rethrown, wrapped, with the original as the inner
        /// exception.
        /// </summary>
        public bool Save()
        {
            bool lbReturn = false;
            SqlConnection loConn = Utils.newConnection();

            if (mBankPaymentID <= 0)
            {
                return lbReturn;
            }

            try
            {
                // Most values are spliced into the SQL text through the Utils helpers, while the
                // date goes through a typed parameter so its format does not depend on culture.
                // The amount uses the invariant culture and a fixed pattern, so the separator is
                // always a point: 1234.5 becomes 1234.50.
                SqlCommand oCmd = new SqlCommand("INSERT INTO SdBankPayments " +
                                                 " ( " +
                                                 " BankPaymentID," +
                                                 " DeclineReason," +
                                                 " VenueID," +
                                                 " PaymentDate," +
                                                 " Payment_TransactionID," +
                                                 " PaymentTypeID," +
                                                 " Amount" +
                                                " ) " +
                                                 " VALUES (" +
                                                 Utils.SQLSetIdStr(mBankPaymentID) + "," +
                                                 Utils.SQLString(mDeclineReason, true) + "," +
                                                 Utils.SQLSetIdStr(mVenueID) + "," +
                                                 "@PaymentDate" + "," +
                                                 Utils.SQLSetIdStr(mTransactionID) + "," +
                                                 ((int)Enums.PaymentTypeConsts.VCSPayment).ToString() + "," +
                                                 mAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) +
                                                 ")", loConn);

                // The stored date is today's date cut to midnight, taken at save time rather than
                // from PaymentDate.
                oCmd.Parameters.Add("@PaymentDate", SqlDbType.DateTime).Value = DateTime.Now.Date;
                
                loConn.Open();
                // ExecuteNonQuery returns the affected row count, so a successful single-row
                // insert gives 1 and true.
                lbReturn = (oCmd.ExecuteNonQuery() > 0);
                loConn.Close();
            }
            catch (Exception ex)
            {
                // Closing here as well keeps the connection from staying open when Open or the
                // insert throws.
                loConn.Close();
                throw new Exception("Could not save bank payment", ex);
            }

            return lbReturn;
        }

        /// <summary>
        /// Marks an existing payment as a VCS payment and links it to the given transaction,
        /// matching the row by BankPaymentID. It returns false without a database call when the ID
        /// is not positive, and false when no row matched. Because the ID is positive and passed
        /// through ToString, only digits reach the WHERE clause.
        /// </summary>
        public static bool UpdatePaymentVCS(int pBankpaymentID, int pTransactionID)
        {
            bool lbReturn = false;

            if (pBankpaymentID <= 0)
            {
                return lbReturn;
            }

            // The connection is created only after the ID check, so a rejected call opens nothing.
            SqlConnection loConn = Utils.newConnection();

            try
            {
                SqlCommand oCmd = new SqlCommand("UPDATE SdBankPayments " +
                                                 " SET PaymentTypeID=" +
                                                 ((int)Enums.PaymentTypeConsts.VCSPayment).ToString() +
                                                 ",Payment_TransactionID=" +
                                                 Utils.SQLSetIdStr(pTransactionID) +
                                                 " WHERE BankPaymentID=" + pBankpaymentID.ToString(), loConn);

                loConn.Open();
                lbReturn = (oCmd.ExecuteNonQuery() > 0);
                loConn.Close();
            }
            catch (Exception ex)
            {
                loConn.Close();
                throw new Exception("Could not save bank payment", ex);
            }

            return lbReturn;
        }



        /// <summary>
        /// Joins the active venue ID, a four-digit year (VCS only), a two-digit month and day, and
        /// the next value of the SdBankPayments sequence, with no separators. For example, venue
        /// 12, non-VCS, month 3, day 5 and sequence value 417 give 120305417. Because the venue ID
        /// and sequence value have no fixed width, the length varies.
        /// </summary>
        public static string RandomRefNumber(Enums.BankswitchType type)
        {
            string loReturn;

            // The clock is read once, so the year, month and day come from the same instant even
            // across midnight.
            DateTime tnow = DateTime.Now;

            loReturn = SdlCache.ActiveVenue.VenueID.ToString();
            if (type == Enums.BankswitchType.VCS)
            {
                loReturn += tnow.Year.ToString("0000");
            }
            loReturn += tnow.Month.ToString("00");
            loReturn += tnow.Day.ToString("00");


            loReturn += SdlSequence.GetNextValue("SdBankPayments").ToString();

            return loReturn.Trim();
        }

        /// <summary>
        /// Returns a single string that is one of: an HTML form that posts the customer to the
        /// gateway, a validation or gateway error message, an exception message, or an empty string
        /// when the reply held neither usable redirect data nor a recognised error. Callers can
        /// tell these apart only by content; a success starts with &lt;form.
        /// </summary>
        public static string GetPayGateURL(Structs.PayGateStruct pPayGateStruct)
        {
            string lsReturn;

            try
            {
                // Checks run in the order email, last name, country, and the first missing item's
                // message is returned before any gateway call.
                if (string.IsNullOrEmpty(pPayGateStruct.Contact.EmailAddress))
                {
                    lsReturn = "Contact email not specified";
                    return lsReturn;
                }
                if (string.IsNullOrEmpty(pPayGateStruct.Contact.Lastname))
                {
                    lsReturn = "Contact last name not specified";
                    return lsReturn;
                }

                // The country lookup runs only when a country ID above zero or a country name is
                // present, and it asks for the three-letter code; an empty result counts as
                // missing.
                string lsCountryCode = ((pPayGateStruct.Contact.AddressHomeCntryID > 0) || !string.IsNullOrEmpty(pPayGateStruct.Contact.AddressHomeCntry))
                                         ? SdlCountries.GetCode(pPayGateStruct.Contact.AddressHomeCntry, pPayGateStruct.Contact.AddressHomeCntryID, SdlCountries.AlphaCode.Alpha3)
                                         : "";

                if (string.IsNullOrEmpty(lsCountryCode))
                {
                    lsReturn = "Contact home address country not specified";
                    return lsReturn;
                }


                string _Password = string.Empty;
                // The gateway ID comes from venue settings, and the password comes back through
                // the out parameter; both go into the SOAP body and are also sent as request
                // credentials.
                long _PayGateID = SdlVenueInfo.GetPayGateID(out _Password);

                if (_PayGateID <= 0)
                {
                    lsReturn = "Error retrieving PayGate ID,\nPlease ensure it is specified under venue settings";
                    return lsReturn;
                }

                // This base is kept unless the venue's CRS address matches one of the substring
                // checks below. The checks run in order on the lower-cased address and the first
                // match wins, so an address containing both the debug and dev markers takes the
                // debug branch.
                string _NotifyReturnURL = "https://www.booking-live.example/book/app";

                //if statments used to remap to dev/debug servers
                if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdebug") && SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("booking-dev.example"))
                {
                    _NotifyReturnURL = "http://booking-dev.example/bookDebug/app";

                }
                else if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdev") && SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("booking-dev.example"))
                {
                    _NotifyReturnURL = "http://booking-dev.example/bookDev/app";

                }
                else if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdebug"))
                {
                    _NotifyReturnURL = "http://192.168.0.227/bookDebug/app";
                }
                else if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdev"))
                {
                    _NotifyReturnURL = "http://192.168.0.227/bookDev/app";
                }
                else if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("localhost"))
                {
                    _NotifyReturnURL = "http://localhost:59552/app";
                }
 
                // The body is built as text. Each customer and order value goes through
                // SecurityElement.Escape, so characters such as < and & become entities and cannot
                // break the XML structure.
                StringBuilder xmlBuilder = new StringBuilder();
                xmlBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                xmlBuilder.Append("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                xmlBuilder.Append("<SOAP-ENV:Header/>");
                xmlBuilder.Append("<SOAP-ENV:Body>");
                xmlBuilder.Append("<SinglePaymentRequest xmlns=\"http://www.paygate.co.za/PayHOST\">");
                xmlBuilder.Append("<WebPaymentRequest>");
                xmlBuilder.Append("<Account>");
                xmlBuilder.Append(string.Format("<PayGateId>{0}</PayGateId>", _PayGateID));
                xmlBuilder.Append("<Password>" + SecurityElement.Escape(_Password) + "</Password>");
                xmlBuilder.Append("</Account>");


                xmlBuilder.Append("<Customer>");
                // The title is looked up by ID in the cached title list; when no entry matches, an
                // empty Title element is sent.
                SdlLookupElement titleLookup = SdlCache.LuLookupTitles.list.Find(delegate(SdlLookupElement T) { return T.ID == pPayGateStruct.Contact.TitleID; });
                xmlBuilder.Append("<Title>" + SecurityElement.Escape((titleLookup != null) ? titleLookup.name : string.Empty) + "</Title>");
                xmlBuilder.Append("<FirstName>" + SecurityElement.Escape(pPayGateStruct.Contact.Firstname) + "</FirstName>");
                xmlBuilder.Append("<LastName>" + SecurityElement.Escape(pPayGateStruct.Contact.Lastname) + "</LastName>");
                xmlBuilder.Append("<Email>" + SecurityElement.Escape(pPayGateStruct.Contact.EmailAddress) + "</Email>");
                xmlBuilder.Append("<Nationality>" + SecurityElement.Escape(lsCountryCode) + "</Nationality>");
                //extra
                xmlBuilder.Append("<Address>");
                xmlBuilder.Append("<Country>" + SecurityElement.Escape(lsCountryCode) + "</Country>");
                xmlBuilder.Append("</Address>");
                //extra
                xmlBuilder.Append("</Customer>");


                xmlBuilder.Append("<Redirect>");
                // Notify and return both point at the same success page under the chosen base.
                xmlBuilder.Append("<NotifyUrl>" + _NotifyReturnURL + "/success/success.aspx</NotifyUrl>");
                xmlBuilder.Append("<ReturnUrl>" + _NotifyReturnURL + "/success/success.aspx</ReturnUrl>");
                xmlBuilder.Append("</Redirect>");


                xmlBuilder.Append("<Order>");
                xmlBuilder.Append("<MerchantOrderId>" + SecurityElement.Escape(pPayGateStruct.Reference) + "</MerchantOrderId>");
                xmlBuilder.Append("<Currency>" + SecurityElement.Escape(SdlCache.GetCurrencyCode(pPayGateStruct.Currency)) + "</Currency>");
                // The amount is sent in minor units as a whole number: 150.75 becomes 15075, and
                // Convert.ToInt32 rounds any fraction left after multiplying by 100.
                xmlBuilder.Append("<Amount>" + Convert.ToInt32((pPayGateStruct.Amount * 100)).ToString() + "</Amount>");
                // The transaction time is UTC, written without an offset.
                xmlBuilder.Append("<TransactionDate>" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss") + "</TransactionDate>");
                xmlBuilder.Append("<BillingDetails>");
                // The billing block repeats the customer's title, name and email, and the country
                // follows in its own Address element.
                xmlBuilder.Append("<Customer>");
                xmlBuilder.Append("<Title>" + SecurityElement.Escape((titleLookup != null) ? titleLookup.name : string.Empty) + "</Title>");
                xmlBuilder.Append("<FirstName>" + SecurityElement.Escape(pPayGateStruct.Contact.Firstname) + "</FirstName>");
                xmlBuilder.Append("<LastName>" + SecurityElement.Escape(pPayGateStruct.Contact.Lastname) + "</LastName>");
                xmlBuilder.Append("<Email>" + SecurityElement.Escape(pPayGateStruct.Contact.EmailAddress) + "</Email>");
                xmlBuilder.Append("</Customer>");
                //extra
                xmlBuilder.Append("<Address>");
                xmlBuilder.Append("<Country>" + SecurityElement.Escape(lsCountryCode) + "</Country>");
                xmlBuilder.Append("</Address>");
                //extra
                xmlBuilder.Append("</BillingDetails>");
                xmlBuilder.Append("</Order>");
                xmlBuilder.Append("</WebPaymentRequest>");
                xmlBuilder.Append("</SinglePaymentRequest>");
                xmlBuilder.Append("</SOAP-ENV:Body>");
                xmlBuilder.Append("</SOAP-ENV:Envelope>");



                
                // Posts the envelope to the gateway's process endpoint with the gateway ID and
                // password as credentials, and receives the reply body as a string.
                string response = SBase.WebRequests.DoWebRequest(new SBase.WebRequests.RequestStruct()
                {
                    Data = xmlBuilder.ToString(),
                    URL = "https://secure.paygate.co.za/payhost/process.trans",
                    Method = "POST",
                    ContentType = "text/xml",
                    LogType = SBase.Utils.LogType.Library,
                    AuthorizeHeader = true,
                    UserName = _PayGateID.ToString(),
                    Password = _Password
                });

                // Removing the ns2 prefix lets the plain tag searches and node lookups below match
                // the reply's elements.
                response = response.Replace("ns2:", "");
                if (response.Contains("<Redirect>"))
                {
                    // Cuts from the first <Redirect> to just before the first </Redirect>, then
                    // appends the closing tag again so the fragment is well formed for GetNodes.
                    string redirectNodeStr = response.Substring(response.IndexOf("<Redirect>"));
                    redirectNodeStr = redirectNodeStr.Substring(0, redirectNodeStr.IndexOf("</Redirect>")) + "</Redirect>";

                    XmlNodeList formNodeList = SBase.WebRequests.GetNodes(redirectNodeStr, "UrlParams");
                    // Without UrlParams or a RedirectUrl there is nothing to post, so an empty
                    // string is returned rather than a message.
                    if ((formNodeList == null) || (formNodeList.Count <= 0))
                    {
                        lsReturn = string.Empty;
                        return lsReturn;
                    }

                    XmlNodeList redirectUrlNodeList = SBase.WebRequests.GetNodes(redirectNodeStr, "RedirectUrl");
                    if ((redirectUrlNodeList == null) || (redirectUrlNodeList.Count <= 0))
                    {
                        lsReturn = string.Empty;
                        return lsReturn;
                    }

                    // The form action is the text of the first RedirectUrl, and each UrlParams
                    // entry becomes a hidden field.
                    string returnUrl = "<form action=\"" + redirectUrlNodeList.Item(0).InnerText + "\" name=\"frmSubmit\" id=\"frmSubmit\" method=\"post\">";
                    for (int i = 0; i < formNodeList.Count; i++)
                    {
                        string elemName = SBase.WebRequests.GetSingleNode(formNodeList.Item(i), "key");
                        string elemValue = SBase.WebRequests.GetSingleNode(formNodeList.Item(i), "value");

                        // A pair with an empty key or value is left out of the form.
                        if (!string.IsNullOrEmpty(elemName) && !string.IsNullOrEmpty(elemValue))
                        {
                            returnUrl += "<input type=\"hidden\" name=\"" + elemName + "\" value=\"" + elemValue + "\" />";
                        }
                    }
                    returnUrl += "</form>";

                    lsReturn = returnUrl;
                    return lsReturn;
                }
                else
                {
                    // Without a redirect the reply is read as an error: first a payhost:error
                    // marker is looked for, then a Status block's ResultDescription.
                    int startNode = response.IndexOf("payhost:error");

                    string nodeStr = string.Empty;
                    if (startNode > 0)
                    {
                        // Takes the text after the first equals sign following the marker, up to
                        // the next closing tag; a tail of payhost:error x=abc</y> yields abc.
                        nodeStr = response.Substring(startNode);
                        startNode = nodeStr.IndexOf("=");
                        nodeStr = nodeStr.Substring(startNode + 1);
                        nodeStr = nodeStr.Substring(0, nodeStr.IndexOf("</"));

                        lsReturn = nodeStr;
                        return lsReturn;
                    }
                    else
                    {
                        // Reached only when no error marker was found; the Status fragment is cut
                        // and closed the same way as the redirect fragment.
                        startNode = response.IndexOf("<Status>");
                        if (startNode > 0)
                        {
                            nodeStr = response.Substring(startNode);
                            nodeStr = nodeStr.Substring(0, nodeStr.IndexOf("</Status>")) + "</Status>";

                            XmlNodeList resultDescrNodeList = SBase.WebRequests.GetNodes(nodeStr, "ResultDescription");
                            if ((resultDescrNodeList != null) && (resultDescrNodeList.Count > 0))
                            {
                                lsReturn = resultDescrNodeList.Item(0).InnerText;
                                return lsReturn;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and its message returned instead of thrown; this includes
                // a missing closing tag, which makes Substring throw on a -1 length.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Library);
                lsReturn = ex.Message;
                return lsReturn;
            }

            // Reached when the reply has no redirect, no error marker and no Status description.
            return string.Empty;
        }
    }
}
