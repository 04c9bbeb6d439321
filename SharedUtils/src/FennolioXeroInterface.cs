/*
 * Hosts an embedded web browser that walks the user through a web-page flow for connecting to an
 * accounting service, and passes the result back to the form that opened it. Each constructor
 * stores a mode and then navigates to a start URL built from those fields and shared SdlCache
 * values. The mode is either reconciliation by accounting type and ID, connect or disconnect, or
 * invoice lookup. The Navigated handler records the current URL, resizes and recentres the form
 * for each page, forwards Loading pages to their target page, caches the organisation name and
 * hooks the page's buttons. The DocumentCompleted handler reads results from the finished page,
 * which can be an account list, an invoice short code or a disconnected state, and in some modes
 * raises the static refreshFunc event and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JalvaVel;
using static JalvaVel.LordaliaWCF.Enums;

namespace SharedUtils
{
    /// <summary>
    /// Form whose only controls are the browser and a Close button; refreshFunc subscribers receive
    /// Accounts and the opener's form name when the form closes through the button or an auto-close
    /// path.
    /// </summary>
    public class FennolioXeroInterface : FormTemplate
    {
        /// <summary>
        /// One row read from the accounts grid; cells fill Name, Code, Type and ID strictly by
        /// position.
        /// </summary>
        public struct Account
        {
            public string Name;
            public string Code;
            public string Type;
            public string ID;
        }
        /// <summary>
        /// Assigned only when the accounts grid page finishes loading, so it is still null if
        /// refreshFunc fires before that.
        /// </summary>
        public List<Account> Accounts
        {
            set;
            get;
        }
        /// <summary>
        /// Text read from the invoiceURL element each time ConnectXero.aspx finishes loading.
        /// </summary>
        public string ShortCode
        {
            set;
            get;
        }

        public delegate void RefreshFunc(List<Account> pAccounts, string pFormName);
        /// <summary>
        /// Static, so every instance raises the same subscribers; the form name argument tells a
        /// handler which opener the data belongs to.
        /// </summary>
        public static event RefreshFunc refreshFunc;
        /// <summary>
        /// -1 when the constructor takes no accounting type; sent as AccountingType in the start
        /// query.
        /// </summary>
        private int mAccountingType;
        private int mReconID;
        /// <summary>
        /// Most recent navigated URL; the button handler and the Loading branch derive the page
        /// folder from it.
        /// </summary>
        private string mURL;
        /// <summary>
        /// Either Connected or Disconnected; Disconnected clears the cached organisation before the
        /// first navigation and selects the smaller Authorise.aspx size.
        /// </summary>
        private string mStatus;
        /// <summary>
        /// Non-empty only through the invoice constructor, which makes the form close itself after
        /// ConnectXero.aspx completes; left null by the first constructor, and null concatenates as
        /// empty after invoice=.
        /// </summary>
        private string mInvoice;
        private string mFormName;
        /// <summary>
        /// When true, the disconnected, revoked-token and Authorised.aspx outcomes notify
        /// subscribers and close the form without the user pressing Close.
        /// </summary>
        private bool mAutoClose;

        private IContainer components;
        private WebBrowser webBrowserXero;
        private Button buttonClose;

        /// <summary>
        /// Reconciliation mode: the accounting type and record ID go into the start query.
        /// </summary>
        public FennolioXeroInterface(ReportAccountingType pAccountingType, int pReconID, string pOpenFormName)
        {
            InitializeComponent();

            mFormName = pOpenFormName;
            mAccountingType = (int)pAccountingType;
            mReconID = pReconID;
            mStatus = "Connected";
            mAutoClose = false;

            initialize();
        }

        /// <summary>
        /// Connect or disconnect mode with no record ID; the disconnect flag only changes the
        /// status value sent and the sizing.
        /// </summary>
        public FennolioXeroInterface(string pOpenFormName, Boolean Disconnect = false, Boolean pAutoClose = false)
        {
            InitializeComponent();

            mFormName = pOpenFormName;
            mAccountingType = -1;
            mReconID = -1;
            mStatus = Disconnect ? "Disconnected" : "Connected";
            mInvoice = string.Empty;
            mAutoClose = pAutoClose;

            initialize();
        }

        public FennolioXeroInterface(string pInvoice, string pOpenFormName)
        {
            InitializeComponent();

            mFormName = pOpenFormName;
            mAccountingType = -1;
            mReconID = -1;
            mStatus = "Connected";
            mInvoice = pInvoice;
            mAutoClose = false;

            initialize();

        }

        /// <summary>
        /// Must run last in each constructor, because the start URL reads every field set before
        /// it.
        /// </summary>
        private void initialize()
        {
            webBrowserXero.Navigate(getAuthorizeUrl());
        }

        static FennolioXeroInterface()
        {
        }

        /// <summary>
        /// Builds the start URL from venue, user, organisation, status and invoice; only the
        /// organisation is URL-encoded, the other values are concatenated as they are.
        /// </summary>
        private string getAuthorizeUrl()
        {
            // Only on one specific machine name (compared upper-cased) does the start page come
            // from the local test server.
            Boolean isTest = System.Environment.MachineName.ToUpper() == "DEVSTATION";
            // Example: venue 5, user 7, organisation "A&B", Connected, no invoice gives
            // LO=5&AccountingType=-1&ID=-1&UserID=7&Organisation=A%26B&status=Connected&invoice=.
            string lParameters = "LO=" + SdlCache.ActiveVenueID.ToString() + "&AccountingType=" + mAccountingType.ToString() +
                "&ID=" + mReconID.ToString() + "&UserID=" + SdlCache.ActiveUserID.ToString();
            lParameters += "&Organisation=" + Uri.EscapeDataString(SdlCache.XeroOrganisation ?? string.Empty);
            lParameters += "&status=" + mStatus;
            lParameters += "&invoice=" + mInvoice;

            // Resetting XeroExpire to MinValue lets verifyConnection store whatever organisation
            // name the next page shows.
            if (mStatus == "Disconnected")
            {
                SdlCache.XeroOrganisation = string.Empty;
                SdlCache.XeroExpire = DateTime.MinValue;
            }

            UriBuilder lUriBuilder = new UriBuilder((isTest ? "http://localhost:52289/ConnectXero.aspx" : "https://services.vendor.example/AccountingInterface/ConnectXero.aspx"));
            // Assigning Query adds the leading question mark itself.
            lUriBuilder.Query = lParameters;

            return lUriBuilder.Uri.ToString();
        }

        private void webBrowserXero_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Ignores late events once the browser is no longer among the form's controls.
            if (!Controls.Contains(webBrowserXero))
                return;

            if (e.Url.ToString().Contains("Authorise.aspx"))
            {
                System.Windows.Forms.HtmlElement lElement = webBrowserXero.Document.GetElementById("GridViewGLAccounts");
                // No grid means a status page; a missing status label or one reading Disconnected
                // is treated as disconnected.
                if (lElement == null)
                {
                    System.Windows.Forms.HtmlElement lElement_2 = webBrowserXero.Document.GetElementById("LabelStatus2");
                    if ((lElement_2 == null) || 
                    (lElement_2.InnerText == "Disconnected"))
                    {
                        SdlCache.XeroOrganisation = string.Empty;

                        if (mAutoClose)
                        {
                            if (refreshFunc != null)
                                refreshFunc(Accounts, mFormName);

                            Close();
                        }
                    }

                    return;
                }

                // Rows are found by plain string search on exact lowercase <tr> and <td> tags, not
                // through the DOM; each processed row is removed from lHtml so the next IndexOf
                // finds the following one.
                string lHtml = lElement.InnerHtml;
                int lRowStart = lHtml.IndexOf("<tr>");
                int lRowEnd = lHtml.IndexOf("</tr>");
                List<Account> lAccounts = new List<Account>();

                while ((lRowStart >= 0) && ((lRowEnd - lRowStart) > 0))
                {
                    // Example: "<tr><td>Sales</td><td>200</td></tr>" has <tr> at 0 and </tr> at
                    // 30, so Substring(0, 30) plus "</tr>" yields the whole row.
                    string lRow = lHtml.Substring(lRowStart, (lRowEnd - lRowStart)) + "</tr>";
                    lHtml = lHtml.Replace(lRow, string.Empty);

                    int lCellStart = lRow.IndexOf("<td>");
                    int lCellEnd = lRow.IndexOf("</td>");
                    int lIndex = 0;
                    Account lAccount = new Account();

                    while ((lCellStart >= 0) && ((lCellEnd - lCellStart) > 0))
                    {
                        string lCell = lRow.Substring(lCellStart, (lCellEnd - lCellStart)) + "</td>";
                        lRow = lRow.Replace(lCell, string.Empty);
                        string lValue = lCell.Replace("<td>", string.Empty).Replace("</td>", string.Empty);

                        // A fifth or later cell is consumed but ignored.
                        switch (lIndex)
                        {
                            case 0: lAccount.Name = lValue; break;
                            case 1: lAccount.Code = lValue; break;
                            case 2: lAccount.Type = lValue; break;
                            case 3: lAccount.ID = lValue; break;
                        }

                        ++lIndex;

                        lCellStart = lRow.IndexOf("<td>");
                        lCellEnd = lRow.IndexOf("</td>");
                    }

                    // Rows with no code, such as one without <td> cells, are dropped.
                    if (!string.IsNullOrEmpty(lAccount.Code))
                        lAccounts.Add(lAccount);

                    lRowStart = lHtml.IndexOf("<tr>");
                    lRowEnd = lHtml.IndexOf("</tr>");
                }

                // Replaced as a whole; a grid with no usable rows gives an empty list rather than
                // null.
                Accounts = lAccounts;
            }
            else if (e.Url.ToString().Contains("ConnectXero.aspx"))
            {
                // From the element's raw HTML with backslashes removed, skips the 7 characters of
                // value=" and keeps text up to the next quote, so value="XY12" yields XY12.
                string lInvoiceUrlDoc = webBrowserXero.Document.GetElementById("invoiceURL").OuterHtml;
                lInvoiceUrlDoc = lInvoiceUrlDoc.Replace("\\", "");
                lInvoiceUrlDoc = lInvoiceUrlDoc.Substring(lInvoiceUrlDoc.IndexOf("value") + 7);
                ShortCode = lInvoiceUrlDoc.Substring(0, lInvoiceUrlDoc.IndexOf("\""));

                if (!string.IsNullOrEmpty(mInvoice))
                {
                    if (refreshFunc != null)
                        refreshFunc(Accounts, mFormName);

                    Close();
                }
            }
            else if (e.Url.ToString().Contains("Accounting.aspx"))
            {
                // Td1 only confirms the expected layout loaded; the revocation message is searched
                // in the whole body text.
                HtmlElement lElement = webBrowserXero.Document.GetElementById("Td1");
                if (lElement == null ||
                    lElement.Document == null ||
                    lElement.Document.Body == null)
                    return;

                string lInnerText = lElement.Document.Body.InnerText;
                if (!string.IsNullOrEmpty(lInnerText) && lInnerText.Contains("The access token has not been authorized or has been revoked by the user"))
                {
                    SdlCache.XeroOrganisation = string.Empty;

                    if (mAutoClose)
                    {
                        if (refreshFunc != null)
                            refreshFunc(Accounts, mFormName);

                        Close();
                    }
                }
            }
            else if (e.Url.ToString().Contains("Authorised.aspx"))
            {
                if (mAutoClose)
                {
                    if (refreshFunc != null)
                        refreshFunc(Accounts, mFormName);

                    Close();
                }
            }
        }

        /// <summary>
        /// Disables all three action buttons so a second click cannot start another request, then
        /// sends the browser to Loading.aspx in the current page's folder with WaitFor and Action
        /// naming the target; any exception is swallowed.
        /// </summary>
        private void WebBrowser_LinkClick(object sender, HtmlElementEventArgs e)
        {
            try
            {
                HtmlElement lSender = (HtmlElement)sender;
                HtmlElement lElement = webBrowserXero.Document.GetElementById("MappingButton");
                if (lElement != null)
                    lElement.Enabled = false;
                lElement = webBrowserXero.Document.GetElementById("UploadButton");
                if (lElement != null)
                    lElement.Enabled = false;
                lElement = webBrowserXero.Document.GetElementById("AccountButton");
                if (lElement != null)
                    lElement.Enabled = false;

                string lURL = mURL.Substring(0, mURL.IndexOf(".aspx"));
                lURL = lURL.Substring(0, lURL.LastIndexOf('/'));

                switch (lSender.Id)
                {
                    case "MappingButton":
                        webBrowserXero.Navigate(lURL + "/Loading.aspx?WaitFor=Mapping&Action=GetMappingData");
                        break;

                    case "UploadButton":
                        webBrowserXero.Navigate(lURL + "/Loading.aspx?WaitFor=Uploading&Action=GetAccountingData");
                        break;

                    case "AccountButton":
                        webBrowserXero.Navigate(lURL + "/Loading.aspx?WaitFor=Accounts");
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void webBrowserXero_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            try
            {
                // Stored first so that the Loading branch below and later button clicks see this
                // page's URL.
                mURL = e.Url.ToString();

                // Matches pages named Uploading, but not a Loading page whose query is
                // WaitFor=Uploading.
                if (e.Url.ToString().Contains("Authorised.aspx") ||
                    (e.Url.ToString().Contains("Uploading") && !e.Url.ToString().Contains("=Uploading")))
                {
                    Size = new Size(450, 200);
                    // In every fixed-size branch the browser is 35 pixels narrower and 91 pixels
                    // shorter than the form.
                    webBrowserXero.Size = new Size(Size.Width - 35, Size.Height - 91);
                }
                else if (e.Url.ToString().Contains("Accounting.aspx"))
                {
                    bool lClose = false;
                    // Uri.Query begins with "?", so a real Success= match is always past index 0;
                    // "?Success=true" gives "true" and the compact 255x135 size.
                    if (!string.IsNullOrEmpty(e.Url.Query) && e.Url.Query.IndexOf("Success=") > 0)
                    {
                        string lSuccess = e.Url.Query.Substring(e.Url.Query.IndexOf("Success=") + 8);
                        lClose = !string.IsNullOrEmpty(lSuccess) && Convert.ToBoolean(lSuccess);
                    }

                    Size = lClose ? new Size(255, 135) : new Size(450, 200);
                    webBrowserXero.Size = new Size(Size.Width - 35, Size.Height - 91);
                }
                else if (e.Url.ToString().Contains("Loading.aspx"))
                {
                    // If "Action=" is absent, the action is left empty. AccountButton's URL has
                    // no Action.
                    string lAction = mURL.IndexOf("Action=") >= 0 ? mURL.Substring(mURL.IndexOf("Action=") + 7) : string.Empty;
                    if (lAction.IndexOf("&") > 0)
                        lAction = lAction.Substring(0, lAction.IndexOf("&"));
                    // Example: Loading.aspx?WaitFor=Mapping&Action=GetMappingData gives "Mapping"
                    // and "GetMappingData", and the next navigation goes to
                    // Mapping.aspx?Action=GetMappingData in the same folder.
                    string lWaitFor = mURL.Substring(mURL.IndexOf("WaitFor=") + 8);
                    if (lWaitFor.IndexOf("&") > 0)
                        lWaitFor = lWaitFor.Substring(0, lWaitFor.IndexOf("&"));
                    Size = lWaitFor == "Accounts" ? new Size(255, 150) : new Size(385, 135);
                    webBrowserXero.Size = new Size(Size.Width - 35, Size.Height - 91);

                    string lURL = mURL.Substring(0, mURL.IndexOf(".aspx"));
                    lURL = lURL.Substring(0, lURL.LastIndexOf('/'));
                    lURL += "/" + lWaitFor + ".aspx";
                    if (!string.IsNullOrEmpty(lAction))
                        lURL += "?Action=" + lAction;

                    // This navigation raises Navigated again, this time for the target page.
                    webBrowserXero.Navigate(lURL);
                }
                else if (e.Url.ToString().Contains("Authorise.aspx"))
                {
                    if (mStatus == "Disconnected")
                    {
                        Size = new Size(255, 135);
                        webBrowserXero.Size = new Size(Size.Width - 35, Size.Height - 91);
                    }
                    else
                    {
                        Size = new Size(300, 155);
                        webBrowserXero.Size = new Size(Size.Width - 35, Size.Height - 91);
                    }
                }
                else
                {
                    // Any other page, including the ConnectXero.aspx start page, gets the largest
                    // size.
                    Size = MaximumSize;
                    webBrowserXero.Size = webBrowserXero.MaximumSize;
                }

                try
                {
                    // Recentres on the full bounds of the form's screen after each resize; any
                    // failure keeps the old position.
                    Rectangle lScreen = Screen.FromControl(this).Bounds;
                    Location = new Point((lScreen.Width - Width) / 2, (lScreen.Height - Height) / 2);
                }
                catch (Exception) { }

                verifyConnection();

                // Handlers are attached on each navigation to whichever of the three buttons the
                // new page contains.
                HtmlElement lElement = webBrowserXero.Document.GetElementById("MappingButton");
                if (lElement != null)
                    lElement.Click += new HtmlElementEventHandler(WebBrowser_LinkClick);
                lElement = webBrowserXero.Document.GetElementById("UploadButton");
                if (lElement != null)
                    lElement.Click += new HtmlElementEventHandler(WebBrowser_LinkClick);
                lElement = webBrowserXero.Document.GetElementById("AccountButton");
                if (lElement != null)
                    lElement.Click += new HtmlElementEventHandler(WebBrowser_LinkClick);
            }
            catch (Exception lException)
            {
                SdlDB.WriteLog(lException, SdlDB.LogType.Error);
            }
        }

        /// <summary>
        /// Copies the organisation name shown on the page into SdlCache, trying OrganisationName
        /// and then OrganisationName2, and writes only while XeroExpire is DateTime.MinValue.
        /// </summary>
        private void verifyConnection()
        {
            HtmlElement lElement = webBrowserXero.Document.GetElementById("OrganisationName");
            if (lElement != null && SdlCache.XeroExpire == DateTime.MinValue)
                SdlCache.XeroOrganisation = lElement.OuterText;
            else
            {
                lElement = webBrowserXero.Document.GetElementById("OrganisationName2");
                if (lElement != null && SdlCache.XeroExpire == DateTime.MinValue)
                    SdlCache.XeroOrganisation = lElement.OuterText;
            }
        }

        /// <summary>
        /// Subscribers are notified on every manual close, even if no accounts were loaded.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (refreshFunc != null)
                refreshFunc(Accounts, mFormName);
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires Navigated and DocumentCompleted before the constructors call initialize, so the
        /// first page load is handled.
        /// </summary>
        private void InitializeComponent()
        {
            webBrowserXero = new WebBrowser();
            buttonClose = new Button();
            SuspendLayout();
            // 
            // webBrowserXero
            // 
            webBrowserXero.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            webBrowserXero.Location = new Point(12, 12);
            webBrowserXero.MaximumSize = new Size(992, 677);
            webBrowserXero.Name = "WebBrowserXero";
            webBrowserXero.Size = new Size(992, 677);
            webBrowserXero.TabIndex = 13;
            webBrowserXero.Navigated += new WebBrowserNavigatedEventHandler(webBrowserXero_Navigated);
            webBrowserXero.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowserXero_DocumentCompleted);
            // 
            // buttonClose
            // 
            buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonClose.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            buttonClose.ImeMode = ImeMode.NoControl;
            buttonClose.Location = new Point(924, 700);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(80, 25);
            buttonClose.TabIndex = 26;
            buttonClose.Text = "Close";
            buttonClose.Click += new EventHandler(buttonClose_Click);
            // 
            // FennolioXeroInterface
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1016, 737);
            Controls.Add(buttonClose);
            Controls.Add(webBrowserXero);
            MaximumSize = new Size(1024, 768);
            Name = "FennolioXeroInterface";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Xero Interface";
            ResumeLayout(false);
        }
    }
}
