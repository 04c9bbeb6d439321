/*
 * Builds one PDF for a booking or sale (deposit, invoice, tax invoice, pro forma, cash, waitlist,
 * quotation or quote list), then opens it or passes it to the mail client. The constructor does
 * all the work: it resolves the reservation, the contact and the grouped transaction lines, names
 * the output file, creates the document and its first page, calls addInvoiceText to lay out every
 * section, writes the file and clears the page and document fields. Layout relies on the shared
 * mRow cursor, which starts near the top of each page and is lowered by nextRow and addTable;
 * addText and addTable start a new page once it falls below 30. Tables are built in memory first
 * and placed only by addTable, which splits them across pages and draws the pending total rules.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using JalvaVel;
using System.Collections.Generic;
using sharpPDF;
using sharpPDF.Tables;
using sharpPDF.Enumerators;
using sharpPDF.Fonts;
using JalvaVel.LordaliaWCF;
using static JalvaVel.LordaliaWCF.Enums;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Globalization;

namespace ShMSOffice
{
	/// <summary>
	/// Each instance produces exactly one document, inside its constructor. The fields hold state
	/// for that single run only, and mPage and mDoc are set to null once the file has been written.
	/// </summary>
	public class FennolioPDFApplication
	{
        #region DATA

        #region VARIABLES
        /// <summary>
        /// Venue settings read throughout the layout: the header texts, messages, banking and
        /// cancellation flags, the logo, and the layout templates used by isLayout2.
        /// </summary>
        SdlVenueInfo mActiveVenue;
        /// <summary>
        /// Current vertical drawing position on the page. createNewPage resets it to 800, and
        /// nextRow and addTable lower it, so a smaller value is further down the page. checkPage
        /// starts a new page when it drops below 30.
        /// </summary>
        int mRow = 0;
        /// <summary>
        /// Document and current page being drawn on. Both are replaced or used by createNewPage,
        /// addText and addTable, and both are null again after createPDF.
        /// </summary>
        pdfDocument mDoc;
        pdfPage mPage;
        /// <summary>
        /// Regular and bold Arial references, fetched right after the first page exists. They must
        /// be set before addInvoiceText runs, because newTable, addText and every table cell use
        /// them.
        /// </summary>
        pdfAbstractFont mFont;
        pdfAbstractFont mFontBold;
        /// <summary>
        /// When positive, the document date is taken from this stored invoice's issue date instead
        /// of today.
        /// </summary>
        int mInvoiceID = 0;
        bool mIsGuest = false;
        /// <summary>
        /// Grouped display lines returned by the transaction layout load. When null, the
        /// transaction table contains only its header row and no totals are accumulated.
        /// </summary>
        List<SdhTransaction.sTransDispInfo> mTrans;
        SdhReservation mRes;
        /// <summary>
        /// Reservations of the group, used for the room, adult and child counts and to widen the
        /// arrival and departure range. When null, the single reservation's own values are printed.
        /// </summary>
        List<SdhReservation> mReses;
        HTMLDocType mHTMLDocType;
        /// <summary>
        /// mMaxRight is the right x used by every horizontal rule and by the logo centring.
        /// levyRowsCount and levysStartRow are updated while accommodation rows are added.
        /// </summary>
        int mMaxRight = 570, levyRowsCount, levysStartRow;
        /// <summary>
        /// mShowLocalRates is false only when the alternative currency is active and the
        /// reservation excludes local prices. In that case local amount columns stay empty and
        /// totals rows show only their labels. mLayout1 is set from isLayout2 before the
        /// transaction table is built.
        /// </summary>
        bool mShowLocalRates = true, mUseGroupPax = true, mLayout1 = true;
        /// <summary>
        /// Symbol of the alternative currency. It stays null when no cached currency matches the
        /// venue's alternative currency name, and getAmountString and getAltCurr then fall back to
        /// the venue currency symbol.
        /// </summary>
        string mAltCurrSymbol = null;
        /// <summary>
        /// Multiplier from local to alternative currency, applied by getAltCurr. A value of zero or
        /// less leaves amounts unconverted.
        /// </summary>
        decimal mAltCurrencyRate;
        /// <summary>
        /// Distance back from the end of the guest table at which the next contact field (Tel,
        /// Email, Fax, Cell) is written. It starts at 1, meaning the last added row, and grows by
        /// one for each empty field, so later fields move up to fill the gap.
        /// </summary>
        int mLastRowWithData = 1;
        /// <summary>
        /// Recomputed in addInvoiceText. True when at least one display line has non-zero levies,
        /// which gives the levy column its width.
        /// </summary>
        bool mLevyMoreThanZero = true;
        #endregion

        /// <summary>
        /// A horizontal rule waiting to be drawn by addTable. Row is the number of table rows that
        /// lie above the line, Start is the x where the line begins, and the line always runs to
        /// mMaxRight.
        /// </summary>
        struct DrawLine
        {
            public int Row;
            public int Start;
        }

        /// <summary>
        /// Running total for one levy ID, shown as its own row in the summary block.
        /// </summary>
        struct Levy
        {
            public int LevyID;
            public decimal Amount;
        }
        #endregion

		/// <summary>
		/// Resolves the inputs, builds the file path, renders the document, saves it and then opens
		/// or emails it. pIsGuest and pUseGroupPax are stored for the layout; pDoSort is passed
		/// through to the transaction layout load.
		/// </summary>
		public FennolioPDFApplication(HTMLDocType pHTMLDocType, int pInvoiceID, SdhReservation pRes,
                                List<SdhReservation> pReses, List<SdhTransaction> pTrans, 
                                 SdlContact pContact, SdlAccount pAccount, bool pIsEmail, 
                                 bool pIsGuest, bool pUseGroupPax, bool pDoSort = true)
		{
            //set some alt currency values if alt currency is used
            if (SdlCache.ActiveVenueAltCurrencyActivated)
            {
                // Only the first currency whose name equals the venue's alternative currency name
                // is used. If none matches, mAltCurrSymbol stays null.
                foreach (SdhCurrency C in SdlCache.Currencies.Where(C => C.Name == SdlCache.ActiveVenueAltCurrencyName))
                {
                    mAltCurrSymbol = C.Symbol;
                    break;
                }

                // The rate is read even when pRes is null; getAltCurrRateFromBooking then returns
                // the cached default rate.
                mAltCurrencyRate = getAltCurrRateFromBooking(pRes);
            }

            // Everything from here on is inside the try, so any failure shows a warning box with
            // the exception message and stack trace instead of propagating. The
            // alternative-currency block above is outside it, so its exceptions still reach the
            // caller.
            try
			{
                mActiveVenue = SdlDB.DBServer.GetActiveVenue();

                // Cash sales and tax invoices ignore pRes. For them, mRes is left null and is then
                // filled by LoadReservation() with no argument below.
                if (pHTMLDocType != HTMLDocType.CASH && pHTMLDocType != HTMLDocType.TAXINVOICE)
                {
                    mRes = pRes;
                }

                if (mRes == null) 
                {
                    mRes = SdlDB.DBServer.LoadReservation();
                }

                // Example: with the alternative currency active and ExcludeLocalPricePDF set, this
                // gives false, and the local price, levy, tax and total columns stay blank. In
                // every other combination it is true.
                mShowLocalRates = (!(SdlCache.ActiveVenueAltCurrencyActivated && mRes.ExcludeLocalPricePDF));

                // The contact is chosen from the account only for document types other than the
                // quote list. The quote list instead prepares its transaction lines in the else
                // branch.
                if (pHTMLDocType != HTMLDocType.QUOTELIST)
                {
                    if (pAccount != null && pAccount.accountID > 0)
                    {
                        if (pContact == null)
                        {
                            pContact = SdlDB.DBServer.LoadContact(-1);
                        }

                        // Order of these tests matters because both of the first two check
                        // OtherAccID. The other account that is also the agent, with a payment
                        // contact set, uses the payment contact. The other account alone uses the
                        // booked-by contact. The agent uses the payment contact. Any other account
                        // uses its default contact.
                        if (mRes.OtherAccID == pAccount.accountID && mRes.OtherAccID == mRes.AgentID && mRes.PaymentContactID > 0)
                        {
                            pContact = SdlDB.DBServer.LoadContact(mRes.PaymentContactID);
                        }
                        else if (mRes.OtherAccID == pAccount.accountID)
                        {
                            pContact = SdlDB.DBServer.LoadContact(mRes.BookedByContactID);
                        }
                        else if (mRes.AgentID == pAccount.accountID)
                        {
                            pContact = SdlDB.DBServer.LoadContact(mRes.PaymentContactID);
                        }
                        else
                        {
                            pContact = SdlDB.DBServer.LoadContact(pAccount.defaultContactID);
                        }
                    }
                }
                else
                {
                    // Quote-list lines may not be saved yet. Any line without a positive ID is
                    // numbered by its position, so the line at index 2 becomes 3.
                    for (int I = 0; I < pTrans.Count; I++)
                    {
                        if (pTrans[I].TransactionID <= 0)
                        {
                            pTrans[I].TransactionID = I + 1;
                        }

                        // A line with a negative LevyID is treated as a levy source. Every line
                        // from the same original reservation that has a positive LevyID gets
                        // LevySource_TransactionID set to the source's position number I+1. This
                        // matches the ID assigned above when the source had none. These links
                        // later keep such levies out of the separate levy rows.
                        if (pTrans[I].LevyID < 0)
                        {
                            for (int J = 0; J < pTrans.Count; J++)
                            {
                                if (pTrans[J].OriginalReservationID == pTrans[I].OriginalReservationID
                                    && pTrans[J].LevyID > 0)
                                {
                                    pTrans[J].LevySource_TransactionID = I + 1;
                                }
                            }
                        }
                    }
                }

				// These fields must be set before the layout load and addInvoiceText, because both
				// read them.
				mIsGuest = pIsGuest;
                mReses = pReses;
                mInvoiceID = pInvoiceID;
                mHTMLDocType = pHTMLDocType;
                mUseGroupPax = pUseGroupPax;

                //Load transaction lines from DB
                if (SdlDB.CurrentApp == Apps.WEDDING)
                {
                    // The wedding app loads a conference layout and the others load the standard
                    // one. Both use the grouped view with the same reservation, lines, document
                    // type and sort flag, and only their Transactions list is kept.
                    ConfTransactionLayout ConfLayout = SdlDB.DBServer.LoadConfTransactionLayout(TransactionViewConsts.GROUPED, mRes, pTrans, pHTMLDocType, pDoSort);
                    mTrans = ConfLayout.Transactions;
                }
                else
                {
                    SdhTransactionLayout Layout = SdlDB.DBServer.LoadTransactionLayout(TransactionViewConsts.GROUPED, mRes, pTrans, pHTMLDocType, pDoSort);
                    mTrans = Layout.Transactions;
                }
                    
                string VenueHeader = string.Empty;

                // The venue header becomes both the PDF title and the large heading at the top of
                // the page. Document types not listed here keep the empty string, and the quote
                // list always uses the fixed text "Quotation".
                switch ((int)mHTMLDocType)
				{
                    case (int)HTMLDocType.DEPOSIT:
                        VenueHeader = mActiveVenue.DepositHeader;
                        break;
                    case (int)HTMLDocType.INVOICE:
                    case (int)HTMLDocType.TAXINVOICE:
                        VenueHeader = mActiveVenue.InvoiceHeader;
                        break;
                    case (int)HTMLDocType.PROFORMA:
                    case (int)HTMLDocType.CASH:
                        VenueHeader = mActiveVenue.ProFormaHeader;
						break;
                    case (int)HTMLDocType.WAITLIST:
                        VenueHeader = mActiveVenue.WaitlistHeader;
						break;
                    case (int)HTMLDocType.QUOTATION:
                        VenueHeader = mActiveVenue.QuotationHeader;
						break;
					case (int)HTMLDocType.QUOTELIST:
						VenueHeader = "Quotation";
						break;
				}

                //Create temp directory if it doesn't exist
                if (!Directory.Exists(SdlCache.GetReportPath() + "Temp"))
				{
                    // The Temp folder under the report path holds both the generated PDFs and the
                    // Logo.bmp written by addInvoiceText.
                    Directory.CreateDirectory(SdlCache.GetReportPath() + "Temp");
				}
                
                //Set up filename for pdf

                string Name = "";
				// The file name starts with the account name followed by "_" when the contact
				// belongs to an account, then the contact's display name. Without a contact, a
				// fixed name is used according to the document type.
				if (pContact != null)
				{
                    if (pContact.accountID > 0)
                    {
                        Name = SdlDB.DBServer.GetAccountName(pContact.accountID) + "_";
                    }

                    Name += SdlCache.DisplayName(pContact);

					// Characters that Windows does not allow in file names are removed. Backslash
					// and slash become "&", so a name like "A/B" turns into "A&B".
					Name = Name.Replace("\\", "&");
					Name = Name.Replace("/", "&");
					Name = Name.Replace(":", "");
					Name = Name.Replace("*", "");
					Name = Name.Replace("?", "");
					Name = Name.Replace("\"", "");
					Name = Name.Replace("<", "");
					Name = Name.Replace(">", "");
					Name = Name.Replace("|", "");
				}
				else if (mHTMLDocType == HTMLDocType.CASH || mHTMLDocType == HTMLDocType.TAXINVOICE)
				{
					Name = "Casual Sale";
				}
				else if (mHTMLDocType == HTMLDocType.QUOTELIST)
				{
					Name = "Quotation";
				}
				else
				{
					Name = "Unknown";
				}

                // Resulting pattern: <report
                // path>Temp\<Name>_<ReservationID>_<day>_<month>_<year>_<hour>_<minute>_<second>.pdf,
                // with unpadded numbers. The reservation part is left out when the ID is not
                // positive.
                string sPath = SdlCache.GetReportPath() + "Temp\\";

                sPath += Name + "_";

                if (mRes.ReservationID > 0)
                {
                    sPath += mRes.ReservationID + "_";
                }

                sPath += DateTime.Now.Day + "_";
                sPath += DateTime.Now.Month + "_";
                sPath += DateTime.Now.Year + "_";
                sPath += DateTime.Now.Hour + "_";
                sPath += DateTime.Now.Minute + "_";
                sPath += DateTime.Now.Second;

                sPath += ".pdf";

                //Create new PDF doc and add a page and two fonts to it
                mDoc = new pdfDocument(VenueHeader, "Lordalia");
				// createNewPage needs mDoc, so the page is added only after the document exists.
				// The fonts are fetched afterwards from the same document.
				createNewPage();

				// The fonts must be set before addInvoiceText, since newTable and every addText
				// call pass them.
				mFont = mDoc.getFontReference(predefinedFont.PDF_ARIAL);
				mFontBold = mDoc.getFontReference(predefinedFont.PDF_ARIAL_BOLD);

                //Generate doc content
                addInvoiceText(VenueHeader, pContact, pAccount);

                //Save PDF doc to file
                mDoc.createPDF(sPath);

                // The page and document are dropped once the file is written; the instance is not
                // used to draw again.
                mPage = null;
                mDoc = null;

                //Open created file in default PDF reader
                if(File.Exists(sPath))
				{
					// Email goes out only when the contact has an address. A missing contact or a
					// blank address falls back to opening the file, just like the non-email path.
					if(pIsEmail)
					{
                        if (pContact == null || pContact.EmailAddress == null || pContact.EmailAddress == "")
                        {
                            Process.Start(sPath);
                        }
                        else
                        {
                            // The mail client gets a one-line greeting with the contact's display
                            // name, a single recipient and the saved PDF path as the only
                            // attachment.
                            string Body = "Dear " + SdlCache.DisplayName(pContact) + ",\n\nPlease review the attached file(s).";
                            string[] mTo = new[] { pContact.EmailAddress };
                            string[] mAttachments = new[] { sPath };
                            SdlMapiEmail email = new SdlMapiEmail();
                            email.sendClient(Body, mTo, null, null, mAttachments);
                        }
					}
                    else
                    {
                        // Opens the saved file through Process.Start with the file path.
                        Process.Start(sPath);
                    }
				}            
            }
			catch (Exception ex)
			{
                // The box shows both the message and the stack trace, and no file is opened when
                // the failure happens before the save.
                MessageBox.Show("Could not create PDF Document !\n\nException Details :\n" + ex.Message + "\n" + ex.StackTrace, "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Moves the cursor back up one default row of 15.
		/// </summary>
		private void removeRow()
		{
			removeRow(15);
		}

        /// <summary>
        /// Raises mRow by the given height; the opposite of nextRow.
        /// </summary>
        private void removeRow(int pRowHeight)
        {
            mRow += pRowHeight;
        }
       

        /// <summary>
        /// Moves down one default row of 15.
        /// </summary>
        private int nextRow()
		{
			return nextRow(15);
		}

        /// <summary>
        /// Lowers mRow by the given height and returns the new position. It does not check the page
        /// bottom itself; checkPage, called by addText, and addTable handle that.
        /// </summary>
        private int nextRow(int pRowHeight)
        {
            return (mRow -= pRowHeight);
        }

		/// <summary>
		/// Same as the coloured overload, drawn in black.
		/// </summary>
		private void addText(string pText, int pX, pdfAbstractFont pFont, int pFontSize)
		{
			addText(pText, pX, pFont, pFontSize, getPDFColor(Color.Black));
		}

		/// <summary>
		/// Tabs and carriage returns are removed and the text is trimmed. Multi-line text is drawn
		/// one line at a time, each further line lowered by the font size, so three lines at size 7
		/// lower mRow by 14. The cursor is left on the last line, so callers call nextRow before
		/// drawing the next text.
		/// </summary>
		private void addText(string pText, int pX, pdfAbstractFont pFont, int pFontSize, pdfColor pColor)
		{
            pText = pText.Replace("\t", "");
            pText = pText.Replace("\r", "").Trim();

            if (pText.Contains("\n"))
            {
                string[] TextArr = pText.Split('\n');

                for (int I = 0; I < TextArr.Length; I++)
                {
                    if (I > 0)
                    {
                        nextRow(pFontSize);
                    }

                    // The page check runs before every line, so a long venue message can continue
                    // at the top of a new page.
                    checkPage();

                    mPage.addText(TextArr[I], pX, mRow, pFont, pFontSize, pColor);
                }
            }
            else
            {
                checkPage();

                mPage.addText(pText, pX, mRow, pFont, pFontSize, pColor);
            }
		}

        /// <summary>
        /// Lays out the whole document from top to bottom on the shared cursor: the venue logo or
        /// details block, the document title and references, the date, the guest and booking blocks
        /// (skipped for cash sales and tax invoices), the transaction table with its totals, and
        /// finally the messages, banking details, cancellation policy and quotation sign-off. The
        /// totals are kept in local variables and summed while rows are added, so each totals row
        /// must come after the lines it covers.
        /// </summary>
        private void addInvoiceText(string docName, SdlContact contact, SdlAccount account)
		{
			// x at which the values of the banking details block start, to the right of their
			// labels.
			int mLabelX = 110;
			// Width of the single-column heading table and base for the transaction table's
			// description column: page width minus 55.
			int mBottomLine = mPage.width - 55;

			pdfTableRow tableRow;
			pdfTable mainTable;

			List<DrawLine> drawLines = new List<DrawLine>();

            // x at which the rules above the totals rows start, so they span only the totals
            // columns: 570 - 195 = 375 with local rates shown, 570 - 130 = 440 without.
            int max = mMaxRight - (mShowLocalRates ? 195 : 130);

            bool first = true;
            bool hasTranLines = false;
            bool hasExpLines = false;

			string address = string.Empty;
			
            // subTotal* totals are reset for each section and feed its Sub-Total row. sum* totals
            // cover sales, levies, expenses and payments for the Balance. summary* totals cover
            // sales only, for "Sales Excl". expenses* and payments feed the summary rows.
            decimal subTotalAmmo = 0, subTotalLevies = 0, subTotalTax = 0,
                    summaryNoTax = 0, summaryTax = 0,
                    summaryNoTaxAlt = 0, summaryTaxAlt = 0,
                    subTotalAmmoAlt = 0, subTotalLevyAlt = 0, subTotalTaxAlt = 0,
                    sumAmmo = 0, sumLevy = 0, sumTax = 0,
                    sumAmmoAlt = 0, sumLevyAlt = 0, sumTaxAlt = 0,
                    expensesTaxAlt = 0, expensesAmmoAlt = 0, paymentsAlt = 0,
                    expensesNoTax = 0, expensesTax = 0, payments = 0;

			int logoWidth = 0, logoHeight = 0;
			// Columns 2 to 5 of the transaction table are 65 wide. The last column (alternative
			// currency) is 65 only when that currency is active and has zero width otherwise.
			int requestedDescLen = 65;
			int requestedExclLen = 65;
			int requestedInclLen = 65;
			int requestedTksLen = 65;
            int requestedAltTotLen = SdlCache.ActiveVenueAltCurrencyActivated ? 65 : 0;

            // The logo is loaded, scaled by getImageSize and saved as a BMP into the Temp folder.
            // It is later read back from that file by path.
            if (mActiveVenue.LogoImageID > 0 && Directory.Exists(SdlCache.GetReportPath() + "Temp"))
            {
                SdlImage mLogo = SdlDB.DBServer.LoadImage(mActiveVenue.LogoImageID);
                logoWidth = mLogo.Image.Width;
                logoHeight = mLogo.Image.Height;
                getImageSize(ref logoHeight, ref logoWidth);

                mLogo.Image.Save(SdlCache.GetReportPath() + "Temp\\Logo.bmp", ImageFormat.Bmp);
            }

            // With a logo and the custom header setting, the logo replaces the venue name and
            // contact block and the top rule. This branch depends on Logo.bmp having been written
            // above.
            if (mActiveVenue.LogoImageID > 0 && mActiveVenue.ShowCustomHeader)
            {
                //Move everything down according to height of logo -10 pixels to center it.
                mRow -= logoHeight - 10;

                mDoc.addImageReference(SdlCache.GetReportPath() + "Temp\\Logo.bmp", "ex");
                // The x value centres the logo between the left margin 30 and mMaxRight 570: a
                // logo 400 wide starts at ((570 - 400) + 30) / 2 = 100.
                mPage.addImage(mDoc.getImageReference("ex"), ((mMaxRight - logoWidth) + 30) / 2, mRow, logoHeight, logoWidth);                
            }
            else
            {
                // The venue address is flattened to one line, so "1 Street\r\nTown" becomes "1
                // Street, Town".
                address = mActiveVenue.AddressWorkAddress;
                address = address.Replace("\n", ", ").Trim();
                address = address.Replace("\r", "").Trim();

                addText(SdlCache.ActiveVenueName, 30, mFontBold, 14);

                nextRow();

                // Three columns: a 30-wide label, a 160-wide value, and a 350-wide centred column
                // that carries the address lines.
                mainTable = newTable();

                mainTable.tableHeader.addColumn(30, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(160, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(350, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);

                tableRow = mainTable.createRow();

                tableRow.rowHeight = 13;

                tableRow[0].addText("Reg :", mFontBold, 8);
                tableRow[1].addText(mActiveVenue.CompanyRegNumber, mFont, 8);
                tableRow[2].addText(address, mFont, 8);

                mainTable.addRow(tableRow);

                tableRow = mainTable.createRow();

                tableRow.rowHeight = 13;

                tableRow[0].addText(SdlCache.GetDefaultTaxName() + " :", mFontBold, 8);
                tableRow[1].addText(mActiveVenue.VATRegNo, mFont, 8);
                tableRow[2].addText(mActiveVenue.AddressWorkCity, mFont, 8);

                mainTable.addRow(tableRow);

                tableRow = mainTable.createRow();

                tableRow.rowHeight = 13;

                tableRow[0].addText("Tel :", mFontBold, 8);
                tableRow[1].addText(mActiveVenue.TelBusiness, mFont, 8);

                // Without a province, only the country name is shown.
                if (string.IsNullOrEmpty(mActiveVenue.AddressWorkProv))
                {
                    tableRow[2].addText(SdlCache.CountryGet(mActiveVenue.AddressWorkCntryID).Name, mFont, 8);
                }
                else
                {
                    tableRow[2].addText(mActiveVenue.AddressWorkProv + ", " +
                                             SdlCache.CountryGet(mActiveVenue.AddressWorkCntryID).Name, mFont, 8);
                }

                mainTable.addRow(tableRow);

                tableRow = mainTable.createRow();

                tableRow.rowHeight = 13;

                tableRow[0].addText("Fax :", mFontBold, 8);
                tableRow[1].addText(mActiveVenue.TelFax, mFont, 8);
                tableRow[2].addText(mActiveVenue.AddressWorkCode, mFont, 8);

                mainTable.addRow(tableRow);

                tableRow = mainTable.createRow();

                tableRow.rowHeight = 13;

                tableRow[0].addText("Email :", mFontBold, 8);
                tableRow[1].addText(mActiveVenue.EmailManager, mFont, 8, getPDFColor(Color.Blue));
                tableRow[2].addText(mActiveVenue.WebSite, mFont, 8, getPDFColor(Color.Blue));

                mainTable.addRow(tableRow);

                // addTable places the table at x 30 and leaves mRow below it, ready for the rule
                // drawn next.
                addTable(mainTable, 30);

                nextRow();

                //Top Line
                mPage.drawLine(30, mRow, mMaxRight, mRow);
            }

			//Document Name

            mainTable = newTable();

			// A single right-aligned column as wide as mBottomLine puts the title and reference
			// lines against the right margin.
			mainTable.tableHeader.addColumn(mBottomLine, predefinedAlignment.ALIGN_RIGHT, predefinedVerticalAlignment.VALIGN_TOP);

 			tableRow = mainTable.createRow();

			tableRow.rowHeight = 15;

			tableRow[0].addText(docName, mFontBold, 12);

			mainTable.addRow(tableRow);

			tableRow = mainTable.createRow();

			tableRow.rowHeight = 15;

            // The quote list gets no reference line, so the row created just above is simply not
            // added.
            if (mHTMLDocType == HTMLDocType.CASH || mHTMLDocType == HTMLDocType.TAXINVOICE)
            {
                tableRow[0].addText("Reference : Cash Sale", mFontBold, 8);
                mainTable.addRow(tableRow);
            }
			else if (mHTMLDocType != HTMLDocType.QUOTELIST)			
			{
                tableRow[0].addText("Reference No. " + mRes.ReservationID, mFontBold, 8);
                mainTable.addRow(tableRow);
			}

			// Only invoice types show the invoice number; the value is mInvoiceID even when it is
			// zero.
			if (mHTMLDocType == HTMLDocType.INVOICE || mHTMLDocType == HTMLDocType.TAXINVOICE)
			{
				tableRow = mainTable.createRow();

				tableRow.rowHeight = 15;
				
				tableRow[0].addText("Invoice No. " + mInvoiceID, mFontBold, 8);

				mainTable.addRow(tableRow);
			}

			addTable(mainTable, 30);


            if (mHTMLDocType == HTMLDocType.QUOTELIST)
            {
                addText("To whom it may concern", 30, mFont, 8);
                nextRow();
            }

			//Document Date
            if (mInvoiceID > 0)
            {
                // Fills an invoice object by ID through LoadInvoice1 and prints its issue date.
                // Without an invoice ID, today's date is printed in the same long format.
                SdhInvoice myInvoice = SdlDB.DBServer.LoadInvoice();

                SdlDB.DBServer.LoadInvoice1(ref myInvoice, mInvoiceID);

                addText(myInvoice.IssueDate.ToString("dddd dd MMMM yyyy"), 30, mFontBold, 8);
            }
            else
            {
                addText(DateTime.Now.ToString("dddd dd MMMM yyyy"), 30, mFontBold, 8);
            }

			//Guest Info
            if (mHTMLDocType != HTMLDocType.CASH && mHTMLDocType != HTMLDocType.TAXINVOICE)
			{
                // The guest block is only for document types that have a customer. The quote list
                // skips it and prints a blank row instead, but still gets the booking block below.
                if (mHTMLDocType != HTMLDocType.QUOTELIST)
                {
                    address = string.Empty;

                    // A missing contact or account is replaced by LoadContact(-1) or
                    // LoadAccount(-1), so the property reads below have objects to work on.
                    if (contact == null)
                    {
                        contact = SdlDB.DBServer.LoadContact(-1);
                    }

                    if (account == null)
                    {
                        account = SdlDB.DBServer.LoadAccount(-1);
                    }

                    // A contact without a saved ID borrows the cell, telephone, fax and email of
                    // the account, so those rows can still be filled.
                    if (contact.ContactID <= 0)
                    {
                        contact.TelNumberCell = account.cellNo;
                        contact.TelNumberWork = account.telNo;
                        contact.FaxNumberWork = account.faxNo;
                        contact.EmailAddress = account.emailAddress;
                    }

                    // The postal address, city, province, country and code all come from the
                    // account when it has an ID, and from the contact otherwise.
                    if (account.accountID > 0)
                    {
                        address = account.AddressPostalAddress;
                    }
                    else
                    {
                        address = contact.AddressPostalAddress;
                    }

                    address = address.Replace("\n", ", ").Trim();
                    address = address.Replace("\r", "").Trim();

                    nextRow();

                    mainTable = newTable();

                    // Four columns: an 80-wide label, a 270-wide name or address, then a 50-wide
                    // label and a 155-wide value for tax number, voucher and contact numbers.
                    mainTable.tableHeader.addColumn(80, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                    mainTable.tableHeader.addColumn(270, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                    mainTable.tableHeader.addColumn(50, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                    mainTable.tableHeader.addColumn(155, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);

                    tableRow = mainTable.createRow();
                    tableRow.rowHeight = 15;

                    tableRow[0].addText("Attention :", mFontBold, 8);

                    // "Attention" shows the contact's title, name and surname when either name
                    // part is set, and the account name otherwise.
                    if (!string.IsNullOrEmpty(contact.Firstname) || !string.IsNullOrEmpty(contact.Lastname))
                    {
                        tableRow[1].addText(SdlDB.DBServer.GetContactTitleNameSurname(contact.ContactID), mFont, 8);
                    }
                    else
                    {
                        tableRow[1].addText((string.IsNullOrEmpty(account.name) ? "" : account.name), mFont, 8);
                    }

                    // A tax number is shown only for taxed accounts with a registration number.
                    // Two specific venue IDs get the label "VAT No." and every other venue gets
                    // "Tax No.".
                    if (account.accountID > 0 && account.Taxed && !string.IsNullOrEmpty(account.VATRegNumber))
                    {
                        if (mActiveVenue.VenueID == 16795 || mActiveVenue.VenueID == 16796)
                        {
                            tableRow[2].addText("VAT No. :", mFontBold, 8);
                        }
                        else
                        {
                            tableRow[2].addText("Tax No. :", mFontBold, 8);
                        }
                        
                        tableRow[3].addText(account.VATRegNumber, mFont, 8);

                    }
                    mainTable.addRow(tableRow);

                    tableRow = mainTable.createRow();
                    tableRow.rowHeight = 15;

                    // The account name is placed on the second row only when the contact's name
                    // took the first row, so it never appears twice.
                    if (!string.IsNullOrEmpty(contact.Firstname) || !string.IsNullOrEmpty(contact.Lastname))
                    {
                        tableRow[1].addText((string.IsNullOrEmpty(account.name) ? "" : account.name), mFont, 8);
                    }

                    if (!string.IsNullOrEmpty(mRes.Voucher))
                    {
                        tableRow[2].addText("Voucher :", mFontBold, 8);
                        tableRow[3].addText(mRes.Voucher, mFont, 8);
                    }

                    mainTable.addRow(tableRow);

                    // Conference bookings show the group name. Account bookings that are not
                    // conferences show the reservation's own guest instead.
                    if (mRes.IsConference)
                    {
                        tableRow = mainTable.createRow();
                        tableRow.rowHeight = 15;

                        tableRow[0].addText("Conference for :", mFontBold, 8);
                        tableRow[1].addText(mRes.GroupName, mFont, 8);

                        mainTable.addRow(tableRow);
                    }
                    else if (account.accountID > 0)
                    {
                        tableRow = mainTable.createRow();
                        tableRow.rowHeight = 15;

                        tableRow[0].addText("Guest :", mFontBold, 8);

                        tableRow[1].addText(SdlDB.DBServer.GetContactTitleNameSurname(mRes.ContactID), mFont, 8);

                        mainTable.addRow(tableRow);
                    }

                    if (!string.IsNullOrEmpty(address))
                    {
                        tableRow = mainTable.createRow();

                        tableRow.rowHeight = 15;

                        tableRow[0].addText("Address :", mFontBold, 8);
                        tableRow[1].addText(address, mFont, 8);

                        mainTable.addRow(tableRow);
                    }

                    tableRow = mainTable.createRow();
                    tableRow.rowHeight = 15;


                    // The city row is filled only when an address was printed, and it comes from
                    // the same source as the address.
                    if (!string.IsNullOrEmpty(address))
                    {
                        if (account.accountID > 0)
                        {
                            tableRow[1].addText(account.AddressPostalCity, mFont, 8);
                        }
                        else
                        {
                            tableRow[1].addText(contact.AddressPostalCity, mFont, 8);
                        }
                    }

                    // Example: with rows Attention, account/voucher and Address already added, Tel
                    // goes into the Address row, the last one. If Tel is empty, mLastRowWithData
                    // becomes 2, and after the city row is added, Email is written two rows back,
                    // into the Address row, instead of the city row.
                    if (!string.IsNullOrEmpty(contact.TelNumberWork))
                    {
                        mainTable[mainTable.rowsCount - mLastRowWithData][2].addText("Tel :", mFontBold, 8);
                        mainTable[mainTable.rowsCount - mLastRowWithData][3].addText(contact.TelNumberWork, mFont, 8);
                    }
                    else
                    {
                        mLastRowWithData++;
                    }

                    mainTable.addRow(tableRow);

                    tableRow = mainTable.createRow();
                    tableRow.rowHeight = 15;


                    if (!string.IsNullOrEmpty(address))
                    {
                        if (account.accountID > 0)
                        {
                            if (string.IsNullOrEmpty(account.AddressPostalProv))
                            {
                                tableRow[1].addText(account.AddressPostalCntry, mFont, 8);
                            }
                            else
                            {
                                tableRow[1].addText(account.AddressPostalProv + ", " + account.AddressPostalCntry, mFont, 8);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(contact.AddressPostalProv))
                            {
                                tableRow[1].addText(contact.AddressPostalCntry, mFont, 8);
                            }
                            else
                            {
                                tableRow[1].addText(contact.AddressPostalProv + ", " + contact.AddressPostalCntry, mFont, 8);
                            }
                        }
                    }

                    // Same placement rule as Tel: with mLastRowWithData still 1 this lands on the
                    // city row just added, otherwise on an earlier row.
                    if (!string.IsNullOrEmpty(contact.EmailAddress))
                    {
                        mainTable[mainTable.rowsCount - mLastRowWithData][2].addText("Email :", mFontBold, 8);
                        mainTable[mainTable.rowsCount - mLastRowWithData][3].addText(contact.EmailAddress, mFont, 8, getPDFColor(Color.Blue));
                    }
                    else
                    {
                        mLastRowWithData++;
                    }

                    mainTable.addRow(tableRow);

                    tableRow = mainTable.createRow();
                    tableRow.rowHeight = 15;

                    if (!string.IsNullOrEmpty(address))
                    {
                        if (account.accountID > 0)
                        {
                            tableRow[1].addText(account.AddressPostalCode, mFont, 8);
                        }
                        else
                        {
                            tableRow[1].addText(contact.AddressPostalCode, mFont, 8);
                        }
                    }

                    // Fax follows the same offset rule against the country row just added.
                    if (!string.IsNullOrEmpty(contact.FaxNumberWork))
                    {
                        mainTable[mainTable.rowsCount - mLastRowWithData][2].addText("Fax :", mFontBold, 8);
                        mainTable[mainTable.rowsCount - mLastRowWithData][3].addText(contact.FaxNumberWork, mFont, 8);
                    }
                    else
                    {
                        mLastRowWithData++;
                    }

                    mainTable.addRow(tableRow);

                    // No row is added for Cell; it shares a row chosen by the current offset,
                    // which is the postal code row when no earlier field was empty.
                    if (!string.IsNullOrEmpty(contact.TelNumberCell))
                    {
                        mainTable[mainTable.rowsCount - mLastRowWithData][2].addText("Cell :", mFontBold, 8);
                        mainTable[mainTable.rowsCount - mLastRowWithData][3].addText(contact.TelNumberCell, mFont, 8);
                    }

                    addTable(mainTable, 30);

                }
                else
                {
                    // Quote lists keep one blank row where the guest block would be.
                    nextRow();
                }

				//Booking Info
                mainTable = newTable();

                // Six columns forming three label/value pairs: dates on the left, rooms and nights
                // in the middle, rate, adults and children on the right.
                mainTable.tableHeader.addColumn(80, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(140, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                
                mainTable.tableHeader.addColumn(80, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(50, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                
                mainTable.tableHeader.addColumn(80, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(110, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);

                // The group name row appears only for reservations linked to a group folio.
                if (mRes.GroupReservationFolio > 0)
                {
                    tableRow = mainTable.createRow();

                    tableRow.rowHeight = 15;

                    tableRow[0].addText("Group Name : ", mFontBold, 8);
                    tableRow[1].addText(mRes.GroupName, mFont, 8);

                    mainTable.addRow(tableRow);
                }

                // The rate name shows in the right-hand pair on its own row when the venue enables
                // it.
                if (mActiveVenue.ShowRatePDF)
                {
                    tableRow = mainTable.createRow();

                    tableRow.rowHeight = 15;

                    tableRow[4].addText("Rate : ", mFontBold, 8);
                    tableRow[5].addText(SdlCache.GetRateName(mRes.RateNameID), mFont, 8);

                    mainTable.addRow(tableRow);
                }

				// Only deposit documents print the reservation status.
				if (mHTMLDocType == HTMLDocType.DEPOSIT)
				{
					tableRow = mainTable.createRow();

					tableRow.rowHeight = 15;

					tableRow[0].addText("Status : ", mFontBold, 8);
					tableRow[1].addText(SdlCache.GetReservationStatus(mRes.ReservationStatusID).Description, mFont, 8);

					mainTable.addRow(tableRow);
				}

				tableRow = mainTable.createRow();

				tableRow.rowHeight = 15;

				// Conference bookings print start and end dates only, without room, night or guest
				// counts.
				if (mRes.IsConference)
				{
					tableRow[0].addText("Start Date :", mFontBold, 8);
					tableRow[1].addText(mRes.DateArrival.ToString("dddd dd MMMM yyyy"), mFont, 8);

					mainTable.addRow(tableRow);

					tableRow = mainTable.createRow();

					tableRow.rowHeight = 15;

					tableRow[0].addText("End Date :", mFontBold, 8);
					tableRow[1].addText(mRes.DateDeparture.ToString("dddd dd MMMM yyyy"), mFont, 8);

					mainTable.addRow(tableRow);
				}
				else
				{
                    // Local copies, because the group loops below may widen the range to the
                    // earliest arrival and latest departure.
                    DateTime mDateArrival = mRes.DateArrival;
                    DateTime mDateDepart = mRes.DateDeparture;

                    tableRow[2].addText("No of Rooms :", mFontBold, 8);

                    // For deposit, pro forma and invoice, all rooms are counted only when this
                    // reservation is the charge master and is itself the group folio; otherwise
                    // "1". Quotations and quote lists count every reservation, and other types
                    // with group data leave the count blank.
                    if (mReses != null)
                    {
                        if (mHTMLDocType == HTMLDocType.DEPOSIT
                            || mHTMLDocType == HTMLDocType.PROFORMA
                            || mHTMLDocType == HTMLDocType.INVOICE)
                        {
                            if (mRes.ChargeMaster && mRes.ReservationID == mRes.GroupReservationFolio)
                            {
                                tableRow[3].addText(mReses.Count.ToString(), mFont, 8);
                            }
                            else
                            {
                                tableRow[3].addText("1", mFont, 8);
                            }
                        }
                        else if (mHTMLDocType == HTMLDocType.QUOTELIST || mHTMLDocType == HTMLDocType.QUOTATION)
                        {
                            tableRow[3].addText(mReses.Count.ToString(), mFont, 8);
                        }
                    }
                    else
                    {
                        tableRow[3].addText("1", mFont, 8);
                    }

                    tableRow[4].addText("No of Adults :", mFontBold, 8);

                    int intAdults = 0;

                    if (mReses != null)
                    {
                        if (mHTMLDocType == HTMLDocType.DEPOSIT
                            || mHTMLDocType == HTMLDocType.PROFORMA
                            || mHTMLDocType == HTMLDocType.INVOICE)
                        {
                            // Group totals apply to the folio of a charge-master group when group
                            // pax is in use, and this loop widens the dates over every
                            // reservation. Non-split reservations add their adults. A split
                            // reservation counts only when it is the folio itself, and then it
                            // replaces the running total: 2 and 3 from non-split rooms give 5, and
                            // a folio with 4 then sets 4.
                            if (mRes.ChargeMaster && mRes.ReservationID == mRes.GroupReservationFolio && mUseGroupPax)
                            {
                                foreach (SdhReservation Res in mReses)
                                {
                                    if (Res.DateArrival < mDateArrival)
                                    {
                                        mDateArrival = Res.DateArrival;
                                    }

                                    if (Res.DateDeparture > mDateDepart)
                                    {
                                        mDateDepart = Res.DateDeparture;
                                    }

                                    if (Res.Split_ReservationID > 0)
                                    {
                                        if (Res.ReservationID == mRes.GroupReservationFolio)
                                        {
                                            intAdults = Res.Adults;

                                        }
                                    }
                                    else
                                    {
                                        intAdults += Res.Adults;
                                    }
                                }

                                tableRow[5].addText(intAdults.ToString(), mFont, 8);
                            }
                            else
                            {
                                tableRow[5].addText(mRes.Adults.ToString(), mFont, 8);
                            }
                        }
                        else
                        {
                            // Other document types with group data always use group totals, but
                            // here only split reservations widen the dates. The adults follow the
                            // same add-or-replace rule as above.
                            foreach (SdhReservation Res in mReses)
                            {
                                if (Res.Split_ReservationID > 0)
                                {
                                    if (Res.DateArrival < mDateArrival)
                                    {
                                        mDateArrival = Res.DateArrival;
                                    }

                                    if (Res.DateDeparture > mDateDepart)
                                    {
                                        mDateDepart = Res.DateDeparture;
                                    }


                                    if (Res.ReservationID == mRes.GroupReservationFolio)
                                    {
                                        intAdults = Res.Adults;

                                    }
                                }
                                else
                                {
                                    intAdults += Res.Adults;
                                }

                            }

                            tableRow[5].addText(intAdults.ToString(), mFont, 8);
                        }
                    }
                    else
                    {
                        tableRow[5].addText(mRes.Adults.ToString(), mFont, 8);
                    }

                    tableRow[0].addText("Arrival Date :", mFontBold, 8);
                    tableRow[1].addText(mDateArrival.ToString("dddd dd MMMM yyyy"), mFont, 8);

                    mainTable.addRow(tableRow);

                    tableRow = mainTable.createRow();

                    tableRow.rowHeight = 15;

                    tableRow[0].addText("Departure Date :", mFontBold, 8);
                    tableRow[1].addText(mDateDepart.ToString("dddd dd MMMM yyyy"), mFont, 8);

                    tableRow[2].addText("Nights :", mFontBold, 8);
					// Nights are the whole days between the possibly widened dates; arrival on the
					// 1st and departure on the 4th gives 3.
					tableRow[3].addText((mDateDepart - mDateArrival).Days.ToString(), mFont, 8);

                    tableRow[4].addText("No of Children :", mFontBold, 8);

                    if (mReses != null)
                    {
                        int mChildren = 0;

                        // Children follow the same rule as adults, summing Child1 to Child3,
                        // except that the loop stops as soon as it reaches a split folio
                        // reservation.
                        if (mHTMLDocType == HTMLDocType.DEPOSIT 
                            || mHTMLDocType == HTMLDocType.PROFORMA 
                            || mHTMLDocType == HTMLDocType.INVOICE)
                        {
                            if (mRes.ChargeMaster && mRes.ReservationID == mRes.GroupReservationFolio && mUseGroupPax)
                            {
                                foreach (SdhReservation Res in mReses)
                                {
                                    if (Res.Split_ReservationID > 0)
                                    {
                                        if (Res.ReservationID == mRes.GroupReservationFolio)
                                        {
                                            mChildren = Res.Child1 + Res.Child2 + Res.Child3;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        mChildren += Res.Child1 + Res.Child2 + Res.Child3;
                                    }
                                }

                                tableRow[5].addText(mChildren.ToString(), mFont, 8);
                            }
                            else
                            {
                                tableRow[5].addText((mRes.Child1 + mRes.Child2 + mRes.Child3).ToString(), mFont, 8);
                            }
                        }
                        else
                        {
                            foreach (SdhReservation Res in mReses)
                            {
                                if (Res.Split_ReservationID > 0)
                                {
                                    if (Res.ReservationID == mRes.GroupReservationFolio)
                                    {
                                        mChildren = Res.Child1 + Res.Child2 + Res.Child3;
                                        break;
                                    }
                                }
                                else
                                {
                                    mChildren += Res.Child1 + Res.Child2 + Res.Child3;
                                }
                            }

                            tableRow[5].addText(mChildren.ToString(), mFont, 8);
                        }
                    }
                    else
                    {
                        tableRow[5].addText((mRes.Child1 + mRes.Child2 + mRes.Child3).ToString(), mFont, 8);
                    }

                    mainTable.addRow(tableRow);
                }

				addTable(mainTable, 30);
			}

            // The transaction table: date, description, five amount columns and the alternative
            // currency column, followed by the totals rows.
            mainTable = newTable();

            // mLayout1 must be set before getTranHeader and the line rows read it.
            mLayout1 = !isLayout2(); //Easier to work with if it's inverted

            // Without transaction lines, the table gets columns and a header only; the totals rows
            // below still print zero sums.
            if (mTrans == null)
            {
                int resColWidth = mBottomLine - (50 + requestedDescLen + requestedExclLen + requestedInclLen + requestedTksLen + requestedAltTotLen);

                mainTable.tableHeader.addColumn(50, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(resColWidth, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedDescLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedExclLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedInclLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedTksLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedAltTotLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                
                mainTable.addRow(getTranHeader(mainTable));
            }
            else
            {

                subTotalLevies = 0;
                subTotalAmmo = 0;
                subTotalTax = 0;
                subTotalAmmoAlt = 0;
                subTotalLevyAlt = 0;
                subTotalTaxAlt = 0;
                mLevyMoreThanZero = false;

                // Stops at the first line with non-zero levies, so the flag ends true if any line
                // has levies, and false for an empty list.
                foreach (SdhTransaction.sTransDispInfo T in mTrans)
			    {
                    mLevyMoreThanZero = (T.mLevies != 0);

                    if (mLevyMoreThanZero)
                    {
                        break;
                    }
			    }
                
                // With no levies anywhere, column 3 gets zero width and its space goes to the
                // description.
                requestedExclLen = mLevyMoreThanZero ? requestedExclLen : 0;

                // The description column takes what is left of mBottomLine. Example: with a bottom
                // line of 540, levies and the alternative currency, it is 540 - (50 + 65 × 5) =
                // 165; with neither, it is 540 - (50 + 65 + 65 + 65) = 295.
                int resColWidth = mBottomLine - (50 + requestedDescLen + requestedExclLen + requestedInclLen + requestedTksLen +requestedAltTotLen);

                mainTable.tableHeader.addColumn(50, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(resColWidth, predefinedAlignment.ALIGN_LEFT, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedDescLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedExclLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedInclLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedTksLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                mainTable.tableHeader.addColumn(requestedAltTotLen, predefinedAlignment.ALIGN_CENTER, predefinedVerticalAlignment.VALIGN_TOP);
                
                mainTable.addRow(getTranHeader(mainTable));
                   
                //Accommodation
                foreach (SdhTransaction.sTransDispInfo T in mTrans)
                {
                    // First pass: product (accommodation) lines.
                    if (T.mProductID > 0)
                    {
                        tableRow = mainTable.createRow();
                        tableRow.rowHeight = 15;

                        tableRow[0].addText(T.mDateEffectiveShort, mFont, 8);

                        // Line breaks are removed so the description stays on a single table row.
                        string descTxt = T.mDescription.Replace("\n", "").Replace("\r", "");

                        // When local rates are hidden, the description is cut at " @ " plus the
                        // venue currency symbol, so a local unit price embedded in the text is not
                        // shown. With symbol "$", "Room @ $100" becomes "Room".
                        if (!mShowLocalRates && T.mDescription.Contains(" @ "+ SdlCache.ActiveVenueCurrencySymbol))
                        {
                            descTxt = T.mDescription.Substring(0, T.mDescription.IndexOf(" @ " + SdlCache.ActiveVenueCurrencySymbol));
                        }

                        tableRow[1].addText(descTxt, mFont, 8);

                        // mAmount includes tax. Example: amount 115, tax 15, levies 11.5, levy tax
                        // 1.5 gives Excl 100, Levy 10, Tax 16.5 and Total 126.5. Layout 2 shows
                        // only the excluding price in column 4 and the total in column 5.
                        if (mShowLocalRates)
                        {
                            if (mLayout1)
                            {
                                tableRow[2].addText(getAmountString(T.mAmount - T.mTax), mFont, 8);
                                tableRow[3].addText(getAmountString(T.mLevies - T.mLevyTaxes), mFont, 8);
                                tableRow[4].addText(getAmountString(T.mTax + T.mLevyTaxes), mFont, 8);
                            }
                            else
                            {
                                tableRow[4].addText(getAmountString(T.mAmount - T.mTax), mFont, 8);
                            }

                            tableRow[5].addText(getAmountString(T.mAmount + T.mLevies), mFont, 8);
                        }

                        if (SdlCache.ActiveVenueAltCurrencyActivated)
                        {
                            tableRow[6].addText(getAltCurr(T.mAmount + T.mLevies), mFont, 8);
                        }

                        mainTable.addRow(tableRow);

                        // levysStartRow records the row count after this row and levyRowsCount
                        // counts accommodation rows.
                        levysStartRow = mainTable.rowsCount;
                        // The same line amounts feed three totals at once: the section subtotal,
                        // the document sum for Balance, and the sales-only summary.
                        subTotalAmmo += T.mAmount - T.mTax;
                        subTotalLevies += T.mLevies - T.mLevyTaxes;
                        subTotalTax += T.mTax + T.mLevyTaxes;

                        sumAmmo += T.mAmount - T.mTax;
                        sumLevy += T.mLevies - T.mLevyTaxes;
                        sumTax += T.mTax + T.mLevyTaxes;

                        summaryNoTax += T.mAmount - T.mTax;
                        summaryTax += T.mTax + T.mLevyTaxes;

                        if (SdlCache.ActiveVenueAltCurrencyActivated)
                        {
                            // getAltCurr with formatted false returns a plain current-culture
                            // number string, which Convert.ToDecimal parses back under the same
                            // culture, so each line is converted before it is summed.
                            subTotalAmmoAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                            subTotalLevyAlt += System.Convert.ToDecimal(getAltCurr(T.mLevies - T.mLevyTaxes, false));
                            subTotalTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                            sumAmmoAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                            sumLevyAlt += System.Convert.ToDecimal(getAltCurr(T.mLevies - T.mLevyTaxes, false));
                            sumTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                            summaryNoTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                            summaryTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                        }

                        levyRowsCount++;
                        hasTranLines = true;
                    }
                }


                //Levies not linked to accommodation...
                foreach (SdhTransaction.sTransDispInfo T in mTrans)
                {
                    // Second pass: levy lines printed as their own rows.
                    if (T.mLevyID > 0)
                    {
                        bool isAccountLevy = false;

                        // A levy is skipped when any of its transactions names, as
                        // LevySource_TransactionID, a transaction found anywhere in the display
                        // lines. Each loop level breaks as soon as a match is found.
                        foreach (SdhTransaction Tran in T.mTransacts)
                        {
                            foreach (SdhTransaction.sTransDispInfo T2 in mTrans)
                            {
                                foreach (SdhTransaction Tran2 in T2.mTransacts)
                                {
                                    if (Tran2.TransactionID == Tran.LevySource_TransactionID)
                                    {
                                        isAccountLevy = true;
                                        break;
                                    }
                                }

                                if (isAccountLevy)
                                {
                                    break;
                                }
                            }

                            if (isAccountLevy)
                            {
                                break;
                            }
                        }

                        // Unlinked levies are printed and summed exactly like accommodation rows,
                        // but they do not set hasTranLines.
                        if (!isAccountLevy)
                        {
                            tableRow = mainTable.createRow();
                            tableRow.rowHeight = 15;

                            tableRow[0].addText(T.mDateEffectiveShort, mFont, 8);

                            string descTxt = T.mDescription.Replace("\n", "").Replace("\r", "");

                            if (!mShowLocalRates && T.mDescription.Contains(" @ " + SdlCache.ActiveVenueCurrencySymbol))
                            {
                                descTxt = T.mDescription.Substring(0, T.mDescription.IndexOf(" @ " + SdlCache.ActiveVenueCurrencySymbol));
                            }

                            tableRow[1].addText(descTxt, mFont, 8);

                            if (mShowLocalRates)
                            {
                                if (mLayout1)
                                {
                                    tableRow[2].addText(getAmountString(T.mAmount - T.mTax), mFont, 8);
                                    tableRow[3].addText(getAmountString(T.mLevies - T.mLevyTaxes), mFont, 8);
                                    tableRow[4].addText(getAmountString(T.mTax + T.mLevyTaxes), mFont, 8);
                                }
                                else
                                {
                                    tableRow[4].addText(getAmountString(T.mAmount - T.mTax), mFont, 8);
                                }

                                tableRow[5].addText(getAmountString(T.mAmount + T.mLevies), mFont, 8);
                            }

                            if (SdlCache.ActiveVenueAltCurrencyActivated)
                            {
                                tableRow[6].addText(getAltCurr(T.mAmount + T.mLevies), mFont, 8);
                            }

                            mainTable.addRow(tableRow);


                            subTotalAmmo += T.mAmount - T.mTax;
                            subTotalLevies += T.mLevies - T.mLevyTaxes;
                            subTotalTax += T.mTax + T.mLevyTaxes;

                            sumAmmo += T.mAmount - T.mTax;
                            sumLevy += T.mLevies - T.mLevyTaxes;
                            sumTax += T.mTax + T.mLevyTaxes;

                            summaryNoTax += T.mAmount - T.mTax;
                            summaryTax += T.mTax + T.mLevyTaxes;

                            if (SdlCache.ActiveVenueAltCurrencyActivated)
                            {
                                subTotalAmmoAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                                subTotalLevyAlt += System.Convert.ToDecimal(getAltCurr(T.mLevies - T.mLevyTaxes, false));
                                subTotalTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                                sumAmmoAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                                sumLevyAlt += System.Convert.ToDecimal(getAltCurr(T.mLevies - T.mLevyTaxes, false));
                                sumTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                                summaryNoTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                                summaryTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                            }
                        }
                    }
                }


                // The sales subtotal is printed only after at least one accommodation row and when
                // the venue shows subtotals. Levy-only documents get none.
                if (hasTranLines && mActiveVenue.ShowSubTotals)
                {
                    tableRow = mainTable.createRow();

                    tableRow.rowHeight = 15;

                    // With local rates hidden, only the label is printed, moved to column 5, and
                    // the alternative total still fills column 6.
                    if (mShowLocalRates)
                    {
                        tableRow[1].columnAlign = predefinedAlignment.ALIGN_CENTER;
                        tableRow[1].addText("Sub-Total", mFontBold, 8);


                        if (mLayout1)
                        {
                            tableRow[2].addText(getAmountString(subTotalAmmo), mFontBold, 8);
                            tableRow[3].addText(getAmountString(subTotalLevies), mFontBold, 8);
                            tableRow[4].addText(getAmountString(subTotalTax), mFontBold, 8);
                        }
                        else
                        {
                            tableRow[4].addText(getAmountString(subTotalAmmo), mFontBold, 8);
                        }

                        tableRow[5].addText(getAmountString(subTotalAmmo + subTotalLevies + subTotalTax), mFontBold, 8);
                    }
                    else
                    {
                        tableRow[5].columnAlign = predefinedAlignment.ALIGN_CENTER;
                        tableRow[5].addText("Sub-Total", mFontBold, 8);
                    }

                    if (SdlCache.ActiveVenueAltCurrencyActivated)
                    {
                        tableRow[6].addText(getAmountString(subTotalAmmoAlt + subTotalLevyAlt + subTotalTaxAlt, true), mFontBold, 8);
                    }

                    mainTable.addRow(tableRow);
                }

                // Subtotals are cleared so the expenses and payments section starts its own
                // Sub-Total from zero.
                subTotalLevies = 0;
                subTotalAmmo = 0;
                subTotalTax = 0;
                subTotalAmmoAlt = 0;
                subTotalLevyAlt = 0;
                subTotalTaxAlt = 0;
                //Expenses / Payments
                foreach (SdhTransaction.sTransDispInfo T in mTrans)
                {
                    // Third pass: payment and expense lines, in their stored order.
                    if (T.mPaymentTypeID > 0 || T.mExpenseTypeID > 0)
                    {
                        // A single blank spacer row separates this section from the accommodation
                        // rows, and only when such rows exist.
                        if (hasTranLines && first)
                        {
                            first = false;
                            tableRow = mainTable.createRow();
                            tableRow.rowHeight = 15;

                            mainTable.addRow(tableRow);
                        }

                        tableRow = mainTable.createRow();
                        tableRow.rowHeight = 15;


                        // Payments add their full amount to the payments total and show the bank
                        // date. Expenses split into excluding and tax totals and show the
                        // effective date.
                        if (T.mPaymentTypeID > 0)
                        {
                            payments += T.mAmount;

                            if (SdlCache.ActiveVenueAltCurrencyActivated)
                            {
                                paymentsAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount, false));
                            }
                            
                            tableRow[0].addText(T.mBankDateShort, mFont, 8);
                        }
                        else
                        {
                            expensesNoTax += T.mAmount - T.mTax;
                            expensesTax += T.mTax;

                            if (SdlCache.ActiveVenueAltCurrencyActivated)
                            {
                                expensesAmmoAlt += System.Convert.ToDecimal(getAltCurr((T.mAmount - T.mTax), false));
                                expensesTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax, false));
                            }

                            tableRow[0].addText(T.mDateEffectiveShort, mFont, 8);
                        }


                        tableRow[1].addText(T.mDescription, mFont, 8);

                        if (mShowLocalRates)
                        {
                            // Expense and payment rows leave the levy column empty in layout 1.
                            if (mLayout1)
                            {
                                tableRow[2].addText(getAmountString(T.mAmount - T.mTax), mFont, 8);
                                tableRow[4].addText(getAmountString(T.mTax), mFont, 8);
                            }
                            else
                            {
                                tableRow[4].addText(getAmountString(T.mAmount - T.mTax), mFont, 8);
                            }

                            tableRow[5].addText(getAmountString(T.mAmount), mFont, 8);
                        }

                        if (SdlCache.ActiveVenueAltCurrencyActivated)
                        {
                            tableRow[6].addText(getAltCurr(T.mAmount), mFont, 8);
                        }

                        mainTable.addRow(tableRow);

                        // Every payment and expense also enters the document sums used by Balance,
                        // with the sign its amount carries.
                        sumAmmo += T.mAmount - T.mTax;
                        sumTax += T.mTax + T.mLevyTaxes;

                        subTotalAmmo += T.mAmount - T.mTax;
                        subTotalTax += T.mTax + T.mLevyTaxes;

                        if (SdlCache.ActiveVenueAltCurrencyActivated)
                        {
                            sumAmmoAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                            sumTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                            subTotalAmmoAlt += System.Convert.ToDecimal(getAltCurr(T.mAmount - T.mTax, false));
                            subTotalTaxAlt += System.Convert.ToDecimal(getAltCurr(T.mTax + T.mLevyTaxes, false));
                        }

                        hasExpLines = true;
                    }
                }

                // The expenses subtotal excludes levies, so its total is the amount plus tax only.
                if (hasExpLines && mActiveVenue.ShowSubTotals)
                {
                    tableRow = mainTable.createRow();

                    tableRow.rowHeight = 15;

                    if (mShowLocalRates)
                    {
                        tableRow[1].columnAlign = predefinedAlignment.ALIGN_CENTER;
                        tableRow[1].addText("Sub-Total", mFontBold, 8);
                        if (mLayout1)
                        {
                            tableRow[2].addText(getAmountString(subTotalAmmo), mFontBold, 8);
                            tableRow[4].addText(getAmountString(subTotalTax), mFontBold, 8);
                        }
                        else
                        {
                            tableRow[4].addText(getAmountString(subTotalAmmo), mFontBold, 8);
                        }

                        tableRow[5].addText(getAmountString(subTotalAmmo + subTotalTax), mFontBold, 8);
                    }
                    else
                    {
                        tableRow[5].columnAlign = predefinedAlignment.ALIGN_CENTER;
                        tableRow[5].addText("Sub-Total", mFontBold, 8);
                    }

                    if (SdlCache.ActiveVenueAltCurrencyActivated)
                    {
                        tableRow[6].addText(getAmountString(subTotalAmmoAlt + subTotalTaxAlt, true), mFontBold, 8);
                    }

                    mainTable.addRow(tableRow);
                }
			}
   
			System.Collections.Generic.List<DrawLine> tempList;

            DrawLine Line;
			 
            // The first pending rule sits under the last line row (Row equals the rows so far) and
            // runs the full width from x 30.
            Line.Row = mainTable.rowsCount;
            Line .Start = 30;

            tempList = drawLines;
            tempList.Add(Line);

            // Row index of the first Balance row. addTable receives it as pStartTotals so the
            // column header is not repeated on pages that start within the totals.
            int levyStartRow = mainTable.rowsCount;
			//Balance
			tableRow = mainTable.createRow();

			tableRow.rowHeight = 15;

            // The Balance label sits in column 4 with the local amount in column 5. Without local
            // rates, the label moves to column 5.
            tableRow[4].columnAlign = predefinedAlignment.ALIGN_CENTER;

            if (mShowLocalRates)
            {
                tableRow[4].addText("Balance", mFontBold, 8);
                tableRow[5].addText(getAmountString(sumAmmo + sumLevy + sumTax), mFontBold, 8);
            }
            else
            {
                tableRow[5].addText("Balance", mFontBold, 8);
            }

            if (SdlCache.ActiveVenueAltCurrencyActivated)
            {
                tableRow[6].addText(getAmountString(sumAmmoAlt + sumLevyAlt + sumTaxAlt, true), mFontBold, 8);
            }

			mainTable.addRow(tableRow);

            tempList = drawLines;

            // Rule under the first Balance row, starting at max so it spans only the totals
            // columns.
            Line.Row = mainTable.rowsCount;
			Line.Start = max;

			tempList.Add(Line);

			int addLevyRows = 0;
            // The summary block repeats the totals split into sales, expenses, each levy, tax,
            // sub-total, payments and balance, between pending rules.
            if (mActiveVenue.ShowSummary)
            {
                tableRow = mainTable.createRow();

                tableRow.rowHeight = 15;

                if (mShowLocalRates)
                {
                    tableRow[4].addText("Sales Excl", mFontBold, 8);
                    tableRow[5].addText(getAmountString(summaryNoTax), mFontBold, 8);
                }
                else
                {
                    tableRow[5].addText("Sales Excl", mFontBold, 8);
                }

                if (SdlCache.ActiveVenueAltCurrencyActivated)
                {
                    tableRow[6].addText(getAmountString(summaryNoTaxAlt, true), mFontBold, 8);
                }
                

                mainTable.addRow(tableRow);

                tableRow = mainTable.createRow();

                tableRow.rowHeight = 15;

                if (mShowLocalRates)
                {
                    if (mLayout1)
                    {
                        tableRow[4].addText("Expenses Excl", mFontBold, 8);
                    }
                    else
                    {
                        tableRow[4].addText("Expenses", mFontBold, 8);
                    }

                    tableRow[5].addText(getAmountString(expensesNoTax), mFontBold, 8);
                }
                else if (mLayout1)
                {
                    tableRow[5].addText("Expenses Excl", mFontBold, 8);
                }
                else
                {
                    tableRow[5].addText("Expenses", mFontBold, 8);
                }

                if (SdlCache.ActiveVenueAltCurrencyActivated)
                {
                    tableRow[6].addText(getAmountString(expensesAmmoAlt, true), mFontBold, 8);
                }

                mainTable.addRow(tableRow);

                //Levies
                FennolioPDFApplication.Levy tempLevy;
                // Levies are totalled by ID over every transaction inside every display line,
                // using Amount minus Tax1. Each ID is totalled once, and only positive totals are
                // kept.
                System.Collections.Generic.List<FennolioPDFApplication.Levy> levys = new System.Collections.Generic.List<FennolioPDFApplication.Levy>();
                System.Collections.Generic.List<int> levyIDs = new System.Collections.Generic.List<int>();

                if (mTrans != null)
                {
                    foreach (SdhTransaction.sTransDispInfo T in mTrans)
                    {
                        foreach (SdhTransaction Tran in T.mTransacts)
                        {
                            // levyIDs guards against totalling the same levy again when it appears
                            // in later transactions.
                            if (Tran.LevyID > 0 && !levyIDs.Contains(Tran.LevyID))
                            {
                                tempLevy = new Levy();
                                tempLevy.LevyID = Tran.LevyID;
                                levyIDs.Add(Tran.LevyID);
                                foreach (SdhTransaction.sTransDispInfo T2 in mTrans)
                                {
                                    foreach (SdhTransaction Tran2 in T2.mTransacts)
                                    {
                                        if (Tran2.LevyID == Tran.LevyID)
                                        {
                                            tempLevy.Amount += Tran2.Amount;
                                            tempLevy.Amount -= Tran2.Tax1;
                                        }
                                    }
                                }

                                if (tempLevy.Amount > 0)
                                {
                                    levys.Add(tempLevy);
                                }
                            }
                        }
                    }
                }

                // One summary row per kept levy, named from the cache by its ID.
                foreach (FennolioPDFApplication.Levy myLevy in levys)
                {
                    if (myLevy.Amount > 0)
                    {
                        addLevyRows++;
                        tableRow = mainTable.createRow();
                        tableRow.rowHeight = 15;


                        if (mShowLocalRates)
                        {
                            tableRow[4].addText(SdlCache.GetLevyName(myLevy.LevyID), mFontBold, 8);
                            tableRow[5].addText(getAmountString(myLevy.Amount), mFontBold, 8);
                        }
                        else
                        {
                            tableRow[5].addText(SdlCache.GetLevyName(myLevy.LevyID), mFontBold, 8);
                        }

                        if (SdlCache.ActiveVenueAltCurrencyActivated)
                        {
                            tableRow[6].addText(getAltCurr(myLevy.Amount), mFontBold, 8);
                        }

                        mainTable.addRow(tableRow);
                    }
                }

   
                // The tax row is left out when the document tax sum is exactly zero.
                if (sumTax != 0)
                {
                    tableRow = mainTable.createRow();
                    tableRow.rowHeight = 15;


                    if (mShowLocalRates)
                    {
                        tableRow[4].addText(SdlCache.GetDefaultTaxName(), mFontBold, 8);
                        tableRow[5].addText(getAmountString(sumTax), mFontBold, 8);
                    }
                    else
                    {
                        tableRow[5].addText(SdlCache.GetDefaultTaxName(), mFontBold, 8);
                    }
                    if (SdlCache.ActiveVenueAltCurrencyActivated)
                    {
                        tableRow[6].addText(getAmountString(sumTaxAlt, true), mFontBold, 8);
                    }
                    
                    mainTable.addRow(tableRow);
                }
               

                // Rule above the summary Sub-Total.
                tempList = drawLines;

                Line.Row = mainTable.rowsCount;
                Line.Start = max;

                tempList.Add(Line);
                //Sub Total
                tableRow = mainTable.createRow();

                tableRow.rowHeight = 15;

                if (mShowLocalRates)
                {
                    tableRow[4].addText("Sub - Total", mFontBold, 8);
                    // Sales excluding tax + expenses excluding tax + sales tax (with levy tax) +
                    // expense tax + levies excluding tax. Payments are not included here.
                    tableRow[5].addText(getAmountString(summaryNoTax + expensesNoTax + summaryTax + expensesTax + sumLevy), mFontBold, 8);
                }
                else
                {
                    tableRow[5].addText("Sub - Total", mFontBold, 8);
                }

                if (SdlCache.ActiveVenueAltCurrencyActivated)
                {
                    tableRow[6].addText(getAmountString(summaryNoTaxAlt + expensesAmmoAlt + summaryTaxAlt + expensesTaxAlt + sumLevyAlt, true), mFontBold, 8);
                }

                mainTable.addRow(tableRow);

                //Payments
                tableRow = mainTable.createRow();

                tableRow.rowHeight = 15;
                               
                if (mShowLocalRates)
                {
                    tableRow[4].addText("Payments", mFontBold, 8);
                    tableRow[5].addText(getAmountString(payments), mFontBold, 8);
                }
                else
                {
                    tableRow[5].addText("Payments", mFontBold, 8);
                }

                if (SdlCache.ActiveVenueAltCurrencyActivated)
                {
                    tableRow[6].addText(getAmountString(paymentsAlt, true), mFontBold, 8);
                }

                mainTable.addRow(tableRow);
                tempList = drawLines;

                // Rule above the final Balance row.
                Line.Row = mainTable.rowsCount;
                Line.Start = max;

                tempList.Add(Line);

                //Balance
                tableRow = mainTable.createRow();

                tableRow.rowHeight = 15;

                if (mShowLocalRates)
                {
                    tableRow[4].addText("Balance", mFontBold, 8);
                    // Same value as the first Balance row, since both use the document sums.
                    tableRow[5].addText(getAmountString(sumAmmo + sumLevy + sumTax), mFontBold, 8);
                }
                else
                {
                    tableRow[5].addText("Balance", mFontBold, 8);
                }

                if (SdlCache.ActiveVenueAltCurrencyActivated)
                {
                    tableRow[6].addText(getAmountString(sumAmmoAlt + sumLevyAlt + sumTaxAlt, true), mFontBold, 8);
                }

                mainTable.addRow(tableRow);
            }

            // The rules in drawLines are drawn as the table is placed, and the header row repeats
            // on each new page until the totals begin.
            addTable(mainTable, 30, true, true, drawLines, levyStartRow);

            // Without the summary block, one closing rule is drawn 28 units above the position
            // where addTable left the cursor.
            if (!mActiveVenue.ShowSummary)
            {
                mPage.drawLine(30, mRow + 28, mMaxRight, mRow + 28);
            }

            #region Messages

            // Each message is drawn in size 7 after a 7-unit gap, and only for its document type.
            // Cash sales share the pro forma message, and tax invoices share the invoice message.
            if (mHTMLDocType == HTMLDocType.QUOTELIST)
            {
                nextRow(7);
                addText("This is a quote only. Please contact us if you wish to make a booking.", 30, mFont, 7);
            }

            if (mHTMLDocType == HTMLDocType.INVOICE || mHTMLDocType == HTMLDocType.TAXINVOICE)
            {
                if (!string.IsNullOrEmpty(mActiveVenue.InvoiceMessage))
                {
                    nextRow(7);
                    addText(mActiveVenue.InvoiceMessage, 30, mFont, 7);
                }
            }

            if (mHTMLDocType == HTMLDocType.PROFORMA || mHTMLDocType == HTMLDocType.CASH)
            {
                if (!string.IsNullOrEmpty(mActiveVenue.ProFormaMessage))
                {
                    nextRow(7);
                    addText(mActiveVenue.ProFormaMessage, 30, mFont, 7);
                }
            }

            if (mHTMLDocType != HTMLDocType.CASH && mHTMLDocType != HTMLDocType.TAXINVOICE) 
			{
                if (mHTMLDocType == HTMLDocType.DEPOSIT)
                {
                    if (!string.IsNullOrEmpty(mActiveVenue.DepositMessage))
                    {
                        decimal mAmount = mRes.DepositAmount;
                        DateTime mDate = mRes.DepositDate;

                        string bodyMess = mActiveVenue.DepositMessage;

                        // Placeholders are replaced before drawing. #amount# becomes the deposit
                        // amount with the venue symbol and two decimals, and #date# becomes the
                        // deposit date in the long date format.
                        bodyMess = bodyMess.Replace("#amount#", mAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + " 0.00"));
                        bodyMess = bodyMess.Replace("#date#", mDate.ToString("dddd dd MMMM yyyy"));

                        nextRow(7);
                        addText(bodyMess, 30, mFont, 7);
                    }
                }
            }

            if (mHTMLDocType == HTMLDocType.WAITLIST)
            {
                if (!string.IsNullOrEmpty(mActiveVenue.WaitlistMessage))
                {
                    nextRow(7);
                    addText(mActiveVenue.WaitlistMessage, 30, mFont, 7);
                }
            }

            if (mHTMLDocType == HTMLDocType.QUOTATION)
            {
                if (!string.IsNullOrEmpty(mActiveVenue.QuotationMessage))
                {
                    nextRow(7);
                    addText(mActiveVenue.QuotationMessage, 30, mFont, 7);
                }
            }

            // Each banking line lowers the cursor by 7 and prints the label at x 30 and the value
            // at mLabelX.
            if (mayShowBankingDetails())
            {
                nextRow();

                nextRow(7);
                addText("Banking Details", 30, mFontBold, 7);
                nextRow(7);
                addText("Account Holder :", 30, mFont, 7);
                addText(mActiveVenue.BankAccountHolder, mLabelX, mFont, 7);
                nextRow(7);
                addText("Bank Name :", 30, mFont, 7);
                addText(mActiveVenue.BankName, mLabelX, mFont, 7);
                nextRow(7);
                addText("Branch :", 30, mFont, 7);
                addText(mActiveVenue.BankBranchName, mLabelX, mFont, 7);
                nextRow(7);
                addText("Branch Code :", 30, mFont, 7);
                addText(mActiveVenue.BankBranchCode, mLabelX, mFont, 7);
                nextRow(7);
                addText("Account Number :", 30, mFont, 7);
                addText(mActiveVenue.BankAccountNumber, mLabelX, mFont, 7);
                nextRow(7);
                addText("Swift Code :", 30, mFont, 7);
                addText(mActiveVenue.BankSwiftCode, mLabelX, mFont, 7);
            }

            // The wedding app prints the conference cancellation policy and other apps print the
            // standard one. Either way, nothing is printed when the text is empty.
            if (mayShowCancellationPolicy())
            {

                if (SdlDB.CurrentApp == Apps.WEDDING)
                {
                    if (!string.IsNullOrEmpty(mActiveVenue.CancellationPolicyConference))
                    {
                        nextRow();

                        nextRow(7);
                        addText("Cancellation Policy", 30, mFontBold, 7);
                        nextRow(7);
                        addText(mActiveVenue.CancellationPolicyConference, 30, mFont, 7);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(mActiveVenue.CancellationPolicy))
                    {
                        nextRow();

                        nextRow(7);
                        addText("Cancellation Policy", 30, mFontBold, 7);
                        nextRow(7);
                        addText(mActiveVenue.CancellationPolicy, 30, mFont, 7);
                    }
                }                    
            }

            // Quotations end with "Regards" and the display name of the current user.
            if (mHTMLDocType == HTMLDocType.QUOTATION)
            {
                nextRow();

                nextRow();
                addText("Regards", 30, mFontBold, 8);
                nextRow();
                addText(SdlCache.DisplayName(SdlCache.ActiveUser.UserID), 30, mFont, 8);
            }

            #endregion
        }

        /// <summary>
        /// Picks the template number for the document type and treats only 2 as layout 2. Types not
        /// listed keep the venue's general invoice format. Any other value, including 1, gives
        /// layout 1.
        /// </summary>
        private bool isLayout2()
        {
            int invTemplate = mActiveVenue.InvoiceFormat;

            if (mHTMLDocType == HTMLDocType.CASH || mHTMLDocType == HTMLDocType.PROFORMA)
            {
                invTemplate = mActiveVenue.WordProformaTemplate;
            }
            else if (mHTMLDocType == HTMLDocType.TAXINVOICE || mHTMLDocType == HTMLDocType.INVOICE)
            {
                invTemplate = mActiveVenue.WordInvoiceTemplate;
            }
            else if (mHTMLDocType == HTMLDocType.DEPOSIT)
            {
                invTemplate = mActiveVenue.WordDepositTemplate;
            }
            else if (mHTMLDocType == HTMLDocType.QUOTATION || mHTMLDocType == HTMLDocType.QUOTELIST)
            {
                invTemplate = mActiveVenue.WordQuotationTemplate;
            }
            else if (mHTMLDocType == HTMLDocType.WAITLIST)
            {
                invTemplate = mActiveVenue.WordWaitlistTemplate;
            }

            switch (invTemplate)
            {
                case 1:
                    return false;
                case 2:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Scales the logo to a height of 130, keeping its aspect ratio, then caps the width at 540
        /// without rescaling the height. Example: 65 × 200 (height × width) becomes 130 × 400; 260
        /// × 1200 becomes 130 × 600, then 130 × 540.
        /// </summary>
        private void getImageSize(ref int height, ref int width)
        {
            int maxWidth = 540;
            int maxHeight = 130;

            if (height != maxHeight)
            {
                double ratio = Convert.ToDouble(height) / Convert.ToDouble(maxHeight);

                height = Convert.ToInt32(height / ratio);
                width = Convert.ToInt32(width / ratio);
            }

            if (width > maxWidth)
            {
                width = maxWidth;
            }
        }

        /// <summary>
        /// Prefixes the currency symbol to a two-decimal format. The alternative symbol is used
        /// only when asked for and actually found; otherwise the venue symbol is used.
        /// </summary>
        private String getAmountString(decimal pAmount, bool pIsAltCurr = false)
        {
            if(pIsAltCurr && (!String.IsNullOrEmpty(mAltCurrSymbol)))
            {
                return pAmount.ToString(mAltCurrSymbol + "# ##0.00");
            }
            else
            {
                return pAmount.ToString(SdlCache.ActiveVenueCurrencySymbol + "# ##0.00");
            }
        }

        /// <summary>
        /// Each document type has its own venue flag. Cash sales share the pro forma flag, tax
        /// invoices share the invoice flag, and the quote list never shows banking details.
        /// </summary>
        private bool mayShowBankingDetails()
        {
            if ((mHTMLDocType == HTMLDocType.DEPOSIT && mActiveVenue.DepositBanking) ||
                                (mHTMLDocType == HTMLDocType.PROFORMA && mActiveVenue.ProFormaBanking) ||
                                 (mHTMLDocType == HTMLDocType.CASH && mActiveVenue.ProFormaBanking) ||
                                 (mHTMLDocType == HTMLDocType.QUOTATION && mActiveVenue.QuotationBanking) ||
                                (mHTMLDocType == HTMLDocType.INVOICE && mActiveVenue.InvoiceBanking) ||
                                (mHTMLDocType == HTMLDocType.TAXINVOICE && mActiveVenue.InvoiceBanking) ||
                                 (mHTMLDocType == HTMLDocType.WAITLIST && mActiveVenue.WaitlistBanking))
            {
                 return true;
            }

            return false;
        }

        /// <summary>
        /// Same mapping as the banking check, using the venue's cancellation flags.
        /// </summary>
        private bool mayShowCancellationPolicy()
        {
            if ((mHTMLDocType == HTMLDocType.DEPOSIT && mActiveVenue.DepositCancel) ||
                                (mHTMLDocType == HTMLDocType.PROFORMA && mActiveVenue.ProFormaCancel) ||
                                 (mHTMLDocType == HTMLDocType.CASH && mActiveVenue.ProFormaCancel) ||
                               (mHTMLDocType == HTMLDocType.QUOTATION && mActiveVenue.QuotationCancel) ||
                                (mHTMLDocType == HTMLDocType.INVOICE && mActiveVenue.InvoiceCancel) ||
                                (mHTMLDocType == HTMLDocType.TAXINVOICE && mActiveVenue.InvoiceCancel) ||
                                 (mHTMLDocType == HTMLDocType.WAITLIST && mActiveVenue.WaitlistCancel))
            {
                 return true;
            }

            return false;
        }

        private pdfColor getPDFColor(Color pColor)
        {
            // Converts a System.Drawing colour to sharpPDF RGB values; the alpha channel is
            // ignored.
            return new pdfColor(pColor.R, pColor.G, pColor.B);
        }

		/// <summary>
		/// Adds an A4 page and resets the cursor to 800. Later drawing goes to this page, because
		/// mPage is replaced.
		/// </summary>
		private void createNewPage()
		{
			mRow = 800;

            mPage = mDoc.addPage(predefinedPageSize.PDF_A4);
		}

		/// <summary>
		/// Borderless tables with zero padding, on white. The header style uses regular Arial 8 and
		/// the row style uses italic Arial 8, though cells here mostly pass their own font.
		/// </summary>
		private pdfTable newTable()
		{
            return new pdfTable(mDoc, 0, getPDFColor(Color.White), 0, new pdfTableStyle(mFont, 8, getPDFColor(Color.Black), getPDFColor(Color.White)), new pdfTableStyle(mDoc.getFontReference(predefinedFont.PDF_ARIAL_ITALIC), 8, getPDFColor(Color.Black), getPDFColor(Color.White)));
        }

		/// <summary>
		/// Builds the transaction header row. Layout 1 labels columns 2 to 5 as price, levy, tax
		/// and total. Layout 2 labels only columns 4 and 5 as excluding and including price. The
		/// local columns stay blank when local rates are hidden.
		/// </summary>
		private pdfTableRow getTranHeader(pdfTable pTable)
		{
			pdfTableRow row = pTable.createRow();

			row.rowHeight = 15;

			row[0].addText("Date", mFontBold, 9);
			row[1].addText("Description", mFontBold, 9);
            if (mShowLocalRates)
            {
                if (mLayout1)
                {
                    row[2].addText("Price (Excl)", mFontBold, 9);
                    row[3].addText(mActiveVenue.LevyHeading + " (Excl)", mFontBold, 9);
                }

                row[4].addText(mLayout1 ? SdlCache.GetDefaultTaxName() : "Price (Excl)", mFontBold, 9);
                row[5].addText(mLayout1 ? "Total Price" : "Price (Incl)", mFontBold, 9);
            }
			
            if (SdlCache.ActiveVenueAltCurrencyActivated)
			{
                row[6].addText(SdlCache.ActiveVenueAltCurrencyName, mFontBold, 9);
			}

			return row;
		}

        /// <summary>
        /// Copies the border, padding, styles and column definitions but no rows, so addTable can
        /// fill one page-sized chunk at a time.
        /// </summary>
        private sharpPDF.Tables.pdfTable createTempTable(pdfTable pTable)
        {
            pdfTable temp = new pdfTable(mDoc, pTable.borderSize, pTable.borderColor, pTable.cellpadding, pTable.tableHeader.rowStyle, pTable.rowStyle);

            for (int I = 0; I < pTable.tableHeader.columnsCount; I++)
            {
                temp.tableHeader.addColumn(pTable.tableHeader[I].columnWidth, pTable.tableHeader[I].columnAlign, pTable.tableHeader[I].columnVerticalAlign);
            }

            return temp;
        }
        
        /// <summary>
        /// Plain placement with no rules and no repeated header.
        /// </summary>
        private void addTable(pdfTable pTable, int pX)
        {
            addTable(pTable, pX, false, false, null);
        }

        /// <summary>
        /// Copies rows into a chunk until the next row would cross y 30. The chunk is then placed
        /// at the cursor, its rules are drawn, a new page is started, and the header row is added
        /// again while still before pStartTotals. The last chunk is placed at the end, and the
        /// cursor moves below it.
        /// </summary>
        private void addTable(pdfTable pTable, int pX, 
                              bool addTableLines, bool pHasHeader, 
                              List<DrawLine> pDrawLines, int pStartTotals = -1)
        {
            int height;

            pdfTable tempTable = createTempTable(pTable);

            height = mRow;

            bool addHeaderLine = false;

            // height tracks where the bottom of the chunk would be. Example: from 800, rows of 15
            // pass the check until height drops under 30 on the 52nd row (800 − 52 × 15 = 20),
            // which then starts the next page.
            for (int I = 0; I < pTable.rowsCount; I++)
            {
                height -= pTable[I].rowHeight;

                if (height < 30)
                {
                    tempTable.coordX = pX;
                    tempTable.coordY = mRow;

                    mPage.addTable(tempTable);

                    if (addTableLines)
                    {
                        // Tells drawTableLines whether the next page will begin with a repeated
                        // header row, which shifts the remaining rules down by one row.
                        pDrawLines = drawTableLines(pDrawLines, tempTable, pHasHeader && (pStartTotals <= 0 || pStartTotals > I));

                        //Otherwise the first table line of the next page won't be drawn
                        mPage.drawLine(pX, mRow - 17, mMaxRight, mRow - 17);
                    }

                    createNewPage();

                    height = mRow;

                    tempTable = createTempTable(pTable);

                    if (pHasHeader)
                    {
                        if (pStartTotals <= 0 || pStartTotals > I)
                        {
                            addHeaderLine = true;
                            tempTable.addRow(getTranHeader(tempTable));
                        }
                    }
                }

                // The row that triggered the page break is added to the new chunk, so no row is
                // lost.
                tempTable.addRow(pTable[I]);
            }

            tempTable.coordX = pX;
            tempTable.coordY = mRow;

            mPage.addTable(tempTable);

            if (addTableLines)
            {
                // Rules that fit within the final chunk are drawn here; they are removed from the
                // list as they are drawn.
                pDrawLines = drawTableLines(pDrawLines, tempTable, false);

                // After a page break with a repeated header, a rule is drawn under that header, 17
                // below the chunk's top.
                if (addHeaderLine == true)
                {
                    mPage.drawLine(pX, mRow - 17, mMaxRight, mRow - 17);
                }
            }

            int tempHeight = 0;

            // The cursor drops by every row height of the last chunk plus one more of the last
            // row's height as a gap. Three 13-high rows lower mRow by 52.
            for (int I = 0; I < tempTable.rowsCount; I++)
            {
                tempHeight = tempTable[I].rowHeight;

                nextRow(tempHeight);
            }

            nextRow(tempHeight);
        }

        /// <summary>
        /// Draws each pending rule that falls inside this chunk at the sum of the heights of the
        /// rows above it, then removes it. Rules beyond the chunk get Row reduced by the chunk's
        /// row count, plus one when the next page repeats the header. Example: Row 25 with a 20-row
        /// chunk and a header becomes 6.
        /// </summary>
        private List<DrawLine> drawTableLines(List<DrawLine> pDrawLines, pdfTable pMyTable, bool pAddHeaderLine)
        {
            if (!SdlCache.ListIsNullOrEmpty<DrawLine>(pDrawLines))
            {
                for (int I = 0; I < pDrawLines.Count; I++)
                {
                    if (pDrawLines[I].Row <= pMyTable.rowsCount)
                    {
                        int Temp = 0;

                        for (int J = 0; J < pDrawLines[I].Row; J++)
                        {
                            Temp += pMyTable[J].rowHeight;
                        }

                        mPage.drawLine(pDrawLines[I].Start, mRow - Temp, mMaxRight, mRow - Temp);
                        pDrawLines.Remove(pDrawLines[I]);
                        I--;
                    }
                    else
                    {
                        // DrawLine is a struct, so it is copied, changed and written back to the
                        // list.
                        DrawLine temp = pDrawLines[I];
                        temp.Row -= pMyTable.rowsCount;

                        if (pAddHeaderLine)
                        {
                            temp.Row += 1; 
                        }

                        pDrawLines[I] = temp;
                    }
                }
            }

            return pDrawLines;
        }

        /// <summary>
        /// Used before each text line; tables do their own page checks in addTable.
        /// </summary>
        private void checkPage()
        {
            if (mRow < 30)
            {
                createNewPage();
            }
        }

        /// <summary>
        /// Multiplies by the rate when both the amount and the rate are non-zero positive, so 100
        /// at rate 0.05 gives 5, and a rate of zero or less returns the amount unchanged. The
        /// formatted result uses the alternative symbol, or the venue symbol when none was found.
        /// </summary>
        private string getAltCurr(decimal pAmmDecimal, bool formatted = true)
        {
            string altCurrSymbol = string.IsNullOrEmpty(mAltCurrSymbol) ? SdlCache.ActiveVenueCurrencySymbol : mAltCurrSymbol;

            if (pAmmDecimal != 0 && mAltCurrencyRate > 0)
            {
                pAmmDecimal = pAmmDecimal * mAltCurrencyRate;
            }

            if (formatted == false)
            {
                return pAmmDecimal.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                return pAmmDecimal.ToString(altCurrSymbol + "# ##0.00");
            }
        }

        /// <summary>
        /// Starts from the cached alternative currency rate. A saved reservation then overrides it
        /// with the rate stored on its row, when that row is found.
        /// </summary>
        private decimal getAltCurrRateFromBooking(SdhReservation pRes)
        {
            decimal rate = SdlCache.GetAltCurrency().ExchangeRate;
            if (pRes == null || pRes.ReservationID <= 0)
            {
                return rate;
            }

            string sql = "SELECT CurrencyRate FROM SdReservations WHERE ReservationID=" + pRes.ReservationID;
            DataTable data = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet1(sql));

            // When no row comes back, the cached default rate is kept.
            if (data.Rows.Count > 0)
            {
                rate = SdlDB.SQLGetDecimal(data.Rows[0].ItemArray[0]);
            }

            return rate;
        }
    }
}
