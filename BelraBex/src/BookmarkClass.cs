/*
 * Fills placeholder tokens in an HTML document template with generated markup: transaction tables
 * for on-screen and PDF invoices, a debtor statement table, venue message text, banking and
 * cancellation sections, and payment links. DoBookmarks and DoStatementBookmarks are the entry
 * points. Each calls the private table and message builders, then builds a payment URL whose query
 * string comes from getReference and a reference-number helper. All builders read settings from
 * the venue object captured by the constructor. The two PDF builders also overwrite the instance
 * fields mShowLocalRates and mAltCurrencyRate at their start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Net;

using SBase;

using System.Linq;

namespace BelraBex
{
	/// <summary>
	/// Calls on one instance share the alternative-currency rate and the local-rate flag, which the
	/// PDF builders rewrite on every call. Two documents rendered at the same time on one instance
	/// would therefore mix each other's values.
	/// </summary>
	public class BookmarkClass
	{
		/// <summary>
		/// Venue object returned by SdlCache.ActiveVenue when the instance was built. It supplies
		/// every venue setting read here: message texts, banking, policy and package flags,
		/// currency symbol, the foreign-currency switch, and the subtotal and summary switches. The
		/// query strings and the reference helper read the venue ID from SdlCache.ActiveVenue at
		/// call time instead, while getReference uses this field.
		/// </summary>
		private SdlVenueInfo mActiveVenue;
		/// <summary>
		/// Rate handed to SdlCache.GetAltCurr for every alternative-currency cell. Each PDF builder
		/// sets it from the reservation only when the venue has foreign currency active. Otherwise
		/// it keeps its previous value, which is zero on a fresh instance, but no alternative cell
		/// is then written.
		/// </summary>
		private decimal mAltCurrencyRate;
		/// <summary>
		/// Symbol argument passed, together with mAltCurrencyRate, to every SdlCache.GetAltCurr
		/// call in this class.
		/// </summary>
		private string mAltCurrSymbol;

		/// <summary>
		/// Reloads the complete venue list into SdlCache before the active venue is read. SdlCache
		/// is reached through its type name, so the reloaded list is shared state seen by all other
		/// code using the cache, and every construction repeats the load.
		/// </summary>
		public BookmarkClass()
		{
			SdlCache.Venues = SdlVenues.LoadAll();
			this.mActiveVenue = SdlCache.ActiveVenue;
		}

        /// <summary>
        /// Decides whether the local-currency columns (price, levy, tax, total) appear in the PDF
        /// tables. Each PDF builder recomputes it before writing its header. It is false only when
        /// foreign currency is active and the reservation asks to exclude local prices. Example:
        /// foreign on with exclusion on gives false; foreign off gives true whatever the
        /// reservation says.
        /// </summary>
        bool mShowLocalRates = true;

		//------------------------------------------------------------------------------
		//[Transactions]

		public string DoBookmarks( string pText, Enums.HTMLDocType pHTMLDocType, SdhReservation pRes,
			List<SdhTransaction.sTransDispInfo> pTrans, int pAccID, int pCntID )
		{
			// Every generator runs whether or not its token occurs in pText, because the
			// replacement value is computed before Replace is called. This means both PDF builders
			// always update mShowLocalRates and mAltCurrencyRate here. The four tokens are not
			// substrings of one another, so their replacement order does not change which text
			// matches.
			pText = pText.Replace("[Transactions]", getTransactions(pHTMLDocType, pTrans));
			// Messages combine the venue's text for the document type with optional banking and
			// cancellation sections. pRes is read only for the deposit amount and date in the
			// deposit message.
			pText = pText.Replace("[Messages]", getMessages(pHTMLDocType, pRes));
			// getTransactionsPDF runs before getTransactionsPDF2, and both rewrite the shared
			// fields. Each recomputes them from the same venue and reservation, so neither table
			// depends on which builder ran first.
			pText = pText.Replace("[TransactionsPDF]", this.getTransactionsPDF(pHTMLDocType, pTrans, pRes));
            pText = pText.Replace("[TransactionsPDF2]", this.getTransactionsPDF2(pHTMLDocType, pTrans, pRes));

            // Only the payment-link part is guarded. An exception here is logged as a warning and
            // both link placeholders are removed, while an exception from the table and message
            // builders above propagates to the caller.
            try
            {
                // Default base address for the payment page; the checks below switch to an
                // alternative base depending on the venue's CRS address.
                string bpayLink = "https://services.payments.example/BPay/BPayLink.aspx/";
                // The address is lower-cased and searched for either marker as a substring, so a
                // match anywhere in the address, in any letter case, selects the alternative base.
                // Both markers lead to the same base, and the first branch wins when both are
                // present.
                if(mActiveVenue.CRSAddress.ToLower().Contains("crsdebug"))
                {
                    bpayLink = "https://internal.payments.example/BPayDebug/BPayLink.aspx/";
                }
                else if(mActiveVenue.CRSAddress.ToLower().Contains("crsdev"))
                {
                    bpayLink = "https://internal.payments.example/BPayDebug/BPayLink.aspx/";
                }

                // Query fields: desc from getReference, reference from the reference helper, the
                // reservation ID, the account ID, and a contact ID that is forced to -1 whenever
                // an account ID is present. Example: pAccID 56 and pCntID 9 give
                // accid=56&cntid=-1, while pAccID 0 and pCntID 9 give accid=0&cntid=9. Apart from
                // spaces, which the step below replaces, the values go into the URL as they are.
                string qryStrings = "?desc=" + this.getReference("Payment", pRes.ReservationID) + "&reference=" + this.getBidvestReferenceNumber(pRes.ReservationID, pAccID, pCntID) + "&resid=" + pRes.ReservationID.ToString() + "&accid=" + pAccID.ToString() + "&cntid=" 
                    + (pAccID > 0 ? -1 : pCntID).ToString() + "&download=false&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();
                // The query string starts with '?' and is appended directly after the trailing
                // slash of the base address.
                bpayLink += qryStrings;
                // Spaces are the only characters escaped, and the replacement runs over the whole
                // URL. Example: a desc of 'Payment - Folio 123 - 4101530' becomes
                // 'Payment%20-%20Folio%20123%20-%204101530'. ToString on a string returns that
                // same string.
                bpayLink = bpayLink.ToString().Replace(" ", "%20");

                // Every occurrence of the payment placeholder in the whole text becomes a link to
                // the URL without a total. This includes any occurrence inside the tables and
                // messages already inserted above.
                pText = pText.Replace("BPayPayment", "<span>Click <a href='" + bpayLink + "'><u>Here</u></a></span>");

                // A deposit of zero or less removes the deposit placeholder instead of linking to
                // a zero or negative total.
                if (pRes.DepositAmount <= 0)
                {
                    pText = pText.Replace("BPayDeposit", "");
                }
                else
                {
                    // The deposit link is the same URL plus a total field formatted with two
                    // decimals in the current culture. A deposit of 250 gives &total=250.00.
                    pText = pText.Replace("BPayDeposit", "<span>Click <a href='" + bpayLink + "&total=" + pRes.DepositAmount.ToString("0.00") + "'><u>Here</u></a></span>");
                }

                

            }
            catch(Exception ex)
            {
                // Removing both placeholders on failure keeps raw tokens out of the finished
                // document; the warning log is the only trace of the failure.
                Utils.WriteLog(ex, Utils.LogType.Warning);
                pText = pText.Replace("BPayPayment", "");
                pText = pText.Replace("BPayDeposit", "");
            }

            return pText;
		}

		/// <summary>
		/// Statement variant. Only the [Transactions] token is filled, here with the debtor
		/// statement table, and then the same two payment-link placeholders are handled. There is
		/// no messages or PDF token. The account ID comes from pDebtor, and the contact ID comes
		/// from the reservation rather than from a parameter.
		/// </summary>
		public string DoStatementBookmarks(string pText, Enums.HTMLDocType pHTMLDocType, SdhReservation pRes,
			List<SdhTransaction.sTransDispInfo> pTrans, decimal pBalance, decimal pUnAllocated, SdhDebtor pDebtor, DateTime pStartDate, DateTime pEndDate, SdhHTMLDoc.StatementType pStatementType)
		{
			// pBalance and pUnAllocated are passed by value. Whatever the table builder adds to
			// them stays inside that call, and this method's copies keep the caller's values.
			pText = pText.Replace("[Transactions]", getStatementTransactions(pHTMLDocType, pTrans, pBalance, pUnAllocated, pDebtor, pStartDate, pEndDate, pStatementType));

            // A null pDebtor is accepted by the table builder but is dereferenced in the query
            // string below. The resulting exception is caught here, and both link placeholders are
            // removed.
            try
            {
                string bpayLink = "https://services.payments.example/BPay/BPayLink.aspx/";
                if (mActiveVenue.CRSAddress.ToLower().Contains("crsdebug"))
                {
                    bpayLink = "https://internal.payments.example/BPayDebug/BPayLink.aspx/";
                }
                else if (mActiveVenue.CRSAddress.ToLower().Contains("crsdev"))
                {
                    bpayLink = "https://internal.payments.example/BPayDebug/BPayLink.aspx/";
                }

                // Same query layout as DoBookmarks: cntid becomes -1 whenever the debtor has an
                // account ID above zero, otherwise it carries the reservation's contact ID.
                string qryStrings = "?desc=" + this.getReference("Payment", pRes.ReservationID) + "&reference=" + this.getBidvestReferenceNumber(pRes.ReservationID, pDebtor.AccountID, pRes.ContactID) + "&resid=" + pRes.ReservationID.ToString() + "&accid=" + pDebtor.AccountID.ToString() + "&cntid=" 
                    + (pDebtor.AccountID > 0 ? -1 : pRes.ContactID).ToString() + "&download=false&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();
                bpayLink += qryStrings;
                bpayLink = bpayLink.ToString().Replace(" ", "%20");

                pText = pText.Replace("BPayPayment", "<span>Click <a href='" + bpayLink + "'><u>Here</u></a></span>");
                // The deposit link still uses the reservation's deposit amount, not any statement
                // balance.
                if (pRes.DepositAmount <= 0)
                {
                    pText = pText.Replace("BPayDeposit", "");
                }
                else
                {
                    pText = pText.Replace("BPayDeposit", "<span>Click <a href='" + bpayLink + "&total=" + pRes.DepositAmount.ToString("0.00") + "'><u>Here</u></a></span>");
                }

            }
            catch (Exception ex)
            {
                // Same fallback as DoBookmarks: the warning is logged and both placeholders are
                // stripped.
                Utils.WriteLog(ex, Utils.LogType.Warning);
                pText = pText.Replace("BPayPayment", "");
                pText = pText.Replace("BPayDeposit", "");
            }

            return pText;
		}
		/// <summary>
		/// Builds the five-column statement table (Date, Invoice #, Description, Amount, Balance;
		/// widths 20+14+34+16+16 = 100%) in up to five sections. These are invoices with their
		/// allocations, unallocated payments, uninvoiced expenses and, for statements that are not
		/// Current, invoices with allocated payments or expenses and paid commissions. A running
		/// total feeds the Balance column of the first three sections only.
		/// </summary>
		private string getStatementTransactions(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> trans, decimal pBalance, decimal pUnAllocated, SdhDebtor pDebtor, DateTime pStartDate, DateTime pEndDate, SdhHTMLDoc.StatementType pStatementType)
		{
			bool bl = true;
			string bgcol = "#eeeeee";
			string fontcol = "##000000";

			string html = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + bgcol + "; width:100%\">";
			html += "<tbody>";

			html += "<tr style=\"border-bottom: 2px\">";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:20%\"><span style=\"color:" + fontcol + "\">Date</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:14%\"><span style=\"color:" + fontcol + "\">Invoice #</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:34%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + fontcol + "\">Amount</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + fontcol + "\">Balance</span></th>";
			html += "</tr>";

			decimal pTransactionAmount = 0;
			decimal ph_Payment_Allocated_Amount = 0;

			// Both values are reset on entry, so the caller's figures never act as a starting
			// point. pBalance then sums invoice balances and the unallocated parts of payments and
			// expenses; pUnAllocated sums only those unallocated parts.
			pBalance = 0;
			pUnAllocated = 0;

			// With no debtor, the result holds only the opening table and tbody tags and the
			// header row; the closing tags are appended at the end of this block.
			if (pDebtor != null)
			{
				bool InvoiceFound;
				// Collects, without duplicates, the IDs of invoices listed in the
				// allocated-payments section.
				List<int> UnusedInvoices = new List<int>();
				// Running balance shown in the Balance column. It adds invoice amounts, their
				// allocations and the unallocated parts of payments and expenses in the order the
				// rows are emitted, so each Balance cell equals the cell above it plus that row's
				// amount.
				decimal runningtotal = 0;

				//show invoices
				if (pDebtor.DebtorInvoices != null)
				{
					// Invoices are listed in list order with no sorting, so the running balance
					// follows that order.
					for (int i = 0; i < pDebtor.DebtorInvoices.Count; i++)
					{
						Structs.DebtorInvoice inv = pDebtor.DebtorInvoices[i];
						// Account-level statements (account ID set, no reservation) drop invoices
						// whose balance rounds to zero on a Current statement. decimal.Round uses
						// banker's rounding by default, so a balance of 0.005 rounds to 0.00 and
						// is hidden, while 0.015 rounds to 0.02 and is shown. Reservation
						// statements skip this test.
						if (!(pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0 && mayNotShow(inv.balance, pStatementType)))
						{
							// Invoices are also filtered by their own date through the date
							// overload of mayNotShow, and invoices whose ID is not positive are
							// skipped.
							if (!mayNotShow(inv.mDate, pStartDate, pEndDate, pStatementType) && inv.mInvoiceID > 0)
							{
								decimal AmountAllocated = 0;
								// Sums every allocation that points at this invoice, whichever
								// payment or expense it came from.
								if (pDebtor.PaymentAllocations != null)
								{
									foreach (Structs.DebtorTrans TT in pDebtor.PaymentAllocations)
									{
										if (TT.mInvoiceID == inv.mInvoiceID)
											AmountAllocated += TT.mAmount;
									}
								}

								decimal tranamt = inv.mTotal;
								// Only account-level statements reduce the invoice row by the
								// allocated sum. Reservation statements show the full invoice
								// total and let the allocation rows below move the running
								// balance. Example for a reservation statement: an invoice of 1000
								// with one allocation of -400 shows Amount 1000.00 and Balance
								// 1000.00, then an allocation row of -400.00 with Balance 600.00.
								if (pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0)
								{
									tranamt -= AmountAllocated;
								}

                                runningtotal += tranamt;
                                // A title row with a single cell precedes each invoice's data row.
                                html += "<tr>";
                                html += getTableData("Invoice " + inv.mInvoiceID.ToString(), true, "left");
                                html += "</tr>";

                                html += "<tr>";
                                // SqlDateTime.MinValue marks an unset date and prints as an empty
                                // cell. Other dates use the 'dd MMMM yy' pattern with the current
                                // culture's month names.
                                html += getTableData(inv.mDate == SqlDateTime.MinValue.Value ? "" : inv.mDate.ToString("dd MMMM yy"), bl, "left");
								html += getTableData(inv.mInvoiceID.ToString(), bl, "center");
                                // Description and voucher are HTML-encoded because getTableData
                                // inserts its value verbatim. A voucher, when present, is appended
                                // in parentheses after the description.
                                html += getTableData(WebUtility.HtmlEncode(inv.mDescription) + (string.IsNullOrEmpty(inv.mVoucher) ? "" : " (" + WebUtility.HtmlEncode(inv.mVoucher) + ")"), bl, "left");
								html += getTableData(tranamt.ToString("0.00"), bl, "right");
								html += getTableData(runningtotal.ToString("0.00"), bl, "right");
								html += "</tr>";

                                // Each allocation for this invoice becomes its own row directly
                                // under it and adds its amount to the running balance. The Balance
                                // cell after the last allocation therefore shows the invoice net
                                // of those allocations.
                                if (pDebtor.PaymentAllocations != null)
                                {
                                    foreach (Structs.DebtorTrans TT in pDebtor.PaymentAllocations)
                                    {
                                        if (TT.mInvoiceID == inv.mInvoiceID)
                                        {
                                            runningtotal += TT.mAmount;
                                            html += "<tr>";
                                            html += getTableData(TT.mDate == SqlDateTime.MinValue.Value ? "" : TT.mDate.ToString("dd MMMM yy"), bl, "left");
                                            html += getTableData("", bl, "center");
                                            html += getTableData(WebUtility.HtmlEncode(TT.mDescription), bl, "left");
                                            html += getTableData(TT.mAmount.ToString("0.00"), bl, "right");
                                            html += getTableData(runningtotal.ToString("0.00"), bl, "right");
                                            html += "</tr>";
                                        }
                                    }
                                }
                                // pBalance takes the invoice's own balance field, not tranamt, so
                                // it can differ from the running total shown in the table.
                                pBalance += inv.balance;
							}
						}
					}
				}

				// InvoiceFound is reused as a once-per-section flag. It is reset before each
				// section so that section's heading row is written only before its first visible
				// row, and not at all when nothing in the section is shown.
				InvoiceFound = false;
				if (pDebtor.DebtorPayments != null || pDebtor.DebtorExpenses != null)
				{
					//UnallocatedPayments
					if (pDebtor.DebtorPayments != null)
					{
						// The empty five-cell spacer separates payments from the invoice section.
						// It is written whenever an invoice list exists, even if the filters hid
						// every invoice row.
						if (pDebtor.DebtorInvoices != null)
						{
							html += "<tr>";//3 tables give spaces
							html += "<td></td>";
							html += "<td></td>";
							html += "<td></td>";
							html += "<td></td>";
							html += "<td></td>";
							html += "</tr>";
						}
						Structs.DebtorTrans invPayment;
						for (int i = 0; i < pDebtor.DebtorPayments.Count; i++)
						{
							invPayment = pDebtor.DebtorPayments[i];
							// Reset for each payment so its allocation sum starts from zero.
							ph_Payment_Allocated_Amount = 0;
							if (pDebtor.PaymentAllocations != null)
							{
								// Allocations are matched to the payment by transaction ID here,
								// so the sum covers every invoice the payment was applied to.
								for (int j = 0; j < pDebtor.PaymentAllocations.Count; j++)
								{
									if (pDebtor.PaymentAllocations[j].mTransactionID == invPayment.mTransactionID)
									{
										ph_Payment_Allocated_Amount += pDebtor.PaymentAllocations[j].mAmount;
									}
								}
							}

							// Any difference, including an over-allocation, counts as not fully
							// allocated. Example: a payment of -100 with allocations summing -100
							// is skipped; with -60 allocated it is listed with -40.00.
							if (ph_Payment_Allocated_Amount != invPayment.mAmount) //payment not fully allocated
							{
								// Rows dated outside the statement window are skipped entirely, so
								// they add nothing to runningtotal, pBalance or pUnAllocated.
								if (mayNotShow(invPayment.mDate, pStartDate, pEndDate, pStatementType))
								{
								}
								else
								{
									if (!InvoiceFound)
									{
										InvoiceFound = true;
										html += "<tr>";
										html += getTableData("Unallocated Payments", bl, "left");
										html += "</tr>";
									}

									pTransactionAmount = invPayment.mAmount - ph_Payment_Allocated_Amount;
									// runningtotal takes only the unallocated part, because the
									// allocations were already added in the invoice section.
									runningtotal += pTransactionAmount;
									html += "<tr>";
									html += getTableData(invPayment.mDate == SqlDateTime.MinValue.Value ? "" : invPayment.mDate.ToString("dd MMMM yy"), bl, "left");
									html += getTableData("", bl, "center");
									html += getTableData(WebUtility.HtmlEncode(invPayment.mDescription), bl, "left");
									html += getTableData((invPayment.mAmount - ph_Payment_Allocated_Amount).ToString("0.00"), bl, "right");
									// Example: running 500 before a -100 payment with -60
									// allocated. runningtotal becomes 460, i.e. 500 plus the -40
									// unallocated, and this cell shows it.
									html += getTableData(runningtotal.ToString("0.00"), bl, "right");
									html += "</tr>";

									// Both totals add the same unallocated part, written here as
									// the amount plus the allocated sum times -1. With -100 and
									// -60 that is -40.
									pBalance += invPayment.mAmount + ph_Payment_Allocated_Amount * -1;
									pUnAllocated += invPayment.mAmount + ph_Payment_Allocated_Amount * -1;
								}
							}
						}
					}

					InvoiceFound = false;
					if (pDebtor.DebtorExpenses != null)
					{
						Structs.DebtorTrans invExpense;
						// Unlike the payment section, this spacer row is written whenever an
						// expense list exists, whether or not invoices were listed.
						html += "<tr>";//3 tables so give spaces
						html += "<td></td>";
						html += "<td></td>";
						html += "<td></td>";
						html += "<td></td>";
						html += "<td></td>";
						html += "</tr>";
						for (int i = 0; i < pDebtor.DebtorExpenses.Count; i++)
						{
							invExpense = pDebtor.DebtorExpenses[i];
							ph_Payment_Allocated_Amount = 0;
							if (pDebtor.PaymentAllocations != null)
							{
								for (int j = 0; j < pDebtor.PaymentAllocations.Count; j++)
								{
									if (pDebtor.PaymentAllocations[j].mTransactionID == invExpense.mTransactionID)
									{
										ph_Payment_Allocated_Amount += pDebtor.PaymentAllocations[j].mAmount;
									}
								}
							}

							// Expenses use the same allocation test as payments, with allocations
							// matched by the expense's transaction ID. An expense with no
							// allocations shows its full amount.
							if (ph_Payment_Allocated_Amount != invExpense.mAmount) //payment not fully allocated
							{
								if (mayNotShow(invExpense.mDate, pStartDate, pEndDate, pStatementType))
								{
								}
								else
								{
									if (!InvoiceFound)
									{
										InvoiceFound = true;
										html += "<tr>";
										html += getTableData("Uninvoiced Expenses", bl, "left");
										html += "</tr>";
									}

									pTransactionAmount = invExpense.mAmount - ph_Payment_Allocated_Amount;
									runningtotal += pTransactionAmount;
									html += "<tr>";
									html += getTableData(invExpense.mDate == SqlDateTime.MinValue.Value ? "" : invExpense.mDate.ToString("dd MMMM yy"), bl, "left");
									html += getTableData("", bl, "center");
									html += getTableData(WebUtility.HtmlEncode(invExpense.mDescription), bl, "left");
									// As with payments, the Amount column and runningtotal both
									// use the unallocated part.
									html += getTableData((invExpense.mAmount - ph_Payment_Allocated_Amount).ToString("0.00"), bl, "right");
									html += getTableData(runningtotal.ToString("0.00"), bl, "right");
									html += "</tr>";

									// Expenses add their unallocated part to pBalance and
									// pUnAllocated exactly as payments do.
									pBalance += invExpense.mAmount + ph_Payment_Allocated_Amount * -1;
									pUnAllocated += invExpense.mAmount + ph_Payment_Allocated_Amount * -1;
								}
							}
						}
					}
				}

				// The two remaining sections appear for every statement type except Current. They
				// show history only: none of their rows change runningtotal, pBalance or
				// pUnAllocated, and their Balance cells stay empty.
				if (pStatementType != SdhHTMLDoc.StatementType.Current)
				{
					//Invoices with allocated payments
					InvoiceFound = false;
					if (pDebtor.DebtorInvoices != null)
					{
						// Loops the invoices again without the balance and date filters of the
						// first section. Only the dates of the payments or expenses decide what
						// appears.
						for (int i = 0; i < pDebtor.DebtorInvoices.Count; i++)
						{
							Structs.DebtorInvoice inv = pDebtor.DebtorInvoices[i];
							// InvoiceRowFound makes the invoice's own row appear once, before its
							// first qualifying payment or expense. The payment and expense loops
							// for the same invoice share it.
							bool InvoiceRowFound = false;
							if (pDebtor.DebtorPayments != null)
							{
								for (int k = 0; k < pDebtor.DebtorPayments.Count; k++)
								{
									Structs.DebtorTrans tra = pDebtor.DebtorPayments[k];
									ph_Payment_Allocated_Amount = 0;
									if (pDebtor.PaymentAllocations != null)
									{
										for (int j = 0; j < pDebtor.PaymentAllocations.Count; j++)
										{
											// Only allocations of this payment to this particular
											// invoice count. A payment split over two invoices
											// therefore appears under each, tested against the
											// part allocated to that invoice.
											if (pDebtor.PaymentAllocations[j].mTransactionID == tra.mTransactionID
												&& inv.mInvoiceID == pDebtor.PaymentAllocations[j].mInvoiceID)
											{
												ph_Payment_Allocated_Amount += pDebtor.PaymentAllocations[j].mAmount;
											}
										}
									}

									// A payment whose allocations to this invoice sum to exactly
									// zero contributes no rows.
									if (ph_Payment_Allocated_Amount != 0)
									{
										// The date filter uses the payment's date, not the
										// invoice's. An invoice appears here only when at least
										// one of its allocated payments or expenses falls inside
										// the window.
										if (mayNotShow(tra.mDate, pStartDate, pEndDate, pStatementType))
										{
										}
										else
										{
											if (!InvoiceFound)
											{
												InvoiceFound = true;
												html += "<tr>";
												html += getTableData("Invoices with allocated Payments or Expenses", bl, "left");
												html += "</tr>";
											}

											// Records each invoice ID the first time it is shown
											// in this section.
											if (!UnusedInvoices.Contains(inv.mInvoiceID))
											{
												UnusedInvoices.Add(inv.mInvoiceID);
											}

                                            if (!InvoiceRowFound)
                                            {
                                                InvoiceRowFound = true;
                                                html += "<tr>";
                                                html += getTableData(inv.mDate == SqlDateTime.MinValue.Value ? "" : inv.mDate.ToString("dd MMMM yy"), bl, "left");
                                                html += getTableData(inv.mInvoiceID.ToString(), bl, "center");
                                                html += getTableData(WebUtility.HtmlEncode(inv.mDescription) + (string.IsNullOrEmpty(inv.mVoucher) ? "" : " (" + WebUtility.HtmlEncode(inv.mVoucher) + ")"), bl, "left");
                                                html += getTableData(inv.mTotal.ToString("0.00"), bl, "right");
                                                html += getTableData("", bl, "right");
                                                html += "</tr>";
                                            }

											html += "<tr>";
											html += getTableData(tra.mDate == SqlDateTime.MinValue.Value ? "" : tra.mDate.ToString("dd MMMM yy"), bl, "left");
											html += getTableData("", bl, "center");
											html += getTableData(WebUtility.HtmlEncode(tra.mDescription), bl, "left");
											// The payment row shows the full payment amount, while
											// the rows below show each allocation to this invoice
											// with its sign flipped. An allocation of -60 prints
											// as 60.00.
											html += getTableData(tra.mAmount.ToString("0.00"), bl, "right");
											html += getTableData("", bl, "right");
											html += "</tr>";

											// A second pass over the allocations writes one row
											// per matching allocation. Several allocations of the
											// same payment to the same invoice each get their own
											// row, although their sum was tested as one value
											// above.
											if (pDebtor.PaymentAllocations != null)
											{
												foreach (Structs.DebtorTrans TT in pDebtor.PaymentAllocations)
												{
													if (TT.mTransactionID == tra.mTransactionID && inv.mInvoiceID == TT.mInvoiceID)
													{
														html += "<tr>";
														html += getTableData("", bl, "left");
														html += getTableData("", bl, "center");
														html += getTableData("Allocated to Invoice " + TT.mInvoiceID.ToString(), bl, "left");
														html += getTableData((TT.mAmount * -1).ToString("0.00"), bl, "right");
														html += getTableData("", bl, "right");
														html += "</tr>";
													}
												}
											}
										}
									}
                                }
                            }
                            // Expenses repeat the payment logic for the same invoice and share
                            // InvoiceFound and InvoiceRowFound, so neither the section heading nor
                            // the invoice row is written twice.
                            if (pDebtor.DebtorExpenses != null)
                            {
                                for (int k = 0; k < pDebtor.DebtorExpenses.Count; k++)
                                {
                                    Structs.DebtorTrans tra = pDebtor.DebtorExpenses[k];
                                    ph_Payment_Allocated_Amount = 0;
                                    if (pDebtor.PaymentAllocations != null)
                                    {
                                        for (int j = 0; j < pDebtor.PaymentAllocations.Count; j++)
                                        {
                                            if (pDebtor.PaymentAllocations[j].mTransactionID == tra.mTransactionID
                                                && inv.mInvoiceID == pDebtor.PaymentAllocations[j].mInvoiceID)
                                            {
                                                ph_Payment_Allocated_Amount += pDebtor.PaymentAllocations[j].mAmount;
                                            }
                                        }
                                    }

                                    if (ph_Payment_Allocated_Amount != 0)
                                    {
                                        if (mayNotShow(tra.mDate, pStartDate, pEndDate, pStatementType))
                                        {
                                        }
                                        else
                                        {
                                            if (!InvoiceFound)
                                            {
                                                InvoiceFound = true;
                                                html += "<tr>";
                                                html += getTableData("Invoices with allocated Payments or Expenses", bl, "left");
                                                html += "</tr>";
                                            }

                                            if (!UnusedInvoices.Contains(inv.mInvoiceID))
                                            {
                                                UnusedInvoices.Add(inv.mInvoiceID);
                                            }

                                            if(!InvoiceRowFound)
                                            {
                                                InvoiceRowFound = true;
                                                html += "<tr>";
                                                html += getTableData(inv.mDate == SqlDateTime.MinValue.Value ? "" : inv.mDate.ToString("dd MMMM yy"), bl, "left");
                                                html += getTableData(inv.mInvoiceID.ToString(), bl, "center");
                                                html += getTableData(WebUtility.HtmlEncode(inv.mDescription) + (string.IsNullOrEmpty(inv.mVoucher) ? "" : " (" + WebUtility.HtmlEncode(inv.mVoucher) + ")"), bl, "left");
                                                html += getTableData(inv.mTotal.ToString("0.00"), bl, "right");
                                                html += getTableData("", bl, "right");
                                                html += "</tr>";
                                            }

                                            html += "<tr>";
                                            html += getTableData(tra.mDate == SqlDateTime.MinValue.Value ? "" : tra.mDate.ToString("dd MMMM yy"), bl, "left");
                                            html += getTableData("", bl, "center");
                                            html += getTableData(WebUtility.HtmlEncode(tra.mDescription), bl, "left");
                                            html += getTableData(tra.mAmount.ToString("0.00"), bl, "right");
                                            html += getTableData("", bl, "right");
                                            html += "</tr>";

                                            if (pDebtor.PaymentAllocations != null)
                                            {
                                                foreach (Structs.DebtorTrans TT in pDebtor.PaymentAllocations)
                                                {
                                                    if (TT.mTransactionID == tra.mTransactionID && inv.mInvoiceID == TT.mInvoiceID)
                                                    {
                                                        html += "<tr>";
                                                        html += getTableData("", bl, "left");
                                                        html += getTableData("", bl, "center");
                                                        html += getTableData("Allocated to Invoice " + TT.mInvoiceID.ToString(), bl, "left");
                                                        html += getTableData((TT.mAmount * -1).ToString("0.00"), bl, "right");
                                                        html += getTableData("", bl, "right");
                                                        html += "</tr>";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    InvoiceFound = false;
                    // Commission rows are listed only on statements that are not Current, and only
                    // when marked paid.
                    if (pDebtor.DebtorCommisionsPaid != null)
                    {
                        Structs.DebtorCommTrans tr;
                        for (int i = 0; i < pDebtor.DebtorCommisionsPaid.Count; i++)
                        {
                            tr = pDebtor.DebtorCommisionsPaid[i];
                            if (!tr.mIsPaid)
                            {
                                continue;
                            }
                            // The window test uses the paid date, while the Date cell shows mDate.
                            // A commission raised before the window but paid inside it is listed
                            // with its earlier date.
                            if (mayNotShow(tr.mDatePaid, pStartDate, pEndDate, pStatementType))
                            {
                            }
                            else
                            {
                                if (!InvoiceFound)
                                {
                                    InvoiceFound = true;
                                    html += "<tr>";
                                    html += getTableData("Commission Transactions Paid", bl, "left");
                                    html += "</tr>";
                                }
                                html += "<tr>";
                                html += getTableData(tr.mDate == SqlDateTime.MinValue.Value ? "" : tr.mDate.ToString("dd MMMM yy"), bl, "left");
                                html += getTableData("", bl, "center");
                                html += getTableData(WebUtility.HtmlEncode(tr.mDescription), bl, "left");
                                // The amount cell is left-aligned and the Balance cell is blank;
                                // commission rows add to none of the totals.
                                html += getTableData(tr.mAmount.ToString("0.00"), bl, "left");
                                html += getTableData("", bl, "left");
                                html += "</tr>";
                            }
                        }
                    }
                }

				html += "</tbody>";
				html += "</table>";
			}

			return html;
		}

		/// <summary>
		/// Amount filter used only for invoice balances. It hides a value only on a Current
		/// statement and only when the value rounds to 0.00 at two decimals with banker's rounding:
		/// -0.004 becomes 0.00 and is hidden, while -0.006 becomes -0.01 and is shown. Other
		/// statement types never hide by amount.
		/// </summary>
		private bool mayNotShow(decimal pAmount, SdhHTMLDoc.StatementType pStatementType)
		{
			if (pStatementType == SdhHTMLDoc.StatementType.Current && decimal.Round(pAmount, 2) == 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Date filter for statement rows. Custom statements hide rows whose calendar date falls
		/// outside the start and end dates. Current statements hide rows dated after today. All
		/// other statement types show every date.
		/// </summary>
		public bool mayNotShow(DateTime pDate, DateTime pStartDate, DateTime pEndDate, SdhHTMLDoc.StatementType pStatementType)
		{
			if (pStatementType == SdhHTMLDoc.StatementType.Custom)
			{
				// Comparing .Date on all three values makes the test whole-day and inclusive at
				// both ends: a row at 23:59 on the end date is still inside, and one at 00:01 the
				// day after is outside.
				if (pDate.Date > pEndDate.Date || pDate.Date < pStartDate.Date)
					return true;
			}

			// pDate.Date is midnight of its day and is compared with the current time. Any time
			// today therefore passes and any time tomorrow fails.
			if (pStatementType == SdhHTMLDoc.StatementType.Current && pDate.Date > DateTime.Now)
				return true;

			return false;
		}

		#region PDF Payment Link

		/// <summary>
		/// Builds the readable payment description: the type, a folio part when there is a
		/// reservation, then the venue ID immediately followed by the current time as six digits.
		/// Example: type Payment, reservation 123, venue 4 at 10:15:30 gives 'Payment - Folio 123 -
		/// 4101530'; reservation 0 gives 'Payment - 4101530'.
		/// </summary>
		private string getReference(string pType, int pReservationID)
		{
			if (pReservationID > 0)
			{
				return pType + " - Folio " + pReservationID.ToString() + " - " + mActiveVenue.VenueID.ToString() + DateTime.Now.ToString("HHmmss");
			}
			else
			{
				return pType + " - " + mActiveVenue.VenueID.ToString() + DateTime.Now.ToString("HHmmss");
			}
		}

        /// <summary>
        /// Builds the payment reference: 'V' plus the venue ID of the cache's current active venue,
        /// then '-R' with the reservation ID and '-A' with the account ID when each is above zero,
        /// then a dash and a timestamp. Example: venue 4, reservation 123, account 0 gives
        /// 'V4-R123-' followed by the timestamp.
        /// </summary>
        private string getBidvestReferenceNumber(int pResID, int pAccID, int pCntID)
        {
            string reference = "V" + SdlCache.ActiveVenue.VenueID.ToString();

            if(pResID > 0)
            {
                reference += "-R" + pResID.ToString();
            }

            if(pAccID > 0)
            {
                reference += "-A" + pAccID.ToString();
            }

            // In .NET custom date formats ':' stands for the culture's time separator, so the
            // colons print as that culture's character; '-' is literal.
            reference += "-" + DateTime.Now.ToString("yyyy:MM:dd-HH:mm:ss");

            return reference;
        }

		#endregion

		/// <summary>
		/// Wraps pValue in a td cell with the given colspan and lower-cased text alignment. pValue
		/// is inserted as it is, so callers HTML-encode free text themselves and pass markup such
		/// as package details or &amp;nbsp; through unchanged.
		/// </summary>
		private string getTableData(string pValue, bool pShowBorder, string pAlign, int colspan = 1)
		{
            return "<td colspan=\"" + colspan.ToString() + "\" style=\"vertical-align:top; font-family: Arial, Helvetica, sans-serif; word-break: break-all; text-align:" + pAlign.ToLower() + ";\">" + pValue + "</td>";
		}

        /// <summary>
        /// Produces the same cell markup as getTableData; only the default colspan differs (2
        /// instead of 1), and every call in this class passes 2 explicitly.
        /// </summary>
        private string getTableData2(string pValue, bool pShowBorder, string pAlign, int colspan = 2)
        {
            return "<td colspan=\"" + colspan.ToString() + "\" style=\"vertical-align:top; font-family: Arial, Helvetica, sans-serif; word-break: break-all; text-align:" + pAlign.ToLower() + ";\">" + pValue + "</td>";
        }

		/// <summary>
		/// Builds the six-column on-screen transaction table (Date, Description, Qty, Unit Price,
		/// tax, Total; widths 14+36+5+16+13+16 = 100%). It walks the list twice, first for product
		/// and levy rows, then for payment and expense rows, so charges come before payments
		/// whatever their order in pTrans. A row carrying both kinds of ID would be listed in both
		/// passes. Tax and amount totals cover both passes.
		/// </summary>
		private string getTransactions(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans)
		{
			string bgcol = "#eeeeee";
			string fontcol = "##000000";

			string html = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + bgcol + "; width:100%\">";
			html += "<tbody>";

			html += "<tr>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:14%\"><span style=\"color:" + fontcol + "\">Date</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:36%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:center; vertical-align:middle; width:5%\"><span style=\"color:" + fontcol + "\">Qty</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + fontcol + "\">Unit Price</span></th>";
			// The tax column heading is the venue's default tax name taken from the cache.
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:13%\"><span style=\"color:" + fontcol + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + fontcol + "\">Total</span></th>";
			html += "</tr>";

			decimal ph_Tax = 0;
			decimal ph_Amount = 0;

			bool InvoiceFound = false;
            // Two venue settings send every row down the summarised description path: a conference
            // setup whose ConfPackagesSummariseBy is negative, or InvoiceSummarisePackages being
            // false. Otherwise only rows with a negative package ID take that path.
            bool summariseServices = mActiveVenue.ConfInvoiceSetup != null && mActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy < 0;
            bool summariseServicesInvoice = !mActiveVenue.InvoiceSummarisePackages;

            if (pTrans != null)
			{
				// One SdhMonthRates instance serves as a cache across rows. It is reloaded only
				// when it is empty or its first rate value belongs to a different package, so
				// consecutive rows of one package reuse the month loaded for the first of them.
				SdhMonthRates MonthRate = new SdhMonthRates();
				//transactions - accommodation

				foreach (SdhTransaction.sTransDispInfo T in pTrans)
				{
                    // Levy rows are listed with the charges in this table, while the PDF tables
                    // list only product rows in their charge section.
                    if (T.mProductID > 0 || T.mLevyID > 0)
                    {
                        html += "<tr>";
                        html += getTableData(T.mDateEffectiveShort, true, "left");

                        string ph_desc = "";
                        // The non-short-circuit | evaluates all three operands. Since they are
                        // plain booleans with no side effects, the result equals that of ||.
                        if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices)
                        {
                            if(T.mPackageID > 0)
                            {
                                int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                {
                                    // Month and year for the load come from the row's effective
                                    // date.
                                    MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                // for packate with product detail show summarised details per product
                                string ph_package_row = "";
                                // Detail text comes from the month rates only when the package ID
                                // is above 1, the document type allows package details, and the
                                // row is not a levy. Non-accommodation products match on product
                                // ID and accommodation on product type, so all accommodation rows
                                // of one type share one description. FirstOrDefault takes the
                                // first match in the loaded list.
                                if (T.mPackageID > 1 && mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0)
                                {
                                    if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    }
                                    else
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                    }
                                }
                                // When detail text exists, the description becomes the encoded
                                // transaction description in bold, a line break, and then the
                                // detail text inserted unencoded. Otherwise only the encoded
                                // description is used.
                                if (!string.IsNullOrEmpty(ph_package_row))
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += ph_package_row;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }
                        else //get package details if any
                        {
                            // Non-summarised path. It looks through the cached rate names for the
                            // first package rate name that matches the row's rate name ID and has
                            // non-empty PackageDetails. That text is used the same way as the
                            // month-rate detail; a null rate-name cache leaves only the plain
                            // description.
                            string dets = "";
                            // for packages with product details show summary details if summarise is selected for individual product
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null)
                            {
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                    {
                                        dets = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }
                            if (dets.Length > 0)
                            {
                                ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                ph_desc += dets;
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }

                        html += getTableData(ph_desc, true, "left");
                        // Qty uses the general format. Money cells put the venue currency symbol
                        // as a literal prefix in a custom format with two decimals and group
                        // separators: symbol R and 1234.5 give R1,234.50 under a culture with
                        // comma grouping.
                        html += getTableData(T.mQuantity.ToString(""), true, "center");
                        html += getTableData(T.mUnitPrice.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right");
                        html += getTableData(T.mTax.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right");
                        html += getTableData(T.mAmount.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right");

                        // Totals include every row from both passes, so payments stored as
                        // negative amounts lower the closing total.
                        ph_Tax += T.mTax;
                        ph_Amount += T.mAmount;

                        InvoiceFound = true;
                        html += "</tr>";
                    }
				}

				// A blank full-width row (colspan 6) separates charges from payments, but only
				// when at least one charge row was written.
				if (InvoiceFound)
				{
					html += "<tr>";
					html += getTableData("&nbsp;", false, "left", 6);
					html += "</tr>";
				}


				//Other Transactions
				foreach (SdhTransaction.sTransDispInfo T in pTrans)
				{
                    // Second pass. Payments show their bank date and expenses their effective
                    // date; the description logic and money cells are the same as in the first
                    // pass.
                    if (T.mPaymentTypeID > 0 || T.mExpenseTypeID > 0) // add expenses for summary as well
                    {
                        html += "<tr>";
                        if (T.mPaymentTypeID > 0)
                        {
                            html += getTableData(T.mBankDateShort, true, "left");
                        }
                        else
                        {
                            html += getTableData(T.mDateEffectiveShort, true, "left");
                        }

                        string ph_desc = "";
                        // Description building repeats the first pass with one difference: here
                        // the month-rate detail does not require a package ID above 1.
                        if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices)
                        {
                            if (T.mPackageID > 0)
                            {
                                int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                {
                                    MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                // for packate with product detail show summarised details per product
                                string ph_package_row = "";
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0)
                                {
                                    if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    }
                                    else
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                    }
                                }
                                if (!string.IsNullOrEmpty(ph_package_row))
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += ph_package_row;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }
                        else //get package details if any
                        {
                            string dets = "";
                            // for packages with product details show details if summarise is selected for individual product
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null)
                            {
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                    {
                                        dets = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }
                            if (dets.Length > 0)
                            {
                                ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                ph_desc += dets;
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }

                        html += getTableData(ph_desc, true, "left");
                        html += getTableData(T.mQuantity.ToString(""), true, "center");
                        html += getTableData(T.mUnitPrice.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right");
                        html += getTableData(T.mTax.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right");
                        html += getTableData(T.mAmount.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right");

                        ph_Tax += T.mTax;
                        ph_Amount += T.mAmount;

                        InvoiceFound = true;
                        html += "</tr>";
                    }
				}
			}

			html += "<tr>";
			html += "<th colspan=\"4\" style=\"background-color:" + fontcol + "\"></th>";
			// Closing row: four empty header cells, then the tax total and the grand total of
			// every listed row, both in the venue currency format.
			html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + ph_Tax.ToString(mActiveVenue.CurrencySymbol + "##,###0.00") + "</span></th>";
			html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + ph_Amount.ToString(mActiveVenue.CurrencySymbol + "##,###0.00") + "</span></th>";
			html += "</tr>";
			html += "</tbody>";
			html += "</table>";

			return html;
		}

		/// <summary>
		/// Builds the PDF transaction table and its summary. Product rows come first with an
		/// optional sub-total, then expense rows, then payment rows with a combined sub-total, then
		/// a Balance row. When the venue enables ShowSummary it adds Sales Excl, Expenses Excl, one
		/// row per levy, tax, Sub-Total, Payments and a final Balance. Column layout depends on
		/// mShowLocalRates, on whether any row carries a levy, and on whether foreign currency is
		/// active, and every row follows the same layout so the cells line up.
		/// </summary>
		private string getTransactionsPDF(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans, SdhReservation pRes)
		{
			//here 22/05/17 - add foreign rates
			string bgcol = "#eeeeee";
			string fontcol = "##000000";
            bool displayLevyColumn = false;

			// The alternative rate is refreshed only when foreign currency is active. Without it,
			// no alternative value is written, so the earlier rate never shows.
			if (this.mActiveVenue.ActivateForeignCurrency)
			{
				this.mAltCurrencyRate = SdhReservation.GetAltCurrRateFromBooking(pRes);
			}

            if (pTrans != null)
            {
                // displayLevyColumn ends true as soon as one row has a non-zero levy, because the
                // loop stops there. With no such row, or a null list, it stays false and the levy
                // column is left out of every row.
                foreach (SdhTransaction.sTransDispInfo T in pTrans)
                {
                    displayLevyColumn = T.mLevies != 0;
                    if (displayLevyColumn)
                    {
                        break;
                    }
                }
                foreach (SdhTransaction.sTransDispInfo T in pTrans)
                {
                    if(T.mTax != 0)
                    {
                        break;
                    }
                }
            }

            // Short-circuit || reads ExcludeLocalPricePDF from the reservation only when foreign
            // currency is active.
            mShowLocalRates = !this.mActiveVenue.ActivateForeignCurrency || !pRes.ExcludeLocalPricePDF;

            string html = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + bgcol + "; width:100%\">";
			html += "<tbody>";

			html += "<tr>";
            // Header widths always sum to 100%. With local rates, Description takes 32, 42 or 52%
            // depending on foreign currency and the levy column: foreign with a levy gives
            // 12+32+12+10+12+12+10, and no foreign without a levy gives 12+52+12+12+12+0.
            if (mShowLocalRates)
            {
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">Date</span></th>";
                if (this.mActiveVenue.ActivateForeignCurrency)
                {
                    if (displayLevyColumn)
                    {
                        html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:32%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                    }
                    else
                    {
                        html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:42%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                    }
                }
                else
                {
                    if (displayLevyColumn)
                    {
                        html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:42%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                    }
                    else
                    {
                        html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:52%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                    }
                }
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">Price (Excl)</span></th>";
                if (displayLevyColumn)
                {
                    html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + fontcol + "\">Levy (Excl)</span></th>";
                }
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">Total Price</span></th>";
            }
            else
            {
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">Date</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:60%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                // Without local rates the layout is Date 12%, Description 60%, a blank 18% column
                // and the alternative 10%. The blank column keeps the alternative-currency column
                // last.
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:18%\"><span style=\"color:" + fontcol + "\">&nbsp</span></th>";
            }
            if (this.mActiveVenue.ActivateForeignCurrency)
            {
				// The alternative column is headed with the venue's alternative currency name.
				// Without foreign currency, a zero-width empty heading keeps the column count
				// equal to that of the data rows, which always end in a cell for it.
				html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + fontcol + "\">" + this.mActiveVenue.AlternativeCurrencyName + "</span></th>";
			}
			else
			{
				html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:0%\"><span style=\"color:" + fontcol + "\"></span></th>";
			}
			html += "</tr>";

			// ph_Price, ph_Levies, ph_Fees and ph_Amount sum the product rows. The subtotal
			// variables sum expense and payment rows separately, and the summary variables are
			// derived at the end from both groups.
			decimal ph_Price = 0, ph_Levies = 0, ph_Amount = 0, ph_Fees = 0;
            decimal ph_subtotalPrice = 0, ph_subtotalLevies = 0, ph_subtotalAmount = 0, ph_subtotalExpensePrice = 0, ph_subtotalExpenseAmount = 0;
			decimal ph_subtotalVAT = 0, ph_subtotalExpenseVAT = 0;
			decimal ph_subtotalExcl = 0, ph_summaryVAT = 0, ph_summaryAmount = 0, ph_Balance = 0;
			decimal ph_Total = 0;

			bool InvoiceFound = false, SummaryTrans = false;
            bool summariseServices = mActiveVenue.ConfInvoiceSetup != null && mActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy < 0;
            bool summariseServicesInvoice = !mActiveVenue.InvoiceSummarisePackages;
            decimal totalTax = 0;

			if (pTrans != null)
			{
				SdhMonthRates MonthRate = new SdhMonthRates();
				//transactions - accommodation

				foreach (SdhTransaction.sTransDispInfo T in pTrans)
				{
                    // Only rows with a product ID count as charges here. A row with only a levy ID
                    // gets no row of its own unless it also has an expense or payment type.
                    if (T.mProductID > 0)
                    {
                        html += "<tr>";
                        html += getTableData(T.mDateEffectiveShort, true, "left");

                        string ph_desc = "";
                        if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices)
                        {
                            if (T.mPackageID > 0)
                            {
                                int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                {
                                    MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                // for packate with product detail show summarised details per product
                                string ph_package_row = "";
                                // In this pass the detail text needs a package ID above 1 and
                                // document-type permission; the levy-ID test used in the other
                                // passes is not applied.
                                if (T.mPackageID > 1 && mayShowPackageDetails(pHTMLDocType))
                                {
                                    if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    }
                                    else
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                    }
                                }
                                if (!string.IsNullOrEmpty(ph_package_row))
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += ph_package_row;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }
                        else //get package details if any
                        {
                            string dets = "";
                            // for packages with product details show summary details if summarise is selected for individual product
                            if (mayShowPackageDetails(pHTMLDocType) && SdlCache.RateNames != null)
                            {
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                    {
                                        dets = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }
                            if (dets.Length > 0)
                            {
                                ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                ph_desc += dets;
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }

                        if (mShowLocalRates)
                        {
                            html += getTableData(ph_desc, true, "left");
                            // Price (Excl) is amount minus tax, Levy (Excl) is levies minus levy
                            // taxes, the tax cell adds both taxes, and Total is amount plus
                            // levies. Example: amount 115, tax 15, levies 11.50 and levy tax 1.50
                            // give 100.00, 10.00, 16.50 and 126.50, and 100 + 10 + 16.50 = 126.50.
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount - T.mTax), true, "right");
                            if (displayLevyColumn)
                            {
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mLevies - T.mLevyTaxes), true, "right");
                            }
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mTax + T.mLevyTaxes), true, "right");
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount + T.mLevies), true, "right");
                        }
                        else
                        {
                            html += getTableData(ph_desc, true, "left");
                            // Without local rates a single blank cell stands in for the money
                            // columns, matching the blank third header.
                            html += getTableData("&nbsp;", false, "left");
                        }
                        if (this.mActiveVenue.ActivateForeignCurrency)
                        {
                            // The alternative cell converts the row total including levies at the
                            // reservation's rate.
                            html += getTableData(SdlCache.GetAltCurr(T.mAmount + T.mLevies, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
                        }
                        else
                        {
                            // Without foreign currency each row still ends in an empty cell,
                            // filling the zero-width column.
                            html += getTableData("", false, "right");
                        }

                        ph_Price += T.mAmount - T.mTax;
                        ph_Levies += T.mLevies - T.mLevyTaxes;
                        ph_Fees += T.mTax + T.mLevyTaxes;
                        ph_Amount += T.mAmount + T.mLevies;

                        InvoiceFound = true;
                        html += "</tr>";
                    }
				}

				// The product sub-total row needs at least one product row and the venue's
				// ShowSubTotals. Otherwise an empty tr is written in its place.
				if (InvoiceFound && this.mActiveVenue.ShowSubTotals)
				{
					html += "<tr>";
                    if (mShowLocalRates)
                    {
                        // One empty cell plus the Sub-Total label fill the Date and Description
                        // columns, so the sums sit under Price, Levy, tax and Total.
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Price) + "</span></th>";
                        if (displayLevyColumn)
                        {
                            html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Levies) + "</span></th>";
                        }
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Fees) + "</span></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Amount) + "</span></th>";
                    }
                    else
                    {
                        html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                    }
					if (this.mActiveVenue.ActivateForeignCurrency)
					{
						html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Amount, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
					}
					else
					{
						html += "<th style=\"background-color:" + fontcol + "\"></th>";
					}
					html += "</tr>";
				}
				else
				{
					html += "<tr>";
					html += "</tr>";
				}

				if (InvoiceFound)
				{
					html += "<tr>";
					// This spacer spans seven columns, the widest the layout can get: Date,
					// Description, Price, Levy, tax, Total and the alternative column.
					html += getTableData("&nbsp;", false, "left", 7);
					html += "</tr>";
				}


				//Other Transactions - Expense Transactions
				if (pTrans != null)
				{
					// The expense and payment passes start with a fresh month-rate cache, so a
					// package already loaded in the product pass is loaded again when first
					// needed.
					MonthRate = new SdhMonthRates();
					foreach (SdhTransaction.sTransDispInfo T in pTrans)
					{
                        // The inner test repeats the outer one, so expense rows always show their
                        // effective date.
                        if (T.mExpenseTypeID > 0) // add expenses for summary as well
                        {
                            html += "<tr>";
                            if (T.mExpenseTypeID > 0)
                            {
                                html += getTableData(T.mDateEffectiveShort, true, "left");
                            }

                            string ph_desc = "";
                            if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices)
                            {
                                if (T.mPackageID > 0)
                                {
                                    int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                    if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                    {
                                        MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                    }

                                    // for packate with product detail show summarised details per product
                                    string ph_package_row = "";
                                    if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0)
                                    {
                                        if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                        {
                                            ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                        }
                                        else
                                        {
                                            ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(ph_package_row))
                                    {
                                        ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                        ph_desc += ph_package_row;
                                    }
                                    else
                                    {
                                        ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                    }
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else //get package details if any
                            {
                                string dets = "";
                                // for packages with product details show details if summarise is selected for individual product
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null)
                                {
                                    foreach (SdhRateName rn in SdlCache.RateNames)
                                    {
                                        if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                        {
                                            dets = rn.PackageDetails;
                                            break;
                                        }
                                    }
                                }
                                if (dets.Length > 0)
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += dets;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }

                            if (mShowLocalRates)
                            {
                                html += getTableData(ph_desc, true, "left");
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount - T.mTax), true, "right");
                                if (displayLevyColumn)
                                {
                                    // Expense rows leave the levy cell blank when that column
                                    // exists. Their tax cell shows only T.mTax and their total
                                    // only T.mAmount, without levies.
                                    html += getTableData("&nbsp;", false, "left");
                                }
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mTax), true, "right");
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right");
                            }
                            else
                            {
                                html += getTableData(ph_desc, true, "left");
                                html += getTableData("&nbsp;", false, "left");
                            }
                            
                            if (this.mActiveVenue.ActivateForeignCurrency)
                            {
                                // Expense rows convert the amount alone into the alternative
                                // currency.
                                html += getTableData(SdlCache.GetAltCurr(T.mAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
                            }
                            else
                            {
                                html += getTableData("", false, "right");
                            }

                            // Expense sums feed Expenses Excl in the summary and, together with
                            // payment sums, the second sub-total row.
                            ph_subtotalExpensePrice += T.mAmount - T.mTax;
                            ph_subtotalExpenseVAT += T.mTax;
                            ph_subtotalExpenseAmount += T.mAmount;

                            ph_subtotalLevies += T.mAmount - T.mTax;


                            SummaryTrans = true;
                            html += "</tr>";

                        }
					}

					//Other Transactions - Payment Transactions
					foreach (SdhTransaction.sTransDispInfo T in pTrans)
					{
                        // Payment rows show the bank date and are built with the same description
                        // and cell logic as expenses.
                        if (T.mPaymentTypeID > 0)
                        {
                            html += "<tr>";
                            if (T.mPaymentTypeID > 0)
                            {
                                html += getTableData(T.mBankDateShort, true, "left");
                            }
                            else
                            {
                                html += getTableData(T.mDateEffectiveShort, true, "left");
                            }

                            string ph_desc = "";
                            if (T.mPackageID < 0  | summariseServicesInvoice | summariseServices)
                            {
                                if (T.mPackageID > 0)
                                {
                                    int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                    if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                    {
                                        MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                    }

                                    // for packate with product detail show summarised details per product
                                    string ph_package_row = "";
                                    if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0)
                                    {
                                        if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                        {
                                            ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                        }
                                        else
                                        {
                                            ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(ph_package_row))
                                    {
                                        ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                        ph_desc += ph_package_row;
                                    }
                                    else
                                    {
                                        ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                    }
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else //get package details if any
                            {
                                string dets = "";
                                // for packages with product details show details if summarise is selected for individual product
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null)
                                {
                                    foreach (SdhRateName rn in SdlCache.RateNames)
                                    {
                                        if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                        {
                                            dets = rn.PackageDetails;
                                            break;
                                        }
                                    }
                                }
                                if (dets.Length > 0)
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += dets;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }

                            if (mShowLocalRates)
                            {
                                html += getTableData(ph_desc, true, "left");
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount - T.mTax), true, "right");
                                if (displayLevyColumn)
                                {
                                    html += getTableData("&nbsp;", false, "left");
                                }
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mTax), true, "right");
                                html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right");
                            }
                            else
                            {
                                html += getTableData(ph_desc, true, "left");
                                html += getTableData("&nbsp;", false, "left");
                            }
                            
                            if (this.mActiveVenue.ActivateForeignCurrency)
                            {
                                html += getTableData(SdlCache.GetAltCurr(T.mAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
                            }
                            else
                            {
                                html += getTableData("", false, "right");
                            }


                            // Payment sums are kept apart from expense sums because the summary
                            // shows them on a Payments row of their own and adds them to the final
                            // Balance.
                            ph_subtotalPrice += T.mAmount - T.mTax;
                            ph_subtotalVAT += T.mTax;
                            ph_subtotalAmount += T.mAmount;

                            SummaryTrans = true;
                            html += "</tr>";
                        }
					}
					// Combines the expense and payment sums into the excl, tax and amount figures
					// of the second sub-total row.
					ph_subtotalExcl += ph_subtotalExpensePrice + ph_subtotalPrice;
					totalTax += ph_subtotalVAT + ph_subtotalExpenseVAT;
					ph_Total += ph_subtotalAmount + ph_subtotalExpenseAmount;


					// The combined sub-total row needs at least one expense or payment row and the
					// venue's ShowSubTotals; otherwise an empty tr is written.
					if (SummaryTrans && this.mActiveVenue.ShowSubTotals)
					{
						html += "<tr>";
                        if (mShowLocalRates)
                        {
                            html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                            html += "<th colspan=\"1\" style=\"font-style: bold; text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                            html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_subtotalExcl) + "</span></th>";
                            if (displayLevyColumn)
                            {
                                // The levy column gets a blank cell in this row, since expense and
                                // payment sums carry no levy figure.
                                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">&nbsp</span></th>";
                            }
                            html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(totalTax) + "</span></th>";
                            html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Total) + "</span></th>";
                        }
                        else
                        {
                            html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                            html += "<th style=\"font-style: bold; text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                        }
						if (this.mActiveVenue.ActivateForeignCurrency)
						{
							html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Total, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
						}
						else
						{
							html += "<th style=\"background-color:" + fontcol + "\"></th>";
						}
						html += "</tr>";
					}
					else
					{
						html += "<tr>";
						html += "</tr>";
					}
				}
			}

			// The first Balance row covers everything listed: product amounts with levies plus
			// expense and payment amounts as stored. Example: products 126.50, expenses 50.00 and
			// a payment of -100.00 give 76.50.
			ph_Total += ph_Amount;

			html += "<tr>";
            if (mShowLocalRates)
            {
                // Empty cells cover Date, Description and Price, plus Levy when present, so the
                // label lands under the tax column and the value under Total.
                html += "<th colspan=\"3\" style=\"border-top:solid; background-color:" + fontcol + "\"></th>";
                if (displayLevyColumn)
                {
                    html += "<th colspan=\"1\" style=\"border-top:solid; background-color:" + fontcol + "\"></th>";
                }
                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Total) + "</span></th>";
            }
            else
            {
                html += "<th colspan=\"2\" style=\"border-top:solid; background-color:" + fontcol + "\"></th>";
                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
            }
            if (this.mActiveVenue.ActivateForeignCurrency)
			{
				html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Total, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
			}
			else
			{
				html += "<th style=\"border-top:solid; background-color:" + fontcol + "\"></th>";
			}
			html += "</tr>";


			// The summary block appears only when the venue enables it, and every summary value is
			// computed inside it.
			if (this.mActiveVenue.ShowSummary)
			{


				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"3\" style=\"background-color:" + fontcol + "\"></th>";
                    if (displayLevyColumn)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                    }
                    // Sales Excl is ph_Price, the excl-price sum of the product rows.
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Sales Excl</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Price) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Sales Excl</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Price, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    if (displayLevyColumn)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                    }
                    // The Expenses Excl label spans two columns and the empty cell before it one
                    // column less than elsewhere, so the row keeps the table's width: 2+1+2+1+1 =
                    // 7 with the levy column.
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Expenses Excl</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_subtotalExpensePrice) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Expenses Excl</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_subtotalExpensePrice, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";
				// Levies are summarised only for a non-null list, and the scan reads the
				// underlying records in each row's mTransacts, not the display totals.
				if (pTrans != null)
				{
					//add levies
					Levy ph_levy;
					// ph_checked_ids makes each levy ID be totalled once. The first time an ID
					// appears, a full pass over all records sums every record with that ID, so the
					// cost grows with the square of the record count.
					List<Levy> ph_levies = new List<Levy>();
					List<int> ph_checked_ids = new List<int>();

                    foreach (SdhTransaction.sTransDispInfo T in pTrans)
                    {
                        foreach (SdhTransaction T1 in T.mTransacts)
                        {
                            if (T1.LevyID > 0 && !ph_checked_ids.Contains(T1.LevyID)) //is this a levy transaction
                            {
                                ph_levy = new Levy();
                                ph_levy.LevyID = T1.LevyID;
                                ph_checked_ids.Add(T1.LevyID);
                                foreach (SdhTransaction.sTransDispInfo T2 in pTrans)
                                {
                                    foreach (SdhTransaction T3 in T2.mTransacts)
                                    {
                                        if (T3.LevyID == T1.LevyID)
                                        {
                                            ph_levy.Amount += T3.Amount;
                                            ph_levy.Amount -= T3.Tax1; //only include tax at this stage so that the base amount can be calculated later
                                            ph_levy.LevyTax += T3.Tax1;

                                        }
                                    }
                                }
                                // Only levies with a positive net total (amount minus tax) are
                                // kept. A levy netting to zero or below is left out of the rows
                                // and the summary sums.
                                if (ph_levy.Amount > 0)
                                {
                                    // Levy is a struct, so Add stores a copy. It is added only
                                    // after its sums are complete, and any later change to ph_levy
                                    // would not reach the list.
                                    ph_levies.Add(ph_levy);
                                }
                            }

                        }
                    }
					//show the levies
					foreach (Levy l in ph_levies)
					{
						// A levy row has blank cells up to the name, the name in a two-column cell
						// ending under the tax column, and the net levy amount under Total. With
						// the levy column that is 1+1+1+2+1 plus the alternative cell.
						html += "<tr style=\"overflow:hidden; font-weight: bold;\">";
                        if (mShowLocalRates)
                        {
                            html += getTableData("&nbsp;", false, "right");
                            if (displayLevyColumn)
                            {
                                html += getTableData("&nbsp;", false, "right");
                            }
                            html += getTableData("&nbsp;", false, "right");
                            html += getTableData2(SdhLevies.GetLevyName(l.LevyID), false, "right", 2);
                            html += getTableData(SdlCache.FormatToCurrencyString(l.Amount), true, "right");
                        }
                        else
                        {
                            // Without local rates, a two-column blank and the name fill the first
                            // three columns before the alternative cell.
                            html += getTableData2("&nbsp;", false, "right", 2);
                            html += getTableData(SdhLevies.GetLevyName(l.LevyID), false, "right");
                        }
                        
                        if (this.mActiveVenue.ActivateForeignCurrency)
						{
							html += getTableData(SdlCache.GetAltCurr(l.Amount, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
						}
						else
						{
							html += getTableData("", false, "right");
						}
						// Each listed levy amount is also added to ph_subtotalLevies, which goes
						// into the Sub-Total below.
						ph_subtotalLevies += l.Amount;
						InvoiceFound = true;
						html += "</tr>";
					}
				}

				// The summary tax is the product-row taxes including levy taxes (ph_Fees) plus the
				// expense and payment taxes.
				ph_summaryVAT += ph_Fees + totalTax;
				// Sub-Total adds ph_Price, ph_subtotalLevies and the summary tax; at this point
				// ph_subtotalLevies holds the expense excl prices added in the expense pass plus
				// every listed levy. Example: sales 100, expense excl 40, one levy of 10 and
				// summary tax 22.50 give 172.50.
				ph_summaryAmount += ph_Price + ph_subtotalLevies + ph_summaryVAT;
				// The summary Balance adds the payment sum to the Sub-Total; with payments of -100
				// the example above gives 72.50.
				ph_Balance += ph_summaryAmount + ph_subtotalAmount;

				// A tax row appears only for a positive summary tax; zero or negative tax yields
				// an empty tr.
				if (ph_summaryVAT > 0)
				{
					html += "<tr>";
                    if (mShowLocalRates)
                    {
                        html += "<th colspan=\"3\" style=\"background-color:" + fontcol + "\"></th>";
                        if (displayLevyColumn)
                        {
                            html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                        }
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_summaryVAT) + "</span></th>";
                    }
                    else
                    {
                        html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                    }
					if (this.mActiveVenue.ActivateForeignCurrency)
					{
						html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_summaryVAT, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
					}
					else
					{
						html += "<th style=\"background-color:" + fontcol + "\"></th>";
					}
					html += "</tr>";
				}
				else
				{
					html += "<tr>";
					html += "</tr>";
				}

				// The Sub-Total row has a top border, and the Payments and Balance rows below have
				// bottom borders.
				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"3\" style=\"background-color:" + fontcol + "\"></th>";
                    if (displayLevyColumn)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                    }
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">Sub-Total</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_summaryAmount) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">Sub-Total</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_summaryAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"3\" style=\"background-color:" + fontcol + "\"></th>";
                    if (displayLevyColumn)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                    }
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Payments</span></th>";
                    // Payments shows the payment-pass amount sum as stored.
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_subtotalAmount) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Payments</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_subtotalAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}

				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"3\" style=\"background-color:" + fontcol + "\"></th>";
                    if (displayLevyColumn)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                    }
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
                    // This final Balance is the summary Sub-Total plus payments. The first Balance
                    // row above is built from product amounts with levies plus expense and payment
                    // amounts, so the two rows use different inputs.
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Balance) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Balance, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";
			}

			html += "</tbody>";
			html += "</table>";

			return html;
		}

		/// <summary>
		/// Narrower PDF variant with Date, Description, Price (Excl), Price (Incl) and the
		/// alternative column (12+50+18+10+10 = 100%). It follows the pass order and summary
		/// arithmetic of getTransactionsPDF but has no levy or tax columns. The product Price
		/// (Incl) cell includes levies, while expense and payment cells do not.
		/// </summary>
		private string getTransactionsPDF2(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans, SdhReservation pRes)
		{
            //for agent invoices - summary totals misleading as excludes service charges, fees etc but can't remove only fees and levies because of confirmation letter
			//here 22/05/17 - add foreign rates
			string bgcol = "#eeeeee";
			string fontcol = "##000000";

			if (this.mActiveVenue.ActivateForeignCurrency)
			{
				this.mAltCurrencyRate = SdhReservation.GetAltCurrRateFromBooking(pRes);
			}
            bool displayLevyColumn = true;
			if (pTrans != null)
			{
                foreach (SdhTransaction.sTransDispInfo T in pTrans)
                {
                    displayLevyColumn = T.mLevies != 0;
                    if (displayLevyColumn)
                    {
                        break;
                    }
                }
                foreach (SdhTransaction.sTransDispInfo T in pTrans)
                {
                    if (T.mTax != 0)
                    {
                        break;
                    }
                }
            }

            // Same rule as in getTransactionsPDF. For one venue and reservation both builders
            // compute the same value, so the field ends the same whichever ran last.
            mShowLocalRates = !this.mActiveVenue.ActivateForeignCurrency || !pRes.ExcludeLocalPricePDF;

            string html = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + bgcol + "; width:100%\">";
			html += "<tbody>";

			html += "<tr>";
            if (mShowLocalRates)
            {
				html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">Date</span></th>";
				html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:50%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:18%\"><span style=\"color:" + fontcol + "\">Price (Excl)</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + fontcol + "\">Price (Incl)</span></th>";
            }
            else
            {
                // Without local rates the layout matches getTransactionsPDF: Date 12%, Description
                // 60%, a blank 18% column and the alternative 10%.
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + fontcol + "\">Date</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:60%\"><span style=\"color:" + fontcol + "\">Description</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:18%\"><span style=\"color:" + fontcol + "\">&nbsp</span></th>";
            }
            if (this.mActiveVenue.ActivateForeignCurrency)
			{
				html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + fontcol + "\">" + this.mActiveVenue.AlternativeCurrencyName + "</span></th>";
			}
			else
			{
				html += "<th style=\"background-color:" + fontcol + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:0%\"><span style=\"color:" + fontcol + "\"></span></th>";
			}
			html += "</tr>";

			decimal ph_Price = 0, ph_Levies = 0, ph_Amount = 0, ph_Fees = 0;
			decimal ph_subtotalPrice = 0, ph_subtotalLevies = 0, ph_subtotalAmount = 0, ph_subtotalExpensePrice = 0, ph_subtotalExpenseAmount = 0;
			decimal ph_subtotalVAT = 0, ph_subtotalExpenseVAT = 0;
			decimal ph_subtotalExcl = 0, ph_summaryVAT = 0, ph_summaryAmount = 0, ph_Balance = 0;
			decimal ph_Total = 0;
			decimal totalTax = 0;

			bool InvoiceFound = false, SummaryTrans = false;
            bool summariseServices = mActiveVenue.ConfInvoiceSetup != null && mActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy < 0;
            bool summariseServicesInvoice = !mActiveVenue.InvoiceSummarisePackages;

			if (pTrans != null)
			{
				SdhMonthRates MonthRate = new SdhMonthRates();
				//transactions - accommodation

				foreach (SdhTransaction.sTransDispInfo T in pTrans)
				{
                    if (T.mProductID > 0)
                    {
                        html += "<tr>";
                        html += getTableData(T.mDateEffectiveShort, true, "left");

                        string ph_desc = "";
                        if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices)
                        {
                            if (T.mPackageID > 0)
                            {
                                int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                {
                                    MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                // for packate with product detail show summarised details per product
                                string ph_package_row = "";
                                // Detail text needs a package ID above 1 here; this pass applies
                                // no levy-ID test.
                                if (mayShowPackageDetails(pHTMLDocType) && T.mPackageID > 1)
                                {
                                    if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    }
                                    else
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                    }
                                }
                                if (!string.IsNullOrEmpty(ph_package_row))
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += ph_package_row;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }
                        else //get package details if any
                        {
                            string dets = "";
                            // for packages with product details show summary details if summarise is selected for individual product
                            if (mayShowPackageDetails(pHTMLDocType) && SdlCache.RateNames != null)
                            {
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                    {
                                        dets = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }
                            if (dets.Length > 0)
                            {
                                ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                ph_desc += dets;
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }

                        if (mShowLocalRates)
                        {
                            html += getTableData(ph_desc, true, "left");
                            // The two local cells are amount minus tax and amount plus levies.
                            // With amount 115, tax 15 and levies 11.50 they read 100.00 and
                            // 126.50; levy tax is not shown on its own.
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount - T.mTax), true, "right");
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount + T.mLevies), true, "right");
                        }
                        else
                        {
                            html += getTableData(ph_desc, true, "left");
                            html += getTableData("&nbsp;", false, "left");
                        }
                        
                        if (this.mActiveVenue.ActivateForeignCurrency)
                        {
                            html += getTableData(SdlCache.GetAltCurr(T.mAmount + T.mLevies, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
                        }
                        else
                        {
                            html += getTableData("", false, "right");
                        }

                        // The product sums are kept in full, including ph_Levies and ph_Fees,
                        // because the summary tax and Sub-Total below use them although no column
                        // shows them.
                        ph_Price += (T.mAmount - T.mTax);
                        ph_Levies += (T.mLevies - T.mLevyTaxes);
                        ph_Fees += (T.mTax + T.mLevyTaxes);
                        ph_Amount += (T.mAmount + T.mLevies);

                        InvoiceFound = true;
                        html += "</tr>";
                    }
				}

				// The product sub-total row fills Date and Description, then the excl and incl
				// sums, then the alternative cell, matching the five-column header.
				if (InvoiceFound && this.mActiveVenue.ShowSubTotals)
				{
					html += "<tr>";
                    if (mShowLocalRates)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Price) + "</span></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Amount) + "</span></th>";
                    }
                    else
                    {
                        html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                    }
					if (this.mActiveVenue.ActivateForeignCurrency)
					{
						html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Amount, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
					}
					else
					{
						html += "<th style=\"background-color:" + fontcol + "\"></th>";
					}
					html += "</tr>";
				}
				else
				{
					html += "<tr>";
					html += "</tr>";
				}

				if (InvoiceFound)
				{
					html += "<tr>";
					// This spacer spans five columns, the full width of this layout.
					html += getTableData("&nbsp;", false, "left", 5);
					html += "</tr>";
				}
			}


			//Other Transactions - Expense Transactions
			if (pTrans != null)
			{
				// The expense and payment passes run in their own null-checked block with a fresh
				// month-rate cache.
				SdhMonthRates MonthRate = new SdhMonthRates();
				foreach (SdhTransaction.sTransDispInfo T in pTrans)
				{
                    if (T.mExpenseTypeID > 0) // add expenses for summary as well
                    {
                        html += "<tr>";
                        if (T.mExpenseTypeID > 0)
                        {
                            html += getTableData(T.mDateEffectiveShort, true, "left");
                        }

                        string ph_desc = "";
                        // summarise packages if ConfPackagesSummariseBy < 0, not only if the package id is negative
                        if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices) //when invoice set to summarise
                        {
                            if (T.mPackageID > 0)
                            {
                                int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                {
                                    MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                // for packate with product detail show summarised details per product
                                string ph_package_row = "";
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0)
                                {
                                    if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    }
                                    else
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                    }
                                }
                                if (!string.IsNullOrEmpty(ph_package_row))
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += ph_package_row;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }
                        else //get package details if any
                        {
                            string dets = "";
                            // for packages with product details show details if summarise is selected for individual product
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null)
                            {
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                    {
                                        dets = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }
                            if (dets.Length > 0)
                            {
                                ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                ph_desc += dets;
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }

                        if (mShowLocalRates)
                        {
                            html += getTableData(ph_desc, true, "left");
                            // Expense rows show excl and incl prices computed from the amount
                            // alone, without levies.
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount - T.mTax), true, "right");
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right");
                        }
                        else
                        {
                            html += getTableData(ph_desc, true, "left");
                            html += getTableData("&nbsp;", false, "left");
                        }
                        if (this.mActiveVenue.ActivateForeignCurrency)
                        {
                            html += getTableData(SdlCache.GetAltCurr(T.mAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
                        }
                        else
                        {
                            html += getTableData("", false, "right");
                        }

                        ph_subtotalExpensePrice += (T.mAmount - T.mTax);
                        ph_subtotalExpenseVAT += T.mTax;
                        ph_subtotalExpenseAmount += T.mAmount;

                        ph_subtotalLevies += (T.mAmount - T.mTax);


                        SummaryTrans = true;
                        html += "</tr>";
                    }
				}

				//Other Transactions - Payment Transactions
				foreach (SdhTransaction.sTransDispInfo T in pTrans)
				{
                    if (T.mPaymentTypeID > 0)
                    {
                        html += "<tr>";
                        if (T.mPaymentTypeID > 0)
                        {
                            // Payment rows show the bank date; their description and cells match
                            // the expense rows.
                            html += getTableData(T.mBankDateShort, true, "left");
                        }
                        else
                        {
                            html += getTableData(T.mDateEffectiveShort, true, "left");
                        }

                        string ph_desc = "";
                        if (T.mPackageID < 0 | summariseServicesInvoice | summariseServices)
                        {
                            if (T.mPackageID > 0)
                            {
                                int productTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (MonthRate.mRateVals == null || MonthRate.mRateVals[0].mRateNameID != T.mPackageID)
                                {
                                    MonthRate.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                // for packate with product detail show summarised details per product
                                string ph_package_row = "";
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0)
                                {
                                    if (SdlCache.IsTypeNonAccommodation(productTypeID))
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    }
                                    else
                                    {
                                        ph_package_row = MonthRate.mRateVals.FirstOrDefault(p => p.mProductTypeID == productTypeID).mInvoiceDescription;
                                    }
                                }
                                if (!string.IsNullOrEmpty(ph_package_row))
                                {
                                    ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                    ph_desc += ph_package_row;
                                }
                                else
                                {
                                    ph_desc += WebUtility.HtmlEncode(T.mDescription);
                                }
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }
                        else //get package details if any
                        {
                            string dets = "";
                            // for packages with product details show details if summarise is selected for individual product
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null)
                            {
                                foreach (SdhRateName rn in SdlCache.RateNames)
                                {
                                    if (rn.RateNameID == T.mRateNameID && rn.IsPackage == true && !string.IsNullOrEmpty(rn.PackageDetails))
                                    {
                                        dets = rn.PackageDetails;
                                        break;
                                    }
                                }
                            }
                            if (dets.Length > 0)
                            {
                                ph_desc += "<b>" + WebUtility.HtmlEncode(T.mDescription) + "</b><br>";
                                ph_desc += dets;
                            }
                            else
                            {
                                ph_desc += WebUtility.HtmlEncode(T.mDescription);
                            }
                        }

                        if (mShowLocalRates)
                        {
                            html += getTableData(ph_desc, true, "left");
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount - T.mTax), true, "right");
                            html += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right");
                        }
                        else
                        {
                            html += getTableData(ph_desc, true, "left");
                            html += getTableData("&nbsp;", false, "left");
                        }
                        if (this.mActiveVenue.ActivateForeignCurrency)
                        {
                            html += getTableData(SdlCache.GetAltCurr(T.mAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
                        }
                        else
                        {
                            html += getTableData("", false, "right");
                        }


                        ph_subtotalPrice += (T.mAmount - T.mTax);
                        ph_subtotalVAT += T.mTax;
                        ph_subtotalAmount += T.mAmount;

                        SummaryTrans = true;
                        html += "</tr>";
                    }
				}
				// Inputs of the second sub-total row, combining expense and payment excl prices,
				// taxes and amounts.
				ph_subtotalExcl += ph_subtotalExpensePrice + ph_subtotalPrice;
				totalTax += ph_subtotalExpenseVAT + ph_subtotalVAT;
				ph_Total += ph_subtotalAmount + ph_subtotalExpenseAmount;


				if (SummaryTrans && this.mActiveVenue.ShowSubTotals)
				{
					html += "<tr>";
                    if (mShowLocalRates)
                    {
                        html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th colspan=\"1\" style=\"font-style: bold; text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_subtotalExcl) + "</span></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Total) + "</span></th>";
                    }
                    else
                    {
                        html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"font-style: bold; text-align:right; background-color:" + fontcol + "\">Sub-Total</th>";
                    }
					if (this.mActiveVenue.ActivateForeignCurrency)
					{
						html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Total, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
					}
					else
					{
						html += "<th style=\"background-color:" + fontcol + "\"></th>";
					}
					html += "</tr>";
				}
				else
				{
					html += "<tr>";
					html += "</tr>";
				}
			}

			// The Balance row holds products with levies plus expenses and payments, as in
			// getTransactionsPDF.
			ph_Total += ph_Amount;

			html += "<tr>";
            if (mShowLocalRates)
            {
                // The label sits under Price (Excl) and the value under Price (Incl).
                html += "<th colspan=\"2\" style=\"border-top:solid; background-color:" + fontcol + "\"></th>";
                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Total) + "</span></th>";
            }
            else
            {
                html += "<th colspan=\"2\" style=\"border-top:solid; background-color:" + fontcol + "\"></th>";
                html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
            }
            if (this.mActiveVenue.ActivateForeignCurrency)
			{
				html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Total, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
			}
			else
			{
				html += "<th style=\"background-color:" + fontcol + "\"></th>";
			}
			html += "</tr>";


			// Summary rows carry the same values as in getTransactionsPDF, laid out as a
			// two-column empty cell, the label, the value and the alternative cell.
			if (this.mActiveVenue.ShowSummary)
			{
				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Sales Excl</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Price) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Sales Excl</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Price, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"1\" style=\"background-color:" + fontcol + "\"></th>";
                    // For Expenses Excl, one empty cell plus a two-column label keep the
                    // four-column width.
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Expenses Excl</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_subtotalExpensePrice) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">Expenses Excl</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_subtotalExpensePrice, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";
				if (pTrans != null)
				{
					//add levies
					Levy ph_levy;
					List<Levy> ph_levies = new List<Levy>();
					List<int> ph_checked_ids = new List<int>();

                    // Levy totals are gathered exactly as in getTransactionsPDF: from mTransacts,
                    // with one full pass per distinct levy ID and only positive net totals kept.
                    foreach (SdhTransaction.sTransDispInfo T in pTrans)
                    {
                        foreach (SdhTransaction T1 in T.mTransacts)
                        {
                            if (T1.LevyID > 0 && !ph_checked_ids.Contains(T1.LevyID)) //is this a levy transaction
                            {
                                ph_levy = new Levy();
                                ph_levy.LevyID = T1.LevyID;
                                ph_checked_ids.Add(T1.LevyID);
                                foreach (SdhTransaction.sTransDispInfo T2 in pTrans)
                                {
                                    foreach (SdhTransaction T3 in T2.mTransacts)
                                    {
                                        if (T3.LevyID == T1.LevyID)
                                        {
                                            ph_levy.Amount += T3.Amount;
                                            ph_levy.Amount -= T3.Tax1; //only include tax at this stage so that the base amount can be calculated later
                                            ph_levy.LevyTax += T3.Tax1;

                                        }
                                    }
                                }
                                if (ph_levy.Amount > 0)
                                {
                                    ph_levies.Add(ph_levy);
                                }
                            }

                        }
                    }
					//show the levies
					foreach (Levy l in ph_levies)
					{
						// A levy row has an empty cell, the name across two columns and the net
						// amount under Price (Incl), which adds up to the four local columns.
						html += "<tr style=\"font-weight: bold;\">";
                        if (mShowLocalRates)
                        {
                            html += getTableData("&nbsp;", false, "right");
                            html += getTableData2(SdhLevies.GetLevyName(l.LevyID), false, "right", 2);
                            html += getTableData(SdlCache.FormatToCurrencyString(l.Amount), true, "right");
                        }
                        else
                        {
                            html += getTableData2("&nbsp;", false, "right", 2);
                            html += getTableData(SdhLevies.GetLevyName(l.LevyID), false, "right");
                        }
                        
                        if (this.mActiveVenue.ActivateForeignCurrency)
						{
							html += getTableData(SdlCache.GetAltCurr(l.Amount, this.mAltCurrencyRate, true, this.mAltCurrSymbol), true, "right");
						}
						else
						{
							html += getTableData("", false, "right");
						}
						ph_subtotalLevies += l.Amount;
						InvoiceFound = true;
						html += "</tr>";
					}
				}


				// Summary arithmetic matches getTransactionsPDF. Tax is product and levy taxes
				// plus expense and payment taxes, Sub-Total is sales plus ph_subtotalLevies plus
				// tax, and Balance adds payments to Sub-Total.
				ph_summaryVAT += ph_Fees + totalTax;
				ph_summaryAmount += ph_Price + ph_subtotalLevies + ph_summaryVAT;
				ph_Balance += ph_summaryAmount + ph_subtotalAmount;

				// As in the other builder, a non-positive summary tax writes an empty row instead
				// of the tax row.
				if (ph_summaryVAT > 0)
				{
					html += "<tr>";
                    if (mShowLocalRates)
                    {
                        html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_summaryVAT) + "</span></th>";
                    }
                    else
                    {
                        html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                        html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                    }
					if (this.mActiveVenue.ActivateForeignCurrency)
					{
						html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_summaryVAT, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
					}
					else
					{
						html += "<th style=\"background-color:" + fontcol + "\"></th>";
					}
					html += "</tr>";
				}
				else
				{
					html += "<tr>";
					html += "</tr>";
				}

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">Sub-Total</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_summaryAmount) + "</span></th>";
                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">Sub-Total</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_summaryAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Payments</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_subtotalAmount) + "</span></th>";

                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Payments</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_subtotalAmount, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";

				html += "<tr>";
                if (mShowLocalRates)
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.FormatToCurrencyString(ph_Balance) + "</span></th>";

                }
                else
                {
                    html += "<th colspan=\"2\" style=\"background-color:" + fontcol + "\"></th>";
                    html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">Balance</span></th>";
                }
				if (this.mActiveVenue.ActivateForeignCurrency)
				{
					html += "<th style=\"background-color:" + fontcol + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + fontcol + "\">" + SdlCache.GetAltCurr(ph_Balance, this.mAltCurrencyRate, true, this.mAltCurrSymbol) + "</span></th>";
				}
				else
				{
					html += "<th style=\"background-color:" + fontcol + "\"></th>";
				}
				html += "</tr>";
			}
			html += "</tbody>";
			html += "</table>";

			return html;
		}

		/// <summary>
		/// Per-levy accumulator for the summary: Amount holds the total net of tax, and LevyTax
		/// holds the tax taken out of it. As a value type, each copy stored in a list is
		/// independent.
		/// </summary>
		private struct Levy
		{
			public int LevyID;
			public decimal Amount;
			public decimal LevyTax;
		}

		/// <summary>
		/// Assembles the message block. It starts with the venue's text for the document type, then
		/// adds banking details and the cancellation policy when the venue enables them for that
		/// type, with two line breaks between sections. Document types without a case get no type
		/// message but can still receive the other sections.
		/// </summary>
		private string getMessages(Enums.HTMLDocType pHTMLDocType, SdhReservation pRes)
		{
			string msgall = "";
			// dosep records whether a section has been written, so separators go only between
			// sections. It is still false when the switch runs, so nothing precedes the type
			// message.
			bool dosep = false;

			switch(pHTMLDocType)
			{
				// Casual invoice types share the texts of their standard counterparts. A null
				// message adds nothing, while an empty one still counts as written and puts a
				// separator before the next section.
				case Enums.HTMLDocType.TaxInvoice:
				case Enums.HTMLDocType.CasualTaxInvoice:
                    if(mActiveVenue.InvoiceMessage != null)
                    {
                        if (dosep)
                        {
                            msgall += "<br>";
                            msgall += "<br>";
                        }
                        dosep = true;
                        msgall += mActiveVenue.InvoiceMessage;
                    }
					break;
				case Enums.HTMLDocType.ProFormaInvoice:
				case Enums.HTMLDocType.CasualProFormaInvoice:
                    if(mActiveVenue.ProFormaMessage != null)
                    {
                        if (dosep)
                        {
                            msgall += "<br>";
                            msgall += "<br>";
						}
						dosep = true;
						msgall += mActiveVenue.ProFormaMessage;
                    }
					break;
				case Enums.HTMLDocType.DepositInvoice:
                    if(mActiveVenue.DepositMessage != null)
                    {
                        // Deposit placeholders: #amount# becomes the deposit with the currency
                        // symbol, a space and two decimals, so symbol R and 250 give 'R 250.00'.
                        // #date# becomes the deposit date with weekday, day, month name and year.
                        // Every occurrence is replaced, and the match is case-sensitive.
                        decimal amt = pRes.DepositAmount;
						DateTime depdat = pRes.DepositDate;
						string msg = mActiveVenue.DepositMessage;
						msg = msg.Replace("#amount#", amt.ToString(mActiveVenue.CurrencySymbol + " 0.00"));
						msg = msg.Replace("#date#", depdat.ToString("dddd dd MMMM yyyy"));

						if (dosep)
						{
							msgall += "<br>";
							msgall += "<br>";
						}
						dosep = true;
						msgall += msg;
                    }
					break;
				case Enums.HTMLDocType.Waitlist:
                    if(mActiveVenue.WaitlistMessage != null)
                    {
                        if (dosep)
                        {
                            msgall += "<br>";
                            msgall += "<br>";
                        }
                        dosep = true;
                        msgall += mActiveVenue.WaitlistMessage;
                    }
					break;
				case Enums.HTMLDocType.Quotation:
                    if(mActiveVenue.QuotationMessage != null)
                    {
                        if (dosep)
                        {
                            msgall += "<br>";
                            msgall += "<br>";
                        }
                        dosep = true;
                        msgall += mActiveVenue.QuotationMessage;
                    }
					break;
			}

			// Banking details begin with a bold heading and add one line per non-empty venue
			// field.
			if(mayShowBankingDetails(pHTMLDocType))
			{
			
				if (dosep)
				{
					msgall += "<br>";
					msgall += "<br>";
				}
				dosep = true;
				string ph_banking = "<b>Banking Details</b>";
				if (!string.IsNullOrEmpty(mActiveVenue.BankAccountHolder))
				{
					// Label and value are separated by a tab, which HTML rendering collapses into
					// ordinary whitespace.
					ph_banking += "<br/>Account Holder :\t" + mActiveVenue.BankAccountHolder;
				}
				if (!string.IsNullOrEmpty(mActiveVenue.BankName))
				{
					ph_banking += "<br/>Bank Name :\t" + mActiveVenue.BankName;
				}
				if (!string.IsNullOrEmpty(mActiveVenue.BankBranchName))
				{
					ph_banking += "<br/>Branch :\t" + mActiveVenue.BankBranchName;
				}
				if (!string.IsNullOrEmpty(mActiveVenue.BankBranchCode))
				{
					ph_banking += "<br/>Branch Code :\t" + mActiveVenue.BankBranchCode;
				}
				if (!string.IsNullOrEmpty(mActiveVenue.BankAccountNumber))
				{
					ph_banking += "<br/>Account Number :\t" + mActiveVenue.BankAccountNumber;
				}
				if (!string.IsNullOrEmpty(mActiveVenue.BankSwiftCode))
				{
					ph_banking += "<br/>Swift Code :\t" + mActiveVenue.BankSwiftCode;
				}

				if (ph_banking != null && ph_banking != "Banking Details")
				{
					msgall += ph_banking;
				}
				
			}

			// The policy is added only when the document type allows it and the venue has policy
			// text; a bold heading and a line break come before it.
			if(mayShowCancellationPolicy(pHTMLDocType))
			{
                if(mActiveVenue.CancellationPolicy != null)
                {
                    if (dosep)
                    {
						msgall += "<br>";
						msgall += "<br>";
					}
					dosep = true;
					msgall += "<b>Cancellation Policy</b>";
					msgall += "<br/>";
					msgall += mActiveVenue.CancellationPolicy;
                }
	
			}

			// Newline replacement runs last, so line breaks typed into any venue text render in
			// HTML. Carriage returns are left where they are.
			return msgall.Replace("\n", "<br>");
		}

		/// <summary>
		/// Each document type is paired with one venue banking flag. The casual invoice types share
		/// the flags of the standard ones, and any other type returns false.
		/// </summary>
		private bool mayShowBankingDetails(Enums.HTMLDocType pHTMLDocType)
		{
            if((pHTMLDocType == Enums.HTMLDocType.DepositInvoice && mActiveVenue.DepositBanking)
                || (pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && mActiveVenue.ProFormaBanking)
                || (pHTMLDocType == Enums.HTMLDocType.CasualProFormaInvoice && mActiveVenue.ProFormaBanking)
                || (pHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationBanking)
                || (pHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoiceBanking)
                || (pHTMLDocType == Enums.HTMLDocType.CasualTaxInvoice && mActiveVenue.InvoiceBanking)
                || (pHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistBanking))
            {
                return true;
            }
            return false;
		}

		/// <summary>
		/// Same pairing scheme as banking details, using the venue's cancellation flags; types
		/// outside the seven listed never show the policy.
		/// </summary>
		private bool mayShowCancellationPolicy(Enums.HTMLDocType pHTMLDocType)
		{
            if((pHTMLDocType == Enums.HTMLDocType.DepositInvoice && mActiveVenue.DepositCancel)
                || (pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && mActiveVenue.ProFormaCancel)
                || (pHTMLDocType == Enums.HTMLDocType.CasualProFormaInvoice && mActiveVenue.ProFormaCancel)
                || (pHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationCancel)
                || (pHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoiceCancel)
                || (pHTMLDocType == Enums.HTMLDocType.CasualTaxInvoice && mActiveVenue.InvoiceCancel)
                || (pHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistCancel))
            {
                return true;
            }
            return false;
		}

		/// <summary>
		/// Controls the package detail text in every transaction builder, pairing document types
		/// with the venue's package flags in the same way as the banking and cancellation checks.
		/// </summary>
		private bool mayShowPackageDetails(Enums.HTMLDocType pHTMLDocType)
		{
            if((pHTMLDocType == Enums.HTMLDocType.DepositInvoice && mActiveVenue.DepositPackage)
                || (pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && mActiveVenue.ProFormaPackage)
                || (pHTMLDocType == Enums.HTMLDocType.CasualProFormaInvoice && mActiveVenue.ProFormaPackage)
                || (pHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationPackage)
                || (pHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoicePackage)
                || (pHTMLDocType == Enums.HTMLDocType.CasualTaxInvoice && mActiveVenue.InvoicePackage)
                || (pHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistPackage))
            {
                return true;
            }
            return false;
		}
	}
}
