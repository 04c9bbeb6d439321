/*
 * Reads unpaid commission expense transactions from SdTransactions into an ordered list, and
 * creates the matching commission payment or write-off for one transaction. The constructor that
 * takes an account ID builds the list once and exposes it through CommissionTransactions; the
 * parameterless constructor leaves it null. AutoPayComms first runs checkIfCommissionIsPaid, then
 * loads the expense and calls createCommPayment. The original expense is marked paid only if that
 * save succeeds. When the expense is not yet invoiced, createCommPayment also builds and saves an
 * invoice for it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Data.SqlClient;




using SBase;

namespace BelraBex {

	public class SdhCommissionTransactions {
		/// <summary>
		/// Stays null when the query returns no rows, because addCommTrans creates the list only on
		/// the first row.
		/// </summary>
		private List<Structs.CommTransactions>
			mCommissionTransactions;

		public List<Structs.CommTransactions> CommissionTransactions {
			get { return mCommissionTransactions; }
			set { mCommissionTransactions = value; }
		}

		public SdhCommissionTransactions(int pAccID) {
			mCommissionTransactions = this.getTransactions(pAccID);
		}

		public SdhCommissionTransactions() {
		}


		/// <summary>
		/// Gives a blank record with IDs of -1, an empty name, amount 0 and the current date; each
		/// reader row starts from one of these.
		/// </summary>
		public Structs.CommTransactions InitComm() {
			Structs.CommTransactions tComm = new Structs.CommTransactions();

			tComm.mTransactionID = -1;
			tComm.mReservationID = -1;
			tComm.mAccountID = -1;
			tComm.mAccountName = "";
			tComm.mEffectiveDate = DateTime.Now;
			tComm.mAmount = 0;

			return tComm;
		}

		/// <summary>
		/// A row qualifies when it is a non-income Commission expense that is unpaid, not cancelled
		/// and not on a non-cancelled invoice, on a reservation whose Other and Agent accounts
		/// differ (nulls compared as -1). If the row carries an account, the reservation must also
		/// have a rate name, and either that agent rate does not deduct commission or the
		/// reservation has no web reservation number.
		/// </summary>
		private List<Structs.CommTransactions> getTransactions(int pAccID) {
			List<Structs.CommTransactions> lTransactions = null;

			Structs.CommTransactions tTran = this.InitComm();

			string s = "";

			SqlConnection cn = Utils.newConnection();

			try {
				s =
					"SELECT SdTransactions.TransactionID,SdTransactions.ReservationID,SdTransactions.AccountID,"
						+ "(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID = SdTransactions.AccountID),"
						+ "SdTransactions.DateEffective,SdTransactions.Amount "
						+ "FROM SdTransactions WHERE SdTransactions.IsIncome=" + Utils.SQLBoolean(false)
						+ " AND SdTransactions.ExpenseTypeID=" + (int)Enums.ExpenseTypes.Commission + " AND SdTransactions.CommissionPaid=" + Utils.SQLBoolean(false)
						+ " AND (SELECT isnull(Other_AccountID, -1) FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)<>(SELECT isnull(Agent_AccountID, -1) FROM SdReservations WHERE ReservationID = SdTransactions.ReservationID)"
                        + " AND (SdTransactions.AccountID IS NULL OR (SdTransactions.AccountID IS NOT NULL AND ((SELECT RateNameID FROM SdReservations WHERE ReservationID=SdTransactions.ReservationID) IS NOT NULL)"
                            + " AND (ISNULL((SELECT TOP 1 SdlAgentRates.CommDeducted FROM SdlAgentRates WHERE SdlAgentRates.AccountID=SdTransactions.AccountID AND SdlAgentRates.RateNameID=(SELECT RateNameID FROM SdReservations WHERE ReservationID=SdTransactions.ReservationID)), 0)=" + Utils.SQLBoolean(false)
						    + " OR ((SELECT WebResNumber FROM SdReservations WHERE ReservationID=SdTransactions.ReservationID) IS NULL)))) "
						+ " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.TransactionID NOT IN (SELECT SxInvoiceTransaction.TransactionID FROM SxInvoiceTransaction WHERE SxInvoiceTransaction.IsCancelled=" + Utils.SQLBoolean(false) + ")";

				// A pAccID of zero or below returns every account; a positive value narrows the
				// result to that one account.
				if (pAccID > 0) {
					s += " AND SdTransactions.AccountID=" + pAccID;
				}

				// Ordering by account, reservation and date keeps each account's rows together in
				// the returned list.
				s += " ORDER BY SdTransactions.AccountID,SdTransactions.ReservationID,SdTransactions.DateEffective";

				SqlCommand cmd = new SqlCommand(s, cn);

				cn.Open();

				SqlDataReader r = cmd.ExecuteReader();

				while (r.Read()) {
					tTran = this.InitComm();

					tTran.mTransactionID = Utils.SQLGetId(r, 0);
					tTran.mReservationID = Utils.SQLGetId(r, 1);
					tTran.mAccountID = Utils.SQLGetId(r, 2);
					tTran.mAccountName = Utils.SQLGetString(r, 3);
					tTran.mEffectiveDate = r.GetDateTime(4);
					// A null amount is taken as 0.
					tTran.mAmount = 
						r.IsDBNull(5) 
						? 0
						: r.GetDecimal(5);
					// Passed by ref because addCommTrans may replace the list instance.
					this.addCommTrans(tTran, ref lTransactions);
				}

				r.Close();
				cn.Close();
			} catch (Exception ex) {
				cn.Close();
				throw new Exception("Could not get commission transactions", ex);
			}
			return lTransactions;
		}

		/// <summary>
		/// On the first call this creates the list with the one record. Later calls copy the
		/// existing entries into a new list, add the record and swap the new list into pTranArray,
		/// so the caller's reference points at the grown list. Example: a list of 2 becomes a new
		/// list of 3 holding the same first two entries.
		/// </summary>
		private void addCommTrans(Structs.CommTransactions pTransaction, ref List<Structs.CommTransactions> pTranArray) {
			List<Structs.CommTransactions> tTempArr = null;

			if (pTranArray == null) {
				pTranArray = new List<Structs.CommTransactions>();
				pTranArray.Add(pTransaction);
			} else {
				tTempArr = new List<Structs.CommTransactions>();
				for (int i = 0; i < pTranArray.Count; i++) {
					tTempArr.Add(pTranArray[i]);
				}
				tTempArr.Add(pTransaction);
			}

			if (tTempArr != null) {
				pTranArray = tTempArr;
			}
		}

		/// <summary>
		/// Creates commission payment, marking the commission expense transaction as paid
		/// </summary>
		public static SdhTransaction AutoPayComms(int pTransactionID, string pReferenceText, bool pIsWriteOff, int pActiveUserID, int pDepBalDueID) {
			//double check to see whether commission payment is already there
			if (pTransactionID <= 0)
				return null;

			// An already paid commission returns null without creating anything, so repeating the
			// call for the same transaction adds no second payment.
			if (checkIfCommissionIsPaid(pTransactionID)) {
				return null;
			}

			SdhTransaction tCommissionTran = new SdhTransaction(Enums.TransactionTypes.Expense);

			//load the transaction data
			tCommissionTran.Load(pTransactionID);
			if (tCommissionTran != null) {
				//otherwise create Auto payment
				SdhTransaction tRefCommTran = null;
				// On success the original is flagged paid and the new payment record is returned;
				// if the save fails, null is returned and the flag is left unchanged.
				if (createCommPayment(tCommissionTran, pReferenceText, pIsWriteOff, out tRefCommTran, pActiveUserID,
					pDepBalDueID)) {
					tCommissionTran.UpdateCommPaid(true);
					return tRefCommTran;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads CommissionPaid for the transaction; a missing row and a null value both count as
		/// not paid.
		/// </summary>
		private static bool checkIfCommissionIsPaid(int pTransactionID) {
			bool bSuccess = false;

			SqlConnection cn = Utils.newConnection();

			try {
				cn.Open();
				SqlCommand cmd = new SqlCommand("SELECT CommissionPaid FROM SdTransactions WHERE TransactionID=" + pTransactionID, cn);
				SqlDataReader r = cmd.ExecuteReader();

				if (r.Read()) {
					bSuccess = (r.IsDBNull(0) ? false : r.GetBoolean(0));
				}

				r.Close();
				cn.Close();
			} catch (Exception ex) {
				cn.Close();
				throw new Exception("Could not update the transaction amounts", ex);
			}

			return bSuccess;
		}

		/// <summary>
		/// Builds the offsetting expense with the original's contact, date, account, reservation,
		/// product and payment type. The amount is negated (an expense of 150 gives -150),
		/// CommissionPaid is set and CommTransID points back to the original. Write-offs use the
		/// WrittenOffCommDeducted type and other payments use CommissionPaid.
		/// </summary>
		private static bool createCommPayment(SdhTransaction pTran, string refTxt, bool pIsWriteOff, out SdhTransaction pRefTran, int pActiveUserID, int pDepBalDueID) {
			pRefTran = new SdhTransaction(Enums.TransactionTypes.Expense);

			if (pIsWriteOff)
				pRefTran.ExpenseTypeID = (int)Enums.ExpenseTypes.WrittenOffCommDeducted;
			else
				pRefTran.ExpenseTypeID = (int)Enums.ExpenseTypes.CommissionPaid;
			pRefTran.CommissionPaid = true;
			pRefTran.Amount = pTran.Amount * -1;
			pRefTran.CommTransID = pTran.TransactionID;
			pRefTran.DateEffective = pTran.DateEffective;
			pRefTran.Comments = refTxt;
			pRefTran.ContactID = pTran.ContactID;

			bool bSuccess = pRefTran.SaveNew(pTran.AccountID,
												pTran.ReservationID,
												pTran.ProductID,
												pTran.PaymentTypeID,
												false,
												pActiveUserID);

			// An invoice is made only when the payment saved and the original was not yet
			// invoiced. It holds the original expense, the payment unless this is a write-off, and
			// the pDepBalDueID transaction when that ID is positive.
			if (bSuccess && !pTran.IsInvoiced()) {
				String sInvoiceNum;

				//create invoice number
				SdhInvoice tInvoice = new SdhInvoice();
				tInvoice.ReservationID = pTran.ReservationID;
				tInvoice.AccountID = pTran.AccountID;
				tInvoice.ContactID = pTran.ContactID;
				tInvoice.Comments = "Folio: " + pTran.ReservationID;
				//add the transaction to the invoice
				tInvoice.AddTransaction(pTran);
				if (!pIsWriteOff) {
					tInvoice.AddTransaction(pRefTran);
				}

				if (pDepBalDueID > 0) {
					SdhTransaction tDepBalDueTran = new SdhTransaction();
					tDepBalDueTran.Load(pDepBalDueID);
					tInvoice.AddTransaction(tDepBalDueTran);
				}

				//save the invoice
				if (tInvoice.SaveInvoice(pActiveUserID, out sInvoiceNum)) {
					//capture the write-off against the invoice in the account receivable system
					if (pIsWriteOff) {
						// A write-off is not on the invoice, so its negated amount is recorded
						// instead as a payment allocation against the new invoice, dated now.
						SdhAccReceivable.SavePaymentAllocation(pRefTran.TransactionID, tInvoice.InvoiceID, pRefTran.Amount, DateTime.Now);
					}
				}
			}
			// The result reflects only the payment save; the invoice and allocation steps do not
			// change it.
			return bSuccess;
		}

		/// <summary>
		/// Creates the list when it is null, then appends.
		/// </summary>
		private void addTran(SdhTransaction pTran, ref List<SdhTransaction> pTranArr) {
			if (pTranArr == null) {
				pTranArr = new List<SdhTransaction>();
			}
			pTranArr.Add(pTran);
		}

	}
}
