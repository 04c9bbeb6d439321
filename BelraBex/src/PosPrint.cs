/*
 * Prints point-of-sale dockets and plain text report slips to a named Windows printer using
 * System.Drawing printing. PrintDocket copies its arguments into fields, builds merged item rows
 * and totals through getPosTrans, then draws header, item columns, totals, footer, an optional QR
 * code and a banner inside a PrintPage handler that runs once per physical page. Each page
 * restarts at y = 0, so a captured PrintedLinesStruct and lists of printed rows and payment types
 * record what is already drawn, letting a later page resume where the last one stopped. The draw
 * helpers share one fixed slip width and the mFont field, so PrintProcessSlip, which replaces
 * mFont, changes the font that later dockets from the same instance use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;
using System.Linq;
using SBase;
using System.Windows.Forms;
using System.IO;

namespace BelraBex
{
    class PosPrint
    {
        #region ---------------------- Private variables ----------------------
        /// <summary>
        /// Drawable width in device units for every line, wrapped measurement and image centring;
        /// the three item columns (50 + 150 + 70) add up to it exactly.
        /// </summary>
        protected const int mSlipWidth = 270;
        /// <summary>
        /// Printer that PrintDocket sends to; PrintProcessSlip takes its own printer name instead.
        /// </summary>
        protected string mPrinterName;
        /// <summary>
        /// Font for every measured and printed header, total and footer line; PrintProcessSlip
        /// overwrites it for the rest of the instance's life.
        /// </summary>
        protected Font mFont;
        /// <summary>
        /// Font for the item row cells; the column headings build their own 10-point font from its
        /// family.
        /// </summary>
        protected Font mDetailsFont;
        /// <summary>
        /// Left, centre and right alignments; all three lay out only whole lines inside the
        /// rectangle and trim overflowing text with an ellipsis at a word boundary.
        /// </summary>
        protected StringFormat mFormatNear;
        protected StringFormat mFormatCenter;
        protected StringFormat mFormatFar;
        //PosItems
        private List<SdhTransaction> mTrans;
        /// <summary>
        /// Terminal whose footer texts and gratuity and signature flags shape the footer.
        /// </summary>
        private SdhTerminal mPosTerminal;
        /// <summary>
        /// Table caption from the caller; printHeader rewrites it in place into its printed form.
        /// </summary>
        private string mTableName;
        /// <summary>
        /// Changes header behaviour: when true, an invoice number may be taken from the rows, the
        /// venue header replaces the pro-forma heading, and the operator is read from the closed
        /// tab.
        /// </summary>
        private bool mShowDeleted;
        /// <summary>
        /// Operator name printed only for dockets that have neither an invoice nor deleted items
        /// shown.
        /// </summary>
        private string mUserName;
        /// <summary>
        /// Room name printed in the header; filled from the reservation when empty.
        /// </summary>
        private string mRoomName;
        /// <summary>
        /// Reservation whose room and folio number print when greater than zero; forced to -1 when
        /// the reservation system is excluded.
        /// </summary>
        private int mResId;
        /// <summary>
        /// A value above zero selects invoice wording and the terminal's invoice flags, zero or
        /// less selects pro-forma; printHeader may fill it from the rows when deleted items are
        /// shown.
        /// </summary>
        private int mInvoiceID = -1;
        /// <summary>
        /// -1 means no supervisor name is printed under a reprint notice.
        /// </summary>
        private int mSupervisorID = -1;
        /// <summary>
        /// When true, rows are listed one by one instead of merged, and the whole footer section is
        /// skipped.
        /// </summary>
        private bool mTranDetail;
        /// <summary>
        /// When true, the Room Number write-in line is left out of the footer.
        /// </summary>
        private bool mExcludeResSystem;
        //HELPER CLASSES
        private struct TotalSectionStruct
        {
            //TOTAL SECTION
            public bool TotCharges;
            public bool TotGratuity;
            public bool TotDiscount;
            public bool TotInvTax;
            public bool TotIncl;
            public bool TotInvPayOuts;
            public bool TotPayments;
            public bool BalanceDue;
            public bool Change;
        }

        private struct FooterSectionStruct
        {
            public bool Footer;
            public bool GratuityWaiter;
            public bool GratuityKitchen;
            public bool Gratuity;
            public bool Total;
            public bool NameAndSurname;
            public bool GuestName;
            public bool RoomNumber;
            public bool Signature;
            public bool InvoiceMsg;
            public bool ProFormaMsg;
            public bool DeliverySpecialRequirements;
        }

        private struct PrintedLinesStruct
        {
            /// <summary>
            /// Each flag turns true once its part has been drawn, so a PrintPage call for a later
            /// page skips it; all start false because the struct is default-initialised.
            /// </summary>
            public bool Header;
            public bool Columns;
            public bool QRCode;
            public bool ZapperBanner;
            
            public TotalSectionStruct TotalSection;
            public FooterSectionStruct FooterSection;
        }

        private struct TranTotals
        {
            /// <summary>
            /// Filled by getPosTrans: InvChg holds charges only, Inv and InvTax sum every listed
            /// row, InvPay holds payments other than payouts, and PaymentsDictionary holds a sum
            /// per payment type for the detailed payment lines.
            /// </summary>
            public decimal InvChg;
            public decimal Inv;
            public decimal InvTax;
            public decimal InvPay;
            public decimal InvPayOuts;
            public decimal InvChange;
            public decimal Gratuity;
            public decimal Discount;
            public Dictionary<int, decimal> PaymentsDictionary;
        }

        private struct PosTrans
        {
            /// <summary>
            /// One printed item row; UnitPrice is carried, but row drawing prints only Qty, Name
            /// and TotalPrice.
            /// </summary>
            public int Qty;
            public string Name;
            public decimal UnitPrice;
            public decimal TotalPrice;
        }

        private struct Column
        {
            /// <summary>
            /// Heading text, width in slip units, row height and alignment for one column; item
            /// cells reuse Width and Format.
            /// </summary>
            public string Header;
            public int Width;
            public int Height;
            public StringFormat Format;
        }
        #endregion

        #region ---------------------- Constructor ----------------------
        public PosPrint(string pPrinterName)
        {
            mPrinterName = pPrinterName;
            // Fonts and formats are built once per instance and reused by every page of every
            // docket it prints.
            FontFamily fontFamily = new FontFamily("Arial");
            mFont = new Font(fontFamily, 10, FontStyle.Regular, GraphicsUnit.Point);
            mDetailsFont = new Font(fontFamily, 10, FontStyle.Regular, GraphicsUnit.Point);
            mFormatNear = new StringFormat { FormatFlags = StringFormatFlags.LineLimit, Trimming = StringTrimming.EllipsisWord, Alignment = StringAlignment.Near };
            mFormatCenter = new StringFormat { FormatFlags = StringFormatFlags.LineLimit, Trimming = StringTrimming.EllipsisWord, Alignment = StringAlignment.Center };
            mFormatFar = new StringFormat { FormatFlags = StringFormatFlags.LineLimit, Trimming = StringTrimming.EllipsisWord, Alignment = StringAlignment.Far };
        }
        #endregion

        #region ---------------------- Private functions ----------------------
        private void printLine(string pText, StringFormat pFormat, Graphics g, ref int y, int pAddLines = 0)
        {
            string printText = pText;
            // Height is measured wrapped at the slip width, so a long line gets a taller rectangle
            // and wraps instead of being cut off.
            float height = measureHeight(printText, mFont, g);
            Rectangle rec = new Rectangle { Height = (int)height, Width = mSlipWidth, Location = new Point(0, y) };
            g.DrawString(printText, mFont, Brushes.Black, rec, pFormat);
            // Moves y below the drawn text plus pAddLines blank lines of the same height; a
            // 16-unit line with pAddLines 1 advances y by 32.
            y = rec.Bottom + (pAddLines > 0 ? (int)(height * pAddLines) : 0);
        }

        private void printHeader(Graphics g, ref int y)
        {
            // The tab is loaded from the first row's PosTabID, so mTrans must hold at least one
            // row; its print count, table type, creation date and contact feed the lines below.
            SdlVenueInfo venue = SdlCache.ActiveVenue;
            SdhPosTab tab = null;
            tab = new SdhPosTab();
            tab.Load(mTrans[0].PosTabID);

            // The room name is looked up only when the caller gave none and a reservation is set;
            // the query reads the name and description of the reservation's product, and no
            // matching row leaves the name empty.
            if (string.IsNullOrEmpty(mRoomName) && mResId > 0)
            {
                DataTable dt = SdlCache.GetDataTable(SdlCache.GetDataSet("SELECT (ISNULL(P.Name,'') + ' - ' + ISNULL(P.Description,'')) " //0
                                                            + "FROM SdlProducts P WITH (NOLOCK) "
                                                            + "WHERE P.ProductId = (SELECT R.ProductId FROM SdReservations R WITH (NOLOCK) "
                                                                                    + "WHERE R.ReservationId=" + mResId.ToString() + ")"));
                mRoomName = dt.Rows.Count > 0 ? dt.Rows[0].ItemArray[0].ToString() : "";
            }
            // Venue identity lines are centred one per line; the tax line uses the default tax's
            // name as its label.
            string lText = venue.Name;
            printLine(lText, this.mFormatCenter, g, ref y);
            lText = "Reg# : " + venue.CompanyRegNumber;
            printLine(lText, this.mFormatCenter, g, ref y);
            lText = SdlCache.GetTaxInfo(SdlCache.GetDefaultTaxID()).mName + "# : " + venue.VATRegNo;
            printLine(lText, this.mFormatCenter, g, ref y);
            // Telephone and fax print only when present, while email and website always print, the
            // website with a blank line after it.
            if (!string.IsNullOrEmpty(venue.TelBusiness))
            {
                lText = "Tel : " + venue.TelBusiness;
                printLine(lText, this.mFormatCenter, g, ref y);
            }

            if (!string.IsNullOrEmpty(venue.TelFax))
            {
                lText = "Fax : " + venue.TelFax;
                printLine(lText, this.mFormatCenter, g, ref y);
            }
            lText = "Email : " + venue.EmailManager;
            printLine(lText, this.mFormatCenter, g, ref y);
            lText = "Website : " + venue.WebSite;
            printLine(lText, this.mFormatCenter, g, ref y, 1);

            // This is the time of printing; the tab's own opened and closed times follow further
            // down.
            lText = "Date : " + DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss");
            printLine(lText, this.mFormatCenter, g, ref y, 1);

            // When deleted items are shown and no invoice number was passed, the first row
            // carrying one supplies it. This writes the field, so the invoice heading, footer text
            // and gratuity or signature choices made later all follow the number found.
            if (mInvoiceID <= 0 && mShowDeleted)
            {
                foreach (SdhTransaction x in mTrans)
                {
                    if (x.InvoiceID > 0)
                    { mInvoiceID = x.InvoiceID; break; }
                }
            }

            // The reprint notice appears for pro-forma dockets or when deleted items are shown,
            // and only if the tab was printed before: a count of 1 prints "REPRINT", a count of 3
            // prints "REPRINT # 3".
            if (mInvoiceID <= 0 || (mInvoiceID > 0 && mShowDeleted))
            {
                if (tab != null && tab.DocketPrintCount > 0)
                {
                    printLine("REPRINT" + (tab.DocketPrintCount > 1 ? " # " + tab.DocketPrintCount.ToString() : ""),
                        this.mFormatCenter, g, ref y);
                    if (mSupervisorID != -1)
                    {
                        printLine("Supervisor : " + SdlUsers.getUserFirstLastName(mSupervisorID), this.mFormatNear, g, ref y);
                    }
                }
            }
            // An invoice prints the venue header and its number; otherwise the heading is
            // "Pro-Forma Invoice", or the venue header when deleted items are shown.
            if (mInvoiceID > 0)
            {
                printLine(venue.InvoiceHeader, this.mFormatNear, g, ref y);          
                printLine("Invoice# : " + mInvoiceID.ToString(), this.mFormatNear, g, ref y, 1);
            }
            else
            {
                if (!mShowDeleted)
                    printLine("Pro-Forma Invoice", this.mFormatNear, g, ref y, 1);
                else
                    printLine(venue.InvoiceHeader, this.mFormatNear, g, ref y, 1);
            }

            // Rewrites the caption by kind. For take-out, "Table : Take Out 5 Covers 2" becomes
            // "Take Out : 5 " because everything from the last "Covers" is cut. Sales follow the
            // same pattern, delivery tabs (table type 4) are cut at the first comma when there is
            // one, and any other caption has "Table" replaced by "Sit Down".
            if (mTableName.IndexOf("Take Out", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                mTableName = mTableName.Replace("Table :", "").Replace("Take Out", "Take Out :").Trim();
                if (mTableName.Contains("Covers")) mTableName = mTableName.Substring(0, mTableName.LastIndexOf("Covers"));
            }
            else if (mTableName.IndexOf("Sale", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                mTableName = mTableName.Replace("Table :", "").Replace("Sale", "Sale :").Trim();
                if (mTableName.Contains("Covers")) mTableName = mTableName.Substring(0, mTableName.LastIndexOf("Covers"));
            }
            else if (tab.TableTypeID == 4)
            {
                mTableName = mTableName.Replace("Table :", "").Replace("Delivery", "Delivery :").Trim();
                if (mTableName.Contains(",")) mTableName = mTableName.Substring(0, mTableName.IndexOf(","));
                else if (mTableName.Contains("Covers")) mTableName = mTableName.Substring(0, mTableName.LastIndexOf("Covers"));
            }
            else
                mTableName = mTableName.Replace("Table", "Sit Down").Trim();

            // A caption that still holds "Covers" is split so that word starts a new line: "Sit
            // Down 7 Covers 4" prints as "Sit Down 7 " then "Covers 4".
            lText = mTableName.Replace("Covers", "\nCovers");
            printLine(lText, this.mFormatNear, g, ref y);

            if (!string.IsNullOrEmpty(mRoomName))
            { printLine("Room : " + mRoomName, this.mFormatNear, g, ref y); }

            if (mResId > 0)
            { printLine("Folio : " + mResId.ToString(), this.mFormatNear, g, ref y); }

            // Closing details are read from the tab record for invoices and deleted-item views;
            // the query needs a row for the tab, a blank user leaves -1 for the name lookup, and a
            // blank or unparsable date leaves MinValue so no Closed On line prints.
            DateTime closingDate = DateTime.MinValue;
            if (this.mShowDeleted || this.mInvoiceID > 0)
            {
                string sql = "SELECT Closed_UserID, Closed_Date FROM SdPosTabs WHERE PosTabID = " + this.mTrans[0].PosTabID.ToString();
                int closed_UserID = -1;
                DataTable dt = SdlCache.GetDataTable(SdlCache.GetDataSet(sql));
                if (!string.IsNullOrEmpty(dt.Rows[0][0].ToString()))
                    closed_UserID = Convert.ToInt32(dt.Rows[0][0]);

                if (!string.IsNullOrEmpty(dt.Rows[0][1].ToString()))
                    DateTime.TryParse(dt.Rows[0][1].ToString(), out closingDate);

                lText = "Operator : " + SdlUsers.getUserFirstLastName(closed_UserID);
                printLine(lText, this.mFormatNear, g, ref y);
            }
            else if (!this.mShowDeleted)
            {
                // Without an invoice or deleted items, the operator is the name the caller passed
                // rather than the closing user.
                lText = "Operator : " + (this.mUserName);
                printLine(lText, this.mFormatNear, g, ref y);
            }

            lText = "Opened On : " + tab.DateCreated.ToString("ddd dd/MM/yyyy HH:mm:ss");
            printLine(lText, this.mFormatNear, g, ref y);

            if (!closingDate.Equals(DateTime.MinValue))
            {
                lText = "Closed On : " + closingDate.ToString("ddd dd/MM/yyyy HH:mm:ss");
                printLine(lText, this.mFormatNear, g, ref y);
            }

            #region "Delivery Specific"
            // Delivery tabs add the customer's title and name, cell number and cleaned home
            // address, with the contact taken from the delivery record for this tab.
            if (tab.TableTypeID == 4)
            {
                PosDelivery delInfo = PosDelivery.Load(tab.PosTabID, tab.ContactID);
                SdlContact contact = SdlContact.getContact(delInfo.ContactID);
                // A contact with no matching active title prints without one.
                lText = SdlCache.LuLookupTitlesActive.list.Where(T => T.ID == contact.TitleID).Select(T => T.name).FirstOrDefault() + " "
                        + (string.IsNullOrEmpty(contact.Firstname) ? "" : contact.Firstname + ", ")
                        + contact.Lastname;
                printLine(lText, this.mFormatCenter, g, ref y, 1);
                lText = contact.TelNumberCell;
                printLine(lText, this.mFormatCenter, g, ref y);
                lText = SdhPosTab.CleanString(contact.AddressHomeAddress);
                printLine(lText, this.mFormatCenter, g, ref y); 
            }
            #endregion
        }

        private void printFooter(Graphics g, ref int y)
        {
            // Draws the footer in one pass with no page-break checks; the PrintPage handler in
            // PrintDocket repeats these steps with per-line flags so they can continue on a new
            // page. Detailed dockets get no footer.
            if (!mTranDetail)
            {
                // Write-in lines are a label on the left and a run of underscores on the right,
                // such as "Gratuity " with 27 underscores; each one advances y by two line
                // heights.
                if (this.shouldBeOnDocket(mInvoiceID, mPosTerminal, true)) // Gratuity
                {
                    // Specific venue IDs get extra or different write-in lines; these comparisons
                    // are written into the code.
                    if (SdlCache.ActiveVenue.VenueID == 15693)
                    {
                        printTotal("Gratuity Waiter ", string.Empty.PadRight(21, '_'), g, ref y, 2);
                        printTotal("Gratuity Kitchen ", string.Empty.PadRight(20, '_'), g, ref y, 2);
                    }
                    else
                        printTotal("Gratuity ", string.Empty.PadRight(27, '_'), g, ref y, 2);

                    printTotal("Total ", string.Empty.PadRight(29, '_'), g, ref y, 2);
                }
                if (SdlCache.ActiveVenue.VenueID == 15799)
                {
                    printTotal("Name & Surname ", string.Empty.PadRight(19, '_'), g, ref y, 2);
                }

                if (SdlCache.ActiveVenue.VenueID == 17900)
                {
                    printTotal("Guest Name ", string.Empty.PadRight(23, '_'), g, ref y, 2);
                }

                if (!mExcludeResSystem)
                {
                    printTotal("Room Number ", string.Empty.PadRight(21, '_'), g, ref y, 2);
                }

                if (this.shouldBeOnDocket(mInvoiceID, mPosTerminal, false)) // Normal Sales
                {
                    printTotal("Signature ", string.Empty.PadRight(25, '_'), g, ref y, 2);
                }

                // The invoice footer text prints when there is an invoice and the text is set;
                // otherwise the pro-forma text prints if set, even for an invoice whose invoice
                // footer is empty.
                if (mInvoiceID > 0 && !string.IsNullOrEmpty(this.mPosTerminal.FooterInvoice))
                {
                    printLine(this.mPosTerminal.FooterInvoice, this.mFormatCenter, g, ref y);
                }
                else if (!string.IsNullOrEmpty(this.mPosTerminal.FooterProForma))
                {
                    printLine(this.mPosTerminal.FooterProForma, this.mFormatCenter, g, ref y);
                }

                // The tab is reloaded here to find its table type; delivery tabs print the
                // delivery record's special requirements followed by two blank lines.
                SdhPosTab tabList = null;
                tabList = new SdhPosTab();
                tabList.Load(mTrans[0].PosTabID);

                PosDelivery delInfo = new PosDelivery();
                if (tabList.TableTypeID == 4)
                {
                    delInfo = PosDelivery.Load(tabList.PosTabID, tabList.ContactID);
                }
                
                if (tabList.TableTypeID == 4 && delInfo != null) 
                { 
                    printLine(delInfo.SpecialRequirements, this.mFormatNear, g, ref y, 2); 
                }

            }
        }

        private void drawPosImage(Graphics g, ref int y)
        {
            // A logo named POSImg.png in the application folder is optional: a missing file or a
            // load error leaves image null, and the overload then draws nothing.
            Image image = null;
            try
            {
                string path = Application.StartupPath + "\\POSImg.png";
                if (File.Exists(path))
                {
                    image = Image.FromFile(path);
                }
            }
            catch (Exception)
            { }

            drawPosImage(g, image, ref y);
        }

        private void drawPosImage(Graphics g, Image pImage, ref int y)
        {
            // Images wider than 300 units are skipped. Others are centred on the slip, so a
            // 200-wide image starts at x = (270 - 200) / 2 = 35, and y moves down by the image
            // height.
            if (pImage != null && pImage.Width <= 300)
            {
                g.DrawImage(pImage, (mSlipWidth - pImage.Width) / 2, y, pImage.Width, pImage.Height);
                y = y + pImage.Height;
            }
        }

        private List<PosTrans> getPosTrans(out TranTotals pOutTranTotals)
        {
            List<PosTrans> posTrans = new List<PosTrans>();
            // The out parameter starts empty so it is set on every path, and is replaced with the
            // real totals at the end.
            pOutTranTotals = new TranTotals();

            decimal invChg = 0;
            decimal inv = 0;
            decimal invTax = 0;
            decimal invPay = 0;
            decimal invPayOuts = 0;
            decimal invChange = 0;
            decimal gratuity = 0;
            decimal discount = 0;

            List<int> transactionIDs = new List<int>();

            List<SdhTransaction> tmp = new List<SdhTransaction>();

            // Change is collected from payment rows before the rows are regrouped; only positive
            // CashChangeAmount values count.
            for (int i = 0; i < mTrans.Count; i++)
            {
                if (mTrans[i].PaymentTypeID > 0 && mTrans[i].CashChangeAmount > 0)
                    invChange += mTrans[i].CashChangeAmount;
            }

            try
            {
                // Orders rows by creation time, then expense type, then payment type; if the sort
                // throws, the list keeps its incoming order.
                mTrans = mTrans.OrderBy(T => T.DateCreated).ThenBy(T => T.ExpenseTypeID).ThenBy(T => T.PaymentTypeID).ToList();
            }
            catch { } //Possible datetime comparability error

            // Levy rows are replaced by one summary per LevyID, built from the sorted list before
            // regrouping.
            List<SdhTransaction> lvyTrans = new List<SdhTransaction>();
            this.summariseLevyTrans(mTrans, ref lvyTrans);
            bool lvyTransLogged = true;

            // Builds the docket order in five passes over the rows: product and package rows first
            // (the gratuity product excluded), then the levy summaries, then expense rows, then
            // gratuity product rows, then payments. Rows matching no pass are dropped, and a row
            // matching two passes is added twice.
            for (int i = 0; i < 5; i++)
            {
                foreach (SdhTransaction x in mTrans)
                {
                    // The levy summaries are added once, on the first row of pass 1, and the rest
                    // of that pass is then skipped.
                    if (!lvyTransLogged && i == 1) break;

                    switch (i)
                    {
                        case 0: { if ((x.ProductID > 0 && x.ProductID != (int)Enums.ProductConsts.GratuityDebit) || x.PackageID > 0) tmp.Add(x); break; }
                        case 1: { if (lvyTransLogged) { foreach (var lvy in lvyTrans) { tmp.Add(lvy); } lvyTransLogged = false; } break; }
                        case 2: { if (x.ExpenseTypeID > 0) tmp.Add(x); break; }
                        case 3: { if (x.ProductID == (int)Enums.ProductConsts.GratuityDebit) tmp.Add(x); break; }
                        case 4: { if (x.PaymentTypeID > 0) tmp.Add(x); break; }
                    }
                }
            }

            // From here on the field holds the regrouped list, so later reads of mTrans[0] see its
            // first row.
            mTrans = tmp;

            // Each distinct row becomes one printed line. In merged mode the IDs of every merged
            // row are recorded so their duplicates are skipped later; rows with a LevyID always
            // get past the first test, and are dropped only when their LevyID is among the
            // recorded transaction IDs.
            Dictionary<int, decimal> paymentsDictionary = new Dictionary<int, decimal>();
            foreach (var t in mTrans)
            {
                if (t.LevyID > 0 || !transactionIDs.Contains(t.TransactionID))
                {
                    if (!(t.LevyID > 0 && transactionIDs.Contains(t.LevyID)))
                    {
                        int qty = 0;
                        decimal total = 0;
                        decimal taxAmt = 0;

                        // Merged mode sums every row sharing the same kind of ID and unit price,
                        // including t itself. Three rows of one product at 25.00, each with
                        // quantity 1, become one line with Qty 3 and total 75.00. Package rows
                        // must also match on ProductID.
                        if (!mTranDetail)
                        {
                            foreach (var tt in mTrans)
                            {
                                if ((tt.ProductID > 0 && t.ProductID == tt.ProductID && t.UnitPrice == tt.UnitPrice)
                                    || (tt.ExpenseTypeID > 0 && t.ExpenseTypeID == tt.ExpenseTypeID && t.UnitPrice == tt.UnitPrice)
                                    || (tt.PaymentTypeID > 0 && t.PaymentTypeID == tt.PaymentTypeID && t.UnitPrice == tt.UnitPrice)
                                    || (tt.LevyID > 0 && t.LevyID == tt.LevyID && t.UnitPrice == tt.UnitPrice)
                                    || (tt.PackageID > 0 && t.PackageID == tt.PackageID && t.ProductID == tt.ProductID && t.UnitPrice == tt.UnitPrice))
                                {
                                    qty += tt.Quantity;
                                    total += tt.Amount;
                                    taxAmt += tt.Tax1;
                                    transactionIDs.Add(tt.TransactionID);
                                }
                            }
                        }
                        else
                        {
                            // Detailed mode keeps each row as its own line with its own quantity,
                            // amount and tax.
                            qty += t.Quantity;
                            total += t.Amount;
                            taxAmt += t.Tax1;
                        }

                        // The item text is the row's comment. Rows flagged IsPOSDouble lose "
                        // (Dbl)", and a comment starting with "*" loses everything from its last
                        // "(", so "*No onions (x)" prints as "*No onions ".
                        string comments = t.Comments.Trim();
                        if (t.IsPOSDouble)
                            comments = t.Comments.Replace(" (Dbl)", "").Trim();

                        if (comments.StartsWith("*") && comments.Contains('('))
                            comments = comments.Substring(0, comments.LastIndexOf('('));

                        // Ledger Transactions are not to show on the items list of the docket. These are displayed in the totals section of the docket
                        if (!(t.ExpenseTypeID > 0 && (t.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Discount
                                                            || t.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.GratuityDebit)
                                                            || t.PaymentTypeID > 0))
                        {
                            posTrans.Add(new PosTrans
                            {
                                Qty = qty,
                                Name = comments,
                                UnitPrice = t.UnitPrice,
                                TotalPrice = total
                            });
                        }

                        // InvChg counts products other than 2, levies, packages and rows with no type ID.
                        // Expenses and payments are left out, so Total Charges excludes discounts,
                        // gratuity expenses and payments.
                        if ((t.ProductID > 0 && t.ProductID != (int)Enums.ProductConsts.GratuityDebit) || t.LevyID > 0 || t.PackageID > 0)
                            invChg += total;
                        else if (t.ProductID <= 0 && t.LevyID <= 0 && t.ExpenseTypeID <= 0 && t.PaymentTypeID <= 0)
                        {
                            invChg += total;
                        }
                        // Inv and InvTax take every line, including expenses and payments.
                        inv += total;
                        invTax += taxAmt;

                        // Payment rows, and expense rows other than gratuity and discount, count
                        // as payments. The PayOut type goes to payouts; the others add to InvPay
                        // and to a per-type sum keyed by the row's PaymentTypeID, so qualifying
                        // expense rows share whatever key their PaymentTypeID holds.
                        if (t.PaymentTypeID > 0
                            || (t.ExpenseTypeID > 0
                                && t.ProductID != (int)Enums.ProductConsts.GratuityDebit
                                && t.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.GratuityDebit
                                && t.ExpenseTypeID != (int)Enums.ExpenseTypeConsts.Discount))
                        {
                            if (t.PaymentTypeID == (int)Enums.PaymentTypeConsts.PayOut)
                                invPayOuts += total;
                            else
                            {
                                if (paymentsDictionary.ContainsKey(t.PaymentTypeID))
                                    paymentsDictionary[t.PaymentTypeID] += total;
                                else
                                    paymentsDictionary.Add(t.PaymentTypeID, total);
                                invPay += total;
                            }
                        }

                        // Discount and gratuity are summed separately for their own total lines.
                        if (t.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.Discount)
                        {
                            discount += total;
                        }

                        if (t.ProductID == (int)Enums.ProductConsts.GratuityDebit || t.ExpenseTypeID == (int)Enums.ExpenseTypeConsts.GratuityDebit)
                        {
                            gratuity += total;
                        }
                    }
                }
            }

            pOutTranTotals = new TranTotals()
            {
                InvChg = invChg,
                Inv = inv,
                InvTax = invTax,
                InvPay = invPay,
                InvPayOuts = invPayOuts,
                InvChange = invChange,
                Gratuity = gratuity,
                Discount = discount,
                PaymentsDictionary = paymentsDictionary
            };

            return posTrans;
        }

        private int getNewLineSpace (Graphics pGraphic)
        {
            // Line pitch used for section gaps: the font's line height on this device plus 5
            // units.
            return (int)mFont.GetHeight(pGraphic) + 5;
        }

        private void printTotal(string pStrName, string pStrTotal, Graphics g, ref int y, int pAddLines = 1)
        {
            // Label and value share one row, the label left and the value right across the full
            // slip width. y advances by the value's measured height times pAddLines, so pAddLines
            // 2 leaves a blank row below, as the footer write-in lines use.
            int height = (int)measureHeight(pStrName, mFont, g);
            Rectangle rec = new Rectangle(0, y, mSlipWidth, height);
            g.DrawString(pStrName, mFont, Brushes.Black, rec, mFormatNear);
            height = (int)measureHeight(pStrTotal, mFont, g);
            rec = new Rectangle(0, y, mSlipWidth, height);
            g.DrawString(pStrTotal, mFont, Brushes.Black, rec, mFormatFar);
            y = y + (rec.Height * pAddLines);
        }

        /// <summary>
        /// The width limit makes the measurement match the wrapped layout that DrawString produces
        /// in a slip-wide rectangle.
        /// </summary>
        private float measureHeight(string pText, Font pFont, Graphics g)
        {
            return g.MeasureString(pText, pFont, mSlipWidth).Height;
        }

        /// <summary>
        /// Uses the same width limit as measureHeight, so the result is the widest wrapped line.
        /// </summary>
        private float measureWidth(string pText, Font pFont, Graphics g)
        {
            return g.MeasureString(pText, pFont, mSlipWidth).Width;
        }
     
        #endregion

        #region ---------------------- Public functions ----------------------
        internal bool PrintDocket(List<SdhTransaction> pTrans, SdhTerminal posTerminal, string tableName, bool showDeleted, string userName, string roomName, int resId,long pSiteID,
            int pInvoiceID=-1, bool pTranDetail = false,bool pExcludeResSystem = false, int pSupervisorID = -1,int pActiveUserID=-1)
        {
            // Excluding the reservation system clears room and reservation, so the header prints
            // neither Room nor Folio.
            if (pExcludeResSystem)
            {
                roomName = string.Empty;
                resId = -1;
            }
            
            // All arguments go into fields because the helpers and the PrintPage handler read them
            // from there; each call overwrites what an earlier call left.
            mTrans = pTrans;
            mPosTerminal = posTerminal;
            mTableName = tableName;
            mShowDeleted = showDeleted;
            mUserName = userName;
            mRoomName = roomName;
            mResId = resId;
            mInvoiceID = pInvoiceID;
            mTranDetail = pTranDetail;
            mExcludeResSystem = pExcludeResSystem;
            mSupervisorID = pSupervisorID;
            try
            {
                // These locals are captured by the PrintPage lambda, so their values carry from
                // one page to the next within this call.
                int pageCount = 0;
                int paymentsPrintedCount = 0;
                decimal tmpFooterBalDue = 0;


                // The lambda updates this captured variable itself, so flags set while drawing one
                // page are still set on the next.
                PrintedLinesStruct printedLines = new PrintedLinesStruct();
                TranTotals outTranTotals;
                // Rows and totals are computed once before printing; every page draws from these
                // same results.
                var posTrans = getPosTrans(out outTranTotals);
                // printedTrans counts item rows already drawn and printedPaymentTypes the payment
                // lines already drawn, so a new page can resume after them.
                var printedTrans = new List<PosTrans>();
                var printedPaymentTypes = new List<SdlPaymentType>();

                #region  ---------------------- Create Document ----------------------
                using (PrintDocument pd = new PrintDocument())
                {
                    // Only the printer name is set, so MarginBounds comes from that printer's
                    // default page settings.
                    pd.PrinterSettings.PrinterName = mPrinterName;
                    // Called once per page. Each section draws and then compares y with the bottom
                    // margin; past it, the handler asks for another page and returns, and the next
                    // call starts again at y = 0, skipping flagged parts. The test runs after
                    // drawing, so the part that crossed the margin stays on this page.
                    pd.PrintPage += new PrintPageEventHandler((sender, args) =>
                    {
                        pageCount++;
                        Graphics g = args.Graphics;
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                        int y = 0;

                        int newLineY = getNewLineSpace(g);
                        int marginBottom = args.MarginBounds.Bottom;

                        //Header
                        if (!printedLines.Header)
                        {
                            // Logo, blank line, header and another blank line, on the first page
                            // only.
                            this.drawPosImage(g, ref y);
                            y += newLineY;
                            printHeader(g, ref y);
                            y += newLineY;
                            printedLines.Header = true;
                        }

                        #region ---------------------- Transactions ----------------------
                        #region ---------------------- Setup Columns ----------------------
                        // Column headings use a new 10-point font in the details font family; the
                        // row height is the measured height of a single "O".
                        Font columnFont = new Font(mDetailsFont.FontFamily, 10, FontStyle.Regular);
                        int columnHeight = (int)measureHeight("O", columnFont, g);

                        List<Column> columnCollection = new List<Column>();
                        // QTY 50, ITEM 150 and TOTAL 70 fill the 270-unit slip.
                        columnCollection.Add(new Column { Header = "QTY", Width = 50, Height = columnHeight, Format = mFormatNear });
                        columnCollection.Add(new Column { Header = "ITEM", Width = 150, Height = columnHeight, Format = mFormatNear });
                        columnCollection.Add(new Column { Header = "TOTAL", Width = 70, Height = columnHeight, Format = mFormatFar });

                        // columnRect marks where the table starts on this page; item rows are
                        // positioned from it rather than from y.
                        Rectangle columnRect = new Rectangle(0, y, columnCollection[0].Width, columnHeight);
                        Rectangle columnRectDraw = columnRect;

                        int i = 0;
                        // Headings draw only on the first page, but the loop still moves
                        // columnRectDraw across the three widths on every page.
                        foreach (Column column in columnCollection)
                        {
                            if (!printedLines.Columns)
                            {
                                columnRectDraw.Width = columnCollection[i].Width;
                                g.DrawString(column.Header, columnFont, Brushes.Black, columnRectDraw, columnCollection[i].Format);
                            }
                            columnRectDraw.Offset(columnCollection[i].Width, 0);
                            i++;
                        }
                        // y moves past the heading row and a rule is drawn under it.
                        if (!printedLines.Columns)
                        {
                            y += columnHeight;
                            g.DrawLine(new Pen(Brushes.Black), new Point(0, y), new Point(mSlipWidth, y));
                        }
                        printedLines.Columns = true;

                        // If the header and headings already reach past the margin, items begin on
                        // the next page; Columns is already set, so the headings do not repeat.
                        if (y > marginBottom)
                        { args.HasMorePages = true; return; }
                        #endregion

                        // transCount starts at 1 and rises before each row, so the first row on a
                        // page lands two row heights below columnRect, one empty row under the
                        // heading. With columnRect.Y 100 and row height 16, the heading sits at
                        // 100, the first row at 132 and the second at 148.
                        int transCount = 1;
                        for (int j = 0; j < posTrans.Count; j++)
                        {
                            PosTrans posRow = posTrans[j];
                            // Rows are drawn in order, so the count of printed rows lets the loop
                            // skip rows already drawn on an earlier page.
                            if (j >= printedTrans.Count)
                            {
                                columnRectDraw = columnRect;

                                transCount++;
                                columnRectDraw.Offset(0, transCount * columnHeight);
                                columnRectDraw.Width = columnCollection[0].Width;

                                g.DrawString(posRow.Qty.ToString(), mDetailsFont, Brushes.Black, columnRectDraw, columnCollection[0].Format);
                                columnRectDraw.Offset(columnCollection[0].Width, 0);

                                columnRectDraw.Width = columnCollection[1].Width;
                                g.DrawString(posRow.Name, mDetailsFont, Brushes.Black, columnRectDraw, columnCollection[1].Format);
                                columnRectDraw.Offset(columnCollection[1].Width, 0);

                                columnRectDraw.Width = columnCollection[2].Width;
                                g.DrawString(posRow.TotalPrice.ToString("0.00"), mDetailsFont, Brushes.Black, columnRectDraw, mFormatFar);

                                // y grows by one row height per drawn row, and this is the value
                                // the margin test uses.
                                y += columnHeight;
                                printedTrans.Add(posRow);

                                // A row that crossed the margin is already counted as printed, so
                                // the next page continues with the following row.
                                if (y > marginBottom)
                                { args.HasMorePages = true; return; }
                            }
                        }
                        

                        // After the rows, y is set from the last drawn cell plus one row gap: with
                        // rows at 132 and 148 and height 16, y becomes 164 + 16 = 180. If no row
                        // was drawn on this page, columnRectDraw is still the heading cell, so y
                        // lands two rows below columnRect.
                        y = columnRectDraw.Bottom + columnHeight;

                        if (y > marginBottom)
                        {
                            args.HasMorePages = true; return;
                        }

                        #endregion

                        #region ---------------------- Clear Column Tracking Details ----------------------
                        columnRectDraw = columnRect;
                        #endregion

                        #region ---------------------- Total Section ----------------------
                        // Total (Incl.) is charges less the discount's magnitude plus gratuity:
                        // charges 200.00, discount -20.00 and gratuity 10.00 give 190.00. Payments
                        // are expected below zero here, as they are listed only when their sum is
                        // negative and the balance uses its magnitude. Change is added back, so
                        // 200.00 paid with 10.00 change sums to -190.00.
                        decimal totalInclusive = outTranTotals.InvChg - Math.Abs(outTranTotals.Discount) + outTranTotals.Gratuity;
                        decimal sumOfPayments = outTranTotals.InvPay + outTranTotals.InvChange;

                        // Total Charges always prints; the other total lines print only when their
                        // amount is non-zero, the discount only when below zero and payouts only
                        // when above.
                        if (!printedLines.TotalSection.TotCharges)
                        {
                            printTotal("Total Charges", outTranTotals.InvChg.ToString("0.00"), g, ref y, 1);
                            printedLines.TotalSection.TotCharges = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        if (outTranTotals.Gratuity != 0 && !printedLines.TotalSection.TotGratuity)
                        {
                            printTotal("Total Gratuity", outTranTotals.Gratuity.ToString("0.00"), g, ref y, 1);
                            printedLines.TotalSection.TotGratuity = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        if (outTranTotals.Discount < 0 && !printedLines.TotalSection.TotDiscount)
                        {
                            printTotal("Total Discount", outTranTotals.Discount.ToString("0.00"), g, ref y, 1);
                            printedLines.TotalSection.TotDiscount = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        if (outTranTotals.InvTax != 0 && !printedLines.TotalSection.TotInvTax)
                        {
                            // Tax shows as a label with the amount in brackets and a blank value
                            // column, using the default tax name.
                            printTotal(SdlCache.GetDefaultTaxName() + " (" + outTranTotals.InvTax.ToString("0.00") + ")", " ", g, ref y, 1);
                            printedLines.TotalSection.TotInvTax = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        if (totalInclusive != 0 && !printedLines.TotalSection.TotIncl)
                        {
                            // The venue currency symbol becomes part of the custom format, so "$"
                            // gives "$ 190.00". With foreign currency active, a second line shows
                            // the same total through getAltCurr.
                            printTotal("Total (Incl.)", totalInclusive.ToString(SdlCache.ActiveVenue.CurrencySymbol + " 0.00"), g, ref y, 1);
                            if (SdlCache.ActiveVenue.ActivateForeignCurrency)
                            {
                                printTotal("Total (Incl.)", this.getAltCurr(totalInclusive), g, ref y, 1);
                            }
                            printedLines.TotalSection.TotIncl = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        if (outTranTotals.InvPayOuts > 0 && !printedLines.TotalSection.TotInvPayOuts)
                        {
                            printTotal("Total Payouts", outTranTotals.InvPayOuts.ToString("0.00"), g, ref y, 1);
                            printedLines.TotalSection.TotInvPayOuts = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        // Per-type payment lines follow the order of active payment types in the
                        // cache, each type once across pages; a type with no sum in
                        // PaymentsDictionary is skipped, so sums for inactive types are not
                        // listed.
                        if (sumOfPayments < 0 && !printedLines.TotalSection.TotPayments)
                        {
                            // Half a line of space separates the payment lines from the totals
                            // above.
                            y += getNewLineSpace(g) / 2;
                            //Print Detailed Payments
                            List<SdlPaymentType> pType = SdlCache.PaymentTypes.Where(PT => PT.IsActive == true).ToList();
                            foreach (var p in pType)
                            {
                                if (!printedPaymentTypes.Contains(p)
                                    && outTranTotals.PaymentsDictionary.ContainsKey(p.PaymentTypeID))
                                {
                                    printTotal("* " + p.Name, outTranTotals.PaymentsDictionary[p.PaymentTypeID].ToString("0.00"), g, ref y, 1);
                                    paymentsPrintedCount++;
                                    printedPaymentTypes.Add(p);
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }
                            }

                            // Total Payments prints only when more than one payment line was
                            // drawn, and paymentsPrintedCount keeps counting across pages. A
                            // return inside the loop leaves TotPayments false, so the next page
                            // resumes with the remaining types.
                            if (paymentsPrintedCount > 1)
                            {
                                y += getNewLineSpace(g) / 2;
                                printTotal("Total Payments", sumOfPayments.ToString("0.00"), g, ref y, 1);
                            }
                            printedLines.TotalSection.TotPayments = true;
                        }

                        // Balance Due is totalInclusive less the payments' magnitude, printed as
                        // zero when negative; tmpFooterBalDue keeps the unclamped value, which
                        // later decides whether the QR code and banner print. With 190.00 due and
                        // 150.00 paid it prints 40.00; with 190.00 paid it prints 0.00.
                        if (!printedLines.TotalSection.BalanceDue)
                        {

                            // The balance line sits between two rules, with a full line of space
                            // above the first.
                            y += getNewLineSpace(g);
                            g.DrawLine(new Pen(Brushes.Black), new Point(0, y), new Point(mSlipWidth, y));
                            y += getNewLineSpace(g) / 2;

                            tmpFooterBalDue = totalInclusive - Math.Abs(sumOfPayments);
                            printTotal("Balance Due",
                                ((tmpFooterBalDue > 0 ? tmpFooterBalDue : 0)).ToString(SdlCache.ActiveVenue.CurrencySymbol + " 0.00"),
                                g, ref y, 1);
                            y += getNewLineSpace(g) / 2;
                            g.DrawLine(new Pen(Brushes.Black), new Point(0, y), new Point(mSlipWidth, y));
                            printedLines.TotalSection.BalanceDue = true;
                        }

                        if (y > marginBottom)
                        {
                            args.HasMorePages = true;
                            return;
                        }

                        // Change prints once, and its total is zeroed after printing.
                        if (outTranTotals.InvChange > 0 && !printedLines.TotalSection.Change)
                        {
                            printTotal("Change", outTranTotals.InvChange.ToString("0.00"), g, ref y, 1);
                            outTranTotals.InvChange = 0;
                            printedLines.TotalSection.Change = true;
                            if (y > marginBottom)
                            {
                                args.HasMorePages = true;
                                return;
                            }
                        }

                        // One blank line separates the totals from the footer.
                        y += newLineY;
                        if (y > marginBottom)
                        {
                            args.HasMorePages = true;
                            return;
                        }

                        #endregion

                        #region ---------------------- Footer ----------------------
                        // Draws the same footer lines as printFooter, but flags each one when
                        // drawn so a page break inside the footer resumes with the next line. The
                        // Footer flag is set only after every part has drawn; detailed dockets set
                        // it without drawing anything.
                        if (!printedLines.FooterSection.Footer)
                        {
                            if (!mTranDetail)
                            {
                                if (this.shouldBeOnDocket(mInvoiceID, mPosTerminal, true)) // Gratuity
                                {
                                    if (SdlCache.ActiveVenue.VenueID == 15693)
                                    {
                                        if (!printedLines.FooterSection.GratuityWaiter)
                                        {
                                            printTotal("Gratuity Waiter ", string.Empty.PadRight(21, '_'), g, ref y, 2);
                                            printedLines.FooterSection.GratuityWaiter = true;
                                            if (y > marginBottom)
                                            {
                                                args.HasMorePages = true;
                                                return;
                                            }
                                        }

                                        if (!printedLines.FooterSection.GratuityKitchen)
                                        {
                                            printTotal("Gratuity Kitchen ", string.Empty.PadRight(20, '_'), g, ref y, 2);
                                            printedLines.FooterSection.GratuityKitchen = true;
                                            if (y > marginBottom)
                                            {
                                                args.HasMorePages = true;
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!printedLines.FooterSection.Gratuity)
                                        {
                                            printTotal("Gratuity ", string.Empty.PadRight(27, '_'), g, ref y, 2);
                                            printedLines.FooterSection.Gratuity = true;
                                            if (y > marginBottom)
                                            {
                                                args.HasMorePages = true;
                                                return;
                                            }
                                        }
                                    }

                                    if (!printedLines.FooterSection.Total)
                                    {
                                        printTotal("Total ", string.Empty.PadRight(29, '_'), g, ref y, 2);
                                        printedLines.FooterSection.Total = true;
                                        if (y > marginBottom)
                                        {
                                            args.HasMorePages = true;
                                            return;
                                        }
                                    }

                                }

                                if (SdlCache.ActiveVenue.VenueID == 15799 && !printedLines.FooterSection.NameAndSurname)
                                {
                                    printTotal("Name & Surname ", string.Empty.PadRight(19, '_'), g, ref y, 2);
                                    printedLines.FooterSection.NameAndSurname = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }
                                if (SdlCache.ActiveVenue.VenueID == 17900 && !printedLines.FooterSection.GuestName)
                                {
                                    printTotal("Guest Name ", string.Empty.PadRight(23, '_'), g, ref y, 2);
                                    printedLines.FooterSection.GuestName = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }

                                if (!mExcludeResSystem && !printedLines.FooterSection.RoomNumber)
                                {
                                    printTotal("Room Number ", string.Empty.PadRight(21, '_'), g, ref y, 2);
                                    printedLines.FooterSection.RoomNumber = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }

                                if (this.shouldBeOnDocket(mInvoiceID, mPosTerminal, false) && !printedLines.FooterSection.Signature) // Normal Sales
                                {
                                    printTotal("Signature ", string.Empty.PadRight(25, '_'), g, ref y, 2);
                                    printedLines.FooterSection.Signature = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }

                                if (mInvoiceID > 0
                                    && !string.IsNullOrEmpty(this.mPosTerminal.FooterInvoice)
                                    && !printedLines.FooterSection.InvoiceMsg)
                                {
                                    printLine(this.mPosTerminal.FooterInvoice, this.mFormatCenter, g, ref y);
                                    printedLines.FooterSection.InvoiceMsg = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }
                                else if (!string.IsNullOrEmpty(this.mPosTerminal.FooterProForma) 
                                    && !printedLines.FooterSection.ProFormaMsg)
                                {
                                    printLine(this.mPosTerminal.FooterProForma, this.mFormatCenter, g, ref y);
                                    printedLines.FooterSection.ProFormaMsg = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }

                                // Special requirements are found by reloading the tab from the
                                // first row's PosTabID; for tabs that are not deliveries, only the
                                // flag is set.
                                if (!printedLines.FooterSection.DeliverySpecialRequirements)
                                {
                                    SdhPosTab tabList = null;
                                    tabList = new SdhPosTab();
                                    tabList.Load(mTrans[0].PosTabID);

                                    PosDelivery delInfo = new PosDelivery();
                                    if (tabList.TableTypeID == 4)
                                    {
                                        delInfo = PosDelivery.Load(tabList.PosTabID, tabList.ContactID);
                                        if (delInfo != null)
                                        {
                                            printLine(delInfo.SpecialRequirements, this.mFormatNear, g, ref y, 2);
                                        }
                                    }

                                    printedLines.FooterSection.DeliverySpecialRequirements = true;
                                    if (y > marginBottom)
                                    {
                                        args.HasMorePages = true;
                                        return;
                                    }
                                }
                            }
                            printedLines.FooterSection.Footer = true;
                        }

                        if (y > marginBottom)
                        {
                            args.HasMorePages = true;
                            return;
                        }

                        #endregion

                        #region ---------------------- Zapper QR Code ----------------------

                        // The payment QR code is requested only with a site ID and a positive
                        // unclamped balance, and it receives the caller's original row list, not
                        // the regrouped one. A failure is logged and printing goes on, and the
                        // flag is set either way, so it is tried once per docket.
                        if (!printedLines.QRCode)
                        {
                            if (pSiteID > 0 && tmpFooterBalDue > 0)
                            {
                                try
                                {
                                    Image img = SuhZapperInterFace.GetZapperQRCode(pTrans, tmpFooterBalDue, pSiteID);
                                    if (img != null)
                                    {
                                        drawPosImage(g, img, ref y);
                                        y += newLineY;
                                    }

                                }

                                catch (Exception exe)
                                {
                                    Utils.WriteLog(exe, Utils.LogType.Info);
                                }
                            }

                            printedLines.QRCode = true;
                        }
                        #endregion

                        #region ---------------------- Advertisement Banner Zapper ----------------------
                        if (y > marginBottom)
                        {
                            args.HasMorePages = true;
                            return;
                        }

                        // The banner bitmap in the application folder prints under the same
                        // conditions as the QR code, scaled to 100 by 100 and centred at x = 85; a
                        // missing file prints nothing.
                        if (printedLines.QRCode && pSiteID > 0 && tmpFooterBalDue > 0 && !printedLines.ZapperBanner)
                        {
                            //Ad Banner, 100x100, .bmp
                            string path = AppDomain.CurrentDomain.BaseDirectory + "\\ZapperBanner.bmp";
                            if (File.Exists(path))
                            {
                                Image img = Image.FromFile(path);
                                if (img != null)
                                {
                                    drawPosImage(g, SdlCache.ResizeImage(img, 100, 100), ref y);
                                    y += newLineY;
                                }
                            }

                            printedLines.ZapperBanner = true;
                        }
                        #endregion

                        if (y > marginBottom)
                        {
                            args.HasMorePages = true;
                            return;
                        }

                        #region ---------------------- Powered By Section ----------------------
                        // Five blank lines come before the closing credit line. There is no margin
                        // test after it, so the line and the print log below run only on the last
                        // page.
                        y += newLineY * 5;
                        string msg = "-- Powered by Lordalia --";
                        printLine(msg, this.mFormatCenter, g, ref y);

                        //Update DocketPrintCount
                        SdhPosTab tab = new SdhPosTab();
                        // The print is logged against the tab with the unclamped balance, the
                        // active user and the supervisor; the tab's DocketPrintCount is what the
                        // header reads to decide on the reprint notice.
                        tab.Load(mTrans[0].PosTabID);
                        SdhPosTab.LogDocketPrint(tab, tmpFooterBalDue,pActiveUserID,pSupervisorID);

                        #endregion
                        // Reaching this point means every section fit, so the job ends here.
                        args.HasMorePages = false;
                    });

                    pd.Print();
                }
                #endregion
            }
            catch (Exception exc)
            {
                // Any exception while building rows or printing is logged at Info level and
                // reported as false; earlier pages may already have printed.
                Utils.WriteLog(exc, Utils.LogType.Info);
                return false;
            }

            return true;
        }

        internal void PrintProcessSlip(string pPrinterName, string pString)
        {
            try
            {
                // Replaces the shared mFont with an 18-pixel bold monospace font. It stays in
                // effect for later PrintDocket calls on this instance, since the docket helpers
                // measure and draw with mFont.
                mFont = new Font(FontFamily.GenericMonospace, 18, FontStyle.Bold, GraphicsUnit.Pixel);
                // An end marker is appended after two blank lines.
                pString += "\n\n\n-- End of Report --";
                using (PrintDocument pd = new PrintDocument())
                {

                    pd.PrinterSettings.PrinterName = pPrinterName;
                    pd.PrinterSettings.PrinterName = pPrinterName;
                    // Zero margins with OriginAtMargins off make MarginBounds the whole page, and
                    // that whole area is filled with text.
                    pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    pd.OriginAtMargins = false;
                    pd.DefaultPageSettings.Landscape = false;
                    pd.PrintPage += new PrintPageEventHandler((sender, args) =>
                    {
                        int charFitted = 0;
                        int lines = 0;

                        Graphics g = args.Graphics;
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                        // Measures how many characters of the remaining text fit the page with
                        // typographic formatting, draws the text into the same area, then cuts off
                        // what fit: 1,000 characters with 600 fitting leaves 400 for the next
                        // page. More pages follow while any text remains.
                        g.MeasureString(pString, mFont, args.MarginBounds.Size, StringFormat.GenericTypographic, out charFitted, out lines);
                        g.DrawString(pString, mFont, Brushes.Black, args.MarginBounds, StringFormat.GenericTypographic);

                        pString = pString.Substring(charFitted);
                        args.HasMorePages = pString.Length > 0;
                    });

                    pd.Print();


                }

            }
            catch (Exception exc)
            {
                // Errors are logged at Error level and are not reported to the caller.
                Utils.WriteLog(exc, Utils.LogType.Error);
            }
        }
        #endregion

        #region --------------- Private Helper Functions -------
        /// <summary>
        /// Builds one summary transaction per LevyID, with quantity, amount and tax summed over
        /// every row carrying that levy. The name is the comment text before its first "(", or the
        /// whole comment when it has none.
        /// </summary>
        private List<SdhTransaction> summariseLevyTrans(List<SdhTransaction> pTrans, ref List<SdhTransaction> summarisedLevyList)
        {
            // The counters reset for every row, and only the first row seen for each LevyID starts
            // a summary.
            decimal amt = 0, cTax = 0;
            short cQty;
            int levyID = -1;

            string lName = "";
            SdhTransaction trans = null;

            List<int> drawnlevyIDs = new List<int>();
            foreach (var t in pTrans)
            {
                amt = 0;
                cTax = 0;
                cQty = 0;

                if (t.LevyID > 0 && !drawnlevyIDs.Contains(t.LevyID))
                {
                    // The name comes from the first row seen for the levy, which is the earliest
                    // when the caller's sort succeeded.
                    levyID = t.LevyID;

                    amt += t.Amount;
                    cTax += t.Tax1;
                    lName = t.Comments.Split('(')[0].Trim(); ;

                    drawnlevyIDs.Add(t.LevyID);
                    // Quantity counts rows, not their Quantity values: three levy rows of quantity
                    // 2 give a summary quantity of 3, while amount and tax are summed.
                    cQty++;
                    
                    //Now get all the levies with levyID
                    foreach (var ta in pTrans)
                    {
                        //skip reference item.
                        if (t.LevyID == ta.LevyID && t.TransactionID != ta.TransactionID
                            )
                        {
                            // Every other row with the same LevyID is added; the reference row is
                            // excluded by matching its TransactionID.
                            amt += ta.Amount;
                            cTax += ta.Tax1;
                            cQty++;
                        }
                    }

                    //Create and add Levy to summarisedLevyList.
                    trans = new SdhTransaction();
                    // The summary is a new transaction carrying only quantity, amount, tax, name
                    // and LevyID; its other fields keep their defaults.
                    trans.Quantity = cQty;
                    trans.Amount = amt;
                    trans.Tax1 = cTax;
                    trans.Comments = lName;
                    trans.LevyID = levyID;
                    summarisedLevyList.Add(trans);
                }
            }

            // The list filled through ref is also returned; getPosTrans reads the ref argument.
            return summarisedLevyList;
        }

        /// <summary>
        /// Alternative Currencies
        /// </summary>
        /// <param name="pTotal">Total</param>
        /// <returns></returns>
        private string getAltCurr(decimal pTotal)
        {
            // Starts from the venue symbol and the unchanged total. The first currency whose name
            // matches the venue's alternative currency name exactly (ordinal, case-sensitive)
            // supplies its symbol and rate, so a rate of 0.05 turns 190.00 into 9.50. With no
            // match, the venue symbol and total are returned.
            string symbol = SdlCache.ActiveVenue.CurrencySymbol;
            if (SdlCache.Currencies.Count > 0) //Get exchange rate
            {
                foreach (var cur in SdlCache.Currencies)
                {
                    if (string.CompareOrdinal(cur.Name, SdlCache.ActiveVenue.AlternativeCurrencyName) == 0)
                    {
                        symbol = cur.Symbol;
                        pTotal *= cur.ExchangeRate;
                        break;
                    }
                }
            }
            // The symbol is placed into the custom numeric format string ahead of the digits.
            return pTotal.ToString(symbol + "# ##0.00");
        }

        private bool shouldBeOnDocket(int pInvoiceID, SdhTerminal pPosTerminal, bool pIsGratuity)
        {
            // Chooses among four terminal settings: gratuity lines or the signature line, each
            // with one flag for invoices (pInvoiceID > 0) and another for pro-forma dockets.
            if (pIsGratuity)
            {
                if (pInvoiceID > 0 )
                {
                    return pPosTerminal.ShowGratuityInvoice;
                }
                else
                {
                    return pPosTerminal.ShowGratuityProForma;
                }
            }
            else
            {
                if (pInvoiceID > 0 )
                {
                    return pPosTerminal.ShowSignatureInvoice;
                }
                else
                {
                    return pPosTerminal.ShowSignatureProForma;
                }
            }
        }
        #endregion
    }
}
