/*
 * Hosts a payment gateway page inside a dialog with an embedded browser and records whether the
 * payment succeeded. One constructor opens a hosted pay page directly; the other picks a gateway
 * from a payment type, fills reference, description and amount values, and calls initialise.
 * initialise writes or fetches an HTML page and navigates to it. WebBrowser_DocumentCompleted then
 * fills and submits that page once, polls for a result, or hands off to doPayGate. OKButton_Click
 * reads the outcome, saves the bank payment and closes the dialog; callers read PaymentAccepted,
 * BankPaymentID and Reference afterwards.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using static JalvaVel.SdlDB;
using static JalvaVel.SdlBankTerminals;
using System.Linq;
using static JalvaVel.WebRequests;

namespace WelroVex
{
    public class SuhVCSPayment : JalvaVel.FormTemplate
    {
        /// <summary>
        /// Stays -1 unless OKButton_Click accepts the payment and SaveBankPayment returns true.
        /// </summary>
        private int mBankPaymentID = -1;
        /// <summary>
        /// Starts as Declined, so pressing OK before a poll result arrives never accepts a PayNow
        /// payment.
        /// </summary>
        private PayNowStatus mPayNowStatus = PayNowStatus.Declined;

        /// <summary>
        /// Selects the gateway branch in initialise, WebBrowser_DocumentCompleted and
        /// OKButton_Click.
        /// </summary>
        BankswitchType mType;
        /// <summary>
        /// mParam2 holds the reference number from GetRandomReferenceNumber; mParam3 holds the
        /// description; mParam4 holds the amount, formatted the way the selected gateway expects.
        /// </summary>
        string mParam2;
        string mParam3;
        string mParam4;
        SdlContact mContact;

        /// <summary>
        /// Compared case-insensitively against marker substrings to choose the debug or live pay
        /// URLs.
        /// </summary>
        private string mCRSAddress = "";
        private string mEmail = "";
        /// <summary>
        /// Set only when the PayNow initiation reply has both browserurl and pollurl; an empty
        /// value stops the poll in WebBrowser_DocumentCompleted.
        /// </summary>
        private string mPollURL = "";
        /// <summary>
        /// Guards the one-time fill and submit in WebBrowser_DocumentCompleted, so later page loads
        /// inside the browser are not posted again.
        /// </summary>
        private bool mPosted = false;
        /// <summary>
        /// True when the PayNow branch shows its own error page instead of the gateway page, which
        /// lets WebBrowser_DocumentCompleted submit that page.
        /// </summary>
        private bool mPayNowErrorExist;

        private SdhBankPayments mBankPayments;
        private bool mPaymentAccepted = false;
        public bool PaymentAccepted { get { return mPaymentAccepted; } }
        public int BankPaymentID { get { return mBankPaymentID; } }

        BankTerminalInfo mTerm;

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.WebBrowser WebBrowser;

        public string Reference { get; set; }

        /// <summary>
        /// Opens the hosted pay page straight away with the details in the query string and does
        /// not call initialise, so no local HTML file is written for this path.
        /// </summary>
        public SuhVCSPayment(int pResID, int pAccID, int pContactID, string pDesc, decimal pAmount, string pCRSAddress)
        {
            InitializeComponent();

            mType = BankswitchType.PayFast;
            mBankPayments = DBServer.LoadBankPayments();
            mBankPayments.Amount = pAmount;
            mCRSAddress = pCRSAddress;
            string payURL = "https://services.venuepay.example/VenueBPay/BPay.aspx?";

            // Both marker substrings lead to the same debug URL; any other address keeps the live
            // URL.
            if (mCRSAddress.ToLower().Contains("crsdebug"))
            {
                payURL = "https://internal.venuepay.example/VenueBPayDebug/BPay.aspx?";
            }
            else if (mCRSAddress.ToLower().Contains("crsdev"))
            {
                payURL = "https://internal.venuepay.example/VenueBPayDebug/BPay.aspx?";
            }

            // Builds "V" + venue, then "-R" + reservation and "-A" + account only when each is
            // positive. For example, venue 12, reservation 345 and account 0 give "V12-R345-"
            // followed by the timestamp.
            Reference = "V" + SdlCache.ActiveVenueID.ToString();
            if (pResID > 0)
            {
                Reference += "-R" + pResID.ToString();
            }
            if (pAccID > 0)
            {
                Reference += "-A" + pAccID.ToString();
            }

            Reference += "-" + DateTime.Now.ToString("yyyy:MM:dd-HH:mm:ss");

            // When an account is given (pAccID > 0), cntid is sent as -1 in place of the contact
            // ID. For example, pAccID 7 gives cntid=-1, and pAccID 0 gives cntid=pContactID. Only
            // desc is URL-encoded.
            payURL += "venueid=" + SdlCache.ActiveVenueID.ToString() + "&total=" + pAmount.ToString() + "&desc=" + HttpUtility.UrlEncode(pDesc) + "&resid=" + pResID.ToString() + "&cntid=" + (pAccID > 0 ? -1 : pContactID).ToString() + "&accid=" + pAccID.ToString() + "&reference=" + Reference + "&download=true";

            WebBrowser.Navigate(payURL);

            // The dialog has no control box, so this button is the only way to close it and record
            // a result.
            OKButton.Enabled = true;
        }

        /// <summary>
        /// Maps the payment type ID to a gateway and prepares the values that initialise and
        /// WebBrowser_DocumentCompleted post. VPC maps to PayFast.
        /// </summary>
        public SuhVCSPayment(int pPaymentTypeID, string description, decimal amount, string pEmail, SdlContact pContact, string pCRSAddress)
        {
            InitializeComponent();

            if (pPaymentTypeID == (int)EVenuePaymentTypes.VCS)
            {
                mType = BankswitchType.VCS;
            }
            else if (pPaymentTypeID == (int)EVenuePaymentTypes.ePay)
            {
                mType = BankswitchType.ePay;
            }
            else if (pPaymentTypeID == (int)EVenuePaymentTypes.PayNow)
            {
                mType = BankswitchType.PayNow;
            }
            else if (pPaymentTypeID == (int)EVenuePaymentTypes.PayGate)
            {
                mType = BankswitchType.PayGate;
            }
            else if (pPaymentTypeID == (int)EVenuePaymentTypes.VPC)
            {
                mType = BankswitchType.PayFast;
            }

            mBankPayments = DBServer.LoadBankPayments();
            mBankPayments.Amount = amount;
            mCRSAddress = pCRSAddress;


            mContact = pContact;

            // For VCS, mTerm becomes the first terminal of type VCS with a non-empty URL. The
            // reference, description and amount are set only when the terminal list exists.
            // WebBrowser_DocumentCompleted reads mTerm when it fills the form.
            if (mType == BankswitchType.VCS)
            {
                // check if the vcs bank terminal is enabled
                if (SdlBankTerminals.mBankTerminals != null)
                {
                    for (int i = 0; i < SdlBankTerminals.mBankTerminals.Length; i++)
                    {
                        if (SdlBankTerminals.mBankTerminals[i].mTermType == mType && SdlBankTerminals.mBankTerminals[i].mTermURL != string.Empty)
                        {
                            mTerm = SdlBankTerminals.mBankTerminals[i];
                            break;
                        }
                    }

                    mParam2 = DBServer.GetRandomReferenceNumber(JalvaVel.LordaliaWCF.Enums.BankswitchType.VCS);
                    Reference = mParam2;
                    mParam3 = description;
                    mParam4 = amount.ToString("0.00");
                }
            }
            else if (mType == BankswitchType.ePay)
            {
                mParam2 = DBServer.GetRandomReferenceNumber(JalvaVel.LordaliaWCF.Enums.BankswitchType.VCS);
                mParam3 = description;
                // The amount is sent in cents. For example, 12.34 becomes "1234".
                mParam4 = (amount * 100).ToString("0");
                mEmail = pEmail;
                Reference = mParam3;
            }
            else if (mType == BankswitchType.PayNow)
            {
                mParam2 = DBServer.GetRandomReferenceNumber(JalvaVel.LordaliaWCF.Enums.BankswitchType.VCS);
                Reference = mParam2;
                mParam3 = description;
                // Two decimals are fixed. For example, 12.5 becomes "12.50".
                mParam4 = amount.ToString("0.00");
                mEmail = pEmail;
            }
            else if (mType == BankswitchType.PayGate)
            {
                mParam2 = DBServer.GetRandomReferenceNumber(JalvaVel.LordaliaWCF.Enums.BankswitchType.VCS);
                Reference = mParam2;
                mParam3 = description;
                mParam4 = amount.ToString("0.00");
                mEmail = pEmail;
                if (mType == BankswitchType.PayGate)
                {
                    // Grows the dialog to a height of 768, the browser to 689 and moves the OK
                    // button to y = 699, making room for the taller page.
                    this.Size = new System.Drawing.Size(this.Width, 768);
                    WebBrowser.Size = new System.Drawing.Size(WebBrowser.Width, 689);
                    OKButton.Location = new System.Drawing.Point(OKButton.Location.X, 699);
                }
            }
            else if (mType == BankswitchType.PayFast)
            {
                mParam2 = DBServer.GetRandomReferenceNumber(JalvaVel.LordaliaWCF.Enums.BankswitchType.VCS);
                Reference = mParam2;
                mParam3 = description;
                mParam4 = (amount).ToString("0");
                mEmail = pEmail;
            }

            // Writes or fetches the gateway page and starts navigation. On an ePay or PayGate
            // setup failure, initialise shows a message and closes the dialog.
            initialise();
        }

        /// <summary>
        /// Disposes the designer component container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.Container components = null;

        #region D e s i g n e r  -  G e n e r a t e d  c o d e
        /// <summary>
        /// Besides layout, it wires DocumentCompleted, which drives the whole post, poll and
        /// redirect flow. It also starts the form with a wait cursor and no control box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SuhVCSPayment));
            this.OKButton = new System.Windows.Forms.Button();
            this.WebBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.Name = "OKButton";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // WebBrowser
            // 
            resources.ApplyResources(this.WebBrowser, "WebBrowser");
            this.WebBrowser.Name = "WebBrowser";
            this.WebBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser_DocumentCompleted);
            this.WebBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.WebBrowser_Navigated);
            // 
            // SuhVCSPayment
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.WebBrowser);
            this.Controls.Add(this.OKButton);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SuhVCSPayment";
            this.ResumeLayout(false);

        }
        #endregion
        #region C l a s s   e v e n t   h a n d l e r s
        // -------------------------------
        // c l a s s   e v e n t   h a n d l e r s
        private void initialise()
        {
            // Each branch leaves file holding either a local HTML path or, for a successful PayNow
            // start, the gateway URL. The single Navigate call at the end loads it.
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            string file = "";

            if (mType == BankswitchType.VCS)
            {
                // The VCS template is written only when missing and is reused afterwards. Its
                // empty hidden fields are filled in WebBrowser_DocumentCompleted before it is
                // submitted.
                file = Application.StartupPath + "\\vcsPay.html";
                if (!File.Exists(file))
                {
                    using (System.IO.StreamWriter write = new System.IO.StreamWriter(file))
                    {
                        write.WriteLine("<html>");
                        write.WriteLine("<body>");
                        write.WriteLine("<form method=\"POST\" action=\"https://www.vcs.co.za/vvonline/ccform.asp\">");
                        write.WriteLine("<input type=\"hidden\" id=\"p1\" name=\"p1\" value=\"\">");
                        write.WriteLine("<input type=\"hidden\" id=\"p2\" name=\"p2\" value=\"\">");
                        write.WriteLine("<input type=\"hidden\" id=\"p3\" name=\"p3\" value=\"\">");
                        write.WriteLine("<input type=\"hidden\" id=\"p4\" name=\"p4\" value=\"\">");
                        write.WriteLine("<input type=\"hidden\" id=\"Hash\" name=\"Hash\" value=\"\">");
                        write.WriteLine("</form>");
                        write.WriteLine("</body>");
                        write.WriteLine("</html>");
                        write.Close();
                    }
                }
            }
            else if (mType == BankswitchType.PayGate)
            {
                // The server returns a complete HTML form for PayGate. Anything that does not
                // start with "<form" is treated as an error text.
                string url = DBServer.GetPayGateURL(new JalvaVel.LordaliaWCF.Structs.PayGateStruct()
                {
                    VenueID = SdlCache.ActiveVenueID,
                    Contact = mContact,
                    Email = mEmail,
                    Amount = mBankPayments.Amount,
                    Currency = SdlCache.ActiveVenueCurrencySymbol,
                    Reference = mParam2
                });
                // The form is written to payGate.html and submitted on the first
                // DocumentCompleted, because mPosted is still false at that point.
                if (!string.IsNullOrEmpty(url) && url.StartsWith("<form"))
                {
                    file = Application.StartupPath + "\\payGate.html";
                    if (File.Exists(file)) File.Delete(file);

                    using (System.IO.StreamWriter write = new System.IO.StreamWriter(file))
                    {
                        write.WriteLine(url);
                        write.Close();
                    }
                }
                else
                {
                    MessageBox.Show("The following error occurred while processing payment:\n\n" + url, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }
            }
            else if (mType == BankswitchType.ePay)
            {
                // Without an ePay ID there is nothing to post, so the dialog closes without
                // navigating.
                string eid = DBServer.GetePayID(SdlCache.ActiveVenueID);
                if (!string.IsNullOrEmpty(eid))
                {
                    file = Application.StartupPath + "\\ePay.html";
                    if (File.Exists(file)) File.Delete(file);

                    // The page submits itself through its inline script.
                    // WebBrowser_DocumentCompleted therefore only marks mPosted for ePay and does
                    // not post again.
                    using (System.IO.StreamWriter write = new System.IO.StreamWriter(file))
                    {
                        string successURL = "https://www.venuepay.example/clientportal/paysuccess.aspx";
                        string failURL = "https://www.venuepay.example/clientportal/paydecline.aspx";

                        write.WriteLine("<html>");
                        write.WriteLine("<body>");
                        write.WriteLine("<form method='post' action='https://portal.nedsecure.co.za/Lite/Authorise.aspx'>");
                        write.WriteLine("<input type='hidden' name='Lite_Merchant_ApplicationId' value='" + eid + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Website_Successful_Url' value='" + successURL + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Website_Fail_Url' value='" + failURL + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Website_TryLater_Url' value='" + failURL + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Website_Error_Url' value='" + failURL + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Order_LineItems_Product_1' value='" + mParam3 + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Order_LineItems_Quantity_1' value='1'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Order_LineItems_Amount_1' value='" + mParam4 + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_Order_Amount' value='" + mParam4 + "'/>");
                        write.WriteLine("<input type='hidden' name='Ecom_BillTo_Online_Email' value='" + mEmail + "'/>");
                        write.WriteLine("<input type='hidden' name='Lite_ConsumerOrderID_PreFix' value='AUTOGENERATE'/>");
                        write.WriteLine("<input type='hidden' name='Ecom_ConsumerOrderID' value='AUTOGENERATE'/>");
                        write.WriteLine("<input type='hidden' name='Ecom_Payment_Card_Protocols' value='IVERI'/>");
                        write.WriteLine("<input type='hidden' name='Ecom_TransactionComplete' value='FALSE'/>");
                        write.WriteLine("<input type='hidden' name='pClientReference' value='" + mParam3 + "'/>");
                        write.WriteLine("<input type='hidden' name='pVenueID' value='" + SdlCache.ActiveVenueID.ToString() + "'/>");
                        write.WriteLine("<input type='hidden' name='pAlign' value='left'/>");
                        write.WriteLine("<script type='text/javascript'>document.forms[0].submit();</script>");
                        write.WriteLine("</form>");
                        write.WriteLine("</body>");
                        write.WriteLine("</html>");
                        write.Close();
                    }
                }
                else
                {
                    MessageBox.Show(this, "Could not get ePayID.", "ePay", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                    return;
                }
            }
            else if (mType == BankswitchType.PayNow)
            {
                var venueId = SdlCache.ActiveVenuePayNowID;
                var returnUrl = "https://www.venuepay.example/clientportal/PayNowEmptyPage.aspx?emptypage=true";
                var resultUrl = "https://www.venuepay.example";
                var integrationId = new Guid("00000000-0000-0000-0000-000000000000");
                // GenerateTwoWayHash concatenates these six values in the order the dictionary
                // enumerates them, together with integrationId. The uppercase hex result is
                // appended as Hash to md5PostString.
                var md5StrKeys = new Dictionary<string, string>
                {
                    { "id", venueId.ToString() },
                    { "reference", mParam2 },
                    { "amount", mParam4 },
                    { "returnurl", returnUrl },
                    { "resulturl", resultUrl },
                    { "status", "Message" }
                };
                var md5PostString = $"id={venueId}&reference={mParam2}&amount={mParam4}&returnurl={returnUrl}&resulturl={resultUrl}&status=Message&Hash={GenerateTwoWayHash(md5StrKeys, integrationId).ToUpper()}";

                try
                {
                    // The reply is parsed into key/value pairs. Both browserurl and pollurl must
                    // be present for the gateway page to open.
                    var posts = SdlCache.GetHTTPVariables(DoWebRequest(new RequestStruct
                    {
                        ContentType = "application/x-www-form-urlencoded",
                        Method = "POST",
                        URL = "https://www.paynow.co.zw/interface/initiatetransaction",
                        LogType = LogType.PayNow
                    }));
                    if (posts.ContainsKey("browserurl") && posts.ContainsKey("pollurl"))
                    {
                        // Both values arrive URL-encoded. The browser URL is navigated to
                        // directly, and the poll URL is kept for the check after the return page
                        // loads.
                        mPollURL = HttpUtility.UrlDecode(posts["pollurl"]);
                        file = HttpUtility.UrlDecode(posts["browserurl"]);
                    }
                    else
                    {
                        // Setting mPayNowErrorExist makes WebBrowser_DocumentCompleted submit this
                        // page once. The page posts the error text to the empty return page; that
                        // load finds mPollURL empty and stops.
                        mPayNowErrorExist = true;
                        file = Application.StartupPath + "\\PayNow.html";
                        if (File.Exists(file)) File.Delete(file);
                        // Uses the error value from the reply when there is one, otherwise a
                        // generic message.
                        var error = (posts.ContainsKey("error") ? posts["error"] : "An error occured when trying to initiate a PayNow transaction.");
                        using (var write = new StreamWriter(file))
                        {
                            write.WriteLine("<html>");
                            write.WriteLine("<body>");
                            write.WriteLine("<form method=\"POST\" action=\"https://www.venuepay.example/clientportal/PayNowEmptyPage.aspx\">");
                            write.WriteLine("<input type=\"hidden\" id=\"error\" name=\"error\" value=\"" + error + "\">");
                            write.WriteLine("</form>");
                            write.WriteLine("</body>");
                            write.WriteLine("</html>");
                            write.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    mPayNowErrorExist = true;
                    file = Application.StartupPath + "\\PayNow.html";
                    if (File.Exists(file)) File.Delete(file);
                    var error = "";
                    // A connection failure gets a specific prefix. The inner exception text is
                    // appended when there is one; when it is null, nothing is added.
                    if (ex.Message.Contains("Unable to connect to the remote server"))
                    {
                        error = "Could not establish a connection to PayNow. Please contact PayNow regarding this error. ";
                    }
                    error += "An error occured when trying to initiate a PayNow transaction. " + ex.InnerException?.ToString();
                    using (var write = new StreamWriter(file))
                    {
                        write.WriteLine("<html>");
                        write.WriteLine("<body>");
                        write.WriteLine("<form method=\"POST\" action=\"https://www.venuepay.example/clientportal/PayNowEmptyPage.aspx\">");
                        write.WriteLine("<input type=\"hidden\" id=\"error\" name=\"error\" value=\"" + error + "\">");
                        write.WriteLine("</form>");
                        write.WriteLine("</body>");
                        write.WriteLine("</html>");
                        write.Close();
                    }
                }
            }

            // Loading this path or URL raises WebBrowser_DocumentCompleted, which carries the flow
            // on.
            WebBrowser.Navigate(file);

            OKButton.Enabled = true;
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }



        /// <summary>
        /// Returns the MD5 of the string, encoded with Encoding.Default, as 32 lowercase hex
        /// characters. VCS uses it for its Hash field.
        /// </summary>
        private string getMd5Hash(string pString)
        {
            MD5 md5Hash = MD5.Create();

            StringBuilder sBuilder = new StringBuilder();

            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(pString));
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Null values count as empty and the rest are trimmed before joining. The Guid is appended
        /// in its default text form, hashed with SHA-512 over UTF-8, and returned as 128 lowercase
        /// hex characters.
        /// </summary>
        private static string GenerateTwoWayHash(Dictionary<string, string> items, Guid guid)
        {
            var md5HexStr = string.Join("", items.Select(c => c.Value != null ? c.Value.Trim() : "").ToArray());
            var hash = SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(md5HexStr + guid));
            return ByteArrayToString(hash);
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte. For example, {0x0A, 0xFF} gives "0aff".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        #region Events

        /// <summary>
        /// Only the PayNow branch uses this result, to decide acceptance in OKButton_Click.
        /// </summary>
        private enum PayNowStatus : int
        {
            Success = 0,
            Declined = 1
        }
        #endregion

        /// <summary>
        /// PayNow acceptance comes from the polled status. Every other gateway is accepted when the
        /// current page title contains "APPROVED", ignoring case.
        /// </summary>
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            if (mType == BankswitchType.PayNow)
            {
                if (mPayNowStatus == PayNowStatus.Success)
                {
                    // The flag is set before saving, so it stays true even when SaveBankPayment
                    // returns false; BankPaymentID then stays -1.
                    mPaymentAccepted = true;
                    if (DBServer.SaveBankPayment(mBankPayments))
                    {
                        mBankPaymentID = mBankPayments.BankPaymentID;
                    }
                }
            }
            else if (WebBrowser.DocumentTitle.ToUpper().Contains("APPROVED"))
            {
                mPaymentAccepted = true;
                if (DBServer.SaveBankPayment(mBankPayments))
                {
                    mBankPaymentID = mBankPayments.BankPaymentID;
                }
            }

            this.Close();
        }

        /// <summary>
        /// Runs on every page load in the browser, including pages this dialog writes itself. The
        /// guard flags keep each post or redirect to a single run.
        /// </summary>
        private void WebBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // The PayNow return page is recognised by its title. Reaching it means the customer
            // has finished on the gateway, so the result is polled.
            if (WebBrowser.DocumentTitle == "PayNowEmptyPage")
            {
                if (string.IsNullOrEmpty(mPollURL))
                {
                    return;
                }

                var data = "";
                // A blocking GET to the poll URL. Its body is parsed into key/value pairs, like
                // the initiation reply.
                var request = WebRequest.Create(mPollURL);
                request.Method = "GET";
                var stream = request.GetResponse().GetResponseStream();
                if (stream != null)
                {
                    data = new StreamReader(stream).ReadToEnd();
                }
                var posts = SdlCache.GetHTTPVariables(data);
                if (posts.ContainsKey("status"))
                {
                    string url;
                    // Only the exact status "Paid" counts as success, and the reference is taken
                    // from the poll reply. Any other status is treated as declined.
                    if (posts["status"] == "Paid")
                    {
                        mPayNowStatus = PayNowStatus.Success;
                        Reference = posts["reference"];
                        url = "https://www.venuepay.example/clientportal/paysuccess.aspx";
                    }
                    else
                    {
                        mPayNowStatus = PayNowStatus.Declined;
                        url = "https://www.venuepay.example/clientportal/paydecline.aspx";
                    }
                    var file = Application.StartupPath + "\\PayNow.html";
                    if (File.Exists(file)) File.Delete(file);
                    // The page auto-posts the poll details to the success or decline page. Its
                    // load has a different title, so it skips this branch.
                    using (var write = new StreamWriter(file))
                    {
                        write.WriteLine("<html>");
                        write.WriteLine("<body>");
                        write.WriteLine("<form method='post' action='" + url + "'>");
                        write.WriteLine("<input type='hidden' name='LordaliaReference' value='" + posts["reference"] + "'/>");
                        write.WriteLine("<input type='hidden' name='PayNowReference' value='" + posts["paynowreference"] + "'/>");
                        write.WriteLine("<input type='hidden' name='PayNowStatus' value='" + posts["status"] + "'/>");
                        write.WriteLine("<input type='hidden' name='Amount' value='" + posts["amount"] + "'/>");
                        write.WriteLine("<script type='text/javascript'>document.forms[0].submit();</script>");
                        write.WriteLine("</form>");
                        write.WriteLine("</body>");
                        write.WriteLine("</html>");
                        write.Close();
                    }
                    WebBrowser.Navigate(file);
                }
                return;
            }
            // PayGate checks each loaded URL for the result pages, then continues to the one-time
            // submit of its first form.
            if (mType == BankswitchType.PayGate)
            {
                doPayGate(e.Url);
            }
            // A successful PayNow start is already on the gateway page and must not be submitted.
            // Its error page is submitted once, like the local forms.
            if (mPosted || (mType == BankswitchType.PayNow && !mPayNowErrorExist)) return;
            mPosted = true;

            // ePay pages submit themselves, and the pay page for PayFast needs no post. Only
            // mPosted is set here.
            if (mType == BankswitchType.ePay || mType == BankswitchType.PayFast)
            {
                return;
            }

            if (mType == BankswitchType.VCS)
            {
                // Fills the VCS template from the terminal found in the constructor. The hash
                // covers terminal ID, reference, description, amount and terminal name, in that
                // order.
                WebBrowser.Document.All["p1"].SetAttribute("value", mTerm.mTermID);
                WebBrowser.Document.All["p2"].SetAttribute("value", mParam2);
                WebBrowser.Document.All["p3"].SetAttribute("value", mParam3);
                WebBrowser.Document.All["p4"].SetAttribute("value", mParam4);
                WebBrowser.Document.All["Hash"].SetAttribute("value", getMd5Hash(mTerm.mTermID + mParam2 + mParam3 + mParam4 + mTerm.mTermName));
            }

            // Posts the first form of the current page. This is the VCS template, the PayGate form
            // from the server, or the PayNow error page.
            if (WebBrowser.Document.Forms != null && WebBrowser.Document.Forms.Count > 0)
            {
                WebBrowser.Document.Forms[0].InvokeMember("submit");
            }

        }

        private void WebBrowser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
        }

        private bool mRedirected = false;
        /// <summary>
        /// Works out the base URL of the result pages from mCRSAddress. Once the browser reaches
        /// its success or declined page, it posts the transaction details there a single time.
        /// </summary>
        private void doPayGate(Uri uri)
        {
            if (mType != BankswitchType.PayGate) return;

            string url = "https://www.venuepay.example/book/app";
            // The checks that need both markers come first. Otherwise the broader "crsdebug" or
            // "crsdev" checks below would match those addresses too.
            if (mCRSAddress.ToLower().Contains("crsdebug") && mCRSAddress.ToLower().Contains("dev.venuepay.example"))
            {
                url = "http://dev.venuepay.example/bookDebug/app";
            }
            else if (mCRSAddress.ToLower().Contains("crsdev") && mCRSAddress.ToLower().Contains("dev.venuepay.example"))
            {
                url = "http://dev.venuepay.example/bookDev/app";
            }
            else if (mCRSAddress.ToLower().Contains("crsdebug"))
            {
                url = "http://192.168.0.227/bookDebug/app";
            }
            else if (mCRSAddress.ToLower().Contains("crsdev"))
            {
                url = "http://192.168.0.227/bookDev/app";
            }
            else if (mCRSAddress.ToLower().Contains("localhost"))
            {
                url = "http://localhost:59552/app";
            }


            #region logging

            // On every call where the page has forms, their HTML is written to a new log file
            // named by timestamp in the start-up folder.
            if (WebBrowser.Document != null && WebBrowser.Document.Forms != null && WebBrowser.Document.Forms.Count > 0)
            {
                var formsCollection = WebBrowser.Document.Forms;
                using (var write = new StreamWriter(Application.StartupPath + "\\log-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt"))
                {
                    foreach (HtmlElement form in formsCollection)
                    {
                        write.WriteLine(form.OuterHtml);
                    }
                    write.Close();
                }
            }
            #endregion

            // Acts only when the URL is exactly the base URL plus the success or declined path.
            if (uri != null && !string.IsNullOrEmpty(uri.AbsoluteUri) && (uri.AbsoluteUri.Trim() == url + "/success/success.aspx" || uri.AbsoluteUri.Trim() == url + "/declined/declined.aspx"))
            {
                // The posted page reloads the same success or declined URL. Without this flag,
                // each load would post again.
                if (!mRedirected)
                {

                    var fieldStatus = WebBrowser.Document.All["HiddenFieldTransStatus"];
                    string value = "";
                    if (fieldStatus != null)
                    {
                        value = fieldStatus.GetAttribute("value");
                    }
                    // Success requires the status value "1". A missing field or empty value
                    // becomes "0", which maps to "Not Done".
                    bool success = value == "1";
                    if (string.IsNullOrEmpty(value))
                    {
                        value = "0";
                    }
                    string file = Application.StartupPath + "\\payGateRedirected.html";
                    if (File.Exists(file)) File.Delete(file);

                    string trans_State = string.Empty;
                    int returnValue = Convert.ToInt32(value);

                    // Status 6 and any value not listed leave trans_State empty.
                    switch (returnValue)
                    {
                        case 0:
                            trans_State = "Not Done";
                            break;

                        case 1:
                            trans_State = "Approved";
                            break;

                        case 2:
                            trans_State = "Declined";
                            break;

                        case 3:
                            trans_State = "Cancelled";
                            break;

                        case 4:
                            trans_State = "User Cancelled";
                            break;

                        case 5:
                            trans_State = "Received by PayGate";
                            break;

                        case 7:
                            trans_State = "Settlement Voided";
                            break;
                    }
                    using (var write = new StreamWriter(file))
                    {
                        write.WriteLine("<html>");
                        write.WriteLine("<head><title>Response redirect</title></head>");
                        write.WriteLine("<body>");
                        // Posts to the success or declined path under the same base URL, depending
                        // on success. For example, status "2" maps to "Declined" and is posted to
                        // the declined page.
                        write.WriteLine("<form id='VCS_form' name='newForm' method='post' action='" + url + (success ? "/success/success.aspx" : "/declined/declined.aspx") + "'>");
                        write.WriteLine(string.Format("<input type=\"hidden\" name=\"VenueID\" value=\"{0}\"/>", SdlCache.ActiveVenueID));
                        write.WriteLine("<input type=\"hidden\" name=\"ChannelID\" value=\"\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"p1\" value=\"" + SdlCache.ActiveVenuePayGateCompanyID.ToString() + "\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"p2\" value=\"" + mParam2 + "\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"p3\" value=\"" + trans_State + "\"/>");
                        // The contact name is read here, so the PayGate constructor must be given
                        // a non-null contact.
                        write.WriteLine("<input type=\"hidden\" name=\"p5\" value=\"" + mContact.Firstname + " " + mContact.Lastname + "\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"p6\" value=\"" + SdlCache.ActiveVenueCurrencySymbol + " " + mParam4 + "\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"p9\" value=\"" + mEmail + "\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"CardholderEmail\" value=\"" + mEmail + "\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"m_1\" value=\"PayGate\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"m_3\" value=\"\"/>");
                        write.WriteLine("<input type=\"hidden\" name=\"OriginalUrl\" value=\"\"/>");
                        write.WriteLine("<SCRIPT type='text/javascript'>document.forms[0].submit();</SCRIPT>");
                        write.WriteLine("</form>");
                        write.WriteLine("</body>");
                        write.WriteLine("</html>");
                        write.Close();
                    }
                    // Set before navigating, so the DocumentCompleted raised by the posted page
                    // does not write and post this form again.
                    mRedirected = true;
                    WebBrowser.Navigate(file);
                }
            }
        }

        #endregion

    }
}
